/*
 * Drives a chat screen for one character. PopulateContentChatPage fills the header from the
 * character's data, creates one bubble per stored message, and then scrolls to the bottom. Each
 * time the page is enabled, it checks Account. A pass owner may see a one-button popup. Any other
 * player sees a two-button popup the first time, and otherwise the chat closes at once. The popup
 * callbacks and the public close methods all work by invoking the listeners already attached to
 * the back or send button, so the real closing and sending happen wherever those buttons are
 * wired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class ContentChatPage : MonoBehaviour
{
    [Header("Header")]
    [SerializeField]
    private UnityEngine.UI.Image profileImage;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private TextMeshProUGUI matchText;
    [SerializeField]
    private GameObject isFavoriteFriendImage;

    [Header("Content")]
    public Transform contentChatTransform;
    public Transform chatScrollView;
    [SerializeField]
    private UnityEngine.UI.ScrollRect scrollRect;
    [SerializeField]
    private GameObject chatPlayerItem;
    [SerializeField]
    private GameObject chatFriendItem;
    [SerializeField]
    private GameObject noMessagesText;
    [SerializeField]
    private UnityEngine.UI.Button backButton;
    [SerializeField]
    private UnityEngine.UI.Button sendButton;

    /// <summary>
    /// Static, so every instance shares it. This class sets it to true only in the upgrade handler
    /// and never clears it.
    /// </summary>
    public static bool showingUpgradeToFriendsPlus = false;

    private LobbyStoryData currentCharacter;

    private void Awake()
    {

    }

    private void Start()
    {

    }

    /// <summary>
    /// Returns right after showing a popup, so the page stays open while the popup is up. For a
    /// player without the pass whose flag 41 is already set, the page closes itself as soon as it
    /// is enabled.
    /// </summary>
    private void OnEnable()
    {
        if (Account.Instance2.OwnsGamePass())
        {
            if (!Account.Instance2.IsStoryFlagSet(46))
            {
                Account.Instance2.AddToBucket(46);
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText("continue"), UiScreenId.popupTools, 0.5f, 28);
                return;
            }
        }
        else
        {
            if (!Account.Instance2.IsStoryFlagSet(41))
            {
                Account.Instance2.AddToBucket(41);
                // The callbacks are passed in send, upgrade, close order. Each one ends by
                // invoking a button's listeners, so the player's popup choice decides whether the
                // chat sends or just closes.
                CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText(""), LocalizationManager2.Instance.GetLocalizedText(""), new UnityAction(OnPopupSendClick), new UnityAction(OnPopupUpgradeClick), new UnityAction(OnPopupCloseClick), UiScreenId.popupTools, 0.5f, 28);
                return;
            }
            CloseChat();
        }
    }

    private void OnDisable()
    {

    }

    private void OnPopupSendClick()
    {
        CloseChatAndSendMessage();
    }

    private void OnPopupUpgradeClick()
    {
        // The upgrade event is dispatched and the static flag is set before the chat is closed.
        EventDispatcher.Instance.Dispatch("OnFriendPlusUpgradeClick", 0.25f);
        showingUpgradeToFriendsPlus = true;
        CloseChat();
    }

    private void OnPopupCloseClick()
    {
        CloseChat();
    }

    public void PopulateContentChatPage(LobbyStoryData selfCharacter, LobbyStoryData characterData)
    {
        currentCharacter = characterData;

        bool isFollowing = selfCharacter.Favorites.ContainsActiveEntry(characterData);
        isFavoriteFriendImage.SetActive(isFollowing);
        matchText.SetText(characterData.MatchPercent.ToString() ?? "", true);
        string name;
        // An empty nickname becomes a localized short title wrapped in angle brackets. The same
        // name string is then passed to every bubble.
        if (characterData.Nickname.Length == 0)
            name = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
        else
            name = characterData.Nickname;
        nameText.SetText(name, true);
        profileImage.sprite = AssetsManager.Instance2.profileDataAsset.GetProfileSprite(characterData.GetTitleText());
        // The level is shown plus one, so a stored 0 reads as level 1.
        int level = characterData.Level + 1;
        levelText.text = LocalizationManager2.Instance.GetLocalizedText("profilenamelevellong") + " " + level;
        // Rebuilds immediately so the label's size matches its new text.
        LayoutRebuilder.ForceRebuildLayoutImmediate(levelText.GetComponent<RectTransform>());

        List<FetchOptions> messages = characterData.GetItemList();
        foreach (FetchOptions message in messages)
        {
            string text = message.Label;
            int type = message.Attempts;
            // Attempts selects the bubble type. A value of 1 uses the player prefab, and any other
            // value uses the friend prefab. The flag passed to SetContent follows the same rule:
            // true in the first branch and false in the second.
            if (type == 1)
            {
                GameObject chatItem = Instantiate(chatPlayerItem, contentChatTransform);
                ContentChatItem chatPageItem = chatItem.GetComponent<ContentChatItem>();
                chatPageItem.SetContent(characterData, name, text, type == 1, scrollRect);
            }
            else
            {
                GameObject chatItem = Instantiate(chatFriendItem, contentChatTransform);
                ContentChatItem chatPageItem = chatItem.GetComponent<ContentChatItem>();
                chatPageItem.SetContent(characterData, name, text, type == 1, scrollRect);
            }
        }

        if (messages.Count == 0)
        {
            noMessagesText.SetActive(true);
        }
        else
        {
            noMessagesText.SetActive(false);
        }

        // The layout is rebuilt before scrolling so the content height includes the new bubbles. A
        // normalized position of 0 then lands at the bottom, on the last message.
        LayoutRebuilder.ForceRebuildLayoutImmediate(contentChatTransform.GetComponent<RectTransform>());

        chatScrollView.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Sends nothing itself; it only runs whatever listeners the send button has.
    /// </summary>
    public void CloseChatAndSendMessage()
    {
        ((UnityEvent)sendButton.onClick).Invoke();
    }

    /// <summary>
    /// Closes only through the back button's listeners, so the chat closes only if those listeners
    /// do it.
    /// </summary>
    public void CloseChat()
    {
        ((UnityEvent)backButton.onClick).Invoke();
    }
}
