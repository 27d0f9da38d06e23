/*
 * When OnClick runs, it shows activatePanel, then hides deactivatePanel.
 */
using UnityEngine;

public class SwapPanel : MonoBehaviour {

	public GameObject deactivatePanel;
	public GameObject activatePanel;

	private void OnClick()
	{
		activatePanel.SetActive(true);
		deactivatePanel.SetActive(false);
	}
}
