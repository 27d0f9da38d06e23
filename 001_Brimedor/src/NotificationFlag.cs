/*
 * Notification bit flags, each a distinct power of two, so several combine with OR.
 */
using System;

[Flags]
public enum NotificationFlag
{
	None = 1,
	AdServiceCoinsReceived = 2,
	SocialInviteReward = 4,
	SocialConnectReward = 8,
	SocialPostReward = 16,
	ValhallaUnlockedDEPRECATED = 32,
	GuardUnlocked = 64
}
