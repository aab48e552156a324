/*
 * Drives the focused story card for the anthology at currentAnthologyIndex. It writes the favorite
 * state to the account and may show a one-time popup. It wires the open and closed layouts by
 * subscribing handler methods to named dispatcher events and toggling the stats and genre objects,
 * and it removes those subscriptions again when purchase listeners are reset. The chapter snapshot
 * gallery is opened through a fade coroutine and closed either alone or together with the whole
 * focus via CloseFocus. RefreshFocusView keeps the free-play badge, timer tag and preview
 * thumbnail animation in line with currentPreview, while closeButton.interactable, IsClosing and
 * isFocusOpened are shared state that many handlers flip.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class FocusItem : MonoBehaviour
{
    /// <summary>
    /// Turns off the favorites animation and flag first, so the visuals change even when the
    /// account has no entry for this anthology. When an entry exists, it clears Favorite and, only
    /// while story flag 3 is unset, sets the reward counter to 5 and shows a one-button popup.
    /// </summary>
    public void DisableFavorite()
    {
        favoritesActiveAnim.SetActive(false);

        SetFavoritesActive(false);

        if (Account.Instance2.FindEntryById(currentAnthologyIndex) != null)
        {
            Account.Instance2.FindAnthologyEntry(currentAnthologyIndex).Favorite = 0;
            if (false == Account.Instance2.IsStoryFlagSet(3))
            {
                Account.Instance2.SetRewardCounter(5);
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(LocalizationManager2.Instance.GetLocalizedText("0"), LocalizationManager2.Instance.GetPlainFormattedText("sprite"), LocalizationManager2.GetInstance().TranslateKey("registered environments unusable"), UiScreenId.noConnection, 1866f, -77);
            }
        }
    }

    /// <summary>
    /// Shows the expired exclamation on the save-slots button when IsEpisodeLocked reports the
    /// focused anthology's entry as locked; any exception is logged and leaves the exclamation as
    /// it was.
    /// </summary>
    private void RefreshSaveSlotExpiry()
    {
        try
        {
            saveSlotsButtonExpiredExclamation.SetActive(IsEpisodeLocked(Account.Instance2.FindEntryById(currentAnthologyIndex)));
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Only raises a dispatcher event; the real handling belongs to whatever subscribed to that
    /// name.
    /// </summary>
    public void OnRewardOptionClick()
    {
        EventDispatcher.Instance.TriggerOrQueueD("OnRewardOptionProfileClick", 1934f);
    }

    /// <summary>
    /// Checking activeSelf first skips a redundant SetActive when the animation is already hidden.
    /// </summary>
    public void HideMiniLoadingAnimation()
    {
        if (miniLoadingAnimation.activeSelf)
        {
            miniLoadingAnimation.SetActive(false);
        }
    }

    /// <summary>
    /// The popup appears only while the episode-count tag is visible; the message appends both
    /// values' ToString forms, so 4 and 10 give "... 4/10".
    /// </summary>
    public void OnRelasedChaptersCountClick()
    {
        if (tagEpisodeCount.activeSelf)
        {
			CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("releasedchapterscount") + " " + EpisodeCount.ToString() + "/" + displayMode.ToString(), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupComingSoon, 0f, 28);
        }
    }

    /// <summary>
    /// Turns on the favorites animation first, then, only when the account holds the anthology
    /// entry, writes its Favorite field and, if unlock 3 is not set, sets the reward counter to 3
    /// and shows a generic popup.
    /// </summary>
    public void EnableFavorite()
    {
        favoritesActiveAnim.SetActive(true);

        SetFavoriteInactive(true);

        if (Account.Instance2.FindAnthologyEntry(currentAnthologyIndex) != null)
        {
            Account.Instance2.FindEntryById(currentAnthologyIndex).Favorite = 1;
            if (false == Account.Instance2.IsUnlocked(3))
            {
                Account.Instance2.SetRewardCounter(3);
                CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText(")"), LocalizationManager2.GetInstance().GetDecoratedText("NEWSAVE: Account.FromJSONObject(), persistent stories offloaded total components s->a:"), LocalizationManager2.Instance.GetDecoratedText("avts2"), UiScreenId.snapshotsPremiumUpsell, 1150f, 106);
            }
        }
    }

    /// <summary>
    /// Subscribes the open-layout handlers, each by event name, then shows the stats and genres and
    /// recomputes the top padding of the fade layout group.
    /// </summary>
    private void ApplyOpenedLayout()
    {
        EventDispatcher.Instance.Subscribe("ok", HideConnecting);
        EventDispatcher.Instance.Subscribe("\\n", ResumeSaveSync);
        EventDispatcher.Instance.Subscribe("hkfx-92", ShowEventPassPanel);
        EventDispatcher.Instance.Subscribe("af_subscribe", EnableCloseButton2);
        EventDispatcher.Instance.Subscribe("", OnCloseButtonDisabled);
        EventDispatcher.Instance.Subscribe("0", HandleCloseRequest);
        EventDispatcher.Instance.Subscribe("OnCutsceneViewLeft", OnSaveSlotsPromptClosed);
        EventDispatcher.Instance.Subscribe("OnStoryChoiceClick", CloseFocusAndReset);
        EventDispatcher.Instance.Subscribe("SceneAvatarManager.ProcessBackendGetAvatarCollectionsResponse(): entry is missing scope fields, skipping", OnChapterSnapshotsHidden);
        EventDispatcher.Instance.Subscribe("string_not_found", HandleRestartUpsellBack);
        statsParent.SetActive(true);
        // genresObject is optional; genresObjectSpace is assumed to exist whenever genresObject
        // does.
        if (null != genresObject)
        {
            genresObject.SetActive(true);
            genresObjectSpace.SetActive(true);
        }
        // The padding is the product cast to int, so any fraction is truncated, and it depends on
        // the screen ratio returned by PlatformChecks.ClampScreenYRatioB.
        focusFadeVerticalLayoutGroup.padding.top = (int)(756f * (1341f - PlatformChecks.ClampScreenYRatioB(427f, 1616f)));

        if (null != innerShadow)
        {
            innerShadow.GetComponent<Image>().color = new Color(1252f, 156f, 1902f, 1220f);
        }
    }

    /// <summary>
    /// Re-enables closing, lets the save slots item restore its state and syncs slots before the
    /// event fires and the card collapses, so listeners see the synced data.
    /// </summary>
    private void OnSaveSlotsOpened()
    {
        closeButton.interactable = true;
        saveSlotsItem.CloseFocus();
        SyncSaveSlotsOnClose();
        EventDispatcher.Instance.TriggerOrQueueD("avatarcollectionsentrytitle", 777f);
        CollapseItem();
    }

    /// <summary>
    /// Closes the gallery, dispatches onRestartChapterUpsellGetPassPositive, then tears down the
    /// whole focus through CloseFocus.
    /// </summary>
    private void OnChapterSnapshotsClosed()
    {
        closeButton.interactable = true;
        chapterSnapshotsItem.CloseFocus();
        EventDispatcher.Instance.Dispatch(onRestartChapterUpsellGetPassPositive, 0.1f);
        CloseFocus();
    }

    /// <summary>
    /// Stores the hint kind and swaps the tag icon only when both the icon and the sprite are
    /// non-null, so passing a null sprite keeps the previous icon; UpdateDisplay then redraws, and
    /// any exception is logged rather than thrown to the caller.
    /// </summary>
    public void SetItem(StoryHintKind hintKind, Sprite appriciationSprite)
    {
        try
        {
            hintState = hintKind;
            if (null != itemTagIcon && null != appriciationSprite)
            {
                itemTagIcon.sprite = appriciationSprite;
            }
            UpdateDisplay();
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// True only when the avatar icon failed and a lounge exists for the focused anthology.
    /// </summary>
    public bool AvatarButtonOffersLounge()
    {
        return avatarIconFailed && LoungeAvailableForFocusedAnthology();
    }

    private void OnConnectingHidden2()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
    }

    /// <summary>
    /// Closed-layout counterpart of ApplyOpenedLayout: it subscribes a different handler set, hides
    /// the stats and genres but keeps genresObjectSpace active, and uses its own padding and shadow
    /// values.
    /// </summary>
    private void ApplyClosedLayout()
    {
        EventDispatcher.Instance.Subscribe("PurchaseManagerXiaomi.OnProductsFetched(): parse error ", HideConnecting2);
        EventDispatcher.Instance.Subscribe("//", ResumeSaveSync);
        EventDispatcher.Instance.Subscribe(" ", OnGamePassGranted);
        EventDispatcher.Instance.Subscribe("consumeEnergy", EnableCloseButton3);
        EventDispatcher.Instance.Subscribe("0", DisableCloseButton3);
        EventDispatcher.Instance.Subscribe("", HandleCloseRequest);
        EventDispatcher.Instance.Subscribe("MORPH_DISSOLVE", ShowSuttaMessage);
        EventDispatcher.Instance.Subscribe("DISSOLVE_COMPLETE", OnChapterSnapshotsClosed);
        EventDispatcher.Instance.Subscribe("gpsasli", OnSnapshotsClosed);
        EventDispatcher.Instance.Subscribe("ok", ResetAndCloseFocus);
        statsParent.SetActive(false);
        if (null != genresObject)
        {
            genresObject.SetActive(false);
            genresObjectSpace.SetActive(true);
        }
        focusFadeVerticalLayoutGroup.padding.top = (int)(1392f * (1274f - PlatformChecks.ClampScreenYRatioB(1705f, 1640f)));

        if (null != innerShadow)
        {
            innerShadow.GetComponent<Image>().color = new Color(1361f, 367f, 769f, 85f);
        }
    }

    /// <summary>
    /// Forcing a canvas update first makes textInfo.characterCount reflect the current layout
    /// instead of a stale one. Example: with 120 characters of text of which 100 fit, the text is
    /// cut to 97 characters, trailing punctuation and spaces are stripped from index 96 downward,
    /// and "..." is appended, so the result never exceeds 100 characters.
    /// </summary>
    private void TruncateDescriptionWithEllipsis()
    {
        Canvas.ForceUpdateCanvases();
        try
        {
            if ((description.text.Length > 0) && (description.textInfo != null))
            {
                int numCharactersFit = description.textInfo.characterCount;
                string s = description.text;
                int numCharactersTotal = description.text.Length;
                string toAdd = "...";

                // Check if the text has been trucated which is if the characterCount is bigger than the number of the char we have to show
                if (numCharactersTotal > numCharactersFit)
                {
                    // Cut 3 more chars (I added three dots)
                    s = s.Remove(numCharactersFit - toAdd.Length);
                    // Remove the punctuation and spaces I think is annoying (dots at the end of a sentence)
                    for (int c = toAdd.Length + 1; numCharactersFit - c >= 0 && (Char.IsPunctuation(s[numCharactersFit - c]) || Char.IsWhiteSpace(s[numCharactersFit - c]));
                          s = s.Remove(numCharactersFit - c), c++)
                    {
                        // actual work done in the for loop syntax
                    }
                    // add "..."
                    s = s + toAdd;

                    // Then finally update everything
                    description.text = s;
                    // The text is assigned both through the property and through SetText with the
                    // same string.
                    description.SetText(s);
                }
            }
        }
        catch (System.Exception ex)
        {
            // A fit count below 3, or text that is all punctuation and whitespace, makes Remove or
            // the indexing throw; the exception is logged and the text keeps whatever value it had
            // reached.
            GameUtils.LogException3(ex);
        }
    }

    private void DisableCloseButton3()
    {
        closeButton.interactable = false;
    }

    /// <summary>
    /// True when the avatar icon did not fail or a lounge is available; for example, a failed icon
    /// with no lounge gives false.
    /// </summary>
    public bool IsLoungeBlocked()
    {
        return !avatarIconFailed || LoungeAvailableForFocusedAnthology();
    }

    /// <summary>
    /// Toggles the free-play badge by whether the live-event bonus story can resume for the
    /// preview's first story index, and calls SetActive only when the state actually changes.
    /// </summary>
    private void RefreshFocusView()
    {
        if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, AssetLookup.GetFirstStoryIndex(CurrentPreviewIndex), -1))
        {
            if (null != freePlayModeObj && !freePlayModeObj.gameObject.activeSelf)
            {
                freePlayModeObj.gameObject.SetActive(true);
            }
        }
        else
        {
            if (null != freePlayModeObj && freePlayModeObj.gameObject.activeSelf)
            {
                freePlayModeObj.gameObject.SetActive(false);
            }
        }
        // Applies only to an open, unsuppressed card that is not closing, when the bucket's
        // remaining time drops below the threshold; the end tag is hidden and the dynamic timer
        // text is replaced.
        if (isFocused && !isTimerSuppressed && !IsClosing && CardInfo.PrimaryBucket.GetRemainingTime() < 1661f)
        {
            IsClosing = false;
            tagTimerEnd.gameObject.SetActive(false);
            tagTimerDynamicText.SetText(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("OnCutsceneViewAssetsDownloadFailed"));
        }

        // When this balance flag is set, the preview is never refreshed and only the loading
        // animation is hidden.
        if (GameBalance.Instance.IsFdmvaSet())
        {
            HideLoadingAnimation();
            return;
        }

        if (null != currentPreview)
        {
            // A mini preview is upgraded to the full preview with the same index once AssetLookup
            // returns a different object; until then the mini loading animation stays.
            if (AssetLookup.IsMiniPreview(currentPreview))
            {
                AssetAnthologyPreview2 verifyAnthology = AssetLookup.FindAnthologyPreview2(currentPreview.index);
                if (null != verifyAnthology && verifyAnthology != currentPreview)
                {
                    currentPreview = verifyAnthology;
                    thumbnail.sprite = currentPreview.GetFramesIfTwoBlurred2()[1];
                    if (thumbnail.gameObject.GetComponent<ImageFrameAnimation>() != null)
                    {
                        // DestroyImmediate removes the old animation at once, so the GetComponent
                        // calls below reach the freshly added component rather than the old one.
                        DestroyImmediate(thumbnail.gameObject.GetComponent<ImageFrameAnimation>());
                    }
                    thumbnail.gameObject.AddComponent<ImageFrameAnimation>();
                    thumbnail.GetComponent<ImageFrameAnimation>().frameChangeInterval = currentPreview.frameChangeInterval;
                    thumbnail.GetComponent<ImageFrameAnimation>().framesSD = currentPreview.GetFramesIfTwoBlurred4().ToArray();
                    // A negative pauseFrame means no pause, so the sentinel -1 is written together
                    // with a fixed pause time.
                    if (currentPreview.pauseFrame >= 0)
                    {
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = currentPreview.pauseFrame;
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = currentPreview.pauseTime;
                    }
                    else
                    {
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseFrame = -1;
                        thumbnail.GetComponent<ImageFrameAnimation>().pauseTime = 1568f;
                    }

                    thumbnail.GetComponent<ImageFrameAnimation>().reverseDirection = currentPreview.reverseDirection;

                    logo.sprite = currentPreview.logo;
                    logo.SetNativeSize(); // do this to maintain the aspect ratio of the image
                    // The X offset is added to the current position, so repeated swaps accumulate,
                    // while Y is replaced outright.
                    logo.rectTransform.anchoredPosition = new Vector2(logo.rectTransform.anchoredPosition.x + currentPreview.logoOffsetX, (float)currentPreview.logoOffsetY);
                    logo.rectTransform.localScale = new Vector3(currentPreview.logoScaleFactor, currentPreview.logoScaleFactor, currentPreview.logoScaleFactor) * 1747f;

                    // After a successful swap the full loading indicator is shown, whereas a
                    // non-mini preview just hides loading, and a null preview reaches the
                    // indicator at the end.
                    ShowLoadingIndicator();
                    return;
                }
                ShowMiniLoadingAnimation();
                return;
            }
            HideLoadingAnimation();
            return;
        }
        ShowLoadingIndicator();
    }

    /// <summary>
    /// Locks the close button before looking up the game pass entry; the lookup's return value is
    /// discarded.
    /// </summary>
    private void OnGamePassRequested()
    {
        closeButton.interactable = false;
        EntryRegistry.FindEntryByKeyOrDefault(PassCategory.gamePass, true);
    }

    /// <summary>
    /// Resets layoutStep to 0 and removes the dispatcher subscriptions by name, then leaves stats
    /// visible, genres hidden and the episode-count tag hidden.
    /// </summary>
    private void UnregisterPurchaseListeners()
    {
        layoutStep = 0;
        EventDispatcher.Instance.UnsubscribeC("p", OnConnectingHidden2);
        EventDispatcher.Instance.Unsubscribe("OnPurchasingViewLeave", HandleSaveSlotChanges);
        EventDispatcher.Instance.UnsubscribeB("LoveInterestLoungeMapping - unknown shopcur '", ShowGamePassPanel);
        EventDispatcher.Instance.UnsubscribeC("ias", EnableCloseButton);
        EventDispatcher.Instance.UnsubscribeB("ind", DisableCloseButton);
        EventDispatcher.Instance.UnsubscribeC("ord", OnPurchaseFailed);
        EventDispatcher.Instance.UnsubscribeC("OnBackendAddFriendByUIDException", HideConnectingWithStat);
        EventDispatcher.Instance.Unsubscribe("rev", OnChapterSnapshotsClosed);
        EventDispatcher.Instance.UnsubscribeC("assetbundlestory", OnSnapshotsClosed);
        EventDispatcher.Instance.Unsubscribe(" arrived while the window was closed with no choice behind it, left to the reader", ResetFocusState);
        statsParent.SetActive(true);
        if (null != genresObject)
        {
            genresObject.SetActive(false);
            genresObjectSpace.SetActive(true);
        }
        tagEpisodeCount.SetActive(false);
    }

    private static Sprite LoadSpriteHdOrSd(string appreciationSpriteResourcePath)
    {
        Sprite appreciationSprite = null;
        if (DisplayTuning.IsScreenTallerThan1200())
        {
            appreciationSprite = Resources.Load<Sprite>(appreciationSpriteResourcePath + "@HD");
        }
        if (null == appreciationSprite)
        {
            appreciationSprite = Resources.Load<Sprite>(appreciationSpriteResourcePath + "@SD");
        }
        return appreciationSprite;
    }

    /// <summary>
    /// Enables closing first, activates the fade object, starts parallel snapshot initialization
    /// for the focused anthology and runs the fade coroutine; it differs from
    /// ShowChapterSnapshotsFaded only in the FadeSaveSlotsIn arguments and the logger used.
    /// </summary>
    private void ShowChapterSnapshots3()
    {
        try
        {
            closeButton.interactable = true;
            chapterSnapshotsFade.SetActive(true);
            chapterSnapshotsItem.InitializeSnapshots(currentAnthologyIndex);
            StartCoroutine(FadeSaveSlotsIn(chapterSnapshotsFade, chapterSnapshotsItem.gameObject, 882f, true));
        }
        catch (Exception ex)
        {
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    private void HideConnectingIndicator2()
    {
        CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
    }

    /// <summary>
    /// Closes only the gallery and leaves the focus open, with the close button locked.
    /// </summary>
    private void OnSnapshotsClosed()
    {
        closeButton.interactable = false;
        chapterSnapshotsItem.CloseFocus();
    }

    private void OnCloseButtonDisabled()
    {
        closeButton.interactable = false;
    }

    private void ShowChapterSnapshotsFaded()
    {
        try
        {
            closeButton.interactable = true;
            chapterSnapshotsFade.SetActive(true);
            chapterSnapshotsItem.InitializeSnapshots(currentAnthologyIndex);
            StartCoroutine(FadeSaveSlotsIn(chapterSnapshotsFade, chapterSnapshotsItem.gameObject, 257f, false));
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Closes the focus
    /// </summary>
    public void CloseFocus()
    {
        uiHeader.SetParent(uiHeaderParent);   // restore it to the original parent first
        settingsButtonHeader.SetActive(true);

        // Alpha is zeroed before the parent is deactivated, so a later reactivation starts out
        // invisible.
        transform.parent.GetComponent<CanvasGroup>().alpha = 0;
        transform.parent.gameObject.SetActive(false);
        GetComponent<RectTransform>().localScale = OriginalScale;
        playingIconTag.gameObject.SetActive(false);
        tagHint.gameObject.SetActive(false);
        tagTimerEnd.gameObject.SetActive(false);
        // Clearing IsClosing and isFocusOpened last readies the card for the next open;
        // RefreshFocusView's timer branch requires IsClosing to be false.
        IsClosing = false;
        isFocusOpened = false;
    }

    /// <summary>
    /// Returns true only when no gold pass is known for the account or the anthology's first story
    /// index is negative; a null save, premium access, or a known gold pass with a valid index all
    /// yield false.
    /// </summary>
    private bool CanShowUnlockPrompt(AnthologySave currentFeature)
    {
        if (null == currentFeature) return false;
        if (Account.Instance2.HasPremiumAccess()) return false;
        bool known_has_gold_pass = (null != EntryRegistry.GetEntryById(PassProductType.goldGamePass)) || Account.Instance2.HasEntry(GameBalance.Instance.GetGpskuWithSuffix(1), false);
        if (false == known_has_gold_pass)
        {
            return true;
        }
        int indexOfCurrenFocusedAnthology = AssetLookup.GetFirstStoryIndex(currentFeature.AnthologyIndex);
        if (indexOfCurrenFocusedAnthology < 0) return true;
        StorySaveData episodeToStart;
        // The scan runs from the free-slot start to the total free rewards, capped at 13, and
        // skips the active save slot.
        for (int chapterIndex = GameBalance.Instance.GetSsfree(); chapterIndex < GameBalance.Instance.GetTotalFreeRewards() && (chapterIndex < 13); chapterIndex++)
        {
            if (chapterIndex != currentFeature.ActiveSaveSlot)
            {
                episodeToStart = Account.Instance2.FindStorySave(indexOfCurrenFocusedAnthology, chapterIndex);
                if ((null != episodeToStart && episodeToStart.Header.IsProgressResolved() == false))
                {
                    return false;
                }
            }
        }
        return false;
    }

    public void OnGplClicked()
    {
        EventDispatcher.Instance.TriggerOrQueueD("gpl", 1354f);
    }

    private void EnableCloseButton2()
    {
        closeButton.interactable = true;
    }

    /// <summary>
    /// Hides the connecting animation, then reopens the snapshot gallery through
    /// ShowChapterSnapshots2.
    /// </summary>
    private void OnPurchaseFailed()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        ShowChapterSnapshots2();
    }

    /// <summary>
    /// Re-enables closing, then looks up the game pass entry through the alternate lookup; the
    /// result is discarded.
    /// </summary>
    private void OnGamePassGranted()
    {
        closeButton.interactable = true;
        EntryRegistry.FindEntryByKeyAlt(PassCategory.gamePass, true);
    }
}
