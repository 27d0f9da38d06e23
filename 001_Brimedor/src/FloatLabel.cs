/*
 * Float value label shown with two decimals by default, treating values within Mathf.Epsilon as
 * equal.
 */
using System;
using TrollsModel;
using UnityEngine;
using Math = System.Math;

[Serializable]
public class FloatLabel : Brimedor.UI.ValueLabel<float> {

    public void Start() {
        UpdateLayout();
    }

    public float PercentValue {
        get { return Value/100f; }
        // Clamps to 0..1 and stores the result scaled by 100, so 1.5 stores 100 and reads back as
        // 1.
        set { Value = Mathf.Clamp01(value)*100f; }
    }

    protected override bool IsEqual(float thisValue, float thatValue) {
        return Math.Abs(thatValue - thisValue) < Mathf.Epsilon;
    }

	public override void Reset() {
		base.Reset();
		Format = "{0:N2}";
	}
}
