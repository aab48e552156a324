/*
 * Drives one sketch card in a list. Initialize loads the sketch's frames into an
 * ImageFrameAnimation on the card image, then SetHomeProperties or SetEditorProperties sets the
 * title and which buttons are shown. Each button handler either dispatches a named event through
 * EventDispatcher with this card's thumbnail id, or opens a popup whose positive button does so.
 * Listeners tell cards apart by that id, so Initialize must run before any click. Publishing first
 * checks the balance of a currency picked by Account.Instance2.SyncAttempts against GameBalance's
 * GetSkpc value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

public class SketchThumbnail : MonoBehaviour
{
    /// <summary>
    /// Event names dispatched by the click handlers below; each dispatch carries _thumbnailId as
    /// its payload.
    /// </summary>
    public const string onSketchThumbnailPlay = "OnSketchThumbnailPlay";
    public const string onSketchThumbnailDuplicatePositive = "OnSketchThumbnailDuplicatePositive";
    public const string onSketchThumbnailDeletePositive = "OnSketchThumbnailDeletePositive";
    public const string onSketchThumbnailEditTitle = "OnSketchThumbnailEditTitle";
    public const string onSketchThumbnailPublish = "OnSketchThumbnailPublish";

    public static readonly string tplCode = "1NUzwLRCvOn8UZcfnRd0tsu5y9KSXx83pGqi+OTDxdi8LxzRw0LGkua10p5+uCbbDlRvW";

    public TextMeshProUGUI commonTitleText;
    public GameObject homePlayButton;
    public GameObject homeLockButton;
    public GameObject homeDuplicateButton;
    public GameObject editorEditButton;
    public GameObject editorDeleteButton;
    public GameObject editorResetButton;
    public GameObject editorPlayButton;
    public GameObject editorPublishButton;
    public Image sketchThumbnail;

    private SketchesPageId _pageId;
    /// <summary>
    /// Holds the sketchId given to Initialize; GetSketchId returns it and the duplicate check
    /// passes it to SketchStore.
    /// </summary>
    private int _season;
    /// <summary>
    /// Five random alphanumeric characters, made afresh on every Initialize call, so
    /// re-initializing a card changes the id that listeners receive.
    /// </summary>
    private string _thumbnailId;
    private ImageFrameAnimation _frameAnimation;
    /// <summary>
    /// Set only by SetEditorProperties, so it stays null on cards set up through SetHomeProperties.
    /// </summary>
    private AnthologySave2 _userGeneratedSketch;

    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
    }

    public void Initialize(int sketchId, SketchesPageId pageId, bool isUnlocked)
    {
        _thumbnailId = GameUtils.GenerateRandomAlphanumeric(5);
        _season = sketchId;
        _pageId = pageId;

        // The frame lists and the frame interval used below come from this asset.
        AssetSketchThumbnail assetSketchThumbnail = AssetLookup.FindSketchThumbnailForId(sketchId);

        // An existing ImageFrameAnimation on the image is reused, so calling Initialize again does
        // not add a second component.
        _frameAnimation = sketchThumbnail.GetComponent<ImageFrameAnimation>();

        if(_frameAnimation == null)
        {
            _frameAnimation = sketchThumbnail.gameObject.AddComponent<ImageFrameAnimation>();
        }
        else
        {
            // Re-enables a component that may have been disabled while the card was in an earlier
            // state.
            _frameAnimation.enabled = true;
        }

        // Unlocked sketches animate their color frames and locked ones their grayscale frames.
        if (isUnlocked)
        {
            _frameAnimation.framesSD = assetSketchThumbnail.framesColor.ToArray();
        }
        else
        {
            _frameAnimation.framesSD = assetSketchThumbnail.framesGrayscale.ToArray();
        }

        _frameAnimation.frameChangeInterval = assetSketchThumbnail.frameChangeInterval;
    }

    public void OnEditorResetClick()
    {
    }

    public void OnEditorPublishClick()
    {
        // Replaces the XXX, YYY and ZZZ placeholders with the current gem, coin and token
        // balances, each followed by its emoji; with 12 gems, XXX becomes "12", the gem emoji and
        // a space.
        string body = LocalizationManager2.Instance.GetLocalizedText("skpublishsure");
        body = body.Replace("XXX", Account.Instance2.Gems.Value().ToString() + AppConfig.Asset2EmojiIndex109 + " ");
        body = body.Replace("YYY", Account.Instance2.Coins.Value().ToString() + AppConfig.Asset2EmojiIndex77 + " ");
        body = body.Replace("ZZZ", Account.Instance2.Tokens.Value().ToString() + AppConfig.Asset2EmojiIndex69);

        string points = LocalizationManager2.Instance.GetLocalizedText("");

        // The cost line uses the same SyncAttempts-to-currency mapping as
        // PublishNonPremiumConfirm: 0 is gems, 1 coins, 2 tokens. Any other value leaves the
        // localized text without a replacement.
        if (Account.Instance2.SyncAttempts == 0)
        {
            points = points.Replace("XXX", GameBalance.Instance.GetSkpc().ToString() + AppConfig.Asset2EmojiIndex109);
        }
        else if (Account.Instance2.SyncAttempts == 1)
        {
            points = points.Replace("XXX", GameBalance.Instance.GetSkpc().ToString() + AppConfig.Asset2EmojiIndex77);
        }
        else if (Account.Instance2.SyncAttempts == 2)
        {
            points = points.Replace("XXX", GameBalance.Instance.GetSkpc().ToString() + AppConfig.Asset2EmojiIndex69);
        }

        // Confirm runs PublishNonPremiumConfirm; cancel runs PublishCancel, which does nothing.
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
            LocalizationManager2.Instance.GetLocalizedText("areyousure"),
            body,
            points,
            new UnityAction(PublishNonPremiumConfirm),
            new UnityAction(PublishCancel),
            UiScreenId.popupQuitConfirm,
            0f,
            28
        );
    }

    private void PublishNonPremiumConfirm()
    {
        // Passes when the selected currency's balance is at least GetSkpc(). With a cost of 50 and
        // SyncAttempts 0, exactly 50 gems passes and 49 does not. SyncAttempts outside 0 to 2
        // never passes.
        bool freeUse = false;

        if (Account.Instance2.SyncAttempts == 0)
        {
            if (Account.Instance2.Gems.Value() >= GameBalance.Instance.GetSkpc())
            {
                freeUse = true;
            }
        }
        else if (Account.Instance2.SyncAttempts == 1)
        {
            if (Account.Instance2.Coins.Value() >= GameBalance.Instance.GetSkpc())
            {
                freeUse = true;
            }
        }
        else if (Account.Instance2.SyncAttempts == 2 && Account.Instance2.Tokens.Value() >= GameBalance.Instance.GetSkpc())
        {
            freeUse = true;
        }

        if (freeUse)
        {
            // No currency is deducted here; this only dispatches the publish event for a listener
            // to act on.
            EventDispatcher.Instance.Dispatch(onSketchThumbnailPublish, _thumbnailId);
            return;
        }
        else
        {
            // Shown when the balance is too low or SyncAttempts has no mapped currency.
            CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText("importanttitle"),
                LocalizationManager2.Instance.GetLocalizedText(""),
                LocalizationManager2.Instance.GetLocalizedText("ok"),
                UiScreenId.popupEnergyHint,
                0f,
                28
            );
        }
    }

    private void PublishCancel()
    {
    }

    public void OnHomePlayClick()
    {
        EventDispatcher.Instance.Dispatch(onSketchThumbnailPlay, _thumbnailId);
    }

    public void OnHomeDuplicateClick()
    {
        // If SketchStore already reports an entry for this sketch id, only a notice popup is shown
        // and no confirmation is offered.
        if (SketchStore.Instance.HasSketchIdAnyFromZero(_season))
        {
            CommonUserInterface.Instance.ShowGenericPopup(
                LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
                LocalizationManager2.Instance.GetLocalizedText("skduplicatecant0"),
                LocalizationManager2.Instance.GetLocalizedText("ok"),
                UiScreenId.popupEnergyHint,
                0f,
                28
            );
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
                LocalizationManager2.Instance.GetLocalizedText("areyousure"),
                LocalizationManager2.Instance.GetLocalizedText("skduplicatesure"),
                LocalizationManager2.Instance.GetLocalizedText("yes"),
                LocalizationManager2.Instance.GetLocalizedText("no"),
                new UnityAction(OnHomeDuplicateClickYes),
                new UnityAction(OnHomeDuplicateClickNo),
                UiScreenId.popupQuitConfirm,
                0f,
                28
            );
        }
    }

    private void OnHomeDuplicateClickYes()
    {
        // The duplicate event fires only after the player confirms with yes.
        EventDispatcher.Instance.Dispatch(onSketchThumbnailDuplicatePositive, _thumbnailId);
    }

    private void OnHomeDuplicateClickNo()
    {
    }

    public void OnHomeLockClick()
    {
        // The lock button only explains that the sketch is locked; it dispatches nothing.
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"),
            LocalizationManager2.Instance.GetLocalizedText(""),
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupEnergyHint,
            0f,
            28
        );
    }

    public void OnEditorDeleteClick()
    {
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(
            LocalizationManager2.Instance.GetLocalizedText("areyousure"),
            LocalizationManager2.Instance.GetLocalizedText("skdeletesure"),
            LocalizationManager2.Instance.GetLocalizedText("yes"),
            LocalizationManager2.Instance.GetLocalizedText("no"),
            new UnityAction(OnEditorDeleteClickYes),
            new UnityAction(OnEditorDeleteClickNo),
            UiScreenId.popupQuitConfirm,
            0f,
            28
        );
    }

    private void OnEditorDeleteClickYes()
    {
        // Deletion is left to whichever listener handles the delete event, and only after the
        // player confirms with yes.
        EventDispatcher.Instance.Dispatch(onSketchThumbnailDeletePositive, _thumbnailId);
    }

    private void OnEditorDeleteClickNo()
    {
    }

    public void OnEditorEditClick()
    {
        // Dispatches without a popup, so a listener receives the id at once when title editing
        // starts.
        EventDispatcher.Instance.Dispatch(onSketchThumbnailEditTitle, _thumbnailId);
    }

    public void OnEditorPlayClick()
    {
    }

    public int GetSketchId()
    {
        return _season;
    }

    public string GetThumbnailId()
    {
        return _thumbnailId;
    }

    public AnthologySave2 GetUserGeneratedSketch()
    {
        return _userGeneratedSketch;
    }

    public void SetTitle(string title)
    {
        // Sets the text property and then calls SetText with the same string and true as its
        // second argument.
        commonTitleText.text = title;
        commonTitleText.SetText(title, true);
    }

    /// <summary>
    /// Turns on all five editor buttons but leaves the home buttons untouched, so their state
    /// depends on how the card was built.
    /// </summary>
    public void SetEditorProperties(string title, AnthologySave2 userGeneratedSketch)
    {
        SetTitle(title);
        _userGeneratedSketch = userGeneratedSketch;
        editorDeleteButton.gameObject.SetActive(true);
        editorEditButton.gameObject.SetActive(true);
        editorPlayButton.gameObject.SetActive(true);
        editorResetButton.gameObject.SetActive(true);
        editorPublishButton.gameObject.SetActive(true);
    }

    public void SetHomeProperties(string title, bool isUnlocked)
    {
        SetTitle(title);

        // Play and Duplicate are shown together only when the sketch is unlocked, and the lock
        // button only when it is not, so exactly one of the two groups is visible.
        if (isUnlocked)
        {
            homePlayButton.gameObject.SetActive(true);
            homeDuplicateButton.gameObject.SetActive(true);
            homeLockButton.gameObject.SetActive(false);
        }
        else
        {
            homePlayButton.gameObject.SetActive(false);
            homeDuplicateButton.gameObject.SetActive(false);
            homeLockButton.gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        // Clears the image's sprite and removes the animation component, whether Initialize added
        // it or found it already on the image.
        sketchThumbnail.sprite = null;
        if (_frameAnimation != null)
        {
            Destroy(_frameAnimation);
        }
    }
}
