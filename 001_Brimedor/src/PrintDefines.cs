/*
 * On start, appends two compile symbol names to a string builder.
 */
using System.Text;
using UnityEngine;

public class PrintDefines : MonoBehaviour
{
	private void Start()
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append("UNITY_ANDROID ");
		stringBuilder.Append("UNITY_5_3 ");
	}
}
