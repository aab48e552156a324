/*
 * One queued profile message as the generic notification popup shows it: an optional icon, a
 * title, a body (SubtitleText) and the button caption. NotificationQueue2 fills one per message and
 * CommonUserInterface.ShowPopupGenericNotification reads it. Owner is the message type it was made
 * for; DescriptionText carries the message's extra text (a user name or the body again).
 */
using UnityEngine;

public class SpriteHolder
{
    public ProfileMessageType Owner;
    public Sprite Icon;
    public string TitleText;
    public string SubtitleText;
    public string CaptionText;
    public string DescriptionText;
}
