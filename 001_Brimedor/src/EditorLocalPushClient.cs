/*
 * Editor client: Initialize replays the debug StartPushData as if the app had been opened from a
 * push, and cancelling or scheduling does nothing.
 */
using System;
using TrollsModel.Push;

public class EditorLocalPushClient : ILocalPushClient
{
    public void Initialize()
    {
        var pushData = Singleton<DebugSettings>.Instance.StartPushData;
        LocalPushService.OpenedAppFromPush(pushData);
    }

    public void CancelAllNotifications()
    {
    }

    public void ScheduleNotification(DateTime fireDate, string title, string text, string action, PushData pushData)
    {
    }
}
