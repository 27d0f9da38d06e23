/*
 * Quits the application when OnClick is invoked on this component.
 */
using UnityEngine;

public class Quit : MonoBehaviour
{
    private void OnClick()
    {
        Application.Quit();
    }
}
