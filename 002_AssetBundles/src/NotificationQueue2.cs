/*
 * Builds popup notifications for social and profile events and queues them in first-in, first-out
 * order until the UI pulls them. Server JSON enters through LoadSocialBadgeMessages, which hands
 * each entry to EnqueueSocialBadgeMessage. That method turns a message type plus a payload string
 * into a SpriteHolder with localized title, rich-text body, button caption and optional icon. Each
 * message is deduplicated by its DescriptionText before it is appended to the shared list.
 * PopMessage and CountPending let callers drain the list, typically through the lazily created
 * Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public partial class NotificationQueue2
{ private static NotificationQueue2 instance;

    /// <summary>
    /// Removes and returns the oldest message, or null when the list is empty; RemoveAt(0) shifts
    /// the remaining entries down so index 0 stays the next one due.
    /// </summary>
    public SpriteHolder PopMessage() { if (messages.Count > 0) { SpriteHolder message = messages[0]; messages.RemoveAt(0); return message; } return null; }

    public int CountPending() { return messages.Count; }


    /// <summary>
    /// Creates the shared queue on first access, so every caller using Instance reads and writes
    /// the same message list.
    /// </summary>
    public static NotificationQueue2 Instance { get { if (instance == null) { instance = new NotificationQueue2(); } return instance; } }


    /// <summary>
    /// Every entry is queued with value -1, so a badge message built here takes the non-AssetLookup
    /// branch, with keys such as "socialbadgetitle-1". An exception stops the loop, but entries
    /// already queued stay in the list.
    /// </summary>
    public void LoadSocialBadgeMessages(JSONArray items)
    {
        // "msgt" is read as an int and cast to ProfileMessageType; "extd" carries the
        // type-specific payload (a badge sprite name, a Base64 user name, an amount or text).
        try { for (int i = 0; i < items.Count; i++) { JSONObject item = items[i].AsObject; ProfileMessageType type = (ProfileMessageType)item["msgt"].AsInt; EnqueueSocialBadgeMessage(type, -1, (string)item["extd"]); } } catch (Exception e) { GameUtils.LogException3(e); }
    }

    /// <summary>
    /// Pending messages with the oldest at index 0; new entries are appended at the end.
    /// </summary>
    private List<SpriteHolder> messages = new List<SpriteHolder>();

    public NotificationQueue2() { }

    /// <summary>
    /// Each recognised type fills the SpriteHolder fields differently; DescriptionText is chosen
    /// per type as the key used for the duplicate check at the end.
    /// </summary>
    public void EnqueueSocialBadgeMessage(ProfileMessageType messageType, int value, string extraData)
    {
        SpriteHolder message = new SpriteHolder();

        message.Owner = messageType;

        if (messageType == ProfileMessageType.profileMessageNewBadge)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeubadgetitle");
            string body = "";
            // Badge ids 100 to 199 take their text from the "badges" asset table in the selected
            // language; any other value uses the general localization keys built from the same
            // number.
            if (value >= 100 && value <= 199)
            {
                body = "<size=28px><align=\"center\"><i>" + AssetLookup.LookupLocalizedText("socialbadgetitle" + value.ToString(), "badges", LanguageManager.Instance.GetSelectedLanguage()) + "\n\n</i><align=\"left\">" + AssetLookup.LookupLocalizedText("socialbadgedesc" + value.ToString(), "badges", LanguageManager.Instance.GetSelectedLanguage());
            }
            else { body = "<size=28px><align=\"center\"><i>" + LocalizationManager2.Instance.GetLocalizedText("socialbadgetitle" + value.ToString()) + "\n\n</i><align=\"left\">" + LocalizationManager2.Instance.GetLocalizedText("socialbadgedesc" + value.ToString()); }



            // Some badge texts hold an "XXX" placeholder. For ids 0, 9 and 10 it becomes a balance
            // value for that id, and for id 1 it becomes the player's current level.
            if (value == 0 || value == 9 || value == 10) { body = body.Replace("XXX", GameBalance.Instance.GetSbdgValue(value).ToString() ?? ""); }
            else if (value == 1) { body = body.Replace("XXX", Account.Instance2.Profile.Level.ToString() ?? ""); }


            message.SubtitleText = body;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("collect");

            // The icon is set only when a badge sprite with the payload's name is found; otherwise
            // Icon keeps its default.
            Sprite icon = AssetsManager.Instance2.lobbyDataAsset.FindBadgeSpriteByName(extraData);

            if (null != icon)
            {
                message.Icon = icon;
            }

            // The sprite name is the duplicate key, so a second badge with the same name is
            // dropped while the first is pending.
            message.DescriptionText = extraData;
        }
        else if (messageType == ProfileMessageType.profileMessageUserAccept)
        {
            string userName = "";

            // A missing or empty payload falls back to a bracketed localized placeholder name
            // instead of decoding.
            if (extraData == null || extraData.Length == 0)
            {
                userName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else { userName = GameUtils.DecodeBase64Text(extraData); }

            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeufraccepttitle");

            string text = LocalizationManager2.Instance.GetLocalizedText("socialdequeufraccept");
            // The decoded name is shown in italics in place of "XXX".
            text = text.Replace("XXX", "<i>" + userName + "</i>");
            message.SubtitleText = "<size=28px>" + text;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("continue");

            message.Icon = null;

            // Keyed by the decoded name, so a repeat event for the same user is dropped while the
            // first is pending.
            message.DescriptionText = userName;
        }
        else if (messageType == ProfileMessageType.profileMessageUserReject)
        {
            string userName = "";

            if (extraData == null || extraData.Length == 0)
            {
                userName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else { userName = GameUtils.DecodeBase64Text(extraData); }

            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeufrrejecttitle");

            string text = LocalizationManager2.Instance.GetLocalizedText("socialdequeufrreject");
            text = text.Replace("XXX", "<i>" + userName + "</i>");
            message.SubtitleText = "<size=28px>" + text;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("continue");

            message.Icon = null;

            message.DescriptionText = userName;
        }
        else if (messageType == ProfileMessageType.profileMessageUserDelete)
        {
            string userName = "";

            if (extraData == null || extraData.Length == 0)
            {
                userName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else { userName = GameUtils.DecodeBase64Text(extraData); }

            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeufrdeletetitle");

            string text = LocalizationManager2.Instance.GetLocalizedText("socialdequeufrdelete");
            text = text.Replace("XXX", "<i>" + userName + "</i>");
            message.SubtitleText = "<size=28px>" + text;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("continue");

            message.Icon = null;

            message.DescriptionText = userName;
        }
        else if (messageType == ProfileMessageType.profileMessageLeveUp)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeuleveluptitle");

            string text = LocalizationManager2.Instance.GetLocalizedText("socialdequeulevelup");
            text = text.Replace("XXX", extraData);
            message.SubtitleText = "<size=28px>" + text;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("continue");

            message.Icon = null;

            // The duplicate key is the full substituted text, so only level-ups with the same
            // payload text collapse.
            message.DescriptionText = text;
        }
        else if (messageType == ProfileMessageType.profileMessageSpecialCurrency0Received)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeusp0gettitle");
            message.SubtitleText = "<size=28px>" + LocalizationManager2.Instance.GetLocalizedText("socialdequeusp0get");

            // string.Replace substitutes every "XXX", so the amount from the payload plus the
            // currency's emoji fills every placeholder in the caption.
            string caption = LocalizationManager2.Instance.GetLocalizedText("socialsimplegiftcollect").Replace("XXX", extraData + AppConfig.Asset2EmojiIndex109);
            caption = caption.Replace("XXX", extraData);
            message.CaptionText = caption;
            // Currencies 0, 1 and 2 use the matching index into specialCurrenciesSprites, so that
            // array needs at least three entries.
            message.Icon = AssetsManager.Instance2.lobbyDataAsset.specialCurrenciesSprites[0];
            message.DescriptionText = caption;
        }
        else if (messageType == ProfileMessageType.profileMessageSpecialCurrency1Received)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeusp1gettitle");
            message.SubtitleText = "<size=28px>" + LocalizationManager2.Instance.GetLocalizedText("socialdequeusp1get");

            string caption = LocalizationManager2.Instance.GetLocalizedText("socialsimplegiftcollect").Replace("XXX", extraData + AppConfig.Asset2EmojiIndex77);
            caption = caption.Replace("XXX", extraData);
            message.CaptionText = caption;
            message.Icon = AssetsManager.Instance2.lobbyDataAsset.specialCurrenciesSprites[1];
            message.DescriptionText = caption;
        }
        else if (messageType == ProfileMessageType.profileMessageSpecialCurrency2Received)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialdequeusp2gettitle");
            message.SubtitleText = "<size=28px>" + LocalizationManager2.Instance.GetLocalizedText("socialdequeusp2get");

            string caption = LocalizationManager2.Instance.GetLocalizedText("socialsimplegiftcollect").Replace("XXX", extraData + AppConfig.Asset2EmojiIndex69);
            caption = caption.Replace("XXX", extraData);
            message.CaptionText = caption;
            message.Icon = AssetsManager.Instance2.lobbyDataAsset.specialCurrenciesSprites[2];
            message.DescriptionText = caption;
        }
        else if (messageType == ProfileMessageType.profileMessageFromTheDevs)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("socialmessagefromdevstitle");

            // The payload is Base64 text that is decoded for display.
            string text = GameUtils.DecodeBase64Text(extraData);
            message.SubtitleText = "<size=28px>" + text;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("continue");

            message.Icon = null;

            // The still-encoded payload is the duplicate key, so identical payloads collapse.
            message.DescriptionText = extraData;
        }
        else if (messageType == ProfileMessageType.profileMessageImportant)
        {
            message.TitleText = LocalizationManager2.Instance.GetLocalizedText("importanttitle");

            string text = GameUtils.DecodeBase64Text(extraData);
            message.SubtitleText = "<size=28px>" + text;

            message.CaptionText = LocalizationManager2.Instance.GetLocalizedText("continue");

            message.Icon = null;

            message.DescriptionText = extraData;
        }

        bool isDuplicate = false;
        for (int i = 0; i < messages.Count; i++)
        {
            // An empty description on either side never counts as a match, so such messages are
            // always appended. Example: two profileMessageUserAccept messages with the same
            // encoded name both get the decoded name as their description, so the second is
            // dropped.
            if (messages[i].DescriptionText.Length > 0 && message.DescriptionText.Length > 0 && messages[i].DescriptionText.Equals(message.DescriptionText)) { isDuplicate = true; break; }


        }
        if (!isDuplicate) { messages.Add(message); }
    }
}
