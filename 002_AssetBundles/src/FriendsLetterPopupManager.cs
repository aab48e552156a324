/*
 * Drives a letter popup: each Show, Reset, Hide or Reveal method stores the event name to send
 * later, passes three values to AnimatedPopupManager.SetAnimationProperties, turns the popup
 * object on or off, and picks which of the closed and open letter images are visible. The methods
 * that also take a message, a button label and two profiles start a coroutine that fills and
 * reveals the message box, then the button. Proceeding dispatches the stored name through
 * EventDispatcher, clears it and hides the popup. The confirm and download paths dispatch with
 * their own numeric argument, store a fixed name and close instead. OnEnable and OnDisable
 * subscribe and unsubscribe the back-button handler and reset the message box, button and sprite.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FriendsLetterPopupManager : MonoBehaviour
{
    /// <summary>
    /// Event name sent when the player proceeds. Every Show, Reset, Hide and Reveal method
    /// overwrites it, so only the most recent call's value is sent. OnProceedClick resets it to
    /// empty after sending, so a second proceed with no new Show call dispatches an empty name.
    /// </summary>
    private string currentNext = ""; // To store the next popup's name after animation

    /// <summary>
    /// Every hide and close path goes through this reference. If it is left unassigned, Hide and
    /// the Close helpers throw a NullReferenceException.
    /// </summary>
    public AnimatedPopupManager animatedPopupManager; // Assign your AnimatedPopupManager here in the Inspector

    /// <summary>
    /// The same constant is used to subscribe in OnEnable and to unsubscribe in OnDisable, so the
    /// handler registered and the one removed always match.
    /// </summary>
    public const string onSystemBackButton = "OnSystemBackButton";
    public Image friendImage;
    public TextMeshProUGUI friendTitleText;
  /// <summary>
  /// Turned on or off only in UpdateFriendAccountProfile, depending on whether ours profile counts
  /// theirs as a friend.
  /// </summary>
  public GameObject heartImage;
    public TextMeshProUGUI matchNumberText;
    public TextMeshProUGUI buttonText;
    public GameObject messageContainer;
    public TextMeshProUGUI messageText;
    public GameObject buttonObject;
    /// <summary>
    /// Each Show, Reset, Hide and Reveal method sets both letter images explicitly, so no
    /// visibility carries over from an earlier call. Depending on the method and direction, both,
    /// one or neither image can end up visible.
    /// </summary>
    public GameObject closedLetter;
    public GameObject openLetter;
    void Awake()
    {
    }

    public void Hide()
    {
        animatedPopupManager.Hide();
    }
 /// <summary>
 /// Runs through Hide rather than OnProceedClick, so pressing back closes the popup without
 /// dispatching currentNext.
 /// </summary>
 public void OnSystemBackButton()
    {
        Hide();
    }
    /// <summary>
    /// With _isRightDirection true only the closed letter shows; with false only the open letter
    /// shows. The texts appear later, through UpdateTexts.
    /// </summary>
    public void ShowLetterReceivedAnimation(bool _isRightDirection, string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, -1, false);
        // Activating the object runs OnEnable, which hides the message container and the button.
        // Only the coroutine started below reveals them again. The object must be active before
        // StartCoroutine, because Unity refuses to start a coroutine on an inactive GameObject.
        gameObject.SetActive(true);
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        StartCoroutine(UpdateTexts(message, button, oursProfile, theirsProfile));
    }
    /// <summary>
    /// Like ShowLetterReceivedAnimation, but with a different first and third animation value. Here
    /// a right direction shows both letter images, and a left direction shows only the closed one.
    /// </summary>
    public void ShowSentLetterAnimation(bool _isRightDirection, string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, -1, true);
        gameObject.SetActive(true);
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
        StartCoroutine(UpdateTexts(message, button, oursProfile, theirsProfile));
    }

    /// <summary>
    /// Leaves the popup inactive with only the open letter showing, whichever direction is passed.
    /// It fills no texts, and deactivation runs OnDisable, which clears the message box, button and
    /// sprite.
    /// </summary>
    public void ResetLetterPositionHidden(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, 1, true);
        gameObject.SetActive(false);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Matches ResetLetterPositionHidden step for step, including the animation values and the
    /// letter images.
    /// </summary>
    public void ResetLetterPositionOnce(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, 1, true);
        gameObject.SetActive(false);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates the popup with a different second animation value from the Reset methods. The
    /// open letter shows for both directions.
    /// </summary>
    public void HideLetterCentered(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, 0, true);
        gameObject.SetActive(false);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates the popup. A right direction leaves only the open letter; a left direction
    /// leaves both letter images on for the next activation.
    /// </summary>
    public void RevealLetterTop(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 1, true);
        gameObject.SetActive(false);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Deactivates the popup. A right direction leaves both letter images on; a left direction
    /// leaves neither.
    /// </summary>
    public void HideLetterInstantly(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 0, true);
        gameObject.SetActive(false);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Activates the popup without starting a text coroutine. The message box and button stay
    /// hidden, as OnEnable left them, so only the letter image is shown.
    /// </summary>
    public void ShowLetterAppearAnimation(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 1, false);

        gameObject.SetActive(true);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
    }

    public void ShowLetterFromCenter(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 0, false);

        gameObject.SetActive(true);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
    }

    public void ShowLetterCenteredPartial(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 0, false);

        gameObject.SetActive(true);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike the other activating methods without a message, this one passes 0 as its first
    /// animation value. A right direction leaves neither letter image visible.
    /// </summary>
    public void ShowLetterLeftPartial(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, 1, false);

        gameObject.SetActive(true);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
    }

    public void ShowLetterRightOpen(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 1, false);

        gameObject.SetActive(true);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Behaves exactly like proceeding: it dispatches currentNext, clears it and hides.
    /// </summary>
    public void ShowLetterDisappearAnimation()
    {
        OnProceedClick();
    }
    public void ShowLetterPanelFast(bool _isRightDirection, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, 1, true);

        gameObject.SetActive(true);

        // switching image to the correct one:
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the texts through UpdateTextsWithoutDelay, which skips the one-second wait and still
    /// holds the button back for two seconds. A right direction hides both letter images.
    /// </summary>
    public void ShowDelayedLetterReply(bool _isRightDirection, string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(1, -1, true);

        gameObject.SetActive(true);
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
        StartCoroutine(UpdateTextsWithoutDelay(message, button, oursProfile, theirsProfile));

    }
    public void ReplayLetterAnimation(bool _isRightDirection, string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, -1, false);

        gameObject.SetActive(true);
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        else
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(true);
        }
        StartCoroutine(UpdateTexts(message, button, oursProfile, theirsProfile));

    }
    public void ReplyLetterPanelAnimation(bool _isRightDirection, string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile, string _next)
    {
        currentNext = _next;
        animatedPopupManager.SetAnimationProperties(0, -1, false);

        gameObject.SetActive(true);
        if (_isRightDirection)
        {
            closedLetter.gameObject.SetActive(false);
            openLetter.gameObject.SetActive(false);
        }
        else
        {
            closedLetter.gameObject.SetActive(true);
            openLetter.gameObject.SetActive(false);
        }
        StartCoroutine(UpdateTexts(message, button, oursProfile, theirsProfile));

    }

    /// <summary>
    /// Timeline after the call: at 1 s the message container appears, filled with the message and
    /// profile; at 3 s the button appears with its label. Deactivating the object stops this
    /// coroutine, and OnDisable hides both again. Two calls made within three seconds run side by
    /// side, so the later call's texts replace the earlier ones as each step is reached.
    /// </summary>
    IEnumerator UpdateTexts(string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile)
    {
        yield return new WaitForSeconds(1.0f);
        messageContainer.SetActive(true);
        UpdateFriendAccountMessageBox(message, button, oursProfile, theirsProfile);
        yield return new WaitForSeconds(2.0f);
        buttonObject.gameObject.SetActive(true);
        buttonText.text = button;
        buttonText.SetText(button, true);
    }
    /// <summary>
    /// Same as UpdateTexts without the first wait. The message shows at once and the button at 2 s.
    /// </summary>
    IEnumerator UpdateTextsWithoutDelay(string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile)
    {
        messageContainer.SetActive(true);
        UpdateFriendAccountMessageBox(message, button, oursProfile, theirsProfile);
        yield return new WaitForSeconds(2.0f);
        buttonObject.gameObject.SetActive(true);
        buttonText.text = button;
        buttonText.SetText(button, true);
    }
    /// <summary>
    /// The button parameter goes unused here; the button label is written only by the coroutines.
    /// </summary>
    private void UpdateFriendAccountMessageBox(string message, string button, LobbyStoryData oursProfile, LobbyStoryData theirsProfile)
    {
        UpdateFriendAccountProfile(oursProfile, theirsProfile);
        messageText.text = message;
        messageText.SetText(message, true);
    }
    /// <summary>
    /// When theirsProfile is null, nothing here changes, and the name, match and heart keep
    /// whatever they showed last. When oursProfile is null the heart is hidden, because friendship
    /// can only be checked from ours side.
    /// </summary>
    private void UpdateFriendAccountProfile(LobbyStoryData oursProfile, LobbyStoryData theirsProfile)
    {
        if (theirsProfile != null)
        {
            // The sprite is looked up by theirs profile's title text through the
            // AssetsManager.Instance2 profile data asset.
            friendImage.sprite = AssetsManager.Instance2.profileDataAsset.GetProfileSprite(theirsProfile.GetTitleText());

            string theirName = "";
            // An empty nickname falls back to the localized "profilenametitleshort" text wrapped
            // in angle brackets. For example, if that text were Guest, the label would read
            // <Guest>.
            if (theirsProfile.Nickname.Length == 0)
            {
                theirName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else
            {
                theirName = theirsProfile.Nickname;
            }


            friendTitleText.SetText(theirName, true);
            friendTitleText.text = theirName;

            if (oursProfile != null)
            {
                if (oursProfile.Favorites.ContainsActiveEntry(theirsProfile))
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


            // The match value is written in its ToString form, and no percent sign is added here.
            matchNumberText.SetText(theirsProfile.MatchPercent.ToString() ?? "", true);
            matchNumberText.text = theirsProfile.MatchPercent.ToString() ?? "";
        }
    }
    /// <summary>
    /// Dispatches the stored name with 0f as the second argument, clears it so the same event is
    /// not sent twice, then hides through Hide.
    /// </summary>
    public void OnProceedClick()
    {
        EventDispatcher.Instance.Dispatch(currentNext, 0f);
        currentNext = "";
        Hide();
    }

    /// <summary>
    /// Hands the current name to TriggerOrQueueD with 613f, then stores a fixed event name in its
    /// place. It closes through Close, not Hide.
    /// </summary>
    public void ConfirmLetterEvent()
    {
        EventDispatcher.Instance.TriggerOrQueueD(currentNext, 613f);
        currentNext = "OnChoiceExtendedPanelSlideShownComplete";
        CloseAnimatedPopup();
    }
    public void OnConfirmClicked()
    {
        ConfirmLetterEvent();

    }
    public void OnConfirmTapped()
    {
        ConfirmLetterEvent();
    }

    /// <summary>
    /// Dispatches the current name with 1514f, stores a fixed string as the next name, and closes
    /// through Close.
    /// </summary>
    public void StartDownloadAndClose()
    {
        EventDispatcher.Instance.Dispatch(currentNext, 1514f);
        currentNext = "Starting non-parallel download:";
        CloseAnimatedDialog();
    }
    public void OnDownloadClicked()
    {
        StartDownloadAndClose();
    }
    public void OnDownloadTapped()
    {
        StartDownloadAndClose();
    }
    public void OnDownloadPressed()
    {
        StartDownloadAndClose();
    }

    public void OnProceedClicked()
    {
        OnProceedClick();
    }

    /// <summary>
    /// None of the close handlers dispatch currentNext. Its value stays in place until the next
    /// Show call or proceed.
    /// </summary>
    public void OnCloseClicked()
    {
        CloseAnimatedPopup();

    }
    public void OnCloseTapped()
    {
        CloseAnimatedPopup();
    }
    public void OnCloseRequested()
    {
        CloseAnimatedPopup();
    }
    public void OnLetterCloseClicked()
    {
        CloseAnimatedPopup();
    }

    public void OnDismissClicked()
    {
        CloseAnimatedDialog();
    }
    public void OnDismissTapped()
    {
        CloseAnimatedDialog();
    }
    public void OnDialogCloseClicked()
    {
        CloseAnimatedDialog();
    }

    /// <summary>
    /// Goes through CloseAnimatedPanel, which ends in the same Close call as the popup and dialog
    /// helpers.
    /// </summary>
    public void OnPanelCloseRequested()
    {
        CloseAnimatedPanel();
    }
    public void OnPanelCloseClicked()
    {
        CloseAnimatedPanel();
    }

    /// <summary>
    /// Uses Hide rather than Close, the same path as the back button.
    /// </summary>
    public void OnHideRequested()
    {
        HidePopup();
    }
    /// <summary>
    /// OnDisable checks this flag and returns early. During shutdown it therefore neither resets
    /// the UI nor calls EventDispatcher.
    /// </summary>
    void OnApplicationQuit()
    {
        AppManager.isQuitting = true;
    }
    /// <summary>
    /// Runs on every activation, so each showing starts with the message and button hidden until a
    /// coroutine reveals them. Each subscription here is paired with the unsubscribe in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        EventDispatcher.Instance.Subscribe(onSystemBackButton, OnSystemBackButton);
        messageContainer.SetActive(false);
        buttonObject.SetActive(false);

    }
    /// <summary>
    /// Skipped entirely while the app is quitting, so the back-button handler is then left
    /// subscribed. Otherwise it hides the message and button and drops the sprite reference.
    /// </summary>
    private void OnDisable()
    {
        if (AppManager.isQuitting)
        {
            return;
        }
        messageContainer.SetActive(false);

        buttonObject.SetActive(false);
        friendImage.sprite = null;
        EventDispatcher.Instance.UnsubscribeC(onSystemBackButton, OnSystemBackButton);
    }

    /// <summary>
    /// ClearFriendImage, ResetFriendImage and EraseFriendImage all do the same thing: they only
    /// drop the sprite reference.
    /// </summary>
    public void ClearFriendImage()
    {
        friendImage.sprite = null;
    }
    public void ResetFriendImage()
    {
        friendImage.sprite = null;
    }
    public void EraseFriendImage()
    {
        friendImage.sprite = null;
    }
    /// <summary>
    /// Clears the sprite even during quitting, unlike OnDisable, which returns early then.
    /// </summary>
    public void OnDestroy()
	{
        friendImage.sprite = null;

    }

    //-------------------------------------

    public void HidePopup()
    {
        animatedPopupManager.Hide();
    }

    public void HideAnimatedPopup()
    {
        animatedPopupManager.Hide();
    }

    /// <summary>
    /// CloseAnimatedPopup, CloseAnimatedDialog and CloseAnimatedPanel all call the same Hide
    /// method.
    /// </summary>
    public void CloseAnimatedPopup()
    {
        animatedPopupManager.Hide();
    }

    public void CloseAnimatedDialog()
    {
        animatedPopupManager.Hide();
    }

    public void CloseAnimatedPanel()
    {
        animatedPopupManager.Hide();
    }
}
