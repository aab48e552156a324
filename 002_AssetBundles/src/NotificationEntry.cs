/// <summary>
/// One story notice waiting in NotificationQueue: its localized title and body, the delay before it
/// fires and the sprite name that ties it to a story. IsPopped marks a notice already taken by
/// PopAllNotifications.
/// </summary>
public class NotificationEntry
{
	public string Title = "";
	public string Body = "";
	public int DelayMilliseconds;
	public string SpriteName = "";
	public bool IsPopped;
}
