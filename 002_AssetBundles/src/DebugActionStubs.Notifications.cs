/// <summary>
/// The notification steps NotificationsManager runs: DebugStep58 sets up local notifications,
/// DebugStep83 cancels every scheduled one, and DebugRecord70 schedules one reminder after a delay
/// in seconds, with its title, text and icon names.
/// </summary>
public static partial class DebugActionStubs
{
	public static void DebugStep58()
	{
		NotificationFacade.Initialize();
	}

	public static void DebugStep83()
	{
		GleyPushNotifications.NotificationManager.Instance.CancelAllNotifications();
	}

	public static void DebugRecord70(int delaySeconds, string title, string text, string smallIcon, string largeIcon)
	{
		NotificationFacade.ScheduleNotification(title, text, 0, 0, delaySeconds, smallIcon, largeIcon);
	}
}
