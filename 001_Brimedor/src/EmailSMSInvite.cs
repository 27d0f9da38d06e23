/*
 * Invite panel that shows the SMS and email options only where each service reports itself
 * available, and opens that service's composer with default localized text.
 */
using UnityEngine;

using Brimedor;

public class EmailSMSInvite : BehaviourExt
{
	[SerializeField]  private ContentPanel sms;
	[SerializeField] private ContentPanel email;

	public void Start()
	{
		sms.SetActive(SmsService.Instance.IsAvailable);
		email.SetActive(MailService.Instance.IsAvailable);
	}

	public void OnSMS()
	{
		var body  = SmsService.DefaultSmsBodyLoc;

		SmsService.Instance.ShowComposer(body);
	}

	public void OnEmail()
	{
		var title = MailService.DefaultMailTitleLoc;
		var body = MailService.DefaultMailBodyLoc;

		MailService.Instance.ShowComposer(title, body);
	}
}
