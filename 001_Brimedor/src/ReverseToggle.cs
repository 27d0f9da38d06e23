/*
 * Re-emits a toggle's value inverted by invoking the serialized ToggleEvent with the opposite
 * boolean.
 */
using UnityEngine;
using UnityEngine.UI;


public class ReverseToggle : MonoBehaviour {
    [SerializeField] Toggle.ToggleEvent onValueChanged = new Toggle.ToggleEvent();

    public void Reverse(bool toggle) {
        onValueChanged.Invoke(!toggle);
    }
}
