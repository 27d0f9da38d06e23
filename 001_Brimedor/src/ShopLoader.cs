/*
 * Listens for push notifications when a PushService exists. Only shop-link notifications received
 * at launch pass both checks and reach the read of the shop item name.
 */
using System;

using Brimedor;
using Brimedor.StateMachine;

using UnityEngine;

public class ShopLoader : Singleton<ShopLoader>
{
    public void Start()
    {
        if (Singleton<PushService>.HasInstance())
        {
            Singleton<PushService>.Instance.NotificationReceivedEvent += OnNotificationReceived;
        }
    }

    private void OnNotificationReceived(PushService.PushNotification pushNotification)
    {
        if (pushNotification.Type != PushService.NotificationType.ShopLink)
        {
            return;
        }

        if (!pushNotification.ReceivedAtLaunch)
        {
            return;
        }

        string name = pushNotification.ShopItemName;
    }
}
