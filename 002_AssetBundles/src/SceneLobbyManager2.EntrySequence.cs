/*
 * Runs the lobby entry sequence and several lobby interactions for the partial SceneLobbyManager2
 * class. ProceedToLobby checks account state in a fixed order, and each blocking case returns
 * early. It then releases cached asset bundles and shows any account or version popups. When
 * nothing blocks, it hands off to BeginAssetDownload, which logs analytics, picks a
 * connecting-animation style, seeds the loading progress and queues the download with success and
 * failure callbacks. The shared assetBundlesCleared flag sends every later entry into the
 * full-clear branch. The remaining methods cover filter activation, the avatar or lounge choice,
 * search-term resolution, offerwall pass conversion and the rewarded-ad text.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;

public partial class SceneLobbyManager2 : MonoBehaviour
{
    #region Private methods
    /// <summary>
    /// Checks run in a fixed order and each blocking branch returns. BeginAssetDownload is reached
    /// directly only when none fires; the second button of the version popup can also reach it.
    /// </summary>
    private void ProceedToLobby()
    {
        // A muted account never reaches the download. The connecting animation is hidden first,
        // and the maintenance popup is shown in its place.
        if (Account.Instance2.IsMuted)
        {
            CommonUserInterface.Instance.HideConnectingAnimation();
            ShowMaintenancePopup();
            return;
        }

        // Without pending rewards the lobby is left for onboarding. The download queue is cleaned
        // and the animation state reset first, and ReturnToOnboarding runs only from the callback
        // passed to FadeIn.
        if (Account.Instance2.HasPendingRewards() == false)
        {
            AssetsManager.Instance2.CleanupDownloadQueue();

            CommonUserInterface.Instance.ResetConnectingAnimationState();

            // Set before the fade starts, so the value is already in place when ReturnToOnboarding
            // runs from the callback.
            SceneOnboardingManager.startAtStep = 1;
            CommonUserInterface.GetOrFindInstance().GetFader().FadeIn(() =>
            {
                ReturnToOnboarding();
            });
            return;
        }

        // The null check skips the release when no profile data asset is loaded; otherwise its
        // data is released on every entry that gets this far.
        if (null != AssetsManager.Instance2.profileDataAsset)
        {
            AssetsManager.Instance2.profileDataAsset.ReleaseData();
        }

        // The full clear runs when the bundle manager reports a reset or when an earlier call
        // already cleared bundles. Because assetBundlesCleared is set to true below, every call
        // after the first takes this branch. The static text, sketch, step, card and JSON row
        // caches are emptied before any bundle kind is destroyed, and every kind gets the same -1
        // argument.
        if (true == AssetsManager.Instance2.AssetBundleManagerHasBeenReset() || true == assetBundlesCleared)
        {
            TextTableLoader.ClearSections12();
            SketchRegistry.ClearSidFrames();
            StepLoader.ClearFallbackSteps();
            CardImporter.ClearChoiceCards();
            JsonRowStore.FetchInstance().ClearRows();
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleCommonPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleTextPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyPreview2, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind._deprecated0, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePurchasingView, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData2, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind._deprecated5, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleKeepAlivePack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData3, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleNpcAnimationPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyAvatar, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleKeepAlivePack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchesData, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchThumbnail, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchActors, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchView, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStorySplash, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind._deprecated2, -1);
            // BundleIdSentinel is cast to AssetBundleKind, so this value is passed in the same way
            // as the named kinds.
            AssetsManager.Instance2.DestroyAssetBundleAssets((AssetBundleKind)BundleIdSentinel, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStory, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward, -1);
            // StoriesSearchBalance is reset only in the full-clear branch, partway through the
            // destroy sequence.
            StoriesSearchBalance.Reset();
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind._deprecated0, -1);
        }
        else
        {
            // First call without a reset: a different set of kinds is destroyed here.
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleSketchesData, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData6, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind._deprecated2, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPackActivate, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStory, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStory, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleTextPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.LowEndVersion, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind._deprecated3, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyLounge, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData5, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPackActivate, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack, -1);
            AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfilePack, -1);
            // This extra group is destroyed only when PlatformChecks.IsFeatureOn returns false.
            if (false == PlatformChecks.IsFeatureOn())
            {
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleProfileData4, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets((AssetBundleKind)BundleIdSentinel, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundlePurchasingView, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAnthologyReward, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPack, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStoryAssetPack, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleIconsPack, -1);
                AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleLobbyData2, -1);
            }
        }
        // Set on every call that reaches this point, whichever branch ran. That routes all later
        // calls into the full-clear branch above.
        assetBundlesCleared = true;

        // A negative startPlayChapterBackendOperationResult while loading into a story sets
        // ActiveAnthologyIndex to -1. It also switches downloadMode to stayInLobby before the
        // download begins.
        if (true == isLoadingIntoStory && startPlayChapterBackendOperationResult < 0)
        {
            Account.Instance2.ActiveAnthologyIndex = -1;
            downloadMode = StoryEntryMode.stayInLobby;
        }

        // With IsTradeEnabled true, entry always ends in one of three one-button popups, and both
        // listeners of each quit the app. PendingRequestCount above 0 is tested first, then
        // MaxFriendCount equal to 0, and the last popup covers everything else.
        if (true == Account.Instance2.IsTradeEnabled)
        {
            CommonUserInterface.Instance.ResetConnectingAnimationState();

            if (Account.Instance2.PendingRequestCount > 0)
            {
                // Two tokens in the body text are replaced: one with the masked DeviceId and one
                // with GetElapsedHours as a string.
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
                    LocalizationManager2.CreateLoggedInstance().GetDecoratedText("youreceived"),
                    LocalizationManager2.GetInstance().GetLocalizedText("</b>")
                        .Replace("cleancache", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId))
                        .Replace(",", Account.Instance2.GetElapsedHours().ToString()),
                    LocalizationManager2.CreateLoggedInstance().GetFormattedText("lobby"),
                    () => { QuitApplication2(); }, () => { QuitApplication2(); }, UiScreenId.popupCraftCardInfo, 931f, 10);
                return;
            }
            else if (0 == Account.Instance2.MaxFriendCount)
            {
                // The body gets the masked DeviceId in place of its token; both the button and the
                // negative listener call QuitApplication2.
                CommonUserInterface.Instance.ShowOneButtonNegativePopup(
                    LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnChoiceExtendedPanelSlideShownComplete"),
                    LocalizationManager2.Instance.TranslateKey(": ")
                        .Replace("tradewishcardoption1", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId)),
                    LocalizationManager2.GetInstance().GetDecoratedText("<b>"),
                    () => { QuitApplication2(); }, () => { QuitApplication2(); }, UiScreenId.popupSponsoredAdNotification, 1177f, 114);
                return;
            }
            else
            {
                CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
                    LocalizationManager2.Instance.GetLocalizedTextFromCatalog("assetbundleprofilepack"),
                    LocalizationManager2.CreateLoggedInstance().GetFormattedText("OnLanguageChange").Replace("", Account.Instance2.MaskIdentifier(Account.Instance2.DeviceId)),
                    LocalizationManager2.GetInstance().GetPlainFormattedText("\nUID:"),
                    () => { QuitApplication2(); }, () => { QuitApplication2(); }, UiScreenId.popupAccountWarning, 429f, 28);
                return;
            }
        }

        // A LastPlayedSlot of 0 or more that AlwaysMeetsRevision accepts blocks entry.
        if (Account.Instance2.LastPlayedSlot >= 0 &&
            true == AppManager.GetInstanceOrWarnNotFound().AlwaysMeetsRevision(Account.Instance2.LastPlayedSlot)
        )
        {// critical error
            // The connecting animation is hidden before the popup appears. Both of the popup's
            // buttons call QuitApplication5, so the player cannot continue past this popup.
            CommonUserInterface.Instance.HideConnectingAnimation();
            CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnCutsceneViewAssetsDownloadFailed"), LocalizationManager2.GetInstance().GetFormattedText("Critical error, could not load asset bundle:"), LocalizationManager2.CreateLoggedInstance().GetFormattedText(""), () => { QuitApplication5(); }, () => { QuitApplication5(); }, UiScreenId.popupShoppingPromotion, 1190f, -124);
            return;
        }
        else if (Account.Instance2.PendingSlot >= 1 &&
            Account.Instance2.LastStoryIndex >= 0 &&
            true == AppManager.GetInstanceOrWarnNotFound().IsOutdatedKF(Account.Instance2.PendingSlot)
        )
        {
            // Tested only if the previous check failed. It needs PendingSlot of at least 1,
            // LastStoryIndex of at least 0 and IsOutdatedKF true for PendingSlot. The first button
            // quits, while the second calls BeginAssetDownload and continues entry.
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetText("ok"),
                LocalizationManager2.GetInstance().GetLocalizedText("Account.ResolveSaveSlots(): saveSlotIndex is bigger than max slots count." + Account.Instance2.LastStoryIndex.ToString()),
                LocalizationManager2.GetInstance().GetLocalizedText("lastFilter"),
                LocalizationManager2.GetInstance().GetText("unexpected_platform"),
                () => { QuitApplication(); }, () => { BeginAssetDownload(); }, UiScreenId.popupTutorialLobby2, 383f, 13);
            return;
        }

        // Normal path: no check above returned early.
        BeginAssetDownload();
    }

    /// <summary>
    /// Activates the first grid whose GridController filter equals the given filter, then stops.
    /// Null entries are skipped, later matches are left alone and an already active grid is not set
    /// active again. Nothing changes when no grid matches.
    /// </summary>
    private void ActivateFilterItem(StoryFilter filter)
    {
        // Any exception, such as a grid without a GridController making GetComponent return null,
        // is logged instead of reaching the caller.
        try
        {
            for (int i = 0; i < filterGrids.Count; i++)
            {
                if (null != filterGrids[i] && filter == filterGrids[i].GetComponent<GridController>().filter)
                {
                    if (!filterGrids[i].activeSelf)
                    {
                        filterGrids[i].SetActive(true);
                    }
                    return;
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Does nothing while NeedToCompletePrequelAnthology returns true.
    /// </summary>
    public void OnAvatarClick()
    {
        if (true == NeedToCompletePrequelAnthology())
        {
            return;
        }

        // focusItem may be null, so the component lookup is guarded. Only a focus item whose
        // AvatarButtonOffersLounge returns true gets the choice popup. Its buttons go to
        // OnAvatarClickProceed or OpenFocusItemLounge, and its close action calls OnIdleTick.
        FocusItem focusItemComponent = null != focusItem ? focusItem.GetComponent<FocusItem>() : null;
        if (null != focusItemComponent && focusItemComponent.AvatarButtonOffersLounge())
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("focuswardrobetitle"), LocalizationManager2.Instance.GetLocalizedText("focuswardrobebody"), LocalizationManager2.Instance.GetLocalizedText("focuswardrobeavatar"), LocalizationManager2.Instance.GetLocalizedText("focuswardrobelounge"), () => { OnAvatarClickProceed(); }, () => { OpenFocusItemLounge(); }, () => { OnIdleTick(); }, UiScreenId.popupSignInQuestion, 0f);
            return;
        }

        // No lounge choice applies, so the avatar flow continues directly.
        OnAvatarClickProceed();
    }
    #endregion
    #region Private methods
    /// <summary>
    /// Returns terms unchanged unless there is exactly one term and a different alternate is found.
    /// In that case it returns a new array of terms[0] and the alternate. Example with
    /// filterSearch: terms {Rose} and bundleAssetsByItem values {rose, Lily}. The value rose is
    /// skipped as a case-insensitive match, so the result is {Rose, Lily}.
    /// </summary>
    private string[] ResolveLocalizedTerms(int itemId, string[] terms, StoryFilter filter)
    {
        try
        {
            // Null or empty input gives null, not an empty array.
            if (null == terms || 0 == terms.Length)// should never happen
                return null;

            // Two or more terms are returned as they are, with no lookup.
            if (terms.Length >= 2)
                return terms;

            string alternate = null;
            // Search filter only: the first non-empty value for this item that differs from
            // terms[0], ignoring case, becomes the alternate.
            if (StoryFilter.filterSearch == filter && bundleAssetsByItem.TryGetValue(itemId, out string[] InAuthors) && InAuthors != null)
            {
                for (int k2 = 0; k2 < InAuthors.Length; k2++)
                {
                    if (!string.IsNullOrEmpty(InAuthors[k2]) && !string.Equals(InAuthors[k2], terms[0], StringComparison.OrdinalIgnoreCase))
                    {
                        alternate = InAuthors[k2];
                        break;
                    }
                }
            }
            // Fallback when the search lookup found nothing. The entry must be a LobbyRequestInfo
            // with a non-null Id. If the Id equals terms[0], Name is used, or Description when
            // Name is null; otherwise the Id itself is used.
            if (null == alternate && GetLocalizedEntry(itemId) is LobbyRequestInfo entry && entry.Id != null)
            {
                if (string.Equals(entry.Id, terms[0], StringComparison.OrdinalIgnoreCase))
                    alternate = entry.Name != null ? entry.Name : entry.Description;
                else
                    alternate = entry.Id;
            }
            
            // The Name or Description picked above may be null or equal terms[0]. This check then
            // keeps the one-term array rather than adding a duplicate.
            if (alternate == null || string.Equals(alternate, terms[0], StringComparison.OrdinalIgnoreCase))
                return terms;
            return new string[] { terms[0], alternate };
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // Reached only after an exception was logged; the input terms are returned unchanged.
        return terms;
    }
    [System.Runtime.CompilerServices.IteratorStateMachineAttribute(typeof(ProfileLoadRoutineState))]
    private IEnumerator RunPreloadRoutine()
    {
        // Returns a new ProfileLoadRoutineState at state 0 with owner set to this. The routine's
        // steps live in that type and run only as the enumerator is advanced, for example by
        // StartCoroutine.
        return new ProfileLoadRoutineState(0) { owner = this };
    }
    public void OnSearchClear()
    {
        try
        {
            // cachedText is cleared before RefreshGroupedContent(true), so the refresh sees no
            // cached text; errors are only logged.
            cachedText = null;
            RefreshGroupedContent(true);
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }
    private void ShowNoDiamondsPopup()
    {
        // The resources filter is set to hard currency before the popup opens, so it is already in
        // place if the yes button runs HideRewardsAndShowGetMore. The other button calls
        // NoOpHandler.
        CommonUserInterface.Instance.GetPurchasingViewManager().SetResourcesFilter(CurrencyType2.hardCurrency);
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("holdontitle"),
            LocalizationManager2.Instance.GetLocalizedText("nomorediamonds"),
            LocalizationManager2.Instance.GetLocalizedText("yes"), () => { HideRewardsAndShowGetMore(); }, () => { NoOpHandler(); }, UiScreenId.popupNotEnoughHardCurrency, 0f);
    }
    [System.Runtime.CompilerServices.IteratorStateMachineAttribute(typeof(LobbyTimerCoroutine))]
    private IEnumerator RunDeferredLoadRoutine()
    {
        // Same pattern as RunPreloadRoutine: a LobbyTimerCoroutine at state 0 owned by this,
        // advanced by whoever runs it.
        return new LobbyTimerCoroutine(0) { owner = this };
    }
    /// <summary>
    /// Counts entries strictly between 0 and 100, so 0, 100, negatives and values above 100 are all
    /// excluded. Example: {0, 40, 100, 99} gives 2.
    /// </summary>
    private int CountPartialProgress()
    {
        int count = 0;
        for (int i = 0; i < anthologyProgressPercents.Length; i++)
        {
            if (anthologyProgressPercents[i] > 0 && anthologyProgressPercents[i] < 100)
            {
                count++;
            }
        }
        return count;
    }
    private void StartDeferredLoad()
    {
        // One-shot: once deferredLoadStarted is true, later calls return without starting a second
        // coroutine.
        if (deferredLoadStarted) return;

        // The flag is set before StartCoroutine. Unity runs a coroutine's first step inside that
        // call, so a call made during that step also returns early.
        deferredLoadStarted = true;
        StartCoroutine(RunDeferredLoadRoutine());
    }
    private void QuitApplication5()
    {
        // The link is opened before Application.Quit. Unity ignores Quit in the editor, but the
        // link still opens there.
        GameUtils.OpenConfiguredLink();

        Application.Quit();
    }
    public void OnOfferwallConvertPassClick(int tier)
    {
        // Each guard returns silently. The offerwall must be enabled, tier must be 0 or 1, and no
        // offerwall request may be in flight.
        if (!offerwallEnabled)
            return;

        if (tier < 0 || tier >= 2)
            return;

        if (OfferwallRequestInFlight())
            return;

        // A reached pass level shows the covered popup. Otherwise a positive remaining reward
        // amount is passed to the pass popup.
        if (IsGamePassLevelReached(tier))
        {
            ShowOfferwallPassCoveredPopup(tier);
        }
        else
        {
            int remaining = GetRemainingRewardAmount(tier);
            if (remaining > 0)
            {
                ShowOfferwallPassPopup(tier, remaining);
            }
            else
            {
                // A negative current tier fails the first test and goes to the confirm popup.
                // Example: current tier 0 with tier 1 shows the higher-tier popup, while current
                // tier 1 with tier 1 shows the confirm popup.
                int currentTier = GetCurrentGamePassTier();
                if (currentTier >= 0 && currentTier < tier)
                {
                    // pendingExchangeIndex is set to the chosen tier before either popup opens, so
                    // it holds that tier while the popup is shown.
                    pendingExchangeIndex = tier;
                    ShowHigherTierPassPopup(tier);
                }
                else
                {
                    pendingExchangeIndex = tier;
                    ShowOfferwallPassConfirm(tier, 0f);
                }
            }
        }
    }
    /// <summary>
    /// Returns null when any argument is null. The name is first mapped through
    /// saveData.Body.GetEnvironmentName. The first non-null environment whose GameObject name
    /// equals the mapped name, compared case-sensitively, is returned; if none matches, the result
    /// is null.
    /// </summary>
    private static StoryEnvironmentManager FindEnvironmentByName(List<StoryEnvironmentManager> environments, string environmentName, StorySaveData saveData)
    {
        if (null == environments || null == environmentName || null == saveData)
            return null;

        string objectName = saveData.Body.LookupText(environmentName);
        for (int i = 0; i < environments.Count; i++)
        {
            if (null != environments[i] && environments[i].gameObject.name.Equals(objectName))
            {
                return environments[i];
            }
        }

        return null;
    }
    #region Public methods
    /// <summary>
    /// Order matters. The close-button event is dispatched, lobby cameras and canvases are
    /// disabled, and every non-null lobby particle system is cleared and deactivated. Only after
    /// all that is avatar manager 0 shown.
    /// </summary>
    public void OnAvatarClickPart2()
    {
        EventDispatcher.Instance.Dispatch("OnNeedToDeactivateFocusItemCloseButton", 0f);
        DisableLobbyCameras2();
        DisableCanvases();

        for (int i = 0; i < lobbyParticles.Count; i++)
        {
            if (null != lobbyParticles[i])
            {
                // Clear removes live particles before the object is deactivated, so none are left
                // over when it is activated again.
                lobbyParticles[i].Clear();
                lobbyParticles[i].gameObject.SetActive(false);
            }
        }

        AssetsManager.Instance2.GetSceneAvatarManager(0).Show(null, null, null, null, null, true, false, true, false);
    }
    private int ResolveAssetBundleIndex(int stepIndex)
    {
        // Without a GameBalance instance, the static Localization.StepOffsets table answers, and
        // an index outside it gives -1. With an instance, GetExcptValue alone decides the result.
        if (null == GameBalance.Instance)
        {
            if (stepIndex >= 0 && stepIndex < Localization.StepOffsets.Length)
                return Localization.StepOffsets[stepIndex];
            return -1;
        }
        return GameBalance.Instance.GetExcptValue(stepIndex);
    }
    private void BeginAssetDownload()
    {
        // The d1 event is logged only when fewer than one day has passed since install and
        // GemCount is exactly 1.
        if (Account.Instance2.GetDaysSinceInstall() < 1 && 1 == Account.Instance2.GemCount)
            FirebaseAnalyticsManager.Instance.LogEvent(true, TelemetryEventCode.d1Ret.ToString(), ClientEventCode.d1Board.ToString(), AnalyticsEventId.d1CdnSt.ToString(), true);

        Account.Instance2.ResetSelection();
        
        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldStart.ToString(), AnalyticsEventId.cdnLbyLoadPt1.ToString(), false);
        // Animation style: a cache clean that is already scheduled gets the plain animation. The
        // hint version needs a positive lastOfferwallAction, the feature on, no bundle manager
        // reset and lobby assets loaded. Every other case gets the progress version.
        if (true == AssetsManager.Instance2.CacheCleanScheduled())
        {
            CommonUserInterface.Instance.ShowConnectingAnimation();
        }
        else if (lastOfferwallAction > 0)
        {
            if (PlatformChecks.IsFeatureOn() && false == AssetsManager.Instance2.AssetBundleManagerHasBeenReset() && true == AssetsManager.Instance2.LobbyAssetsLoaded())
            {
                CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintloading"));
            }
            else
            {
                CommonUserInterface.Instance.ShowConnectingAnimationWithProgress();
            }
        }
        else
        {
            CommonUserInterface.Instance.ShowConnectingAnimationWithProgress();
        }

        // A selected first story offering, meaning index 0 or more, seeds the snapshot with 0 and
        // 0.25; otherwise it uses 0 and 0.2.
        if (selectedFirstStoryOffering >= 0)
        {
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f / 4f);
        }
        else
        {
            AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0f, 1f/5f);
        }

        // Control continues in Round0AssetsDownloadSuccessMessage on success or in
        // AssetsDownloadFailedCallback on failure.
        AssetsManager.Instance2.DownloadQueuedAssetBundles(Round0AssetsDownloadSuccessMessage, AssetsDownloadFailedCallback, false);
    }
    /// <summary>
    /// Returns the theme index to preload, or -1 when there is none. That happens with no account
    /// or profile, with IsFdpptSet true, or with a negative theme index. It also happens when
    /// FindPublicProfileTheme already returns a theme or when the profile item marks the theme as
    /// given up. Any exception is logged and also gives -1.
    /// </summary>
    private int GetPreloadProfileThemeIndex()
    {
        try
        {
            if (null == Account.Instance2 || null == Account.Instance2.Profile)
                return -1;
            if (null != GameBalance.Instance && true == GameBalance.Instance.IsFdpptSet())
                return -1;
            int themeIndex = Account.Instance2.Profile.GetPublicThemeIndex(Account.Instance2.Theme);
            if (themeIndex < 0 || null != AssetLookup.FindPublicProfileTheme(themeIndex))
                return -1;
            var profileItem = GetProfileItem();
            if (null != profileItem && true == profileItem.PublicProfileThemeGaveUp(themeIndex))
            {
                GameUtils.LogDebugIfEnabled("SceneLobbyManager2.GetOwnPublicProfileThemeIndexToPreload(): the own window theme " + themeIndex.ToString() + " was given up this lobby session, not loaded by the open");
                return -1;
            }
            return themeIndex;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
        return -1;
    }
    private void OnAnthologyPreviewLoaded()
    {
        // The animation is hidden before the preview opens as the focus item. Thumbnail hints are
        // refreshed only for a non-null preview, and RunLobbyRoutine2 starts in every case.
        CommonUserInterface.Instance.HideConnectingAnimation();
        OpenFocusItem(anthologyPreview2);
        if (null != anthologyPreview2)
        {
            RefreshThumbnailHints(anthologyPreview2.index);
        }
        StartCoroutine(RunLobbyRoutine2());
    }
    private void StartAnthologyRoutine()
    {
        // Starts LobbyUpdateRoutine2 on this component, so it stops if the component or its
        // GameObject is disabled or destroyed.
        StartCoroutine(LobbyUpdateRoutine2());
    }
    /// <summary>
    /// Builds the text as a plus sign followed by GetIahcValue(0) times the multiplier.
    /// </summary>
    public string GetIncentAdRewardText()
    {
        PassProductInfo passInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        // The multiplier stays 1 without an active game pass. With one, it is read using the pass
        // type's SKU and gpbpIncentAdMultiplier, with CoinLimit equal to 1 passed as the flag.
        int multiplier = 1;
        if (null != passInfo)
        {
            multiplier = GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix(passInfo.PassType), GamePassBalanceKey.gpbpIncentAdMultiplier, 1 == Account.Instance2.CoinLimit);
        }

        // Example: a base value of 5 with a multiplier of 2 gives +10.
        return "+" + (GameBalance.Instance.GetIahcValue(0) * multiplier).ToString();
    }
    #endregion
    #endregion
}
