/*
 * Holds a state object, a flag object and a text label for each.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugFSMPanel : MonoBehaviour {
    public GameObject state;
    public Text stateLabel;
    public GameObject flag;
    public Text flagLabel;

}
