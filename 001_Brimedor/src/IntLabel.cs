/*
 * Integer value label compared by exact equality and shown by default with group separators and no
 * decimals.
 */
using System;
using Brimedor.UI;
using UnityEngine;


[Serializable]
public class IntLabel : ValueLabel<int> {

    public void Start() {
        UpdateLayout();
    }

    protected override bool IsEqual( int thisValue, int thatValue ) {
        return thatValue == thisValue;
    }

    public override void Reset() {
        base.Reset();
        Format = "{0:N0}";
    }
}
