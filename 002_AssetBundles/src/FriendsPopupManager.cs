/*
 * Drives a popup that shows one friend's profile with a chosen set of action buttons. Show
 * activates the object, hides every button, turns on the ones whose flags are true, and fills in
 * the image, name, favourite heart, match percent, badge icon and level from the friend's data.
 * Each action handler sends a named event with a 0 payload through EventDispatcher, then closes
 * the popup through AnimatedPopupManager. While the popup is enabled it listens for the system
 * back-button event, so pressing back closes it.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FriendsPopupManager : MonoBehaviour
{
    /// <summary>
    /// Hide passes the close to this manager, so every close path, back button included, goes
    /// through it.
    /// </summary>
    public AnimatedPopupManager animatedPopupManager;

    [Header("EVENTS")]
    public const string onSystemBackButton = "OnSystemBackButton";

    [Header("BUTTONS")]
    public Button buttonAccept;
    public Button buttonReject;
    public Button buttonSendPrem;
    public Button buttonSendSimple;
    public Button buttonSendMessage;
    public Button buttonAddToFav;
    public Button buttonRemoveFromFav;
    public Button buttonFriendMatch;
    public Button buttonDeleteFriend;

    [Header("GAMEOBJECTS")]
    public Image friendImage;
    public TextMeshProUGUI friendTitleText;
    public GameObject heartImage;
    public TextMeshProUGUI matchNumberText;
    public TextMeshProUGUI matchNumberText2;
    public GameObject levelIcon;
    public GameObject levelHallOfFameIcon;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI simpleGiftButtonText;
    public GameObject playerContainer;

    /// <summary>
    /// These are the event names the click handlers send. OnSendMessage sends the message-history
    /// name.
    /// </summary>
    public const string onFriendsPopupManagerAcceptClick = "OnFriendsPopupManagerAcceptClick";
    public const string onFriendsPopupManagerRejectClick = "OnFriendsPopupManagerRejectClick";
    public const string onFriendsPopupSendPremClick = "OnFriendsPopupSendPremClick";
    public const string onFriendsPopupSendSimpleClick = "OnFriendsPopupSendSimpleClick";
    public const string onFriendsPopupSendMessageClick = "OnFriendsPopupSendMessageClick";
    public const string onFriendsPopupAddToFavClick = "OnFriendsPopupAddToFavClick";
    public const string onFriendsPopupRemovFromFavClick = "OnFriendsPopupRemovFromFavClick";
    public const string onFriendsPopupFriendMatchClick = "OnFriendsPopupFriendMatchClick";
    public const string onFriendsPopupDeleteClick = "OnFriendsPopupDeleteClick";
    public const string onFriendsPopupOpenMessageHistory = "onFriendsPopupOpenMessageHistory";


    public void OnSystemBackButton()
    {
        Hide();
    }

    public void OnSendSimple()
    {
        // Every action handler below follows the same steps: send the event with a 0f payload,
        // then hide.
        EventDispatcher.Instance.Dispatch(onFriendsPopupSendSimpleClick, 0f);
        Hide();
    }

    public void Hide()
    {
        animatedPopupManager.Hide();
    }

    public void OnRemoveFromFav()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupRemovFromFavClick, 0f);
        Hide();
    }

    private void OnEnable()
    {
        // Clears any buttons left on from the last Show. Show also clears them, because
        // SetActive(true) runs OnEnable only when the object was inactive.
        HideAllButtons();
        EventDispatcher.Instance.Subscribe(onSystemBackButton, new UnityEngine.Events.UnityAction(OnSystemBackButton));
        // Shown here and hidden again in OnDisable, so the container's visibility follows the
        // popup's.
        playerContainer.SetActive(true);
    }

    private void OnDisable()
    {
        // On quit, Unity calls OnApplicationQuit before OnDisable, so the flag is already set and
        // all of the teardown below is skipped.
        if (AppManager.isQuitting)
        {
            return;
        }

        playerContainer.SetActive(false);
        // Drops the sprite reference when the popup closes. After this the image stays empty until
        // Show gets a non-null friendProfile.
        friendImage.sprite = null;
        EventDispatcher.Instance.UnsubscribeC(onSystemBackButton, new UnityEngine.Events.UnityAction(OnSystemBackButton));
    }

    public void OnDestroy()
    {
        // Clears the sprite on destroy as well, because OnDisable skips that step while the app is
        // quitting.
        friendImage.sprite = null;
    }

    private void OnApplicationQuit()
    {
        // Sets the shared static flag that OnDisable checks here and that other code may also
        // read.
        AppManager.isQuitting = true;
    }

    /// <summary>
    /// Each bool shows exactly one button. player is used only to decide the heart. If
    /// friendProfile is null, only the buttons change and the profile widgets keep what they showed
    /// last.
    /// </summary>
    public void Show(LobbyStoryData player, LobbyStoryData friendProfile, bool acceptable, bool rejectable, bool premiumSendable, bool simpleSendable, bool favAdable, bool favDeleteable, bool matchable, bool friendDeleteable, bool messageable)
    {
        gameObject.SetActive(true);
        HideAllButtons();

        if (acceptable)
        {
            buttonAccept.gameObject.SetActive(true);
        }

        if (rejectable)
        {
            buttonReject.gameObject.SetActive(true);
        }

        if (premiumSendable)
        {
            buttonSendPrem.gameObject.SetActive(true);
        }

        if (messageable)
        {
            buttonSendMessage.gameObject.SetActive(true);
        }

        if (simpleSendable)
        {
            buttonSendSimple.gameObject.SetActive(true);
            // The SetText call below replaces this assignment. The label ends as the localized
            // text with "XXX" swapped for the shipping amount, which depends on OwnsGamePass,
            // followed by the emoji string.
            simpleGiftButtonText.text = LocalizationManager2.Instance.GetLocalizedText("loading time seconds msg empty:err={0}").Replace("XXX", GameBalance.Instance.GetShippingAmount(Account.Instance2.OwnsGamePass()).ToString() + AppConfig.Asset2EmojiIndex108);
            simpleGiftButtonText.SetText(LocalizationManager2.Instance.GetLocalizedText("<token").Replace("XXX", GameBalance.Instance.GetShippingAmount(Account.Instance2.OwnsGamePass()).ToString()) + AppConfig.Asset2EmojiIndex108, true);
        }

        if (favAdable)
        {
            buttonAddToFav.gameObject.SetActive(true);
        }

        if (favDeleteable)
        {
            buttonRemoveFromFav.gameObject.SetActive(true);
        }

        if (matchable)
        {
            buttonFriendMatch.gameObject.SetActive(true);
        }

        if (friendDeleteable)
        {
            buttonDeleteFriend.gameObject.SetActive(true);
        }

        if (friendProfile != null)
        {
            friendImage.sprite = AssetsManager.Instance2.profileDataAsset.GetProfileSprite(friendProfile.GetTitleText());
            // The starting value is always replaced by one of the branches below.
            String friendUserName = "null";

            // Nickname must not be null, since its Length is read directly. An empty nickname
            // shows the localized short title inside angle brackets.
            if (friendProfile.Nickname.Length == 0)
            {
                friendUserName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else
            {
                friendUserName = friendProfile.Nickname;
            }

            // Both SetText and the text property are given the same value. The other labels below
            // follow the same pattern.
            friendTitleText.SetText(friendUserName, true);
            friendTitleText.text = friendUserName;

            if (player != null)
            {
                // The heart appears only when a player is given and their favorites hold an active
                // entry for this friend. In every other case it is hidden.
                if (player.Favorites.ContainsActiveEntry(friendProfile))
                {
                    heartImage.SetActive(true);
                }
                else
                {
                    heartImage.SetActive(false);
                }
            }
            else
            {
                heartImage.SetActive(false);
            }

            // Both match labels show the raw number, for example MatchPercent 87 shows "87".
            matchNumberText.SetText(friendProfile.MatchPercent.ToString(), true);
            matchNumberText.text = friendProfile.MatchPercent.ToString();
            matchNumberText2.SetText(friendProfile.MatchPercent.ToString(), true);
            matchNumberText2.text = friendProfile.MatchPercent.ToString();

            // Exactly one of the two level icons is active: the hall-of-fame icon for badge
            // holders, the plain level icon for everyone else.
            if (friendProfile.HasSocialBadge())
            {
                levelIcon.SetActive(false);
                levelHallOfFameIcon.SetActive(true);
            }
            else
            {
                levelIcon.SetActive(true);
                levelHallOfFameIcon.SetActive(false);
            }

            // The level is shown one higher than stored, for example Level 4 displays as the
            // localized level word plus " 5".
            int correctedLevel = friendProfile.Level + 1;

            levelText.text = LocalizationManager2.Instance.GetLocalizedText("profilenamelevellong") + " " + correctedLevel.ToString();
            levelText.SetText(LocalizationManager2.Instance.GetLocalizedText("profilenamelevellong") + " " + correctedLevel.ToString(), true);
        }
    }

    public void OnAcceptFriend()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupManagerAcceptClick, 0f);
        Hide();
    }

    void Awake()
    {
    }

    public void OnSendMessage()
    {
        // Sends the message-history event, not the send-message click name.
        EventDispatcher.Instance.Dispatch(onFriendsPopupOpenMessageHistory, 0f);
        Hide();
    }

    public void OnSendPrem()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupSendPremClick, 0f);
        Hide();
    }

    /// <summary>
    /// Turns off all nine buttons. OnEnable and Show both call this so that only the flagged
    /// buttons end up visible.
    /// </summary>
    private void HideAllButtons()
    {
        buttonAccept.gameObject.SetActive(false);
        buttonReject.gameObject.SetActive(false);
        buttonSendPrem.gameObject.SetActive(false);
        buttonSendSimple.gameObject.SetActive(false);
        buttonSendMessage.gameObject.SetActive(false);
        buttonAddToFav.gameObject.SetActive(false);
        buttonRemoveFromFav.gameObject.SetActive(false);
        buttonFriendMatch.gameObject.SetActive(false);
        buttonDeleteFriend.gameObject.SetActive(false);
    }

    public void OnRejectFriend()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupManagerRejectClick, 0f);
        Hide();
    }

    public void OnAddToFav()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupAddToFavClick, 0f);
        Hide();
    }

    public void OnDeleteFriend()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupDeleteClick, 0f);
        Hide();
    }

    public void OnShowMatch()
    {
        EventDispatcher.Instance.Dispatch(onFriendsPopupFriendMatchClick, 0f);
        Hide();
    }
}
