/*
 * Connects the local push service to the EtceteraAndroid plugin on Android. Initialize subscribes
 * to received-notification events and asks the plugin to check for notifications; each received
 * payload is parsed from JSON into PushData and handed to LocalPushService. Scheduling stores the
 * PushData as JSON in the notification's extra data and keeps the returned request code.
 * CancelAllNotifications cancels each kept code and then runs a cancel-all sweep.
 */
using System;
using System.Collections.Generic;
using Prime31;
using TrollsModel;
using TrollsModel.Push;

public class AndroidLocalPushClient : ILocalPushClient
{
    /// <summary>
    /// Request codes of notifications scheduled by this instance; the list is emptied on every
    /// CancelAllNotifications call.
    /// </summary>
    private readonly List<int> requestCodes = new List<int>();

    public void Initialize()
    {
        EtceteraAndroidManager.notificationReceivedEvent += OnNotificationReceivedEvent;
        EtceteraAndroid.checkForNotifications();
    }

    private void OnNotificationReceivedEvent(string data)
    {
        // The JSON here is the extra data written by ScheduleNotification.
        var pushData = RestTools.JsonToObject<PushData>(data);
        LocalPushService.OpenedAppFromPush(pushData);
    }

    public void CancelAllNotifications()
    {
        // Each code is cancelled on its own, and a failure is logged without stopping the loop, so
        // one bad code does not leave the rest pending.
        for (int i = 0; i < requestCodes.Count; ++i)
        {
            int requestCode= requestCodes[i];
            try
            {
                EtceteraAndroid.cancelNotification(requestCode);
            }
            catch (Exception e)
            {
                Log.Error("Push", ErrorCode.Exception, "Failed to cancel notification '" + requestCode + "': " + e, null);
            }
        }
        requestCodes.Clear();

        try
        {
            EtceteraAndroid.cancelAllNotifications();
        }
        catch (Exception e)
        {
            Log.Error("Push", ErrorCode.Exception, "Failed to cancel all notifications: " + e, null);
        }
    }

    public void ScheduleNotification(DateTime time, string titleLoc, string descriptionLoc, string actionLoc, PushData action)
    {
        try
        {
            // A past time gives a negative span, because this client does not check the time
            // itself.
            TimeSpan timeLeft = time - Clock.UtcNow;

            // Convert.ToInt64 rounds to the nearest whole second, so a span of 90.4 s becomes 90.
            var totalSeconds = Convert.ToInt64(timeLeft.TotalSeconds);
            AndroidNotificationConfiguration configuration = new AndroidNotificationConfiguration(totalSeconds, titleLoc, descriptionLoc, titleLoc);
            configuration.extraData = RestTools.ToJson(action);
            int requestCode = EtceteraAndroid.scheduleNotification(configuration);
            // A code is recorded only when scheduling did not throw, so a failed schedule is never
            // cancelled by code later.
            requestCodes.Add(requestCode);
        }
        catch (Exception e)
        {
            Log.Error("Push", ErrorCode.Exception, "Failed to schedule notification '" + titleLoc + "': " + e, null);
        }
    }
}
