/*
 * Component holding a single serialized SceneState reference and no behaviour.
 */
using Brimedor;
using UnityEngine;

public class DebugKeystroke : MonoBehaviour {
    [SerializeField]
    private SceneState debugScene;
}
