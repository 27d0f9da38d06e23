/*
 * Keeps two integers, Value and Apparent, and raises an event after each assignment so that
 * listeners can follow them. In every combined update, the Value step runs and notifies before the
 * Apparent step does.
 */
using System;

// Data class whose value changes can be tracked using events.
public class Resource {
    public int Value { get; private set; }  // Current value
    public int Apparent { get; private set; }  // Apparent value: This value may be temporarily greater or lower than Value and after a while approach Value

    /// <summary>
    /// Raises Changed even when the new value equals the old one.
    /// </summary>
    public void UpdateValue(int value) {
        Value = value;
        FireChanged(Value);
    }

    public void UpdateApparent(int value, bool immediate = false) {
        Apparent = value;
        FireApparentChanged(Apparent, immediate);
    }

    public void UpdateValueAndApparentImmediate(int value) {
        UpdateValueAndApparent(value, true);
    }

    /// <summary>
    /// Both values end up equal; listeners receive Changed and then ApparentChanged.
    /// </summary>
    public void UpdateValueAndApparent(int value, bool immediate = false) {
        UpdateValue(value);
        UpdateApparent(value, immediate);
    }

    public void UpdateValueAndApparentImmediateDelta(int delta) {
        UpdateValueAndApparentDelta(delta, true);
    }

    /// <summary>
    /// Shifts both values by the same delta, so any gap between them is kept; for example, Value
    /// 100, Apparent 80 and delta +10 give 110 and 90.
    /// </summary>
    public void UpdateValueAndApparentDelta(int delta, bool immediate = false) {
        UpdateValueDelta(delta);
        UpdateApparentValueDelta(delta, immediate);
    }

    public void UpdateValueDelta(int delta) {
        UpdateValue(Value + delta);
        // ChangedDelta fires only on delta paths, after Changed; UpdateValue alone never raises
        // it.
        if (ChangedDelta != null) ChangedDelta(delta);
    }

    public void UpdateApparentValueDelta(int delta, bool immediate) {
        UpdateApparent(Apparent + delta, immediate);
    }

    private void FireApparentChanged(int value, bool immediate) {
        // Copying the handler to a local before the null check keeps an unsubscribe between the
        // check and the call from causing a null invoke.
        System.Action<int, bool> h = ApparentChanged;
        if (h != null) h(value, immediate);
    }

    private void FireChanged(int value) {
        System.Action<int> h = Changed;
        if (h != null) h(value);
    }

    public event System.Action<int, bool> ApparentChanged;

    public event System.Action<int> Changed;

    public event System.Action<int> ChangedDelta;
}
