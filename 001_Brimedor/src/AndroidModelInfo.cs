using UnityEngine;

/// <summary>
/// The device's maker and model, from the device string "maker model".
/// </summary>
public class AndroidModelInfo : Singleton<AndroidModelInfo>
{
	public string Manufacturer
	{
		get { return Part(0); }
	}

	public string Model
	{
		get { return Part(1); }
	}

	private static string Part(int index)
	{
		string[] parts = SystemInfo.deviceModel.Split(new[] { ' ' }, 2);
		return index < parts.Length ? parts[index] : string.Empty;
	}
}
