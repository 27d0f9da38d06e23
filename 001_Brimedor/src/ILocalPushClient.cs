using System;
using TrollsModel.Push;

/// <summary>
/// A platform's local notifications, as LocalPushService schedules and cancels them.
/// </summary>
public interface ILocalPushClient
{
	void Initialize();

	void CancelAllNotifications();

	void ScheduleNotification(DateTime time, string titleLoc, string descriptionLoc, string actionLoc, PushData pushData);
}
