/*
 * Loads and starts a story chapter and handles several chapter-level screens and popups.
 * LoadStoryChapter decrypts the chapter's ink asset with chapterSecurityKey and builds an Ink
 * story from it. It then restores saved state and rebuilds environment, audio, chat, choice and
 * animation settings from the active story record returned by
 * Account.Instance2.GetActiveStory2(-1). Each load failure except a missing ink asset shows a
 * popup whose buttons both call OnBackClick, and every path returns a delay. anthology is assigned
 * during loading and later read by GetWardrobeCount and RequestEnergyConsume. The other methods
 * pause video layers, toggle image effects, request energy consumption, decide whether a lobby
 * entry is locked and build the chapter rewind confirmation.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Debug = UnityEngine.Debug;

///
/// A controller for the main story scene (scene story).
///
public partial class SceneStoryManager : MonoBehaviour {

  /// <summary>
  /// Coroutine that must be started with StartCoroutine; after the delay it fades out preWarmFader
  /// over 1.45 seconds, and does nothing visible if the fader is null.
  /// </summary>
  private System.Collections.IEnumerator LoadStoryDelayed(float delay) {
    yield return new WaitForSeconds(delay);
    if (null != preWarmFader) {
      preWarmFader.FadeOutWithCustomFader(1.45f);
    }
  }
    
  /// <summary>
  /// Pauses only non-null, active layers whose object name contains "layervideo" and not "loop", so
  /// looping videos keep playing. It sums what PauseVideoIfPlaying returns; for example, results 1
  /// and 0 give 1, which returns true.
  /// </summary>
  private bool PauseVideoLayers() {
    var pausedCount = 0;
    for (int i = 0; i < environmentLayers.Count; i++) {
      if (null != environmentLayers[i] && environmentLayers[i].gameObject.name.Contains("layervideo") && !environmentLayers[i].gameObject.name.Contains("loop") &&   environmentLayers[i].gameObject.activeSelf) {
        pausedCount += environmentLayers[i].PauseVideoIfPlaying();
      }
    }
    return pausedCount > 0;
  }


  ///
  /// Count and return how many custom outfit of the character are specified in the story header.
  ///
  private int GetWardrobeCount() {
    // Returns the header's custom wardrobe count when anthology exists and has wardrobe settings;
    // a null anthology, missing settings or a logged exception all fall through to 1.
    try {
      if (null != anthology) {
          if (anthology.header.HasWardrobeSettings())
          {
            return anthology.header.customWardrobeSettings.Count;
          }
      }
    } catch (System.Exception ex) {
        GameUtils.LogException3(ex);
    }
    return 1;
  }
    

  /// <summary>
  /// Nothing changes when imageEffects is null, even if imageEffectsOvr is set; the overlay effects
  /// are only touched alongside the main ones.
  /// </summary>
  private void RefreshImageEffects() {
    if (IsPostEnabled()) {
      if (null != imageEffects) {
        if (null != imageEffectsOvr) {
          imageEffectsOvr.ShowAllEffectsWithTag("");
        }
        imageEffects.ShowAllEffectsWithTag("");
        ShowImageEffects("");
      }
    } else {
      if (null != imageEffects) {
        if (null != imageEffectsOvr) {
          imageEffectsOvr.HideAllEffects();
        }
        imageEffects.HideAllEffects();
        ShowImageEffects("2");
      }
    }
  }
    
  /// <summary>
  /// Stores the lite sync state before logging the analytics event and showing the parent cards
  /// warning.
  /// </summary>
  private void OnLiteSelected() {
    Account.Instance2.SetSyncState(BuildVariant.lite);
    FirebaseAnalyticsManager.GetInstance().LogEvent(false, TelemetryEventCode.gnrSelect.ToString(), ClientEventCode.frAccept.ToString(), AnalyticsEventId.liteSelected.ToString(), true, true);
    ShowParentCardsWarning();
  }
    
  private void ClearChoicePanels() {
    // Character coroutines are stopped first, then NPC, dialogue and player entries are removed,
    // each call given null instead of a key.
    StopCharacterCoroutinesByName(null);
    RemoveNpcByKey(null);
    FlushDialogueFor(null);
    RemovePlayerByKey(null);
  }
    
  private void ShowProfileSaveCutscene() {
    // The reward counter is set to -45 before the profile save input popup opens.
    Account.Instance2.SetRewardCounter(-45);
    CommonUserInterface.Instance.ShowPopupProfileSaveCutsceneInput();
  }
    
  /// 
  /// Check if the next selected story is playable or not and return true if the
  /// story should not be played or false if the story can be played.
  /// 
  private bool IsLobbyEntryLocked(string entry) {
    // Returns false (playable) for a null or empty entry. A numeric entry is first resolved
    // through FindOption to an option's Label, and a missing option counts as locked. For example,
    // "3" resolves to option 3's label, which must then appear in LobbyAssetIds; any exception
    // also returns true.
    try {
      if (null == entry || entry.Length == 0) {
        return false;
      }
      string storyKey = entry;
      int lobbyIndex = -1;
      bool found;
      if (int.TryParse(entry, out lobbyIndex)) {
        ShopOfferRules option = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().FindOption(lobbyIndex, LoungeDataLoader.GetRewardScreenIndex());
        if (null == option) {
          GameUtils.LogDebugIfEnabled("aind" + lobbyIndex.ToString() + "sslind");
          return true;
        }
        storyKey = option.Label;
      }
      found = false;
      // Linear search with ordinal string equality over the active story's LobbyAssetIds.
      for (int i = 0; i < Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetIds.Count; i++) {
        if (storyKey.Equals(Account.Instance2.GetActiveStory2(-1).Body.LobbyAssetIds[i])) {
          found = true;
          break;
        }
      }
      // Locked when the key is absent, when the dash flag is clear, or when
      // LHIAJDOMPAE().JIBOHKFFCAC reports true for the key.
      return !found 
        || !GameBalance.GetInstance().IsDashFlagSet() 
        || AssetsManager.Instance2.lobbyDataAsset.LHIAJDOMPAE().JIBOHKFFCAC(storyKey, LoungeDataLoader.PFEKCCGOPFP());
    } catch (System.Exception ex) {
      GameUtils.LogExceptionWithPrefix(ex);
      return true;
    }
  }

  ///
  /// Start the consume energy operation.
  ///
  private void RequestEnergyConsume() {
    // The first chapter of a story whose header index is a multiple of 5 (0, 5, 10...) skips the
    // backend call and goes straight to StartLoungeSetup.
    if (chapterIndex == 0 && storyHeader.index % 5 == 0) {
      StartLoungeSetup();
    } else {
      // -1 marks the result as pending until one of the two callbacks runs. anthology must be
      // non-null here because its header index is sent with the request.
      consumeEnergyBackendOperationResult = -1;
      CommonUserInterface.Instance.ShowConnectingAnimation(96);
      BackendOperationsManager.Instance2.RequestConsumeEnergy(onConsumeEnergySuccess, onConsumeEnergyException, Account.ComposeId2(storyHeader.index, Account.Instance2.GetSaveSlotForStory(storyHeader.index)), chapterIndex, anthology.header.index);
    }
  }
    
  /// 
  /// Set as active the player character and stage
  /// so they can be rendered.
  /// 
  private void ShowPlayerRenderTexture() {
    // Enables the offscreen player camera and canvas only when an overlay is active or a choice is
    // recorded or queued; this method never disables them.
    if (activeOverlayCount > 0 || ChoiceHistory.Count > 0 || ChoiceQueue.Count > 0) {
      playerCharacterOffscreenRenderCamera.gameObject.SetActive(true);
      playerCharacterRenderTextureCanvas.enabled = true;
    }
  }

  ///
  /// Initialize.
  ///
  private float LoadStoryChapter() {

    // Default delay, returned unless the tier check below replaces it.
    float loadDelay = 839f;

    // Emotion and animation versions are reset before loading so a failed load leaves these
    // defaults; a successful load overwrites them near the end.
    NonPlayerCharacterManager.SetEmotionsSystemVersion(1);
    PlayerCharacterManager.SetEmotionsSystemVersion(1);
    ImageFrameAnimation.SetAnimationSystemVersionOverride(-1);

    if (null != inkAsset) {

      // Without a key, decryption is not attempted: the popup is shown and the default delay is
      // returned.
      if (chapterSecurityKey.Length == 0) {
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("analogglitch20_2"), LocalizationManager2.Instance.GetLocalizedText(LocalizationConstants.StoryKeyMissingText), LocalizationManager2.GetInstance().GetPlainFormattedText(LocalizationConstants.StoryLoadErrorButtonText), new UnityEngine.Events.UnityAction(OnBackClick), new UnityEngine.Events.UnityAction(OnBackClick), UiScreenId.popupExportSaveSelect, 1632f, 60);
        return loadDelay;
      }
        
      // Name and color lookup tables are set from the active story before any chapter text is
      // parsed.
      LocalizationTextParser.SetLookupTables(Account.Instance2.GetActiveStory2(-1).Body.BlockedNames, Account.Instance2.GetActiveStory2(-1).Body.ColorTags);
      try {
        // PendingSceneName receives the decrypted Ink JSON text; a decryption failure shows a
        // popup and returns 1731.
        PendingSceneName = GameUtils.DecryptAesBase64(inkAsset.text, chapterSecurityKey);
      } catch (System.Exception ex) {
        CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("s"), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("OnBackendRequestFriendDeleteException"), LocalizationManager2.GetInstance().GetText("OnPopupProfileCredoInputCancel"), new UnityEngine.Events.UnityAction(OnBackClick), new UnityEngine.Events.UnityAction(OnBackClick), UiScreenId.popupQuestionLevel, 969f, 22);
        GameUtils.LogException3(ex);
        return 1731f;
      }
      // Decrypted text without this literal marker skips the whole setup and reaches the popup in
      // the final else branch.
      if (PendingSceneName.Contains("loungeopenwardrobe")) {
        try {
          // Builds the Ink runtime story and binds story variables to it; a parse failure returns
          // 1034.
          inkStory = new global::Ink.Runtime.Story(PendingSceneName);
          StoryVariables.AssignStoryAlt4(inkStory);
        } catch (System.Exception ex) {
          CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetFormattedText("cardoptionsloadingthemelostbonus"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText(LocalizationConstants.StoryParseFailedText), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("serversync"), new UnityEngine.Events.UnityAction(OnBackClick), new UnityEngine.Events.UnityAction(OnBackClick), UiScreenId.screenAvatar, 440f, -24);
          GameUtils.LogException3(ex);
          return 1034f;
        }

        // Runs only after inkStory exists.
        FindChapterEndIndex();

        // TransitionEffects defaults are cleared to null when no anthology is found, so no earlier
        // header stays assigned.
        anthology = AssetLookup.GetAnthologyByStoryFromOne(storyHeader.index);
          
        // Check if storyheader is available.
        if (null != anthology) {
          TransitionEffects.DefaultsAsset = anthology.header;
        } else {
          TransitionEffects.DefaultsAsset = null;
        }

        // When a saved state exists and Progress[0] equals Progress[1], the state is replaced by
        // "p". Because the next check needs more than one character, "p" is never loaded and the
        // Ink story starts from its beginning. Progress needs at least two entries.
        if (Account.Instance2.GetActiveStory2(-1).Body.AvatarName != null && Account.Instance2.GetActiveStory2(-1).Body.AvatarName.Length > 0 && Account.Instance2.GetActiveStory2(-1).Header.Progress[0] == Account.Instance2.GetActiveStory2(-1).Header.Progress[1]) {
          Account.Instance2.GetActiveStory2(-1).Body.AvatarName = "p";
       
          CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.GetInstance().GetFormattedText("$CHAPTSTART"), LocalizationManager2.GetInstance().TranslateKey("blur"), LocalizationManager2.Instance.GetFormattedText("OnRestorePurchasesZeroResult"), UiScreenId.popupLocalizationQuestion, 1312f, 60);
        }

        if (Account.Instance2.GetActiveStory2(-1).Body.AvatarName != null && Account.Instance2.GetActiveStory2(-1).Body.AvatarName.Length > 1) {
          try {
            // Restores saved Ink state; a failure shows a popup and returns 1970, after anthology
            // has already been set.
            inkStory.state.LoadJson(Account.Instance2.GetActiveStory2(-1).Body.AvatarName);
          } catch (System.Exception ex) {
            CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(LocalizationManager2.Instance.GetLocalizedText("OnRewardSubsequentEpisodeClick"), LocalizationManager2.CreateLoggedInstance().TranslateKey("locked"), LocalizationManager2.GetInstance().TranslateKey("layervideo"), new UnityEngine.Events.UnityAction(OnBackClick), new UnityEngine.Events.UnityAction(OnBackClick), UiScreenId.popupStoryLanguageSelect, 1180f, -52);
            GameUtils.LogExceptionWithPrefix(ex);
            return 1970f;
          }
        }

        // The saved environment is shown and placed using Gender cast to ScreenSide and Mood cast
        // to VerticalPosition. preWarmFader is hidden in both branches and must be non-null here.
        if (HasEnvironment(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2)) {
          ShowEnvironment2(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2);
          MoveEnvironmentTo(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2, (ScreenSide)Account.Instance2.GetActiveStory2(-1).Body.Gender, global::TextSpeed.normal, (Ease)118);
          MoveEnvironmentVertical(Account.Instance2.GetActiveStory2(-1).Body.AvatarName2, (VerticalPosition)Account.Instance2.GetActiveStory2(-1).Body.Mood, global::TextSpeed.immediate, (Ease)(-62));
          preWarmFader.gameObject.SetActive(false);
        } else {
          preWarmFader.gameObject.SetActive(false);
        }
        // SetupLoungeLayers(true) always runs because it is the first operand. The tier delay
        // applies only if it returns true, content tier is at least 5, a video camera exists, the
        // platform is ready and the Fdvp flag is clear.
        if (SetupLoungeLayers(true) && storyProgress.Body.ContentTier >= 5 
                              && null != videoPlaybackCamera 
                              && PlatformChecks.IsAlwaysReady() && !GameBalance.GetInstance().IsFdvpSet()) {
          loadDelay = PlatformChecks.GetTierThreshold();
        }
        // The current music is faded out first. A track of one character only gets
        // PlayMusicIfIdle, while longer tracks also reach the anthology-dependent branch.
        AudioManager.GetInstanceVerified().FadeMusicWithKill(Account.Instance2.GetActiveStory2(-1).Body.EyeStyle, 1813f);
        if (Account.Instance2.GetActiveStory2(-1).Body.AudioTrack.Length > 0) {
          AudioManager.GetSnapshotInstance().PlayMusicIfIdle(storyProgress.Body.ResolveItemAlias(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack), 525f);
        }
        if (Account.Instance2.GetActiveStory2(-1).Body.AudioTrack.Length > 1) {
          if (anthology.header.ambientFreeAudio) {
            AudioManager.GetInstanceVerified().PlayMusicTagged(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, true, 848f, true);
          } else {
            AudioManager.GetInstance().PlayAmbientUnavailable(Account.Instance2.GetActiveStory2(-1).Body.AudioTrack, false, 846f, false);
          }
        }

        // Sets the default language from the saved language code.
        DefaultLangStep.DefaultLanguage = LanguageManager.ParseLanguageAliasExtended(Account.Instance2.GetActiveStory2(-1).Body.LanguageCode);

        // In this case, chat history element is used in the story.
        if (null != storyChatPrefab) {

          // A non-empty ConfirmLabel builds display options; chat settings and the story chat need
          // a Category longer than one character.
          if (Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel != null && Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel.Length > 0) {
            CurrentDisplayOptions = new(Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel);
          } else {
            CurrentDisplayOptions = null;
          }

          if (Account.Instance2.GetActiveStory2(-1).Body.Category != null && Account.Instance2.GetActiveStory2(-1).Body.Category.Length > 1) {
            chatSettings = new(Account.Instance2.GetActiveStory2(-1).Body.Category);
            AddStoryChat(1);
          } else {
            chatSettings = null;
          } 

        } else {

          // Warn about chats in story not played.
          if (Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel != null && Account.Instance2.GetActiveStory2(-1).Body.ConfirmLabel.Length > 0) {
            // Without a chat prefab, saved chat data is only reported through debug logs and not
            // restored.
            GameUtils.LogDebugTextIfEnabled("skinshopinfobonus");
          }
 
          // Warn about chats in story not played.
          if (Account.Instance2.GetActiveStory2(-1).Body.Category != null && Account.Instance2.GetActiveStory2(-1).Body.Category.Length > 0) {
            GameUtils.LogDebugTextIfEnabled(ANM.EMPTY_STRING);
          }

        }


        if (Account.Instance2.GetActiveStory2(-1).Body.Signature != null && Account.Instance2.GetActiveStory2(-1).Body.Signature.Length > 0) {
          // A saved signature rebuilds the pending choice. An exception from the cost check is
          // logged and loading continues.
          pendingChoice = new(Account.Instance2.GetActiveStory2(-1).Body.Signature);
          ReleaseMappedNpcLooks(pendingChoice);
          try {
            if (pendingChoice.HasPositiveCostAny()) {
              ApplicationFocusManager.ResetToDisabled();
            }
          }
          catch (System.Exception ex) {
            GameUtils.LogExceptionWithPrefix(ex);
          }
        } else {
          pendingChoice = null;
        }
        if (Account.Instance2.GetActiveStory2(-1).Body.Background != null && Account.Instance2.GetActiveStory2(-1).Body.Background.Length > 1) {
          // Needs more than one character, unlike the Signature check above.
          alternatePremiumChoiceSet = new(Account.Instance2.GetActiveStory2(-1).Body.Background);
        } else {
          alternatePremiumChoiceSet = null;
        }
        // The primary button is interactable only when Offset is not 1 and AvatarId has more than
        // one character.
        SetPrimaryButtonInteractable(Account.Instance2.GetActiveStory2(-1).Body.Offset != 1 && Account.Instance2.GetActiveStory2(-1).Body.AvatarId.Length > 1);
        // storyLoaded is set only on this fully successful path; PendingIndex is then copied from
        // ItemId.
        storyLoaded = true;
        Account.Instance2.GetActiveStory2(-1).Body.PendingIndex = Account.Instance2.GetActiveStory2(-1).Body.ItemId;

        RefreshImageEffects();
          
        // Replaces the defaults set at the start with the saved story's modes.
        NonPlayerCharacterManager.SetEmotionsSystemVersion(Account.Instance2.GetActiveStory2(-1).Body.GetMode());
        PlayerCharacterManager.SetEmotionsSystemVersion(Account.Instance2.GetActiveStory2(-1).Body.GetMode());
        ImageFrameAnimation.SetAnimationSystemVersionOverride(Account.Instance2.GetActiveStory2(-1).Body.GetSelectedSlot());
        AnimationTranslation.SetTranslationSystemVersion(Account.Instance2.GetActiveStory2(-1).Body.GetVersion());
        // Custom faders are applied only for DefaultSlot values of 8 or more.
        if (Account.Instance2.GetActiveStory2(-1).Body.DefaultSlot >= 8) {
          ApplyCustomFaders(Account.Instance2.GetActiveStory2(-1).Body.DefaultSlot);
        }

        // Final step, run after all state is restored.
        ResetLoadingAndHidePopup();

      } else {
        CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("OnPopupSaveSlotInputCancel"), LocalizationManager2.CreateLoggedInstance().TranslateKey("plya"), new UnityEngine.Events.UnityAction(OnBackClick), new UnityEngine.Events.UnityAction(OnBackClick), UiScreenId.popupRateSpecial, 1547f, -98);
      }
    } else {
      // A missing ink asset only logs and returns the default delay, with no popup.
      GameUtils.LogDebugMessageIfEnabled(ANM.COULD_NOT_LOAD_STORY_ASSET);
    } 
    return loadDelay;
  }

  public void ResetStoryProgress() {
    // Shows a non-rewarded ad when one is ready, otherwise triggers or queues an event; both paths
    // then reset SeasonRank to 1 and the ad delay counter to 0.
    if (AdsManagerLP.GetSingleton().IsReadyNonRewarded()) {
      AdsManagerLP.Instance.ShowAdNonRewarded("</i>", ANM.EMPTY_STRING, "Asset bundle load operation failed during parallel mode.");
    } else {
      // Process continues anyway.
      EventDispatcher.Instance.TriggerOrQueueD("type", 617f);
    }
    Account.Instance2.SeasonRank = 1;
    intrusiveAdDelayCounter = 0;
  }
    

  /// 
  /// Setup chat history element for the story (only if chat history system is selected).
  /// 
  private void PlayChatScript() {
    // Commits the active pack's pending data only when DefaultOrder is 1, a chat prefab exists and
    // a pack is present.
    if (CutsceneStep.DefaultOrder == 1 && null != storyChatPrefab && Account.Instance2.GetActiveStory2(-1).Body.GetActivePack() != null) {
        Account.Instance2.GetActiveStory2(-1).Body.GetActivePack().CommitPending();
    }
  }

  private SafeCounter[] GetStoryChoices() {
    // Stat variables are refreshed first. The returned array is the characterSlots field itself,
    // so callers share it.
    RefreshStatVariables();
    return characterSlots;
  }

  ///
  /// Shown on errors for cdn data fetching.
  ///
  public void OnGetCdnDataBeforeOnDemandException() {
    CommonUserInterface.Instance.HideConnectingAnimation();
    // The device id is appended in parentheses, and both buttons call ContinueAfterCdnData, so
    // dismissing also retries.
    CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error") + " (" + Account.Instance2.DeviceId + ")", LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityEngine.Events.UnityAction(ContinueAfterCdnData), new UnityEngine.Events.UnityAction(ContinueAfterCdnData), UiScreenId.popupBackendError, 0f, 28);
      
  }


  ///
  /// Confirm chapter rewind operation and restart the current chapter.
  ///
  private void ShowChapterRewindPopup() {
    try {
      // Needs ExtraData and at least one acquired item; otherwise a "rewindmissing" popup is
      // shown.
      if (null != storyProgress.Body.ExtraData && storyProgress.Body.AcquiredItems.Count > 0) {
        var title = "";
        var content = "";
        var rewindNotice = "";
        int positionRewind = 0;
        // A non-empty first item selects the "0" title and body and is shown bold in brackets; an
        // empty one selects the "1" texts.
        if (storyProgress.Body.AcquiredItems[0].Length > 0) {
          content = LocalizationManager2.Instance.GetLocalizedText("rewinbody0");
          var commandTextSize = 128;
          var commandText = GameUtils.DecodeBase64Text(storyProgress.Body.AcquiredItems[0]);
          // The cut point is 128 characters unless a '>' ends after that. For example, a last '>'
          // at index 140 gives 141, which keeps the closing '>' of a rich-text tag.
          if (commandText.Contains(">") && commandText.LastIndexOf(">") + 1 > 128) {
            commandTextSize = commandText.LastIndexOf(">") + 1;
          }
          var commandTextTrimmed = GameUtils.TruncateAtIndex(commandText, commandTextSize, "...");
          // Newlines and bold or italic tags are stripped because the notice applies its own
          // formatting.
          commandTextTrimmed = commandTextTrimmed.Replace("\n", "");
          commandTextTrimmed = commandTextTrimmed.Replace("<b>", "");
          commandTextTrimmed = commandTextTrimmed.Replace("</b>", "");
          commandTextTrimmed = commandTextTrimmed.Replace("<i>", "");
          commandTextTrimmed = commandTextTrimmed.Replace("</i>", "");
          // With only one item no further lines follow, so there is no trailing newline.
          if (storyProgress.Body.AcquiredItems.Count == 1) {
            rewindNotice = "<size=80%><i><b>[" + commandTextTrimmed + "]</b>";
            rewindNotice = rewindNotice + "\n" + LocalizationManager2.Instance.GetLocalizedText("chapterrewindhint0") + "\n<alpha=#C0>...";
          } else {
            rewindNotice = "<size=80%><i><b>[" + commandTextTrimmed + "]</b>\n";
            rewindNotice = rewindNotice + LocalizationManager2.Instance.GetLocalizedText("chapterrewindhint0") + "\n<alpha=#C0>...\n";
          }

          rewindNotice += "<alpha=#C0>";
          // Listing starts at count minus 3, but no earlier than 1. For example, 6 items start at
          // index 3 and show items 3, 4 and 5; 2 items start at 1.
          positionRewind = storyProgress.Body.AcquiredItems.Count - 3;
          if (positionRewind < 1) {
            positionRewind = 1;
          }

          title = LocalizationManager2.Instance.GetLocalizedText("rewindtitle0");
        } else {
          content = LocalizationManager2.Instance.GetLocalizedText("rewinbody1");
          if (storyProgress.Body.AcquiredItems.Count == 1) {
            rewindNotice = "<size=80%><i>" + LocalizationManager2.Instance.GetLocalizedText("chapterrewindhint1") + "\n<alpha=#C0>...";
          } else {
            rewindNotice = "<size=80%><i>" + LocalizationManager2.Instance.GetLocalizedText("chapterrewindhint1") + "\n<alpha=#C0>...\n";
          }

          rewindNotice += "<alpha=#C0>";
          positionRewind = storyProgress.Body.AcquiredItems.Count - 3;
          if (positionRewind < 1) {
            positionRewind = 1;
          }

          title = LocalizationManager2.Instance.GetLocalizedText("rewindtitle1");
        }
          
        var numberOfCommandsShowed = 0;
        for (var i = positionRewind; i < storyProgress.Body.AcquiredItems.Count; i++) {
          // Each later item is trimmed the same way as the first and wrapped in italics.
          var commandTextSize = 128;
          var commandText = GameUtils.DecodeBase64Text(storyProgress.Body.AcquiredItems[i]);
          if (commandText.Contains(">") && commandText.LastIndexOf(">") + 1 > 128) {
            commandTextSize = commandText.LastIndexOf(">") + 1;
          }
          var commandTextTrimmed = GameUtils.TruncateAtIndex(commandText, commandTextSize, "...");
          commandTextTrimmed = commandTextTrimmed.Replace("\n", "");
          commandTextTrimmed = commandTextTrimmed.Replace("<b>", "");
          commandTextTrimmed = commandTextTrimmed.Replace("</b>", "");
          commandTextTrimmed = commandTextTrimmed.Replace("<i>", "");
          commandTextTrimmed = commandTextTrimmed.Replace("</i>", "");
          var command = "<i>" + commandTextTrimmed + "</i>";
          numberOfCommandsShowed++;
          rewindNotice += command;
          if (numberOfCommandsShowed >= 4) {
            break;
          }
          // A newline is added between lines but not after the last item.
          if (i != storyProgress.Body.AcquiredItems.Count - 1) {
            rewindNotice += "\n";
          }
        }
        // Closes the open tags, restores size and alpha, and replaces the body's "XXX" placeholder
        // with the notice. "Yes" reloads the story and "no" calls NoOpLoungeHandler.
        rewindNotice += "</i></b><size=100%><alpha=#FF>";
        content = content.Replace("XXX", rewindNotice);
        CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(title, content, LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"),new UnityEngine.Events.UnityAction(ReloadStory), new UnityEngine.Events.UnityAction(NoOpLoungeHandler), UiScreenId.popupSignInQuestion, 0f, 28);
      } else {
        CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("rewindmissing"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
      }
    } catch (System.Exception ex) {
      // Any exception while building the popup is logged and no popup is shown.
      GameUtils.LogException3(ex);
    }
  }
}
