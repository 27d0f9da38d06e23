/*
 * Converts received notification dictionaries into PushNotification objects and forwards them
 * through NotificationReceivedEvent. Four handlers cover remote and local notifications, each
 * received either at launch or while running, and they differ only in the two flags they pass to
 * ToNotification. The Type entry is parsed into NotificationType, and the id and shop item strings
 * are copied out as given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JetBrains.Annotations;
using Brimedor;
using Prime31;
using TrollsModel;
using UnityEngine;

public class PushService : ServiceSingleton<PushService>
{
    /// <summary>
    /// Flat view of one notification. Aps holds the nested aps dictionary as it was received.
    /// </summary>
    public class PushNotification
    {
        public NotificationType Type;
        public string ChallengeId;
        public string GameId;
        public string ShopItemName;
        public Dictionary<string, object> Aps;
        public bool ReceivedAtLaunch;
        public bool IsLocal;

        /// <summary>
        /// Flags appear only when true and ids only when non-empty. A local GameCreated
        /// notification for game abc prints {Type=GameCreated IsLocal GameId=abc }.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("{Type=").Append(Type);
            if (ReceivedAtLaunch)
            {
                sb.Append(" ReceivedAtLaunch");
            }
            if (IsLocal)
            {
                sb.Append(" IsLocal");
            }
            if (!string.IsNullOrEmpty(ChallengeId))
            {
                sb.Append(" ChallengeId=").Append(ChallengeId).Append(' ');
            }
            if (!string.IsNullOrEmpty(GameId))
            {
                sb.Append(" GameId=").Append(GameId).Append(' ');
            }
            if (!string.IsNullOrEmpty(ShopItemName))
            {
                sb.Append(" ShopItemName=").Append(ShopItemName).Append(' ');
            }
            sb.Append("}");
            return sb.ToString();
        }
    }

    public enum NotificationType
    {
        Unknown,
        ChallengeReceived,
        GameCreated,
        GameUpdated,
        ShopLink,
    }

    /// <summary>
    /// This is a public delegate field, not an event, so outside code can replace the whole list of
    /// listeners as well as add to it.
    /// </summary>
    public Action<PushNotification> NotificationReceivedEvent;
    private bool started;

    protected override void InitializeService()
    {
        EtceteraAndroidManager.notificationReceivedEvent += OnAndroidNotificationReceivedEvent;
    }

    private void OnAndroidNotificationReceivedEvent(string extraData)
    {
    }

    public void StartReceivingPushMessages()
    {
        if (started)
        {
            return;
        }
        started = true;
        
    }

    /// <summary>
    /// Returns null when the input is not a Dictionary&lt;string, object&gt;, and
    /// ProcessNotification passes that null on to listeners.
    /// </summary>
    private PushNotification ToNotification(IDictionary iDict, bool launch, bool local)
    {
        var dict = iDict as Dictionary<string, object>;
        if (dict == null)
        {
            return null;
        }

        string typeStr = HashtableUtil.GetString(dict, "Type");
        // A missing or empty Type stays Unknown. Enum.Parse matches member names case-sensitively
        // and also accepts numeric strings, so 2 gives GameCreated. A string that fails to parse
        // is logged and leaves Unknown.
        var type = NotificationType.Unknown;
        if (!string.IsNullOrEmpty(typeStr))
        {
            try
            {
                type = (NotificationType) Enum.Parse(typeof (NotificationType), typeStr);
            }
            catch (Exception)
            {
                Log.Error("Push", ErrorCode.InvalidData, "Invalid notification type received: " + typeStr, this);
            }
        }

        return new PushNotification
        {
            Aps = HashtableUtil.GetDict(dict, "aps"),
            ChallengeId = HashtableUtil.GetString(dict, "ChallengeId"),
            GameId = HashtableUtil.GetString(dict, "GameId"),
            IsLocal = local,
            ReceivedAtLaunch = launch,
            ShopItemName = HashtableUtil.GetString(dict, "ShopItemName"),
            Type = type,
        };
    }

    public void UpdateBadgeCount()
    {
    }

    private void OnRemoteRegistrationFailedEvent(string error)
    {
    }

    private void OnRemoteRegistrationSucceededEvent(string deviceToken)
    {
    }

    private void OnPushIORegistrationCompletedEvent(string error)
    {
    }

    private void OnRemoteNotificationReceived(IDictionary iDict)
    {
        ProcessNotification(ToNotification(iDict, false, false));
    }

    private void OnRemoteNotificationReceivedAtLaunch(IDictionary iDict)
    {
        ProcessNotification(ToNotification(iDict, true, false));
    }

    private void OnLocalNotificationWasReceived(IDictionary iDict)
    {
        ProcessNotification(ToNotification(iDict, false, true));
    }

    private void OnLocalNotificationWasReceivedAtLaunch(IDictionary iDict)
    {
        ProcessNotification(ToNotification(iDict, true, true));
    }

    /// <summary>
    /// With no listener, the notification is dropped.
    /// </summary>
    private void ProcessNotification(PushNotification pushNotification)
    {
        if (NotificationReceivedEvent != null)
        {
            NotificationReceivedEvent(pushNotification);
        }
    }
}
