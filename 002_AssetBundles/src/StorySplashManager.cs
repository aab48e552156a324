/*
 * Drives the loading screen for one story chapter, from `Show` until the downloads finish or the
 * player leaves. `Show` resets the download settings, progress, music and tips, activates the
 * object (which subscribes the dispatcher handlers in `OnEnable`), and starts
 * `Coroutine_PopulateAppByFolder`. That coroutine either diverts to the sponsored-ad popup, whose
 * handlers restart it with `skipSponsoredAd` true, or calls `OnStorySplashManagerCdnSUCCESS`. That
 * call initializes the anthology's bundle folder, and the folder's success event makes
 * `OnStorySplashManagerAssetBundleFolderInitializeSUCCESS` queue every bundle and start the
 * download. Failures retry automatically until a counter reaches `AppConfig.Spacing`, then show a
 * retry, clean-cache or cancel popup. Meanwhile `Update` polls `AssetsManager` progress, and the
 * static `loadingTime` drives a long-download hint.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Splash screen for loading story assets:
/// downloads all necessary asset bundles for the current story chapter.
/// </summary>
public class StorySplashManager : MonoBehaviour {

  #region Constants

  // Status
  public const string onStorySplashManagerAdsProviderAdSuccess               = "OnStorySplashManagerAdsProviderAdSuccess";
  /// <summary>
  /// Event names used both as dispatcher keys and as callback names handed to `AssetsManager` and
  /// the ads manager. The download, ad and folder-init names are subscribed in `OnEnable`. The two
  /// Hide names are dispatched from the fade-in callbacks and are not subscribed by this class.
  /// </summary>
  public const string onStorySplashManagerAssetsDownloadFailed               = "OnStorySplashManagerAssetsDownloadFailed";
  public const string onStorySplashManagerAssetsDownloadSuccess              = "OnStorySplashManagerAssetsDownloadSuccess";
  public const string onStorySplashManagerAssetBundleFolderInitializeSuccess = "OnStorySplashManagerAssetBundleFolderInitializeSuccess";
  public const string onStorySplashManagerHide                               = "OsnStorySplashManagerHide";
  public const string onStorySplashManagerHideAndCleanCache                  = "OnStorySplashManagerHideAndCleanCache";

  /// <summary>
  /// Private names for the CDN step. The success handler is also called directly at the end of
  /// `Coroutine_PopulateAppByFolder`, so that path does not depend on this event being dispatched.
  /// </summary>
  private const string onStorySplashManagerCdnSuccess = "OnStorySplashManagerCdnSuccess";
  private const string onStorySplashManagerCdnFailed  = "OnStorySplashManagerCdnFailed";

  #endregion

  /// <summary>
  /// Defaults to true, so tips are gathered in `Show` and rotated in `Update` only when the
  /// inspector sets this to false.
  /// </summary>
  public bool forceHideTips = true;
  /// <summary>
  /// Localized hints collected in `Show` and handed to `tipsRandomTextPicker`; `Update` then pulls
  /// the next item from the picker each frame it has one ready.
  /// </summary>
  private List<string>        tipsList = new List<string>();
  private ItemRotator         tipsRandomTextPicker = new ItemRotator();
  /// <summary>
  /// Screen passed to `Show`; read only when the download-failure popup is built.
  /// </summary>
  private UiScreenId          appStateToReturnTo = UiScreenId.screenLobby;
  /// <summary>
  /// Four-value records parsed from the chapter pack's on-demand hints; each one is forwarded to
  /// `AddOnDemandRequest` while queueing.
  /// </summary>
  private List<RecordParser>  onDemandResourcesDictionariesForSpecialEffects = new List<RecordParser>();
  /// <summary>
  /// Pairs parsed from the chapter pack's excluded-resource hints. In each pair, `firstValue` is
  /// compared with an asset pack index and `secondValue` with a story index in
  /// `SkipStoryAssetPack`.
  /// </summary>
  private List<IntPairParser> excludedResourcesList = new List<IntPairParser>();
  /// <summary>
  /// Position of this story inside the anthology's `availableStories`, found in `Awake`; stays -1
  /// when the story is not listed.
  /// </summary>
  private int                 currentStoryIndex = -1;

  // Additional features
  public static bool skipIntrusiveAd = false;

  /// <summary>
  /// Inspector-assigned UI. `Awake` and `Update` use `progressText` and `sliderLoading` without
  /// null checks, so they must be wired; `tipsText` is null-checked everywhere.
  /// </summary>
  public AssetStorySplashHeader header;
  public TextMeshProUGUI        seasonEpisodeText;
  public TextMeshProUGUI        progressText;
  public TextMeshProUGUI        tipsText;
  /// <summary>
  /// `Awake` hides the slider and resets it to 0. `Update` maps download progress 0..1 onto 0.1..1,
  /// so the bar never reads empty once progress is polled.
  /// </summary>
  public Slider                 sliderLoading;

  // Key variables
  private AssetStoryHeader    storyHeader;
  /// <summary>
  /// Gate checked on the first, synchronous step of `Coroutine_PopulateAppByFolder`. Every entry
  /// point here sets it to true right before `StartCoroutine`, and the coroutine clears it, so a
  /// run starts only after one of them has armed it.
  /// </summary>
  private bool                isWaitingForReadyToPlayStorySponsoredAd;
  /// <summary>
  /// Snapshot of lobby asset name/id pairs taken before the prequel's state is copied in. Null
  /// means no snapshot, and both lists are always filled in step, index for index.
  /// </summary>
  private List<string>        backupLists_pageStackAreaLock_channelNames;
  private List<string>        backupLists_pageStackAreaLock_areaNames;
  /// <summary>
  /// Set once in `Awake` and only when the story header was found. `Show`, the CDN handler and the
  /// queueing method all rely on it.
  /// </summary>
  private AssetAnthology      currentAnthology;
  /// <summary>
  /// Counts consecutive download or folder-init failures. It is reset by `Show`, by a successful
  /// download and when the failure popup appears.
  /// </summary>
  private int                 adsLoadingOffCounter;

  // Debug
  public static float loadingTime = 0;
  /// <summary>
  /// Counts calls to `Show` over the whole session, since the field is static.
  /// </summary>
  public static int   scriptHitCounter = 0;

  #region Setup

  /// <summary>
  /// Records each lobby pair (`LobbyAssetNames[i]`, `LobbyAssetIds[i]`) that does not also appear,
  /// at one shared index j, as (`PropNames[j]`, `SoundNames[j]`). For example, lobby [a,b]/[1,2]
  /// with props [a]/[1] keeps only (b,2). Exceptions are logged and swallowed, so the lists stay as
  /// far as they were filled.
  /// </summary>
  private void BackupPageStackAreaLockOfPrequelStory() {
    try {
      // An existing snapshot wins: a second call keeps the first backup until `Show` or
      // `RestorePortChannelAndAreaNames` sets these lists back to null.
      if(null != backupLists_pageStackAreaLock_channelNames && null != backupLists_pageStackAreaLock_areaNames) return;

      this.backupLists_pageStackAreaLock_channelNames = new List<string>();
      this.backupLists_pageStackAreaLock_areaNames    = new List<string>();

      StorySaveBody playerDataDialogs = Account.Instance2.GetActiveStory2(-1).Body;
      // Bounded by the shorter of the two lobby lists, so a longer name or id list has its extra
      // entries ignored.
      for(int i = 0; i < playerDataDialogs.LobbyAssetNames.Count &&
                     i < playerDataDialogs.LobbyAssetIds.Count; i++) {
        bool containsIn_portChannelNamesArray_portAreaNamesArray = false;
        for(int j = 0; j < playerDataDialogs.PropNames.Count &&
                       j < playerDataDialogs.SoundNames.Count; j++) {
          // A pair counts as present only when both the name and the id match at the same j; a
          // name match with a different id is still backed up.
          if(playerDataDialogs.PropNames[j].Equals(playerDataDialogs.LobbyAssetNames[i])
          && playerDataDialogs.SoundNames[j].Equals( playerDataDialogs.LobbyAssetIds[i])) {
            containsIn_portChannelNamesArray_portAreaNamesArray = true;
            break;
          }
        }
        if(false == containsIn_portChannelNamesArray_portAreaNamesArray) {
          this.backupLists_pageStackAreaLock_channelNames.Add(playerDataDialogs.LobbyAssetNames[i]);
          this.backupLists_pageStackAreaLock_areaNames   .Add(playerDataDialogs.LobbyAssetIds  [i]);
        }
      }
    } catch (System.Exception e) { GameUtils.LogException3(e); }
  }// private void BackupPageStackAreaLockOfPrequelStory() {...}

  /// <summary>
  /// Re-applies each backed-up pair to the active story body through `SetLookup`. It runs after the
  /// prequel copy, so those pairs survive the overwrite. The backup itself is kept; only
  /// `RestorePortChannelAndAreaNames` or `Show` clear it.
  /// </summary>
  private void RestorePageStackAreaLockOfPrequelStory() {
    try {
      // No backup, do nothing.
      if(null == this.backupLists_pageStackAreaLock_channelNames || null == this.backupLists_pageStackAreaLock_areaNames) return;
      // Walks the shorter of the two backup lists.
      for(int i = 0; i < this.backupLists_pageStackAreaLock_channelNames.Count &&
                     i < this.backupLists_pageStackAreaLock_areaNames   .Count; i++) Account.Instance2.GetActiveStory2(-1).Body.SetLookup(this.backupLists_pageStackAreaLock_channelNames[i] ,  this.backupLists_pageStackAreaLock_areaNames[i] );
    } catch(System.Exception e) { GameUtils.LogException3(e); }
  }// private void RestorePageStackAreaLockOfPrequelStory() {...}

  #endregion

  #region Extended Choice Layers

  /// <summary>
  /// Replaces `PropNames` and `SoundNames` with new lists copied from the lobby lists. The property
  /// lists stop sharing the lobby list instances, so later edits to one set leave the other
  /// unchanged.
  /// </summary>
  private void CopyPageStackAreaLockToPortNames() {
    try {
      StorySaveBody playerDataDialogs = Account.Instance2.GetActiveStory2(-1).Body;
      playerDataDialogs.PropNames  = new List<string>(playerDataDialogs.LobbyAssetNames);
      playerDataDialogs.SoundNames = new List<string>(playerDataDialogs.LobbyAssetIds);
    } catch(System.Exception e) { GameUtils.LogException3(e); }
  }//private void CopyPageStackAreaLockToPortNames() {...}

  /// <summary>
  /// Used by cancel and clean-cache. When a snapshot exists and the active header's `IsProgressUnset()`
  /// holds, it rebuilds the lobby lists from the backup alone. In every case where a snapshot
  /// exists, the snapshot is then dropped.
  /// </summary>
  private void RestorePortChannelAndAreaNames() {
    try {
      if(null == backupLists_pageStackAreaLock_channelNames || null == backupLists_pageStackAreaLock_areaNames) return; // Force cancel if nothing to restore.
      StorySaveData pooDataDialogs = Account.Instance2.GetActiveStory2(-1);
      // Same header condition under which the snapshot was taken, so lobby lists are rebuilt only
      // for stories that went through the prequel copy.
      if(null != pooDataDialogs && pooDataDialogs.Header.IsProgressUnset()) {
        pooDataDialogs.Body.LobbyAssetNames.Clear();
        pooDataDialogs.Body.LobbyAssetIds.Clear();
        for(int i = 0; i < backupLists_pageStackAreaLock_channelNames.Count && i < backupLists_pageStackAreaLock_areaNames.Count; i++) {
          pooDataDialogs.Body.LobbyAssetNames.Add(backupLists_pageStackAreaLock_channelNames[i]);
          pooDataDialogs.Body.LobbyAssetIds.Add(backupLists_pageStackAreaLock_areaNames[i]);
        }
      }
      // Clearing the snapshot lets the next `BackupPageStackAreaLockOfPrequelStory` take a fresh
      // one instead of returning early.
      backupLists_pageStackAreaLock_channelNames = null;
      backupLists_pageStackAreaLock_areaNames    = null;
    } catch(System.Exception e) { GameUtils.LogException3(e); }
  }//private void RestorePortChannelAndAreaNames() {...}

  #endregion

  #region Monobehavior

  // Use this for initialization
  private void Awake() {
    // `Awake` runs once per component, and `storyHeader` and `currentAnthology` are assigned only
    // here. Later `Show` calls therefore reuse the story chosen when the object first woke.
    Account.Instance2.CurrentStoryIndex = Account.Instance2.ActiveAnthologyIndex;

    this.storyHeader  = AssetLookup.FindStoryHeaderByIndex(Account.Instance2.ActiveAnthologyIndex);
    this.progressText.SetText("0%");
    this.sliderLoading.value = 0;
    this.sliderLoading.gameObject.SetActive(false);
    if(null != this.storyHeader) {
      // Also sets the chat history limit for the anthology before the season and episode label is
      // built.
      currentAnthology                  = AssetLookup.GetAnthologyByStorySafe(this.storyHeader.index);
      MessageLog.MaxLines = currentAnthology.header.maxPersistentChatHistorySize;
      // Season is the story's 1-based position in `availableStories`. A story found at position 2
      // shows season 3, while an unlisted story shows season 0 and leaves `currentStoryIndex` at
      // -1. The episode shown is that save header's `GetCurrentProgressIndex()` plus 1, so 0 reads as episode
      // 1.
      int selectedAnthology_seasonNumber = 0;
      for(int i = 0; i < currentAnthology.header.availableStories.Count; i++) {
        if(currentAnthology.header.availableStories[i] == this.storyHeader.index) {
          this.currentStoryIndex = i;
          selectedAnthology_seasonNumber = i + 1;
          break;
        }
      }//for(int i=0; i<currentAnthology.header.availableStories.Count; i++) {...}
      Account.Instance2.GetStorySaveSafe(this.storyHeader.index, -1).Header.GetCurrentProgressIndex();

      // Update season number.            
      this.seasonEpisodeText.SetText(LocalizationManager2.Instance.GetLocalizedText("season") + " " + selectedAnthology_seasonNumber + " - " + LocalizationManager2.Instance.GetLocalizedText("episode") + " " + (Account.Instance2.GetStorySaveSafe(this.storyHeader.index, -1).Header.GetCurrentProgressIndex() + 1));
    } else {
      // Only logs. `currentAnthology` then stays null, and later steps that dereference it or
      // `storyHeader` would throw.
      GameUtils.LogDebugIfOn("Critical error. Missing story header!");
    }
  }//private void Awake() {...}

  // Update is called once per frame
  private void Update() {
    // Update tip text
    if(false == forceHideTips && null != this.tipsText && null != tipsRandomTextPicker.SelectNextItemWrap()) {
      // A tip is displayed only on frames where the picker returns a non-null next item.
      // `DetachCurrentItem` then supplies the text, so the label changes at the picker's own pace,
      // not every frame.
      this.tipsText.gameObject.SetActive(true);
      this.tipsText.SetText(this.tipsRandomTextPicker.DetachCurrentItem());
    }

    // Update progress while downloading
    if(AssetsManager.Instance2.GetOperationState() != LoadState.Failed) {
      // Skipped once the operation state is `Failed`, so the last percentage and bar position stay
      // frozen. For example, progress 0.374 shows "37%" and a slider value of about 0.437, that is
      // 0.1 + 0.9 × 0.374.
      float progress = AssetsManager.Instance2.GetLoadingProgressSnapshot().GetProgress();
      this.progressText.SetText((progress * 100).ToString("0") + "%");
      CommonUserInterface.Instance.UpdateConnectionAnimationProgress(progress);
      this.sliderLoading.value = Mathf.Lerp(0.1f, 1, progress);
    }

    // Updated connecting timeout popup
    if(AssetsManager.Instance2.IsBusy()) {
      // While `AssetsManager` is busy and no generic popup is up, `deltaTime` accumulates. Once
      // the total reaches `AppConfig.TargetFrameRate`, the long-download popup is shown. While
      // that popup is active, neither branch runs, so it is not re-shown every frame. The counter
      // resets to 0 whenever the manager is idle.
      if(loadingTime < AppConfig.TargetFrameRate && 
      !CommonUserInterface.Instance.AnyGenericPopupIsActive()) {
        loadingTime += Time.deltaTime;
      } else if(loadingTime >= AppConfig.TargetFrameRate && 
      !CommonUserInterface.Instance.AnyGenericPopupIsActive()) {
        CommonUserInterface.Instance.ShowGenericPopupNoButtons(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("longdownloadhint"), UiScreenId.popupTools, 0f, 28);
      }
    } else loadingTime = 0;
  }//private void Update() {...}

  /// <summary>
  /// `Show` activates the object before starting the coroutine, so these subscriptions are live
  /// before any download event can arrive. After `Hide` deactivates the object, `OnDisable` removes
  /// them, and late events no longer reach this screen.
  /// </summary>
  private void OnEnable() {
    EventDispatcher.Instance.Subscribe(onStorySplashManagerAssetsDownloadFailed              , OnStorySplashManagerAssetsDownloadFAILED);
    EventDispatcher.Instance.Subscribe(onStorySplashManagerAssetsDownloadSuccess             , OnStorySplashManagerAssetsDownloadSUCCESS);
    EventDispatcher.Instance.Subscribe(onStorySplashManagerAdsProviderAdSuccess              , OnStorySplashManagerAdsProviderAdSuccess);
    EventDispatcher.Instance.Subscribe(onStorySplashManagerAssetBundleFolderInitializeSuccess, OnStorySplashManagerAssetBundleFolderInitializeSUCCESS);
    EventDispatcher.Instance.Subscribe(onStorySplashManagerCdnSuccess                        , OnStorySplashManagerCdnSUCCESS);
    EventDispatcher.Instance.Subscribe(onStorySplashManagerCdnFailed                         , OnStorySplashManagerCdnFAILED);
    // A string literal instead of a constant; it must match the name used in `OnDisable` and by
    // whoever dispatches the restart.
    EventDispatcher.Instance.Subscribe("OnApplicationRestart"                                , OnApplicationRestart);
  }

  /// <summary>
  /// Clears the timeout and its popup. The `IsInitialized` check avoids creating or touching the UI
  /// singleton when it no longer exists, for example during shutdown.
  /// </summary>
  private void OnDisable() {
    loadingTime = 0;
    if(CommonUserInterface.IsInitialized()) {
      CommonUserInterface.Instance.HideGenericPopupNoButtons();
    }
    // Each name and handler pair must match its `Subscribe` call exactly for the removal to take
    // effect.
    EventDispatcher.Instance.UnsubscribeC(onStorySplashManagerAssetsDownloadFailed              , this.OnStorySplashManagerAssetsDownloadFAILED);
    EventDispatcher.Instance.UnsubscribeC(onStorySplashManagerAssetsDownloadSuccess             , this.OnStorySplashManagerAssetsDownloadSUCCESS);
    EventDispatcher.Instance.UnsubscribeC(onStorySplashManagerAdsProviderAdSuccess              , this.OnStorySplashManagerAdsProviderAdSuccess);
    EventDispatcher.Instance.UnsubscribeC(onStorySplashManagerAssetBundleFolderInitializeSuccess, this.OnStorySplashManagerAssetBundleFolderInitializeSUCCESS);
    EventDispatcher.Instance.UnsubscribeC(onStorySplashManagerCdnSuccess                        , OnStorySplashManagerCdnSUCCESS);
    EventDispatcher.Instance.UnsubscribeC(onStorySplashManagerCdnFailed                         , OnStorySplashManagerCdnFAILED);
    EventDispatcher.Instance.UnsubscribeC("OnApplicationRestart"                                , OnApplicationRestart);
  }

  /// <summary>
  /// Passing false keeps the local position, rotation and scale, so the screen snaps into the new
  /// parent's space; a null parent moves it to the scene root.
  /// </summary>
  public void SetParent(GameObject g) {
    if(g != null) {
      gameObject.transform.SetParent(g.transform, false);
    } else {
      gameObject.transform.SetParent(null, false);
    }
  }//public void SetParent(GameObject g) {...}

  /// <summary>
  /// Passing true keeps the current world position, rotation and scale, adjusting the local values
  /// to compensate.
  /// </summary>
  public void SetParentKeepWorld(GameObject g) {
    if(g != null) {
      gameObject.transform.SetParent(g.transform, true);
    } else {
      gameObject.transform.SetParent(null, true);
    }
  }//public void SetParentKeepWorld(GameObject g) {...}

  public void DontDestroyOnLoad() {
    // The one-argument call resolves to the static `UnityEngine.Object.DontDestroyOnLoad`, not to
    // this parameterless method, so it does not recurse.
    DontDestroyOnLoad(gameObject);
  }

  /// <summary>
  /// Same effect as `DontDestroyOnLoad()`: the whole GameObject survives scene loads.
  /// </summary>
  public void MakePersistent() {
    DontDestroyOnLoad(gameObject);
  }

  /// <summary>
  /// Same effect as `DontDestroyOnLoad()`.
  /// </summary>
  public void MakePersistentOnLoad() {
    DontDestroyOnLoad(gameObject);
  }

  #endregion

  #region Ads

  /// <summary>
  /// Both buttons of the sponsor popup call this. The account is saved before any ad can take over
  /// the screen. The same success event is passed for all three ad callbacks, so any ad outcome
  /// resumes loading. When no ad can be shown, the event is dispatched after 0.1 s instead.
  /// `SeasonPoints` is zeroed right away, so the restarted coroutine fails the sponsor check unless
  /// `GetSai()` is 0 or less.
  /// </summary>
  public void OnReadyToWatchSponsoredAd() {
    Account.Instance2.SaveAll();

    if(PlatformChecks.IsNeverAllowed() && AdsManagerLP.Instance.IsReadyNonRewarded()) {
      AdsManagerLP.Instance.ShowAdNonRewarded(onStorySplashManagerAdsProviderAdSuccess, onStorySplashManagerAdsProviderAdSuccess, onStorySplashManagerAdsProviderAdSuccess);
    } else {
      EventDispatcher.Instance.Dispatch(onStorySplashManagerAdsProviderAdSuccess, 0.1f);
    }
    Account.Instance2.SeasonPoints = 0;
  }//public void OnReadyToWatchSponsoredAd() {...}

  #endregion

  #region Default Event Handlers

  /// <summary>
  /// Retry button of the failure popups and target of the automatic retry. Passing true skips the
  /// season counters, so a retry never counts toward the sponsored ad.
  /// </summary>
  public void OnStorySplashManagerAssetsDownloadRetry() {
    this.isWaitingForReadyToPlayStorySponsoredAd = true;
    StartCoroutine(Coroutine_PopulateAppByFolder(true));
  }

  /// <summary>
  /// Restarts without skipping, so `SeasonPoints` and `SeasonWins` may increment again and the
  /// sponsor popup may be offered.
  /// </summary>
  public void RetryLoad() {
    this.isWaitingForReadyToPlayStorySponsoredAd = true;
    StartCoroutine(Coroutine_PopulateAppByFolder(false));
  }

  /// <summary>
  /// Same restart as `RetryLoad`: the counters may increment and the sponsor check runs.
  /// </summary>
  public void OnPopupResume() {
    this.isWaitingForReadyToPlayStorySponsoredAd = true;
    StartCoroutine(Coroutine_PopulateAppByFolder(false));
  }

  /// <summary>
  /// Close override of the failure popups. It restores the lobby lists, clears
  /// `ActiveAnthologyIndex` to -1, then fades out through `Hide`, which dispatches the plain hide
  /// event.
  /// </summary>
  public void OnStorySplashManagerAssetsDownloadCancel() {
    RestorePortChannelAndAreaNames();
    Account.Instance2.ActiveAnthologyIndex = -1;
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    Hide();
  }

  /// <summary>
  /// Like cancel, but it leaves `ActiveAnthologyIndex` untouched and hides through
  /// `HideAndCleanCache`, which dispatches the clean-cache hide event.
  /// </summary>
  public void OnStorySplashManagerAssetsDownloadCleanCache() {
    RestorePortChannelAndAreaNames();
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    HideAndCleanCache();
  }

  /// <summary>
  /// Reached through the dispatcher after the sponsored ad, or directly via the 0.1 s dispatch.
  /// Restarting with `skipSponsoredAd` true avoids bumping the season counters a second time.
  /// </summary>
  public void OnStorySplashManagerAdsProviderAdSuccess() {
    this.isWaitingForReadyToPlayStorySponsoredAd = true;
    StartCoroutine(Coroutine_PopulateAppByFolder(true));
  }

  /// <summary>
  /// Success of the queued download. It clears the timeout popup, logs the completion event and
  /// resets the failure counter, so the next chapter starts with full automatic retries.
  /// </summary>
  private void OnStorySplashManagerAssetsDownloadSUCCESS() {
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();

    FirebaseAnalyticsManager.Instance.LogEvent(
        false
      , TelemetryEventCode.cdnActiv.ToString()
      , ClientEventCode.dldCompl.ToString()
      , AnalyticsEventId.cdnSplToSty.ToString()
      , false
      , false
    );

    this.adsLoadingOffCounter = 0;
  }

  /// <summary>
  /// Receives both download failures and bundle-folder initialization failures. Each one bumps the
  /// counter. Below `AppConfig.Spacing` it retries quietly; at the limit it logs the failure,
  /// resets the counter and asks the player. For example, with a limit of 3, failures 1 and 2 retry
  /// automatically and the third shows the popup.
  /// </summary>
  private void OnStorySplashManagerAssetsDownloadFAILED() {
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();

    this.adsLoadingOffCounter++;
    if(adsLoadingOffCounter >= AppConfig.Spacing) {
      CommonUserInterface.Instance.HideConnectingAnimation();
      FirebaseAnalyticsManager.Instance.LogEvent(
            false
          , TelemetryEventCode.cdnActiv.ToString()
          , ClientEventCode.dldFail.ToString()
          , AnalyticsEventId.cdnSplToSty.ToString()
          , false
          , false
      );
      adsLoadingOffCounter = 0;

      if(appStateToReturnTo == UiScreenId.screenLobby) {
        // In this popup, Retry restarts loading without the sponsor check. Clean cache and the
        // close override both restore the lobby lists before hiding.
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle")
                                                                                      , LocalizationManager2.Instance.GetLocalizedText("cdnerror")
                                                                                      , LocalizationManager2.Instance.GetLocalizedText("retry")
                                                                                      , LocalizationManager2.Instance.GetLocalizedText("cleancache")
                                                                                      , OnStorySplashManagerAssetsDownloadRetry
                                                                                      , OnStorySplashManagerAssetsDownloadCleanCache
                                                                                      , OnStorySplashManagerAssetsDownloadCancel
                                                                                      , UiScreenId.popupCdnDownloadFailed
                                                                                      , 0
                                                                                      , 28
        );
      } else {
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtonsAndCloseOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle")
                                                                                      , LocalizationManager2.Instance.GetLocalizedText("cdnerror")
                                                                                      , LocalizationManager2.Instance.GetLocalizedText("retry")
                                                                                      , LocalizationManager2.Instance.GetLocalizedText("cleancache")
                                                                                      , OnStorySplashManagerAssetsDownloadRetry
                                                                                      , OnStorySplashManagerAssetsDownloadCleanCache
                                                                                      , OnStorySplashManagerAssetsDownloadCancel
                                                                                      , UiScreenId.popupCdnDownloadFailed
                                                                                      , 0
                                                                                      , 28
        );
      }//if(appStateToReturnTo == UiScreenId.screenLobby) {...}else{...}
    } else {
      // The automatic retry is deferred by a coroutine, so it starts outside the failure callback.
      StartCoroutine(Coroutine_OnStorySplashManagerCdnRetry());
    }
  }

  #endregion

  #region CDN

  private void OnStorySplashManagerCdnSUCCESS() {
    // Folder kind is `ResolveAssetIndexNonNegative()` plus 1, cast to `AnthologyKind`; a return of 4 gives
    // (`AnthologyKind`)5. It needs `currentAnthology`, so it throws if `Awake` did not find the
    // story header.
    AnthologyKind folderIndex = (AnthologyKind)(this.currentAnthology.header.ResolveAssetIndexNonNegative() + 1);
    GameUtils.LogDebugIfEnabledFlag("Initializing folderIndex " + folderIndex);
    // The folder's success event leads to the queueing method. Its failure reuses the
    // download-failed event, so folder errors share the same retry counter.
    AssetsManager.Instance2.InitializeAssetBundleFolder(folderIndex
                                                            , onStorySplashManagerAssetBundleFolderInitializeSuccess
                                                            , onStorySplashManagerAssetsDownloadFailed);
  }

  /// <summary>
  /// Shows a retry popup at once, without using the failure counter, and appends the device id to
  /// the message. Retry goes through the ad-skipping restart, and close cancels the load.
  /// </summary>
  private void OnStorySplashManagerCdnFAILED() {
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    CommonUserInterface.Instance.HideConnectingAnimation();

    CommonUserInterface.Instance.ShowGenericPopupTwoOverride (
        LocalizationManager2.Instance.GetLocalizedText("errortitle")
      , LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry")
      , this.OnStorySplashManagerAssetsDownloadRetry
      , this.OnStorySplashManagerAssetsDownloadCancel
      , UiScreenId.popupCdnDownloadFailed
      , 0
      , 28
    );
  }

  /// <summary>
  /// Waits a quarter second plus the end of the frame before retrying, so the retry does not start
  /// inside the failure callback.
  /// </summary>
  private IEnumerator Coroutine_OnStorySplashManagerCdnRetry() {
    yield return new WaitForSeconds(0.25f);
    yield return new WaitForEndOfFrame();
    this.OnStorySplashManagerAssetsDownloadRetry();
  }

  #endregion

  #region Show And Hide

  /// <summary>
  /// Shows the splash screen for selected story.
  /// </summary>
  public void Show(UiScreenId appStateToMoveTo) {
    // Clears the static names of the last video layer so a layer from a previous chapter is not
    // reused.
    StoryEnvironmentLayerManager.lastVideoLayerName = StoryEnvironmentLayerManager.lastVideoLayerAssetBundleName = "";

    // Drops any old lobby snapshot, so the prequel sync in this run takes a fresh backup.
    backupLists_pageStackAreaLock_channelNames = null;
    backupLists_pageStackAreaLock_areaNames    = null;
    Account.Instance2.CommitCurrentStory();

    // Halves the configured parallel download count with integer division, so 5 gives 2.
    AssetsManager.Instance2.SetMaxNumberOfParallelDownloads(GameBalance.Instance.GetMnpd() / 2);
    // Configures the progress snapshot that `Update` polls, before any bundle is queued.
    AssetsManager.Instance2.GetLoadingProgressSnapshot().SetRange(0.0f, 1.0f);
    ApplicationFocusManager.Deactivate();
    AssetsManager.Instance2.GetLoadingProgressSnapshot().SetSpeed(SpeedPreset.Slow);
    // Each `Show` starts with the full number of automatic retries.
    adsLoadingOffCounter = 0;

    // Notify that we will play this anthology
    if (null != currentAnthology) {
      SceneLobbyManager2.currentlyPlayingAnthology = currentAnthology.header.index;
    }

    // Play background music
    if(null != currentAnthology && currentAnthology.header.enableSplashScreenAudio) {
      // Tries three music names in turn, stopping at the first that plays: "mussplash", then
      // "mussplash" plus the fallback slot's `AnthologyIndex`, then "splash". `Hide` kills all three
      // because any one of them may be playing.
      if (!AudioManager.SharedInstance.PlayMusic("mussplash", true, -1f, true)) {
        if (!AudioManager.SharedInstance.PlayMusic("mussplash" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), true, -1f, true)) {
          AudioManager.SharedInstance.PlayMusic("splash", true, -1f, true);
        }
      }
    }//if(null != currentAnthology && currentAnthology.header.enableSplashScreenAudio)...

    // Load tutorial tips
    if(null != this.tipsText) {
      // The tip label stays hidden until `Update` pulls the first tip. If an
      // `AnimationCanvasGroupAlpha` is attached, its fade is set to wait 3 s and run for 1 s.
      this.tipsText.gameObject.SetActive(false);
      if(null != tipsText.GetComponent<AnimationCanvasGroupAlpha>()) {
        this.tipsText.GetComponent<AnimationCanvasGroupAlpha>().delayAtStart = 3f;
        this.tipsText.GetComponent<AnimationCanvasGroupAlpha>().animationTime = 1f;
      }

      if(false == forceHideTips) {
        if(null != this.storyHeader && null != currentAnthology) {
          // Probes up to 20 keys such as "story7hint0".."story7hint19" in the table "loadinghints"
          // plus the anthology index. A hint is kept when it is non-null, lacks "not_found" and is
          // longer than 32 characters. Rejections at i = 0..2 are tolerated, and the first
          // rejection after that ends the scan. For example, hint0 missing, hints 1 to 5 valid and
          // hint6 missing yields 5 tips.
          this.tipsList.Clear();
          for(int i = 0; i < 20; i++) {
            string storyHint = AssetLookup.LookupLocalizedText("story" + storyHeader.index + "hint" + i, "loadinghints" + currentAnthology.header.index, LanguageManager.Instance.GetSelectedLanguage());
            if(    storyHint                         != null 
            && false         == storyHint.Contains("not_found") 
            && 32 < storyHint.Length) {
              this.tipsList.Add(storyHint);
            } else if(i > 2) {
              break;
            }
          }
        }//if(null != this.storyHeader && null != currentAnthology)...

        // Update tips.
        if(tipsList.Count > 0) {
          // Tips run in incremental order when the active header's `IsProgressUnset()` holds and in
          // random order otherwise. The values 12f and 175 are passed unchanged.
          if(Account.Instance2.GetActiveStory2(-1).Header.IsProgressUnset()) {
            tipsRandomTextPicker.ConfigureEllipsis(this.tipsList, IdGenerationMode.incremental, 12f, 175);
          } else {
            tipsRandomTextPicker.ConfigureEllipsis(this.tipsList, IdGenerationMode.random, 12f, 175);
          }
        } else {
          this.tipsText.gameObject.SetActive(false);
        }//if(tipsList.Count > 0) {...}else{...}
      }//if(false == forceHideTips)...
    }

    // Applied to the progress snapshot after the tips are prepared and before the fade and the
    // download start.
    AssetsManager.Instance2.GetLoadingProgressSnapshot().ResetProgress(0);

    CommonUserInterface.Instance.GetFader().FadeOut(null);
    this.appStateToReturnTo        = appStateToMoveTo;
    // Activating the object here triggers `OnEnable` if it was inactive, so the dispatcher
    // handlers are registered before the coroutine can lead to any event.
    this.gameObject.SetActive(true);
    // Arms the coroutine gate. Because `skipSponsoredAd` is false on this path, a normal show
    // counts toward the sponsored ad.
    this.isWaitingForReadyToPlayStorySponsoredAd = true;

    ++scriptHitCounter;

    StartCoroutine(Coroutine_PopulateAppByFolder(false));
  }// public void Show(UiScreenId appStateToMoveTo) {...}

  /// <summary>
  /// Runs when the fader has finished covering the screen. Deactivating first triggers `OnDisable`,
  /// which unsubscribes; only then is the hide event dispatched to other listeners.
  /// </summary>
  private void OnHideFadeInComplete() {
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    this.gameObject.SetActive(false);
    EventDispatcher.Instance.Dispatch(onStorySplashManagerHide, 0f);
  }

  /// <summary>
  /// Stops every splash track name `Show` may have started, with a 1 s fade. Deactivation is
  /// deferred to the fader callback, so the screen stays up until it is covered.
  /// </summary>
  public void Hide() {
    AudioManager.SharedInstance.KillMusic("splash", 1f);
    AudioManager.SharedInstance.KillMusic("mussplash", 1f);
    AudioManager.SharedInstance.KillMusic("mussplash" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    CommonUserInterface.Instance.HideConnectingAnimation();
    CommonUserInterface.Instance.GetFader().FadeIn(OnHideFadeInComplete);
  }

  private void OnHideAndCleanCacheFadeInComplete() {
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    this.gameObject.SetActive(false);
    EventDispatcher.Instance.Dispatch(onStorySplashManagerHideAndCleanCache, 0f);
  }

  /// <summary>
  /// Clean cache and back to main menu
  /// </summary>
  public void HideAndCleanCache() {
    // Same teardown as `Hide`, but the fade callback dispatches the clean-cache hide event
    // instead.
    AudioManager.SharedInstance.KillMusic("splash", 1f);
    AudioManager.SharedInstance.KillMusic("mussplash", 1f);
    AudioManager.SharedInstance.KillMusic("mussplash" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
    loadingTime = 0;
    CommonUserInterface.Instance.HideGenericPopupNoButtons();
    CommonUserInterface.Instance.HideConnectingAnimation();
    CommonUserInterface.Instance.GetFader().FadeIn(OnHideAndCleanCacheFadeInComplete);
  }

  /// <summary>
  /// Deactivates immediately, with no fade and no hide event, so listeners of the hide events are
  /// not notified on restart.
  /// </summary>
  private void OnApplicationRestart() {
    CommonUserInterface.Instance.HideConnectingAnimation();
    this.gameObject.SetActive(false);
  }

  #endregion

  #region AppState Handling

  // Checks whether a sponsored ad has to be shown first, then starts the CDN folder initialization.
  private IEnumerator Coroutine_PopulateAppByFolder(bool skipSponsoredAd) {
    // Abort if no start was requested.
    if(false == this.isWaitingForReadyToPlayStorySponsoredAd) {
      // The gate is consumed before the first yield. A run whose entry point did not arm it ends
      // here without doing anything.
      yield break;
    } else {
      this.isWaitingForReadyToPlayStorySponsoredAd = false;
    }
    // A 0.1 s pause before the sponsor check and the CDN step.
    yield return new WaitForSeconds(0.1f);

    // Only normal starts, those not triggered by retries or ads, count toward the sponsored ad,
    // and only when the active header's `IsProgressDiverged()` is false.
    if(false == skipSponsoredAd && false == Account.Instance2.GetActiveStory2(-1).Header.IsProgressDiverged()) {
      Account.Instance2.SeasonPoints++;
      Account.Instance2.SeasonWins++;
    }

    // Every condition must hold: no login streak, both season counters at or above their balance
    // thresholds, the ads platform check passing, an ad ready, and `skipIntrusiveAd` off. For
    // example, with `GetSai()` 3 and `SeasonPoints` at 2, the increment above raises it to 3 and
    // passes, provided `SeasonWins` also qualifies.
    if(Account.Instance2.LoginStreak == 0
    && Account.Instance2.SeasonPoints >= GameBalance.Instance.GetSai()
    && Account.Instance2.SeasonWins >= GameBalance.Instance.GetSae()
    && PlatformChecks.IsNeverAllowed()
    && AdsManagerLP.Instance.IsReadyNonRewarded()
    && false == skipIntrusiveAd) {
      // Clears the timeout popup before the sponsor popup replaces it.
      loadingTime = 0;
      CommonUserInterface.Instance.HideGenericPopupNoButtons();
      CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
          LocalizationManager2.Instance.GetLocalizedText("sponsortitle")
        , LocalizationManager2.Instance.GetLocalizedText("sponsorbody1")
        , LocalizationManager2.Instance.GetLocalizedText("ok")
        , this.OnReadyToWatchSponsoredAd
        , this.OnReadyToWatchSponsoredAd
        , UiScreenId.popupSponsoredAdNotification
        , 0
        , 28
      );
      // Loading pauses here and resumes only through `OnReadyToWatchSponsoredAd`, which both popup
      // buttons call.
      yield break;
    }

    // Without an ad, the CDN step runs directly instead of through its event.
    this.OnStorySplashManagerCdnSUCCESS();
  }//private IEnumerator Coroutine_PopulateAppByFolder(bool skipSponsoredAd) {...}

  // Queues all asset bundles needed by the current story chapter and starts the download.
  private void OnStorySplashManagerAssetBundleFolderInitializeSUCCESS() {
    // The connecting overlay starts at 0 and is updated by `Update` from download progress.
    CommonUserInterface.Instance.ShowConnectingAnimationWithProgress(0);
    CommonUserInterface.Instance.ShowConnectingAnimationShadow();

    // Apply default choice history if there is none yet.
    if(false == Account.Instance2.GetActiveStory2(-1).Header.IsProgressDiverged()) {
      // Applied only when the header's `IsProgressDiverged()` is false.
      Account.Instance2.GetActiveStory2(-1).Body.ResetSceneState();
    }

    // Take over the prequel story's state.
    if(Account.Instance2.GetActiveStory2(-1).Header.IsProgressUnset() && this.storyHeader.prequelIndex >= 0 && this.storyHeader.syncWithPrequel) {
      // The order matters. First, back up the lobby pairs not mirrored in the prop and sound
      // lists. Next, overwrite the body with the prequel's data. Then mirror the new lobby lists
      // into prop and sound lists. Finally, re-apply the backed-up pairs. Running the restore
      // before the copy would let the prequel data overwrite them.
      this.BackupPageStackAreaLockOfPrequelStory();
      Account.Instance2.GetActiveStory2(-1).Body.CopyFrom(Account.Instance2.GetStorySaveSafe(this.storyHeader.prequelIndex, -1).Body, currentAnthology.header.syncWithPrequelAvatarSnapshots);
      CopyPageStackAreaLockToPortNames();
      RestorePageStackAreaLockOfPrequelStory();
    }

    // Sync anthology records with the prequel.
    try {
      // Copies record state from the prequel's record through `CopyFrom3`. When a
      // completed-story requirement is set, this happens only once that story's saved
      // `GetCurrentProgressIndex()` satisfies `IsChapterOverTotalStrict`; otherwise it always happens.
      // Exceptions are logged, so queueing continues either way.
      if(currentAnthology.header.syncWithPrequel && 
      currentAnthology.header.prequelIndex >= 0 &&
      Account.Instance2.GetActiveStory2(-1).Header.IsProgressUnset()) {
        if(currentAnthology.header.completedStoryIndexRequirement >= 0) {
          AssetStoryHeader completedStoryRequirementHeader = AssetLookup.FindStoryHeaderByIndex(currentAnthology.header.completedStoryIndexRequirement);
          if(null != completedStoryRequirementHeader && 
          completedStoryRequirementHeader.IsChapterOverTotalStrict(Account.Instance2.GetStorySaveSafe(completedStoryRequirementHeader.index, -1).Header.GetCurrentProgressIndex())) {
            Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).CopyFrom3(Account.Instance2.GetOrCreateRecord(currentAnthology.header.prequelIndex));
          }
        } else {
          Account.Instance2.GetOrCreateRecord(currentAnthology.header.index).CopyFrom3(Account.Instance2.GetOrCreateRecord(currentAnthology.header.prequelIndex));
        }
      }//if(currentAnthology.header.syncWithPrequel && ...) {...}
    }catch (System.Exception e) { GameUtils.LogException3(e); }

    // Crash prevention.
    if(Account.Instance2.GetActiveStory2(-1).Header.IncrementValue < 0) {
      // A negative `IncrementValue` is replaced with the story's latest ink revision for the current
      // chapter. The value is needed below for the checkpoint comparisons and as the overlay pack
      // index.
      Account.Instance2.GetActiveStory2(-1).Header.IncrementValue = this.storyHeader.GetLatestInkRevision(Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex());
    }

    // The chapter value from `GetCurrentProgressIndex()` is also the index into
    // `storyHeader.chapterAssetPacks`.
    int chapterAssetPackIndex = Account.Instance2.GetActiveStory2(-1).Header.GetCurrentProgressIndex();
    // Hint parsing happens only for chapter packs flagged by `IsChapterPackUnavailable`; the same
    // flag later enables checkpoint-based loading.
    onDemandResourcesDictionariesForSpecialEffects.Clear();
    excludedResourcesList.Clear();
    if (chapterAssetPackIndex < storyHeader.chapterAssetPacks.Count && DisplayTuning.IsChapterPackUnavailable(storyHeader.chapterAssetPacks[chapterAssetPackIndex])) {
      storyHeader.chapterAssetPacks[chapterAssetPackIndex].ResetOnDemandRequests();

      if (null != this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].onDemandResourcesHints) {
        for (int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].onDemandResourcesHints.Count; i++) {
          // Each hint string is parsed into a fresh record, and strings that fail to parse are
          // dropped.
          RecordParser resourcesHint = new RecordParser();          
          if (resourcesHint.TryParseFourPartRecord(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].onDemandResourcesHints[i])) {
            onDemandResourcesDictionariesForSpecialEffects.Add(resourcesHint);
          }
        }
        for (int i = 0; i < onDemandResourcesDictionariesForSpecialEffects.Count; i++) {
          // The fifth argument is true when the record's third value equals this story's index.
          storyHeader.chapterAssetPacks[chapterAssetPackIndex].AddOnDemandRequest(onDemandResourcesDictionariesForSpecialEffects[i].FirstValue, 
            onDemandResourcesDictionariesForSpecialEffects[i].SecondValue,
            onDemandResourcesDictionariesForSpecialEffects[i].ThirdValue,
            onDemandResourcesDictionariesForSpecialEffects[i].FourthValue,
            onDemandResourcesDictionariesForSpecialEffects[i].ThirdValue == storyHeader.index
            );
        }
      }
      if (null != this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].excludedResourcesHints) {
        for (int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].excludedResourcesHints.Count; i++) {
          IntPairParser resourcesHint = new IntPairParser();
          // Valid comma pairs become exclusion entries that `SkipStoryAssetPack` uses for the
          // special-effects bundles further down.
          if (resourcesHint.ParseCommaPair(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].excludedResourcesHints[i])) {
            excludedResourcesList.Add(resourcesHint);
          }
        }
      }
    }

    // Live offer content.
    OfferRecord liveOffer = EntryRegistry2.SelectAvailableEntry("story", false);
    // Bundles only the first available "story" offer that `SelectAvailableEntry` returns, if any.
    if (null != liveOffer) {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleLiveOfferContent,
                                                          liveOffer.AssetIndex,
                                                          -1,
                                                          DownloadAction.startDownloadAndProceed,
                                                          false,
                                                          false,
                                                          false
      );
    }

    // Default avatar packs.
    for (int i = 0; i < currentAnthology.header.defaultAvatarPacks.Count; i++) {
      // All three default avatar pack lists of the anthology are queued without any ownership or
      // slot checks.
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack,
                                                          currentAnthology.header.defaultAvatarPacks[i],
                                                          -1,
                                                          DownloadAction.startDownloadAndProceed,
                                                          false,
                                                          false,
                                                          false
      );
    }
    for (int i = 0; i < currentAnthology.header.defaultAvatarPacks1.Count; i++) {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack,
                                                          currentAnthology.header.defaultAvatarPacks1[i],
                                                          -1,
                                                          DownloadAction.startDownloadAndProceed,
                                                          false,
                                                          false,
                                                          false
      );
    }
    for (int i = 0; i < currentAnthology.header.defaultAvatarPacks2.Count; i++) {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack,
                                                          currentAnthology.header.defaultAvatarPacks2[i],
                                                          -1,
                                                          DownloadAction.startDownloadAndProceed,
                                                          false,
                                                          false,
                                                          false
      );
    }

    // Cached body used for the slot, exposed-pack, special-effects and overlay steps below.
    StorySaveBody activeStoryBody = Account.Instance2.GetActiveStory2(-1).Body;

    // Avatar packs in use, by slot.
    for (int i = 0; i < activeStoryBody.PackIds.Count; i++) {
      // Slot numbers 0, 1 and 2 go with `PackIds`, `BottomIds` and `ShoesItemIds`. A pack is
      // queued when either `DependsOnPack` or `IsPackListed` accepts it for that slot; otherwise it
      // is only logged as skipped.
      if (activeStoryBody.DependsOnPack(activeStoryBody.PackIds[i], 0) || activeStoryBody.IsPackListed(activeStoryBody.PackIds[i], 0)) {
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, activeStoryBody.PackIds[i], -1, DownloadAction.startDownloadAndProceed, false, false, false);
        GameUtils.LogDebugIfEnabledFlag("Avatar pack has been LOADED:" + activeStoryBody.PackIds[i]);
      } else {
        GameUtils.LogDebugIfEnabled("Avatar pack has been SKIPPED:" + activeStoryBody.PackIds[i]);
      }
    }
    for (int i = 0; i < activeStoryBody.BottomIds.Count; i++) {
      if (activeStoryBody.DependsOnPack(activeStoryBody.BottomIds[i], 1) || activeStoryBody.IsPackListed(activeStoryBody.BottomIds[i], 1)) {
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, activeStoryBody.BottomIds[i], -1, DownloadAction.startDownloadAndProceed, false, false, false);
        GameUtils.LogDebugIfEnabledFlag("Avatar pack has been LOADED:" + activeStoryBody.BottomIds[i]);
      } else {
        GameUtils.LogDebugIfEnabled("Avatar pack has been SKIPPED:" + activeStoryBody.BottomIds[i]);
      }
    }
    for (int i = 0; i < activeStoryBody.ShoesItemIds.Count; i++) {
      if (activeStoryBody.DependsOnPack(activeStoryBody.ShoesItemIds[i], 2) || activeStoryBody.IsPackListed(activeStoryBody.ShoesItemIds[i], 2)) {
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, activeStoryBody.ShoesItemIds[i], -1, DownloadAction.startDownloadAndProceed, false, false, false);
        GameUtils.LogDebugIfEnabledFlag("Avatar pack has been LOADED:" + activeStoryBody.ShoesItemIds[i]);
      } else {
        GameUtils.LogDebugIfEnabled("Avatar pack has been SKIPPED:" + activeStoryBody.ShoesItemIds[i]);
      }
    }

    // Always download all purchasable avatar bundles (hidden or exposed).
    for (int i = 0; i < activeStoryBody.ExposedPackIds0.Count; i++) {
      // Unlike the slot lists, the three exposed lists are queued without any per-pack check.
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, activeStoryBody.ExposedPackIds0[i], -1, DownloadAction.startDownloadAndProceed, false, false, false);
      GameUtils.LogDebugIfEnabledFlag("Avatar pack (hidden or exposed) has been LOADED:" + activeStoryBody.ExposedPackIds0[i]);
    }
    for (int i = 0; i < activeStoryBody.ExposedPackIds1.Count; i++) {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, activeStoryBody.ExposedPackIds1[i], -1, DownloadAction.startDownloadAndProceed, false, false, false);
      GameUtils.LogDebugIfEnabledFlag("Avatar pack (hidden or exposed) has been LOADED:" + activeStoryBody.ExposedPackIds1[i]);
    }
    for (int i = 0; i < activeStoryBody.ExposedPackIds2.Count; i++) {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack, activeStoryBody.ExposedPackIds2[i], -1, DownloadAction.startDownloadAndProceed, false, false, false);
      GameUtils.LogDebugIfEnabledFlag("Avatar pack (hidden or exposed) has been LOADED:" + activeStoryBody.ExposedPackIds2[i]);
    }

    // Load all chapter related asset packs.
    if(chapterAssetPackIndex < this.storyHeader.chapterAssetPacks.Count) {
      // The chapter's avatar and avatar extension packs are queued only when the chapter index is
      // within `chapterAssetPacks`.
      for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].avatarPacks.Count; ++i) {
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleAvatarPack,
                                                          this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].avatarPacks[i],
                                                          -1,
                                                          DownloadAction.startDownloadAndProceed,
                                                          false,
                                                          false,
                                                          false
        );
      }

      for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].avatarExtensionPacks.Count; ++i) {
        AssetsManager.Instance2.QueueAssetBundleDownload(
              AssetBundleKind.AssetBundleAvatarExtensionPack
            , this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].avatarExtensionPacks[i]
            , -1
            , DownloadAction.startDownloadAndProceed
            , false
            , false
            , false
        );
      }//for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].avatarExtensionPacks.Count; ++i) {...}
    }//if(chapterAssetPackIndex < this.storyHeader.chapterAssetPacks.Count) {...}

    // When the chapter preloads the avatar scene, all three avatar-screen pack lists are queued,
    // followed by the anthology avatar bundle, which uses `finishDownloadAndProceed` and a final
    // true flag.
    if(chapterAssetPackIndex < this.storyHeader.chapterAssetPacks.Count && this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].preloadAvatarScene) {
      for(int i = 0; i < currentAnthology.header.avatarScreenAvatarPacks.Count ; ++i) {
        AssetsManager.Instance2.QueueAssetBundleDownload(
              AssetBundleKind.AssetBundleAvatarPack
            , currentAnthology.header.avatarScreenAvatarPacks[i] 
            , -1 
            , DownloadAction.startDownloadAndProceed
            , false
            , false
            , false
        );

      }//for(int i = 0; i < currentAnthology.header.avatarScreenAvatarPacks.Count ; ++i) {...}
      for(int i = 0; i < currentAnthology.header.avatarScreenAvatarPacks1.Count; ++i) {
        AssetsManager.Instance2.QueueAssetBundleDownload(
              AssetBundleKind.AssetBundleAvatarPack
            , currentAnthology.header.avatarScreenAvatarPacks1[i] 
            , -1 
            , DownloadAction.startDownloadAndProceed
            , false
            , false
            , false
        );
      }//for(int i = 0; i < currentAnthology.header.avatarScreenAvatarPacks1.Count; ++i) {...}
      for(int i = 0; i < currentAnthology.header.avatarScreenAvatarPacks2.Count; ++i) {
        AssetsManager.Instance2.QueueAssetBundleDownload(
              AssetBundleKind.AssetBundleAvatarPack
            , currentAnthology.header.avatarScreenAvatarPacks2[i] 
            , -1 
            , DownloadAction.startDownloadAndProceed
            , false
            , false
            , false
        );
      }//for(int i = 0; i < currentAnthology.header.avatarScreenAvatarPacks2.Count; ++i) {...}
      // Download hi-res anthology avatars.
      AssetsManager.Instance2.QueueAssetBundleDownload(
              AssetBundleKind.AssetBundleAnthologyAvatar
            , currentAnthology.header.ResolveAssetIndexNonNegative()
            , -1
            , DownloadAction.finishDownloadAndProceed
            , false
            , false
            , true
      );
    }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].preloadAvatarScene) {...}

    // Load custom fader assets.
    if (currentAnthology.header.HasFaderSettings()) {
      // Only custom fader entries with index 2 through 99 are queued; 0, 1 and 100 or above are
      // skipped.
      for (int i = 0; i < currentAnthology.header.customFaderSettings.Count; ++i) {
        if (currentAnthology.header.customFaderSettings[i].index >= 2 && currentAnthology.header.customFaderSettings[i].index < 100) {
          AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleCustomFader,
                                                            currentAnthology.header.customFaderSettings[i].assetIndex,
                                                            -1,
                                                            DownloadAction.startDownloadAndProceed,
                                                            false,
                                                            false,
                                                            false);
        }        
      }
    }

    // Load all small but specific effect bundles per anthology.
    AssetsManager.Instance2.QueueCustomEffectsBundles(currentAnthology.header);

    // Load all npc animation bundles per chapter.
    AssetsManager.Instance2.QueueNpcAnimationBundles(storyHeader, chapterAssetPackIndex);

    // Load all item animation bundles per chapter.
    AssetsManager.Instance2.QueueItemAnimationBundles(storyHeader, chapterAssetPackIndex);

    // The last argument is true when either skip flag matches this device: default compression
    // with `IsDefaultTag()`, or the low-end flag on a `lowEnd` tier. The same expression is passed
    // for every story pack queued below.
    if(chapterAssetPackIndex < this.storyHeader.chapterAssetPacks.Count) {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleKeepAlivePack,
                                                          currentAnthology.header.ResolveAssetIndexNonNegative(), -1, DownloadAction.startDownloadAndProceed, true, false, false, null,
                                                          -1, (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                                           || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));

      // Default asset packs (Background, NPC, Item, POI, etc ...).
      for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks.Count; ++i) {
        // Negative pack indices mark empty entries and are skipped.
        if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index >= 0) {
          var loadByCheckpoint = false;

          // On demand resources: checkpoint based asset packs.
          if(DisplayTuning.IsChapterPackUnavailable(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex])
          && null != this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints
          && this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints.Count > 0) {
            // Checkpoints are scanned from last to first, and the first one whose `minInkRevision`
            // is at or below `IncrementValue` decides. That pack then loads only if the checkpoint's
            // index is negative or equals `OrderCount`; otherwise it is skipped with no fallback.
            // For example, with minimums [0,10,20] and revision 15, entry 1 decides.
            for(int checkpointIndex = this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints.Count - 1; checkpointIndex >= 0; --checkpointIndex) {
              if(Account.Instance2.GetActiveStory2(-1).Header.IncrementValue >= this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints[checkpointIndex].minInkRevision) {
                loadByCheckpoint = true;
                if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints[checkpointIndex].checkpointIndex < 0
                || this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints[checkpointIndex].checkpointIndex == Account.Instance2.GetActiveStory2(-1).Header.OrderCount) {
                  // A non-negative `storyIndexOptional` queues the pack under that other story;
                  // otherwise it is queued under this story's index. The same choice recurs for
                  // music, video, subtitles and SFX.
                  if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].storyIndexOptional >= 0) {
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].storyIndexOptional,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index,
                                        DownloadAction.startDownloadAndProceed,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].keepAlive,
                                        true,
                                        false,
                                        null,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints[checkpointIndex].checkpointIndex,
                                        (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                         || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
                  } else {
                    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                        storyHeader.index,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index,
                                        DownloadAction.startDownloadAndProceed,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].keepAlive,
                                        true,
                                        false,
                                        null,
                                        this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].onDemandResourcesCheckpoints[checkpointIndex].checkpointIndex,
                                        (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                         || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
                  }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].storyIndexOptional >= 0) {...} else {...}
                  GameUtils.LogDebugIfEnabledFlag("Asset pack has been LOADED according to on demand resources data:" + this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index);
                } else {
                  GameUtils.LogDebugIfEnabled("Asset pack has been SKIPPED according to on demand resources data:" + this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index);
                }
                break;
              }
            }// for(int checkpointIndex = ...; checkpointIndex >= 0; --checkpointIndex) {...}
          }

          // Runs when no checkpoint matched or the chapter is not flagged. The pack is then queued
          // with checkpoint -1 and with its own `keepAlive` setting.
          if(false == loadByCheckpoint) {
            if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].storyIndexOptional >= 0) {
              AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].storyIndexOptional,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index,
                                  DownloadAction.startDownloadAndProceed,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].keepAlive,
                                  true,
                                  false,
                                  null,
                                  -1,
                                  (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                   || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
            } else {
              AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                  storyHeader.index,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index,
                                  DownloadAction.startDownloadAndProceed,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].keepAlive,
                                  true,
                                  false,
                                  null,
                                  -1,
                                  (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                   || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
            }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].storyIndexOptional >= 0)...
          }//if(false == loadByCheckpoint) {...}
        }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks[i].index >= 0) {...}
      }//for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacks.Count; ++i) {...}

      // Load chapter music (with checking of pack index).
      for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic.Count; ++i) {
        // Music packs are always queued with `keepAlive` true, unlike the default packs, which use
        // their own setting.
        if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic[i].index >= 0) {
          if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic[i].storyIndexOptional >= 0) {
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic[i].storyIndexOptional,
                                this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic[i].index,
                                DownloadAction.startDownloadAndProceed,
                                true,
                                true,
                                false,
                                null,
                                -1,
                                (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                 || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
          } else {
            AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                storyHeader.index,
                                this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic[i].index,
                                DownloadAction.startDownloadAndProceed,
                                true,
                                true,
                                false,
                                null,
                                -1,
                                (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                 || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
          }
        }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic[i].index >= 0) {...}
      }//for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksMusic.Count; ++i) {...}

      // Video.
      if(PlatformChecks.IsAlwaysReady() && false == GameBalance.Instance.IsFdvpSet()) {
        // Video packs are queued only when `IsAlwaysReady()` holds and `IsFdvpSet()` is false,
        // through the NoSkip variant, whose last argument is `IsSafeToRunNow()`.
        for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo.Count; ++i) {
          if(storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].index >= 0) {
            if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].storyIndexOptional >= 0) {
              AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].storyIndexOptional,
                                  storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].index,
                                  DownloadAction.startDownloadAndProceed,
                                  true,
                                  true,
                                  false,
                                  null,
                                  -1,
                                  "",
                                  false,
                                  PlatformChecks.IsSafeToRunNow());
            } else {
              AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack,
                                  storyHeader.index,
                                  storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].index,
                                  DownloadAction.startDownloadAndProceed,
                                  true,
                                  true,
                                  false,
                                  null,
                                  -1,
                                  "",
                                  false,
                                  PlatformChecks.IsSafeToRunNow());
            }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].storyIndexOptional >= 0) {...}else {...}
          }//if(storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo[i].index >= 0) {...}
        }//for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideo.Count; ++i) {...}

        // Localized custom-made subtitles.
        LanguageCode selectedLanguage = LanguageManager.Instance.GetSelectedLanguage();
        // Subtitle lists are indexed by the numeric language code. A language value at or beyond
        // the list's count, or a null list or item list, means no subtitle packs are queued.
        if(null != this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized
           && (int)selectedLanguage < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized.Count
           && null != this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items) {
          for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items.Count; ++i) {
            if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items[i].index >= 0) {
              if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items[i].storyIndexOptional >= 0) {
                AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack,
                                    this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items[i].storyIndexOptional,
                                    this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items[i].index,
                                    DownloadAction.startDownloadAndProceed,
                                    true,
                                    true,
                                    false,
                                    null,
                                    -1,
                                    "",
                                    false,
                                    PlatformChecks.IsSafeToRunNow());
              } else {
                AssetsManager.Instance2.QueueAssetBundleDownloadNoSkip(AssetBundleKind.AssetBundleStoryAssetPack,
                                    storyHeader.index,
                                    this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized[(int)selectedLanguage].items[i].index,
                                    DownloadAction.startDownloadAndProceed,
                                    true,
                                    true,
                                    false,
                                    null,
                                    -1,
                                    "",
                                    false,
                                    PlatformChecks.IsSafeToRunNow());
              }
            }
          }
        }//if(null != this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksVideoLocalized ...)
      }

      // SFX.
      bool loadSfxBundles = true;

      // `&&` binds tighter than `||`, so each skip flag pairs only with its own tier; the high
      // tier is tested as tier value 0.
      if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadSfxForLow  &&  PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd 
      || this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadSfxForMid  &&  PlatformChecks.GetCurrentTier() == DeviceTier.midEnd
      || this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadSfxForHigh &&  (int)PlatformChecks.GetCurrentTier() == 0) {
          loadSfxBundles = false;
      }

      // A low-end device never loads SFX, whatever the chapter flags say.
      if(PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd) {
          loadSfxBundles = false;
      }
        
      // SFX also needs the volume not to be silent and `IsCooldownExpired()` to be false.
      if(loadSfxBundles && false == Account.Instance2.IsVolumeSilent() && false == Account.Instance2.IsCooldownExpired()) {
        for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx.Count; ++i) {
          if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].index >= 0) {
            if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].storyIndexOptional >= 0) {
              AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].storyIndexOptional,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].index,
                                  DownloadAction.startDownloadAndProceed,
                                  true,
                                  true,
                                  false,
                                  null,
                                  -1,
                                  (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                   || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
            } else {
              AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                  storyHeader.index,
                                  this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].index,
                                  DownloadAction.startDownloadAndProceed,
                                  true,
                                  true,
                                  false,
                                  null,
                                  -1,
                                  (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                   || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd));
            }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].storyIndexOptional >= 0) {...} else {...}
          }//if(this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx[i].index >= 0) {...}
        }//for(int i = 0; i < this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].assetPacksSfx.Count; ++i) {...}
      } else {
        GameUtils.LogDebugIfEnabled("SKIPPED loading of SFX bundles due to override or because SFX is off in settings.");
      }
    }//if(chapterAssetPackIndex < this.storyHeader.chapterAssetPacks.Count) {...}

    // Special effects bundles
    for (int i = 0; i < activeStoryBody.FavoriteIds.Count; i++) {
      // `FavoriteIds`, `PackSlots` and `OwnedIds` are parallel lists read at the same i, so the
      // latter two must be at least as long as `FavoriteIds`. A pack is kept alive when its owned
      // flag equals 1. Entries excluded by the chapter's hints are skipped.
      if (false == SkipStoryAssetPack(activeStoryBody.FavoriteIds[i],
                                      activeStoryBody.PackSlots[i])) {
        AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                                          activeStoryBody.PackSlots[i],
                                                          activeStoryBody.FavoriteIds[i],
                                                          DownloadAction.startDownloadAndProceed,
                                                          activeStoryBody.OwnedIds[i] == 1,
                                                          true,
                                                          false,
                                                          null,
                                                          -1,
                                                          chapterAssetPackIndex < this.storyHeader.chapterAssetPacks.Count
                                                          && ((this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForDefaultCompression && DisplayTuning.IsDefaultTag())
                                                           || (this.storyHeader.chapterAssetPacks[chapterAssetPackIndex].skipLoadKeepAliveBundlesForLowEndDevices     && PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd)));
      }
    }

    // Lobby offer bundles
    QueueLobbyOfferBundles();

    // Overlay
    activeStoryBody.ContentRevision = 0;
    // The ink revision, filled in above if it was negative, serves as the pack index of this
    // story's overlay bundle.
    int inkRevision = Account.Instance2.GetActiveStory2(-1).Header.IncrementValue;

    AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                    storyHeader.index,
                                    inkRevision,
                                    DownloadAction.startDownloadAndProceed,
                                    false,
                                    true,
                                    false);

    // Main cast
    if(storyHeader.assetsIndex < 0) {
      // The main story bundle uses the header's `assetsIndex` when it is 0 or more; otherwise it
      // uses the story index itself. Either way it is queued with `finishDownloadAndProceed`.
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStory,
                                                       storyHeader.index,
                                                       -1,
                                                       DownloadAction.finishDownloadAndProceed,
                                                       false,
                                                       true,
                                                       false);
    } else {
      AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStory,
                                                        storyHeader.assetsIndex,
                                                        -1,
                                                        DownloadAction.finishDownloadAndProceed,
                                                        false,
                                                        true,
                                                        false);
    }

    // Send to analytics the users which reach the download.
    if(Account.Instance2.GetDaysSinceInstall() < 1
    && 1 == Account.Instance2.GemCount
       ) {
      // Logged only for players in their first install day whose `GemCount` is exactly 1.
      FirebaseAnalyticsManager.Instance.LogEvent(
            true
          , TelemetryEventCode.d1Ret.ToString()
          , ClientEventCode.d1Board.ToString()
          , AnalyticsEventId.d1StoryCdnSt.ToString()
          , true
          , false
      );
    }

    // Start
    AssetsManager.Instance2.DownloadQueuedAssetBundles(onStorySplashManagerAssetsDownloadSuccess, onStorySplashManagerAssetsDownloadFailed, false);
    // The start event is logged after the queue is handed over, and `loadingTime` is reset so the
    // long-download hint measures from this point.
    FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldStart.ToString(), AnalyticsEventId.cdnSplToSty.ToString(), false, false);
    loadingTime = 0;
  }//private void OnStorySplashManagerAssetBundleFolderInitializeSUCCESS() {...}

  /// <summary>
  /// Runs only when `IsLngfeEnabled()` holds. For each lobby entry whose offer rules exist, pass
  /// `JIBOHKFFCAC` and have a positive `BaseAmount`, it queues `BaseAmount` as the story and
  /// `BonusAmount` as the pack, forces chapter lifetime, and queues one NPC animation bundle per
  /// tier id. The loop follows `LobbyAssetNames.Count` but reads `LobbyAssetIds`, so both must be
  /// equally long. Exceptions are logged, and bundles already queued stay queued.
  /// </summary>
  private void QueueLobbyOfferBundles() {
    try {
      if(false == GameBalance.Instance.IsLngfeEnabled()) return;

      for(int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetNames.Count; i++) {
        ShopOfferRules offerRules = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().FindEntryByName(Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetIds[i], -1);
        if(null != offerRules
        && AssetsManager.Instance2.lobbyDataAsset.OCKGFBJOFDL().JIBOHKFFCAC(Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetIds[i], -1)
        && offerRules.BaseAmount > 0) {
          AssetsManager.Instance2.QueueAssetBundleDownload(AssetBundleKind.AssetBundleStoryAssetPack,
                                                            offerRules.BaseAmount,
                                                            offerRules.BonusAmount,
                                                            DownloadAction.startDownloadAndProceed,
                                                            false,
                                                            true,
                                                            false);
          AssetsManager.Instance2.ForceQueuedAssetBundleChapterLifetime(AssetBundleKind.AssetBundleStoryAssetPack, offerRules.BaseAmount, offerRules.BonusAmount);
          for(int j = 0; j < offerRules.TierIds.Count; j++) {
            AssetsManager.Instance2.QueueNpcAnimationBundle(offerRules.TierIds[j]);
          }
        }
      }
    } catch(System.Exception e) { GameUtils.LogException3(e); }
  }//private void QueueLobbyOfferBundles() {...}

  #endregion

  /// <summary>
  /// Returns true if the asset pack is excluded by the chapter's on demand resources data.
  /// </summary>
  private bool SkipStoryAssetPack(int assetPackIndex, int storyIndex) {
    // Returns true on the first exclusion whose pack index matches and whose story either equals
    // the given one or, when the given story is negative, equals this story's index. With the
    // exclusion (12,7) and story index 7: (12,7) and (12,-1) are skipped, and (12,5) is kept.
    for(int i = 0; i < this.excludedResourcesList.Count; ++i) {
      if(this.excludedResourcesList[i].firstValue == assetPackIndex) {
        if(storyIndex == this.excludedResourcesList[i].secondValue
        || 0 > storyIndex && storyHeader.index == this.excludedResourcesList[i].secondValue
        ) {
          return true;
        }
      }
    }//for(int i = 0; i < this.excludedResourcesList.Count; ++i) {...}

    // No exclusions parsed, or no match, means the pack is queued.
    return false;
  }
}//public class StorySplashManager : MonoBehaviour
