/*
 * Builds one CutsceneStep from each line of an Ink story, wraps it in a QueueEntry and appends it
 * to queuedEntries or PriorityEntries, while every lookup, count, update and stop call works over
 * the entries list. The methods that take a Story only unpack its current text, tags and choices
 * and pass them to a line-parsing method, so the routing rules live in ParseAndEnqueueLine alone.
 * Type lookups walk entries from the end and return the newest match, logging and skipping any
 * entry whose GetStep throws. Many loops start at index 1, so they pass over the entry at index 0.
 */
using Ink.Runtime;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0219

public partial class ChoiceTextRouter
{
  /// <summary>
  /// Plain list indexing: an index below zero, or at or past entries.Count, throws
  /// ArgumentOutOfRangeException rather than returning null.
  /// </summary>
  public QueueEntry GetEntry(int index)
  {
    return entries[index];
  }

  /// <summary>
  /// Scans from the newest entry back to index 1 and returns the first one whose step is a
  /// GiveItemStep, so index 0 is never examined. When nothing matches it writes a debug line and
  /// returns null.
  /// </summary>
  public QueueEntry FindLastLevelUpEntry()
  {
    for (int i = entries.Count - 1; i >= 1; i--)
    {
      GiveItemStep tutorialStep = null;
      try
      {
        // If GetStep throws, the exception is caught and logged and the local stays null, so that
        // entry counts as a non-match and the scan goes on.
        tutorialStep = entries[i].GetStep() as GiveItemStep;
      }
      catch (System.Exception ex)
      {
        // This search logs through LogExceptionWithPrefix; several sibling searches use
        // LogException3 instead.
        GameUtils.LogExceptionWithPrefix(ex);
      }
      if (tutorialStep != null)
      {
        return entries[i];
      }
    }
    GameUtils.LogDebugIfEnabled("socialdequeuleveluptitle");
    return null;
  }

  /// <summary>
  /// Same backward scan, looking for a ReadInputStep step, but this bound reaches index 0,
  /// so the first entry can be returned. With templates at indexes 1 and 4, index 4 is returned.
  /// </summary>
  public QueueEntry FindLastPathEntry()
  {
    for (int i = entries.Count - 1; i >= 0; i--)
    {
      ReadInputStep textTemplate = null;
      try
      {
        textTemplate = entries[i].GetStep() as ReadInputStep;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (textTemplate != null)
      {
        return entries[i];
      }
    }
    GameUtils.LogDebugIfEnabled("<");
    return null;
  }

  /// <summary>
  /// Forwards the text, tags and choices the Story is currently on, with the four flags unchanged,
  /// to AddStep. The Story itself is not advanced here, so the caller must move it to the line
  /// first.
  /// </summary>
  public void EnqueueStory(Story story, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
  {
    AddStep(story.currentText, story.currentTags, story.currentChoices, isChoiceList, isChoiceContext, isPriority, clearFinished);
  }

  /// <summary>
  /// Returns the newest entry whose step is an AchievementCommand, searching down to index 1. It
  /// returns null when there is no match and writes no debug line.
  /// </summary>
  public QueueEntry FindLastLoungeEntry()
  {
    for (int i = entries.Count - 1; i >= 1; i--)
    {
      AchievementCommand achievementCommand = null;
      try
      {
        achievementCommand = entries[i].GetStep() as AchievementCommand;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (achievementCommand != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Like EnqueueStory, but the current Story line goes to ParseAndQueue instead of AddStep.
  /// </summary>
  public void EnqueueStoryWithOptions(Story story, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
  {
    ParseAndQueue(story.currentText, story.currentTags, story.currentChoices, isChoiceList, isChoiceContext, isPriority, clearFinished);
  }

  /// <summary>
  /// Same search as FindLastLoungeEntry, stopping at index 1; the only difference is that caught
  /// exceptions are logged through LogExceptionWithPrefix.
  /// </summary>
  public QueueEntry FindLoungeEntryFromEnd()
  {
    for (int i = entries.Count - 1; i >= 1; i--)
    {
      AchievementCommand achievementCommand = null;
      try
      {
        achievementCommand = entries[i].GetStep() as AchievementCommand;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogExceptionWithPrefix(ex);
      }
      if (achievementCommand != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// This AchievementCommand search includes index 0. If the only AchievementCommand sits at index
  /// 0, this method returns it while the variants bounded at index 1 return null.
  /// </summary>
  public QueueEntry FindLastLoungeEntryStrict()
  {
    for (int i = entries.Count - 1; i >= 0; i--)
    {
      AchievementCommand achievementCommand = null;
      try
      {
        achievementCommand = entries[i].GetStep() as AchievementCommand;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (achievementCommand != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Counts only entries; items waiting in queuedEntries and PriorityEntries are not included.
  /// </summary>
  public int EntryCount()
  {
    return entries.Count;
  }

  /// <summary>
  /// Returns false while anything waits in queuedEntries or more than one item sits in
  /// PriorityEntries. Otherwise it always returns true after refreshing lastLogText.
  /// </summary>
  public bool CheckSingleManager()
  {
    if (queuedEntries.Count > 0 || PriorityEntries.Count > 1)
    {
      return false;
    }
    // The string starts with a fixed message, and the state name of each unfinished step from
    // index 1 on is appended to it with no separator.
    string text = "There needs to be one active BackendOperationsManager script on a GameObject in your scene.";
    for (int i = 1; i < entries.Count; i++)
    {
      if (!entries[i].GetStep().IsDone())
      {
        text += entries[i].GetStep().GetStateName();
      }
    }
    // lastLogText is overwritten only when the built string differs from it. The return value is
    // true in both branches, so the comparison affects only the stored text.
    if (text.Length == 0 || text.Equals(lastLogText))
    {
      return true;
    }
    lastLogText = text;
    return true;
  }

  /// <summary>
  /// Turns one story line into a step and queues it. The work runs in this order: optional pruning
  /// of entries, an early exit on empty text, the choice of step type, then wrapping and queueing.
  /// A null text or tags list throws as soon as it is dereferenced.
  /// </summary>
  public void ParseAndEnqueueLine(string text, List<string> tags, List<Choice> choices, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
  {
    CutsceneStep step;
    // The pruning runs before the empty-text check, so an empty line with clearFinished set still
    // prunes entries.
    if (clearFinished)
    {
      List<QueueEntry> list = new List<QueueEntry>();
      // Finished entries from index 1 on are stopped, and unfinished ones are copied in order into
      // the new list. The entry at index 0 is neither stopped nor copied.
      for (int i = 1; i < entries.Count; i += 1)
      {
        if (entries[i].IsDone())
        {
          entries[i].Release();
        }
        else
        {
          list.Add(entries[i]);
        }
      }
      // This pass still walks the old list, before it is replaced. Stopped entries that were at
      // their target therefore get SetTarget(-1) along with the entries being kept.
      for (int j = 1; j < entries.Count; j += 1)
      {
        if (entries[j].IsAtTarget())
        {
          entries[j].GetStep().SetTarget(-1);
        }
      }
      // Replaces entries with the pruned list; any reference to the old list held elsewhere keeps
      // the old contents.
      entries = list;
    }
    // An empty line creates no step and queues nothing.
    if (text.Length == 0)
    {
      return;
    }
    step = null;
    // The two choice flags win over every text marker. StoryChoiceList is checked first, then
    // ChoiceContext, and both receive only the choices, not the text.
    if (isChoiceList)
    {
      step = new StoryChoiceList(choices);
    }
    else if (isChoiceContext)
    {
      step = new ChoiceContext(choices);
    }
    else if (text.Contains("OnBackendCraftCardSuccess"))
    {
      // From here the branches test text markers in a fixed order, and the first marker found
      // anywhere in the line decides the type. For example, a line holding both " (" and a double
      // quote becomes a StoryStepEnvironmentSet, because that test comes before the quote test.
      // Reordering the branches changes which step a line produces.
      step = new ChapterStartCommand(text);
    }
    else if (text.Contains("profilenametitleshort"))
    {
      step = new ChapterState(text);
    }
    else if (text.Contains(" ("))
    {
      step = new StoryStepEnvironmentSet(text);
    }
    else if (text.Contains("OnStoryChoiceClickConfimed"))
    {
      step = new FlipTask(text);
    }
    else if (text.Contains("OnPurchasingViewLeave"))
    {
      step = new StoryCommand2(text);
    }
    else if (text.Contains("\""))
    {
      step = new MoveCommand(text);
    }
    else if (text.Contains("XXX"))
    {
      step = new FadeCommand(text);
    }
    else if (text.Contains("Scan distort"))
    {
      step = new EnvironmentFadeStep(text);
    }
    else if (text.Contains("sfxchatnotification"))
    {
      step = new ScreenFadeCommand(text);
    }
    else if (text.Contains("*"))
    {
      step = new PlayAmbientStep(text);
    }
    else if (text.Contains("//"))
    {
      step = new StopAmbientStep(text);
    }
    else if (text.Contains("spld"))
    {
      step = new PlayMusicAction(text);
    }
    else if (text.Contains(" "))
    {
      step = new StopMusicStep(text);
    }
    else if (text.Contains("getHallOfFame"))
    {
      step = new SoundEffectAction(text);
    }
    else if (text.Contains("importanttitle"))
    {
      step = new StopSfxStep(text);
    }
    else if (text.Contains("<size=28px>"))
    {
      step = new PlayVoiceOverStep(text);
    }
    else if (text.Contains(" "))
    {
      step = new StopVoiceOverStep(text);
    }
    else if (text.Contains(""))
    {
      step = new FadeMusicStep(text);
    }
    else if (text.Contains("PurchaseManagerUnity.OnPurchaseFailed(): Could not find product in failed order."))
    {
      step = new StoryChoiceMeta(text);
    }
    else if (text.Contains("+"))
    {
      step = new StoryStepChoiceMeta(text);
    }
    else if (text.Contains("rsl"))
    {
      step = new NoteShowStep(text);
      // NoteShowStep is created already set to target 0, as are HintStep and IncStatStep
      // further down; the other marker-chosen steps are queued without a SetTarget call.
      step.SetTarget(0);
    }
    else if (text.Contains("congratstitle"))
    {
      step = new HintStep(text);
      step.SetTarget(0);
    }
    else if (text.Contains("voiceover"))
    {
      step = new SubtitleLine(text);
    }
    else if (text.Contains(""))
    {
      step = new SendNotifStep(text);
    }
    else if (text.Contains("p"))
    {
      step = new LayerUtilStep(text);
    }
    else if (text.Contains("Asset bundle load operation failed during parallel mode."))
    {
      step = new EmotionLoopStartStep(text);
    }
    else if (text.Contains("$"))
    {
      step = new EmotionLoopTrack(text);
    }
    else if (text.Contains("OnLoungeScreenAssetsDownloadSuccess"))
    {
      step = new LayerShowCommand(text);
    }
    else if (text.Contains("tutortitle"))
    {
      step = new ScriptCommand(text);
    }
    else if (text.Contains("OnBackendCraftCardException"))
    {
      step = new SaveCutsceneStep(text);
    }
    else if (text.Contains(" "))
    {
      step = new AchievementIsUnlockedStep(text);
    }
    else if (text.Contains("loungeindevelopment"))
    {
      step = new AchievementCommand(text);
    }
    else if (text.Contains("yes"))
    {
      step = new SetBitEffect(text);
    }
    else if (text.Contains("Asset bundle assets destroyed:"))
    {
      step = new IsBitSetStep(text);
    }
    else if (text.Contains("ok"))
    {
      step = new TimedWait(text);
    }
    else if (text.Contains(""))
    {
      step = new ShakeScreenEffect(text);
    }
    else if (text.Contains("sfxchatnotification"))
    {
      step = new IgnoreChoiceStep(text);
    }
    else if (text.Contains(""))
    {
      step = new EmptyStep(text);
    }
    else if (text.Contains("giving up: "))
    {
      step = new DummyStep(text);
    }
    else if (text.Contains(""))
    {
      step = new UncacheAssetPackStep(text);
    }
    else if (text.Contains("), cost hidden"))
    {
      step = new AssetLoadCommand(text);
    }
    else if (text.Contains("newuseraddrequest1"))
    {
      step = new AvatarExtensionStep(text);
    }
    else if (text.Contains(""))
    {
      step = new DisableAvatarExtensionStep(text);
    }
    else if (text.Contains(""))
    {
      step = new InvokeAvatarExtensionStep(text);
    }
    else if (text.Contains("OnBackendGetIncentRewardAdException"))
    {
      step = new AdStep(text);
    }
    else if (text.Contains("errortitle"))
    {
      step = new HideAdsStep(text);
    }
    else if (text.Contains("gpsasff"))
    {
      step = new ShowHintsStep(text);
    }
    else if (text.Contains("CameraBundlesVFXTopMost"))
    {
      step = new HideHintsStep(text);
    }
    else if (text.Contains(" resolved"))
    {
      step = new DefaultLangStep(text);
    }
    else if (text.Contains("/"))
    {
      step = new ReadInputStep(text);
    }
    else if (text.Contains("seasoncomplete"))
    {
      step = new TryAvatarConfigStep(text);
    }
    else if (text.Contains("importanttitle"))
    {
      step = new AvatarLoadout(text);
    }
    else if (text.Contains(" XXX"))
    {
      step = new NpcFromAvatarStep(text);
    }
    else if (text.Contains("OnBackendInitiateSteamTransactionFailed"))
    {
      step = new RemoveAvatarComponentStep(text);
    }
    else if (text.Contains(""))
    {
      step = new AddAvatarComponentCommand(text);
    }
    else if (text.Contains("XXX"))
    {
      step = new UnhideAvatarComponentStep(text);
    }
    else if (text.Contains("SceneLobbyManager2.OpenPublicProfile(): AssetsManager.Instance.IsBusy()"))
    {
      step = new HideAvatarComponentCommand(text);
    }
    else if (text.Contains("OnPopupStoryRestartManagerRestartStory"))
    {
      step = new StoryStepExportVars(text);
    }
    else if (text.Contains(""))
    {
      step = new ImportVariablesStep(text);
    }
    else if (text.Contains(""))
    {
      step = new GetVarStep(text);
    }
    else if (text.Contains("continue"))
    {
      step = new LocalizedVariableStep(text);
    }
    else if (text.Contains("</i>"))
    {
      step = new HasAvatarComponentStep(text);
    }
    else if (text.Contains("..."))
    {
      step = new ChoiceExecutedCommand(text);
    }
    else if (text.Contains("geo.json"))
    {
      step = new SkinUnlockedStep(text);
    }
    else if (text.Contains("There needs to be one active SceneStoryManager script on a GameObject in your scene."))
    {
      step = new SkinAppliedStep(text);
    }
    else if (text.Contains("s)"))
    {
      step = new CheckpointStep(text);
    }
    else if (text.Contains("OnRewardsItemClose"))
    {
      step = new SkinCheckpointEndStep(text);
    }
    else if (text.Contains("energyhinttitle"))
    {
      // When the line also contains the second literal, AvatarMappingStep receives the text with a
      // further literal appended; otherwise it receives the line as it is.
      step = text.Contains("Grain saturation") ? new AvatarMappingStep(text + "Starting non-parallel download:") : new AvatarMappingStep(text);
    }
    else if (text.Contains(","))
    {
      step = new RemoveMappingAction(text);
    }
    else if (text.Contains("OnPopupStoryRestartManagerRestartStory2"))
    {
      step = new StrContainsStep(text);
    }
    else if (text.Contains("gps"))
    {
      step = new RandomIntStep(text);
    }
    else if (text.Contains("StorySaveBody.SetAvatarIndexAutoSuffix(), unsupported wardrobe index:"))
    {
      step = new ImportSettingsStep(text);
    }
    else if (text.Contains(" ("))
    {
      step = new SetPovStep(text);
    }
    else if (text.Contains("storyAssetPackManager[i].environmentsFrontList[j] is null!"))
    {
      step = new AvatarCommand(text);
    }
    else if (text.Contains("SceneLobbyManager2: offerwall convert cancelled for "))
    {
      step = new IncStatStep(text);
      // Queued at target 0, like NoteShowStep; CountOfferwallEntries counts steps of this type.
      step.SetTarget(0);
    }
    else if (text.Contains("colcds"))
    {
      step = new GiveItemStep(text);
    }
    else if (text.Contains("myphiddentitle2"))
    {
      step = new UseItemStep(text);
    }
    else if (text.Contains("Avatar pack has been kept:"))
    {
      step = new LayerCommand(text);
    }
    else if (text.Contains("ct"))
    {
      step = new UseLayersV3Step(text);
    }
    else if (text.Contains("hd"))
    {
      step = new UseEnvmoveV2Step(text);
    }
    else if (text.Contains("soci"))
    {
      step = new UseFadersV2Step(text);
    }
    else if (text.Contains(""))
    {
      step = new UseEmotionsV2Step(text);
    }
    else if (text.Contains("PurchaseManagerUnity.InitializeUnityStoreController(): Connected!"))
    {
      step = new UseAvatarConfigV2Step(text);
    }
    else if (text.Contains("facecur"))
    {
      step = new UseDynamicMetaStep(text);
    }
    else if (text.Contains(""))
    {
      step = new AssetPreloadStep(text);
    }
    else if (text.Contains("ok"))
    {
      step = new UseDelayV2Step(text);
    }
    else if (text.Contains("OnBackendAddFriendByUIDSuccess"))
    {
      step = new UseVideoV2Step(text);
    }
    else if (text.Contains("ok"))
    {
      step = new PrepareVideoStep(text);
    }
    else if (text.Contains("s"))
    {
      step = new AnimationV2Task(text);
    }
    else if (text.Contains("p"))
    {
      step = new UseTranslationV2Step(text);
    }
    else if (text.Contains("OnBackendRequestFriendAcceptSuccess"))
    {
      step = new UseMappingV2Step(text);
    }
    else if (text.Contains("<i>"))
    {
      step = new EnableLocalizationExtensionStep(text);
    }
    else if (text.Contains(" time(s) this lobby session"))
    {
      step = new ShowItemCommand(text);
    }
    else if (text.Contains("newtutorialaddtorading"))
    {
      step = new AvatarLockStep(text);
    }
    else if (text.Contains("OnRequestCheckForUpdatesSuccess"))
    {
      step = new AvatarUnlockEffect(text);
    }
    else if (text.Contains("OnRewardFreeDiamondsClick"))
    {
      step = new AvatarSetupStep(text);
    }
    else if (text.Contains(""))
    {
      step = new NpcPropEnableStep(text);
    }
    else if (text.Contains("XXX"))
    {
      step = new NpcPropDisableStep(text);
    }
    else if (text.Contains("OnGamePassUnlockContinueToPurchasingScreen"))
    {
      step = new NpcPropIgnoreClearAction(text);
    }
    else if (text.Contains("acliffbw22"))
    {
      step = new NpcPropIgnoreStep(text);
    }
    else if (text.Contains("OnApplicationBeforeRestart"))
    {
      step = new DelayDialogStep(text);
    }
    else if (text.Contains("sp0"))
    {
      step = new FadeOutStep(text);
    }
    else if (text.Contains("OnSkinShopCardSelected"))
    {
      step = new NpcFadeInStep(text);
    }
    else if (text.Contains("stat5long"))
    {
      step = new AvatarSnapshotTask(text);
    }
    else if (text.Contains("no"))
    {
      step = new RestoreAvatarSnapshotStep(text);
    }
    else if (text.Contains("OnBackendValidateTransactionSuccess"))
    {
      step = new AvatarRestoreStep(text);
    }
    else if (text.Contains(""))
    {
      step = new TakeEnvSnapshotStep(text);
    }
    else if (text.Contains("<alpha=#FF><align=\"left\">"))
    {
      step = new RestoreEnvSnapshotStep(text);
    }
    else if (text.Contains(" "))
    {
      step = new AvatarSyncTask(text);
    }
    else if (text.Contains("LogException():"))
    {
      step = new StoryLogoStep(text);
    }
    else if (text.Contains(" "))
    {
      step = new AssetLoadStep(text);
    }
    else if (text.Contains(", "))
    {
      step = new ChatOpenStep(text);
    }
    else if (text.Contains("p"))
    {
      step = new ChatMetaStep(text);
    }
    else if (text.Contains(" "))
    {
      step = new ChatDelayStep(text);
    }
    else if (text.Contains("CLIENT.POSTEFFECTS.NOISEDIGITAL"))
    {
      step = new ChatDiscardStep(text);
    }
    else if (text.Contains("drq"))
    {
      step = new ChatNode(text);
    }
    else if (text.Contains("anthology"))
    {
      step = new WardrobeStep(text);
    }
    else if (text.Contains("lsenvdrop"))
    {
      step = new SetWardrobeStep(text);
    }
    else if (text.Contains(""))
    {
      step = new SetFaderFxStep(text);
    }
    else if (text.Contains("≡"))
    {
      step = new RemoveSuperMappingStep(text);
    }
    else
    {
      // Reached only when no marker matched. The line then becomes a dialogue-type step chosen
      // from its tags, and the tags and choices are passed on to the constructor.
      bool isAcomp = false;
      bool isDialogue = false;
      bool isDialogueCommand = false;
      bool usePlayer = true;
      // Each tag is tested against the checks in order and can set at most one flag, but flags
      // from different tags add up. A list holding both the exact-match command tag and a tag
      // containing both substrings of the third check sets isDialogueCommand and isAcomp together,
      // and the priority order below then picks DialogueCommand.
      for (int i = 0; i < tags.Count; i++)
      {
        if (tags[i].Equals("OnFriendPlusUpgradeClick"))
        {
          isDialogue = false;
        }
        else if (tags[i].Equals("passinfobtndesc0page2X"))
        {
          isDialogueCommand = true;
        }
        else if (tags[i].Contains("_not_found") && tags[i].Contains(" "))
        {
          isAcomp = true;
        }
        else if (tags[i].Contains("OnLoungePremiumChoicesHistorySuccess") && tags[i].Contains("sfxtimeoutwarning") && CutsceneStep.DefaultOrder == 0)
        {
          usePlayer = false;
        }
      }
      if (CutsceneStep.ZeroCount >= 2 && CutsceneStep.DefaultOrder == 1 && !usePlayer)
      {
        usePlayer = false;
        isDialogue = false;
        isDialogueCommand = false;
        isAcomp = false;
      }
      // Flags are taken in this order: isDialogue, then isDialogueCommand, then isAcomp, then
      // usePlayer. Because usePlayer starts true, a line with no matching tags becomes a
      // ChatMessageStep, and DialogueStep is used only when usePlayer was cleared and no other flag is
      // set.
      if (isDialogue)
      {
        step = new StoryDialogue(text, choices, tags);
      }
      else if (isDialogueCommand)
      {
        step = new DialogueCommand(text, tags);
      }
      else if (isAcomp)
      {
        step = new AcompStep(text, tags);
      }
      else if (usePlayer)
      {
        step = new ChatMessageStep(text, tags, choices);
      }
      else
      {
        step = new DialogueStep(text, tags, choices);
      }
    }
    // New steps go into queuedEntries, or into PriorityEntries when isPriority is set. They are
    // not added to entries, which is the list the lookups in this class search.
    if (step != null)
    {
      QueueEntry item = new QueueEntry(step);
      if (isPriority)
      {
        // A second item here is enough to make CheckSingleManager return false.
        PriorityEntries.Add(item);
      }
      else
      {
        queuedEntries.Add(item);
      }
    }
  }

  /// <summary>
  /// On an empty entries list the index is -1, so the access throws ArgumentOutOfRangeException;
  /// PeekLastEntry, TailEntry and LastEntryUnchecked behave the same way.
  /// </summary>
  public QueueEntry LastEntry()
  {
    return entries[entries.Count - 1];
  }

  /// <summary>
  /// The Count check short-circuits, so GetLastEntry is called only when entries is non-empty; an
  /// empty list yields false.
  /// </summary>
  public bool HasActiveEntry()
  {
    return entries.Count > 0 && GetLastEntry().IsAtTarget();
  }

  /// <summary>
  /// Newest-first AchievementCommand search that includes index 0 and logs through LogException3.
  /// </summary>
  public QueueEntry FindLastLoungeEntryReverse()
  {
    for (int i = entries.Count - 1; i >= 0; i--)
    {
      AchievementCommand achievementCommand = null;
      try
      {
        achievementCommand = entries[i].GetStep() as AchievementCommand;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (achievementCommand != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Searches for a ReadInputStep like FindLastPathEntry, but stops at index 1, logs
  /// exceptions through LogExceptionWithPrefix and writes a different debug line when nothing is
  /// found.
  /// </summary>
  public QueueEntry FindLastPathEntryLogged()
  {
    for (int i = entries.Count - 1; i >= 1; i -= 1)
    {
      ReadInputStep textTemplate = null;
      try
      {
        textTemplate = entries[i].GetStep() as ReadInputStep;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogExceptionWithPrefix(ex);
      }
      if (textTemplate != null)
      {
        return entries[i];
      }
    }
    GameUtils.LogDebugIfEnabled("socialsimplegiftcollecttitle");
    return null;
  }

  /// <summary>
  /// Scans from the newest entry back to index 1 and returns the latest AchievementCommand entry it
  /// meets, not the earliest one in the list.
  /// </summary>
  public QueueEntry FindFirstLoungeEntry()
  {
    for (int i = entries.Count - 1; i >= 1; i -= 1)
    {
      AchievementCommand achievementCommand = null;
      try
      {
        achievementCommand = entries[i].GetStep() as AchievementCommand;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogExceptionWithPrefix(ex);
      }
      if (achievementCommand != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// The count starts at 1 and adds one for each IncStatStep step found at index 1 or later,
  /// so the result is never below 1. For a six-entry list with IncStatStep steps at indexes 2
  /// and 5 the result is 3, and an empty list gives 1.
  /// </summary>
  public int CountOfferwallEntries()
  {
    int num = 1;
    for (int i = entries.Count - 1; i >= 1; i -= 1)
    {
      IncStatStep offerwallHandler = null;
      try
      {
        offerwallHandler = entries[i].GetStep() as IncStatStep;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (offerwallHandler != null)
      {
        num++;
      }
    }
    return num;
  }

  /// <summary>
  /// Uses the same empty-list guard as HasActiveEntry, but tests the step returned by GetLastStep
  /// instead of the entry.
  /// </summary>
  public bool HasActiveQueuedEntry()
  {
    return entries.Count > 0 && GetLastStep().IsAtTarget();
  }

  /// <summary>
  /// Another entry point that forwards the Story's current line to AddStep with the flags
  /// unchanged.
  /// </summary>
  public void EnqueueStoryBlock(Story story, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
  {
    AddStep(story.currentText, story.currentTags, story.currentChoices, isChoiceList, isChoiceContext, isPriority, clearFinished);
  }

  /// <summary>
  /// Same bounds rule as GetEntry: an out-of-range index throws.
  /// </summary>
  public QueueEntry GetEntryAt2(int index)
  {
    return entries[index];
  }

  public QueueEntry PeekLastEntry()
  {
    return entries[entries.Count - 1];
  }

  public QueueEntry TailEntry()
  {
    return entries[entries.Count - 1];
  }

  /// <summary>
  /// Updates every entry in list order, index 0 included; queuedEntries and PriorityEntries are not
  /// updated here.
  /// </summary>
  public void UpdateAllEntries2()
  {
    for (int i = 0; i < entries.Count; i += 1)
    {
      entries[i].Update();
    }
  }

  /// <summary>
  /// Stops items in entries, then queuedEntries, then PriorityEntries, each from index 1. Nothing
  /// is removed, so all three lists still hold their stopped items afterwards.
  /// </summary>
  public void StopAllEntries()
  {
    for (int i = 1; i < entries.Count; i += 1)
    {
      entries[i].Release();
    }
    for (int j = 1; j < queuedEntries.Count; j += 1)
    {
      queuedEntries[j].Release();
    }
    for (int k = 1; k < PriorityEntries.Count; k++)
    {
      PriorityEntries[k].Release();
    }
  }

  /// <summary>
  /// Forwards the Story's current line to ParseAndQueue, as EnqueueStoryWithOptions does.
  /// </summary>
  public void EnqueueStoryForced(Story story, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
  {
    ParseAndQueue(story.currentText, story.currentTags, story.currentChoices, isChoiceList, isChoiceContext, isPriority, clearFinished);
  }

  /// <summary>
  /// Another newest-first AchievementCommand search, bounded at index 1 and logging through
  /// LogException3.
  /// </summary>
  public QueueEntry FindLastLoungeEntryOrdered()
  {
    for (int i = entries.Count - 1; i >= 1; i -= 1)
    {
      AchievementCommand achievementCommand = null;
      try
      {
        achievementCommand = entries[i].GetStep() as AchievementCommand;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (achievementCommand != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// The only forward scan in the class: it starts at index 0 and returns the earliest entry whose
  /// step is a NoteShowStep, or null if there is none.
  /// </summary>
  public QueueEntry FindFirstResultEntry()
  {
    for (int i = 0; i < entries.Count; i++)
    {
      NoteShowStep dialogueBubble = null;
      try
      {
        dialogueBubble = entries[i].GetStep() as NoteShowStep;
      }
      catch (System.Exception ex)
      {
        GameUtils.LogException3(ex);
      }
      if (dialogueBubble != null)
      {
        return entries[i];
      }
    }
    return null;
  }

  /// <summary>
  /// No bounds check here, so an empty entries list throws.
  /// </summary>
  public QueueEntry LastEntryUnchecked()
  {
    return entries[entries.Count - 1];
  }
}
