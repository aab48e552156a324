/*
 * Every call forwards to the Gley NotificationManager singleton. All scheduling overloads end in
 * ScheduleNotificationSixteen, where a null repeat interval gives a one-shot notification and a
 * TimeSpan gives a repeating one. WasOpenedFromNotification passes the manager's string result
 * through unchanged.
 */
using UnityEngine;

public static class NotificationFacade
{
	public static string WasOpenedFromNotification()
	{
		return GleyPushNotifications.NotificationManager.Instance.AppWasOpenFromNotification();
	}

	public static void ScheduleNotification(string title, string text, System.TimeSpan timeDelay, string smallIcon = null, string largeIcon = null, string customData = "")
	{
		GleyPushNotifications.NotificationManager.Instance.ScheduleNotificationSixteen(title, text, timeDelay, smallIcon, largeIcon, customData, null);
	}

	/// <summary>
	/// The delay is built with new TimeSpan(hours, minutes, seconds), which normalises overflow.
	/// For example, (1, 30, 0) and (0, 90, 0) both give a 90-minute delay. A total beyond
	/// TimeSpan's range throws ArgumentOutOfRangeException.
	/// </summary>
	public static void ScheduleNotification(string title, string text, int hours, int minutes, int seconds, string smallIcon = null, string largeIcon = null, string customData = "")
	{
		GleyPushNotifications.NotificationManager.Instance.ScheduleNotificationSixteen(title, text, new System.TimeSpan(hours, minutes, seconds), smallIcon, largeIcon, customData, null);
	}
	/// <summary>
	/// A call written as Initialize() binds to this parameterless overload, because C# prefers it
	/// over the one with an optional argument. Both overloads end up passing true.
	/// </summary>
	public static void Initialize()
	{
		GleyPushNotifications.NotificationManager.Instance.Initialize(true);
	}
	public static void Initialize(bool isEnabled = true)
	{
		GleyPushNotifications.NotificationManager.Instance.Initialize(isEnabled);
	}

	public static void ScheduleRepeatingNotification(string title, string text, System.TimeSpan timeDelay, System.Nullable<System.TimeSpan> repeatInterval, string smallIcon = null, string largeIcon = null, string customData = "")
	{
		GleyPushNotifications.NotificationManager.Instance.ScheduleNotificationSixteen(title, text, timeDelay, smallIcon, largeIcon, customData, repeatInterval);
	}
}
