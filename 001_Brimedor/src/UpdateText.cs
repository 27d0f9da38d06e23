/*
 * Writes values into a UI Text through a format string. Reset fills in the sibling Text and a
 * plain "{0}" format.
 */
using Brimedor;
using UnityEngine;
using UnityEngine.UI;

public class UpdateText : MonoBehaviour
{
	[SerializeField]
	private Text text;
	[SerializeField]
	private string format;

	public void Reset()
	{
		text   = GetComponent<Text>();
		format = "{0}";
	}

	public void UpdateFloat(float value)
	{
		UpdateFormat(value);
	}

	public void UpdateFormat<T>(T value)
	{
		text.text = string.Format(this.format, value);
	}
}
