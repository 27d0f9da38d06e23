/*
 * Thin wrapper over the Prime31 Android SMS composer, plus the localized default message text.
 */
using UnityEngine;

public class SmsService : Singleton<SmsService> 
{
	public bool IsAvailable {
		get{ return Prime31.EtceteraAndroid.isSMSComposerAvailable ();}
	}
	
	public static string DefaultSmsBodyLoc
	{
		get{return Polyglot.Localization.Get ("Social.SMSMessage");}
	}
	
	public void ShowComposer(string body)
	{
		Prime31.EtceteraAndroid.showSMSComposer(body);
	}
}
