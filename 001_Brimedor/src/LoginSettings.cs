using TrollsModel;
using UnityEngine;

/// <summary>
/// The player id of this device, kept locally as a base64 protobuf LoginSettingsData.
/// </summary>
public static class LoginSettings
{
	private const string Key = "LoginSettings";

	public static string PlayerId
	{
		get { return Protobufs.ToData<LoginSettingsData>(PlayerPrefs.GetString(Key)).PlayerId; }
		set
		{
			LoginSettingsData data = Protobufs.ToData<LoginSettingsData>(PlayerPrefs.GetString(Key));
			data.PlayerId = value;
			PlayerPrefs.SetString(Key, Protobufs.ToBase64String(data));
			PlayerPrefs.Save();
		}
	}
}
