/*
 * Invokes the inspector-configured event on each frame the chosen key is released.
 */
using UnityEngine;
using UnityEngine.Events;

public class KeyCodeEventTrigger : MonoBehaviour {
	[SerializeField]
	private KeyCode keyCode;

	[SerializeField]
	private UnityEvent trigger = new UnityEvent();

	public void Update() {
		if (Input.GetKeyUp(keyCode)) {
			trigger.Invoke();
		}
	}
}
