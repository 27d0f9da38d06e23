using System;
using UnityEngine;

/// <summary>
/// Sends mail through the device's mail app (a mailto link, which Android hands to it).
/// </summary>
public class MailService : Singleton<MailService>
{
	public bool IsAvailable
	{
		get { return Application.platform == RuntimePlatform.Android; }
	}

	public static string DefaultMailTitleLoc
	{
		get { return Polyglot.Localization.Get("Social.MailTitle"); }
	}

	public static string DefaultMailBodyLoc
	{
		get { return Polyglot.Localization.Get("Social.MailMessage"); }
	}

	public void ShowComposer(string title, string body)
	{
		Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(title) + "&body=" + Uri.EscapeDataString(body));
	}
}
