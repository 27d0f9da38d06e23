/*
 * Button click handler that resets game progress through DebugLibrary.Reset.
 */
using Brimedor;
using Brimedor.Debug;
using UnityEngine;

public class ResetProgress : MonoBehaviour {
    public void OnClick() {
        DebugLibrary.Reset();
    }
}
