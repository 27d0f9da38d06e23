/*
 * Opens the SmsService composer filled with SmsService.DefaultSmsBodyLoc when OnClick is invoked.
 */
using UnityEngine;

public class SMSButton : MonoBehaviour
{
    private void OnClick()
    {
        string message = SmsService.DefaultSmsBodyLoc;
        Singleton<SmsService>.Instance.ShowComposer(message);
    }
}
