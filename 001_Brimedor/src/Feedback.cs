/*
 * Exposes an OnClick handler with an empty body, so clicks do nothing.
 */
using UnityEngine;

public class Feedback : MonoBehaviour {

    public void OnClick() {
    }
}
