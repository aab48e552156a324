/*
 * Wraps Notification.CAKKGLJKNHI so that callers can create a notification from an id.
 */
namespace UTNotifications
{
    public static class NotificationBridge
    {
        public static Notification Create(string id)
        {
            return Notification.CAKKGLJKNHI(id);
        }
    }
}
