/*
 * Label for DateTime values whose Reset sets a twelve-hour hh:mm:ss format.
 */
using System;
using Brimedor.UI;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DateTimeLabel : ValueLabel<DateTime> {
    public override void Reset() {
        base.Reset();
        Format = "{0:hh:mm:ss}";
    }
}
