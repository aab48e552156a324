/// <summary>
/// The local reminders NotificationsManager schedules. Each name is also the prefix of its
/// localization keys (name + "title", name + "body") and of its icon names (name + "small",
/// name + "large").
/// </summary>
public enum NotificationIcon
{
	notiftea,
	notifgem,
	notifheart
}
