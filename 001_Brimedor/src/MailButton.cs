/*
 * Opens the mail composer with the mail service's default title and body.
 */
using UnityEngine;

public class MailButton : MonoBehaviour
{
    private void OnClick()
    {
        var title = MailService.DefaultMailTitleLoc;
        var body = MailService.DefaultMailBodyLoc;
        Singleton<MailService>.Instance.ShowComposer(title, body);
    }
}
