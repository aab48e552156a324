public partial class ChoiceTextRouter
{
	/// <summary>
	/// Rebuilds the active list in a fixed order: every queued entry, then the current active
	/// entries except the one at index 0, then every priority entry. With queued [Q1], active [A0,
	/// A1] and priority [P1], the result is [Q1, A1, P1], so priority steps always land last.
	/// </summary>
	public void MergePendingLists()
	{
		// A fresh list is filled and assigned at the end rather than editing entries in place, so
		// the loops below read the old active list while the new one is being built.
		System.Collections.Generic.List<QueueEntry> list = new System.Collections.Generic.List<QueueEntry>();
		for (int i = 0; i < queuedEntries.Count; i++)
		{
			list.Add(queuedEntries[i]);
		}
		// The loop starts at 1, so the active entry at index 0 is not carried into the merged
		// list.
		for (int j = 1; j < entries.Count; j++)
		{
			list.Add(entries[j]);
		}
		for (int k = 0; k < PriorityEntries.Count; k++)
		{
			list.Add(PriorityEntries[k]);
		}
		entries = list;
		// Both pending lists are emptied only after their entries have been copied, so each merged
		// entry appears exactly once in entries.
		queuedEntries.Clear();
		PriorityEntries.Clear();
	}

	/// <summary>
	/// Turns one story line into a single CutsceneStep, wraps it in a QueueEntry and appends it to
	/// PriorityEntries when isPriority is set, or to queuedEntries otherwise. The entry only
	/// becomes active after MergePendingLists or MergePendingSkippingFirst runs. When clearFinished
	/// is set, finished active entries are run and dropped before the new line is routed.
	/// </summary>
	public void AddEntry2(string text, System.Collections.Generic.List<string> tags, System.Collections.Generic.List<Ink.Runtime.Choice> choices, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
	{
		if (clearFinished)
		{
			// Survivors are collected into a new list, so the loop can keep indexing the unchanged
			// entries while it decides what to drop.
			System.Collections.Generic.List<QueueEntry> list = new System.Collections.Generic.List<QueueEntry>();
			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].IsDone())
				{
					// A finished entry gets one last Run call and is then left out of the rebuilt
					// list, so it will not be updated again.
					entries[i].Release();
				}
				else
				{
					list.Add(entries[i]);
				}
			}
			// This pass still walks the old list, including entries the first pass dropped. Any
			// entry from index 1 on that reports IsAtTarget has its step target reset to -1.
			for (int j = 1; j < entries.Count; j++)
			{
				if (entries[j].IsAtTarget())
				{
					entries[j].GetStep().SetTarget(-1);
				}
			}
			entries = list;
		}
		// Empty text adds nothing, but it still returns only after the clearFinished cleanup
		// above, so a call with empty text can be used for cleanup alone.
		if (text.Length == 0)
		{
			return;
		}
		// The step type is picked by the first matching test, so the order of this chain decides
		// the result. The choice-list and choice-context flags win over any text content, and a
		// line matching several substrings gets the earliest branch.
		CutsceneStep step = null;
		if (isChoiceList)
		{
			step = new StoryChoiceList(choices);
		}
		else if (isChoiceContext)
		{
			step = new ChoiceContext(choices);
		}
		else if (text.Contains(""))
		{
			step = new ChapterStartCommand(text);
		}
		else if (text.Contains("startPlayChapter"))
		{
			step = new ChapterState(text);
		}
		else if (text.Contains("incentadhard"))
		{
			step = new StoryStepEnvironmentSet(text);
		}
		else if (text.Contains("msUntilExpireAuto"))
		{
			step = new FlipTask(text);
		}
		else if (text.Contains("SaveSlotsItem.DuplicateSlot(): wrong target slot index:"))
		{
			step = new StoryCommand2(text);
		}
		else if (text.Contains("XXX"))
		{
			step = new MoveCommand(text);
		}
		else if (text.Contains("feature disabled by balance"))
		{
			step = new FadeCommand(text);
		}
		else if (text.Contains("cdtk"))
		{
			step = new EnvironmentFadeStep(text);
		}
		else if (text.Contains("ontitle"))
		{
			step = new ScreenFadeCommand(text);
		}
		else if (text.Contains("   "))
		{
			step = new PlayAmbientStep(text);
		}
		else if (text.Contains("ontitle"))
		{
			step = new StopAmbientStep(text);
		}
		else if (text.Contains("%"))
		{
			step = new PlayMusicAction(text);
		}
		else if (text.Contains("fstr"))
		{
			step = new StopMusicStep(text);
		}
		else if (text.Contains("drcreward"))
		{
			step = new SoundEffectAction(text);
		}
		else if (text.Contains("gft"))
		{
			step = new StopSfxStep(text);
		}
		else if (text.Contains("\" : "))
		{
			step = new PlayVoiceOverStep(text);
		}
		else if (text.Contains("abpdl"))
		{
			step = new StopVoiceOverStep(text);
		}
		else if (text.Contains("ok"))
		{
			step = new FadeMusicStep(text);
		}
		else if (text.Contains("energyhinttitle"))
		{
			step = new StoryChoiceMeta(text);
		}
		else if (text.Contains("FirebaseAnalyticsManager.LogEventInternal() exception:"))
		{
			step = new StoryStepChoiceMeta(text);
		}
		else if (text.Contains(""))
		{
			step = new NoteShowStep(text);
			// NoteShowStep and HintStep begin with target 0, while IncStatStep below begins
			// with target 1. These targets are what IsAtTarget and the reset to -1 above work
			// with.
			step.SetTarget(0);
		}
		else if (text.Contains("errortitle"))
		{
			step = new HintStep(text);
			step.SetTarget(0);
		}
		else if (text.Contains("c"))
		{
			step = new SubtitleLine(text);
		}
		else if (text.Contains("errortitle"))
		{
			step = new SendNotifStep(text);
		}
		else if (text.Contains("SceneLobbyManager2: exchange cooling popup for tile "))
		{
			step = new LayerUtilStep(text);
		}
		else if (text.Contains("tutfavoritesbody"))
		{
			step = new EmotionLoopStartStep(text);
		}
		else if (text.Contains("ChoiceExtendedManager - dual-payment look without a resolvable store price (sku:"))
		{
			step = new EmotionLoopTrack(text);
		}
		else if (text.Contains("sketches"))
		{
			step = new LayerShowCommand(text);
		}
		else if (text.Contains("OnPopupOfferManagerDismissed"))
		{
			step = new ScriptCommand(text);
		}
		else if (text.Contains("OnBackendGetSketchesBalanceSuccess"))
		{
			step = new SaveCutsceneStep(text);
		}
		else if (text.Contains("%"))
		{
			step = new AchievementIsUnlockedStep(text);
		}
		else if (text.Contains(""))
		{
			step = new AchievementCommand(text);
		}
		else if (text.Contains("OnCraftedCardCollect"))
		{
			step = new SetBitEffect(text);
		}
		else if (text.Contains("afs"))
		{
			step = new IsBitSetStep(text);
		}
		else if (text.Contains("json"))
		{
			step = new TimedWait(text);
		}
		else if (text.Contains(")"))
		{
			step = new ShakeScreenEffect(text);
		}
		else if (text.Contains("OnPopupStoryRestartManagerRestartStory3"))
		{
			step = new IgnoreChoiceStep(text);
		}
		else if (text.Contains(""))
		{
			step = new EmptyStep(text);
		}
		else if (text.Contains("itemstitle"))
		{
			step = new DummyStep(text);
		}
		else if (text.Contains(" "))
		{
			step = new UncacheAssetPackStep(text);
		}
		else if (text.Contains("OnChoiceExtendedPanelSlideShown"))
		{
			step = new AssetLoadCommand(text);
		}
		else if (text.Contains("usynsnap2"))
		{
			step = new AvatarExtensionStep(text);
		}
		else if (text.Contains("spsku"))
		{
			step = new DisableAvatarExtensionStep(text);
		}
		else if (text.Contains("SceneLobbyManager2: offerwall pass confirmed for tier "))
		{
			step = new InvokeAvatarExtensionStep(text);
		}
		else if (text.Contains("socialgiftreceviedfromtitle"))
		{
			step = new AdStep(text);
		}
		else if (text.Contains("CLIENT.SCREEN.REWARD."))
		{
			step = new HideAdsStep(text);
		}
		else if (text.Contains("ImageEnvironmentMorph"))
		{
			step = new ShowHintsStep(text);
		}
		else if (text.Contains("dps"))
		{
			step = new HideHintsStep(text);
		}
		else if (text.Contains("fdem"))
		{
			step = new DefaultLangStep(text);
		}
		else if (text.Contains("BackendOperationsManager.RequestGetMessagingHistory, exception while initializing RSACryptoServiceProvider:"))
		{
			step = new ReadInputStep(text);
		}
		else if (text.Contains("1"))
		{
			step = new TryAvatarConfigStep(text);
		}
		else if (text.Contains("layervideo"))
		{
			step = new AvatarLoadout(text);
		}
		else if (text.Contains("OnApplicationRestart"))
		{
			step = new NpcFromAvatarStep(text);
		}
		else if (text.Contains("rewardtitle"))
		{
			step = new RemoveAvatarComponentStep(text);
		}
		else if (text.Contains("ok"))
		{
			step = new AddAvatarComponentCommand(text);
		}
		else if (text.Contains(": "))
		{
			step = new UnhideAvatarComponentStep(text);
		}
		else if (text.Contains("p"))
		{
			step = new HideAvatarComponentCommand(text);
		}
		else if (text.Contains("e1jp"))
		{
			step = new StoryStepExportVars(text);
		}
		else if (text.Contains("storyAssetPackManager[i].storyNpcAssets[j] is null!"))
		{
			step = new ImportVariablesStep(text);
		}
		else if (text.Contains("cancel"))
		{
			step = new GetVarStep(text);
		}
		else if (text.Contains("OnFriendsPlusUnlockContinueToPurchasingScreen"))
		{
			step = new LocalizedVariableStep(text);
		}
		else if (text.Contains("ok"))
		{
			step = new HasAvatarComponentStep(text);
		}
		else if (text.Contains("find2"))
		{
			step = new ChoiceExecutedCommand(text);
		}
		else if (text.Contains("acliffbw20"))
		{
			step = new SkinUnlockedStep(text);
		}
		else if (text.Contains(""))
		{
			step = new SkinAppliedStep(text);
		}
		else if (text.Contains("1"))
		{
			step = new CheckpointStep(text);
		}
		else if (text.Contains("no"))
		{
			step = new SkinCheckpointEndStep(text);
		}
		else if (text.Contains("OnBackendGetUserSketchesSuccess"))
		{
			// Both branches build an AvatarMappingStep. When the text also contains the second
			// substring, a fixed suffix is appended to the text before it is passed in.
			if (text.Contains("[Lounge/lobby] environment pack eps:"))
			{
				step = new AvatarMappingStep(text + "sfxtimeoutwarning");
			}
			else
			{
				step = new AvatarMappingStep(text);
			}
		}
		else if (text.Contains(""))
		{
			step = new RemoveMappingAction(text);
		}
		else if (text.Contains(""))
		{
			step = new StrContainsStep(text);
		}
		else if (text.Contains("suid"))
		{
			step = new RandomIntStep(text);
		}
		else if (text.Contains(""))
		{
			step = new ImportSettingsStep(text);
		}
		else if (text.Contains("cc"))
		{
			step = new SetPovStep(text);
		}
		else if (text.Contains("lititle"))
		{
			step = new AvatarCommand(text);
		}
		else if (text.Contains("ok"))
		{
			step = new IncStatStep(text);
			step.SetTarget(1);
		}
		else if (text.Contains(" for the "))
		{
			step = new GiveItemStep(text);
		}
		else if (text.Contains("c"))
		{
			step = new UseItemStep(text);
		}
		else if (text.Contains(" "))
		{
			step = new LayerCommand(text);
		}
		else if (text.Contains("energyhinttitle"))
		{
			step = new UseLayersV3Step(text);
		}
		else if (text.Contains("_ThresholdYUV"))
		{
			step = new UseEnvmoveV2Step(text);
		}
		else if (text.Contains("stat2"))
		{
			step = new UseFadersV2Step(text);
		}
		else if (text.Contains("sgk"))
		{
			step = new UseEmotionsV2Step(text);
		}
		else if (text.Contains("[LoadingEnv] registered environments unusable, registry cleared"))
		{
			step = new UseAvatarConfigV2Step(text);
		}
		else if (text.Contains("_AlphaTex"))
		{
			step = new UseDynamicMetaStep(text);
		}
		else if (text.Contains(""))
		{
			step = new AssetPreloadStep(text);
		}
		else if (text.Contains("$pt"))
		{
			step = new UseDelayV2Step(text);
		}
		else if (text.Contains("PlayerCharacterManager.Update() - exception raised:"))
		{
			step = new UseVideoV2Step(text);
		}
		else if (text.Contains(", "))
		{
			step = new PrepareVideoStep(text);
		}
		else if (text.Contains(","))
		{
			step = new AnimationV2Task(text);
		}
		else if (text.Contains("subrnw"))
		{
			step = new UseTranslationV2Step(text);
		}
		else if (text.Contains("Loaded asset bundle:"))
		{
			step = new UseMappingV2Step(text);
		}
		else if (text.Contains("_Strength"))
		{
			step = new EnableLocalizationExtensionStep(text);
		}
		else if (text.Contains(""))
		{
			step = new ShowItemCommand(text);
		}
		else if (text.Contains("OnBackendAddFriendByUIDSuccess"))
		{
			step = new AvatarLockStep(text);
		}
		else if (text.Contains("envlsrw"))
		{
			step = new AvatarUnlockEffect(text);
		}
		else if (text.Contains("ok"))
		{
			step = new AvatarSetupStep(text);
		}
		else if (text.Contains("XXX"))
		{
			step = new NpcPropEnableStep(text);
		}
		else if (text.Contains(" (skipped "))
		{
			step = new NpcPropDisableStep(text);
		}
		else if (text.Contains("locked"))
		{
			step = new NpcPropIgnoreClearAction(text);
		}
		else if (text.Contains("errortitle"))
		{
			step = new NpcPropIgnoreStep(text);
		}
		else if (text.Contains("socialremovetradeable"))
		{
			step = new DelayDialogStep(text);
		}
		else if (text.Contains("socialdonotdisturb2"))
		{
			step = new FadeOutStep(text);
		}
		else if (text.Contains("PurchaseManagerXiaomi.OnBackendValidateTransactionFailed()."))
		{
			step = new NpcFadeInStep(text);
		}
		else if (text.Contains("ok"))
		{
			step = new AvatarSnapshotTask(text);
		}
		else if (text.Contains("PlayerCharacterManager.UpdateComponentLink() - invalid custom hierarchy for "))
		{
			step = new RestoreAvatarSnapshotStep(text);
		}
		else if (text.Contains("none"))
		{
			step = new AvatarRestoreStep(text);
		}
		else if (text.Contains("ProfileItem2.OnProfileThemePreviewsEndReached(): the list reached its last loaded row, preview part "))
		{
			step = new TakeEnvSnapshotStep(text);
		}
		else if (text.Contains("lg"))
		{
			step = new RestoreEnvSnapshotStep(text);
		}
		else if (text.Contains("DialogItemShownFullscreenManager.Initialize() - storyItem is null."))
		{
			step = new AvatarSyncTask(text);
		}
		else if (text.Contains("OnApplicationFocusBasicSyncSuccess"))
		{
			step = new StoryLogoStep(text);
		}
		else if (text.Contains("varConditionLocked"))
		{
			step = new AssetLoadStep(text);
		}
		else if (text.Contains("gpsasli"))
		{
			step = new ChatOpenStep(text);
		}
		else if (text.Contains("id"))
		{
			step = new ChatMetaStep(text);
		}
		else if (text.Contains("anthology"))
		{
			step = new ChatDelayStep(text);
		}
		else if (text.Contains("id"))
		{
			step = new ChatDiscardStep(text);
		}
		else if (text.Contains("af_purchase"))
		{
			step = new ChatNode(text);
		}
		else if (text.Contains("@"))
		{
			step = new WardrobeStep(text);
		}
		else if (text.Contains(""))
		{
			step = new SetWardrobeStep(text);
		}
		else if (text.Contains("stored theme parked"))
		{
			step = new SetFaderFxStep(text);
		}
		else if (text.Contains(""))
		{
			step = new RemoveSuperMappingStep(text);
		}
		else
		{
			// Reached only when no substring test above matched. Tags and static CutsceneStep
			// counters then choose among five dialogue-style steps. Without tags or overrides the
			// defaults pick StoryDialogue.
			bool useAcompStep = false;
			bool useStoryDialogue = true;
			bool useDialogueCommand = true;
			bool useStoryPlayer = false;
			// Each tag is checked against four patterns in order, and a later tag can change a
			// flag set by an earlier one. A tag equal to a single space turns off StoryDialogue,
			// which lets DialogueCommand be chosen.
			for (int i = 0; i < tags.Count; i++)
			{
				if (tags[i].Equals(" "))
				{
					useStoryDialogue = false;
				}
				else if (tags[i].Equals("OnLobbyLoungeAssetBundleFolderInitializeSuccess"))
				{
					useDialogueCommand = false;
				}
				else if (tags[i].Contains("OnPopupProfileSaveCutsceneInputEndEdit") && tags[i].Contains("OnSettingsPopupCloseAndNeedToRestartGame"))
				{
					useAcompStep = true;
				}
				else if (tags[i].Contains("Vol") && tags[i].Contains("CanvasEnvironmentMorph") && CutsceneStep.DefaultOrder == 1)
				{
					useStoryPlayer = true;
				}
			}
			// The override needs ZeroCount of at least 6, DefaultOrder equal to 1 and no
			// ChatMessageStep flag from the tags. It then forces StoryDialogue even if a space tag
			// turned it off. For example, a space tag with ZeroCount 7 and DefaultOrder 1 still
			// yields StoryDialogue.
			if (CutsceneStep.ZeroCount >= 6 && CutsceneStep.DefaultOrder == 1 && !useStoryPlayer)
			{
				useStoryPlayer = true;
				useStoryDialogue = true;
				useDialogueCommand = false;
				useAcompStep = false;
			}
			// The flags are checked in a fixed order: StoryDialogue, DialogueCommand, AcompStep,
			// ChatMessageStep, and DialogueStep last. So ChatMessageStep wins only when the three flags
			// before it are all false.
			if (useStoryDialogue)
			{
				step = new StoryDialogue(text, choices, tags);
			}
			else if (useDialogueCommand)
			{
				step = new DialogueCommand(text, tags);
			}
			else if (useAcompStep)
			{
				step = new AcompStep(text, tags);
			}
			else if (useStoryPlayer)
			{
				step = new ChatMessageStep(text, tags, choices);
			}
			else
			{
				step = new DialogueStep(text, tags, choices);
			}
		}
		if (step != null)
		{
			QueueEntry item = new QueueEntry(step);
			// Priority entries return early, so an entry is placed in exactly one pending list.
			if (isPriority)
			{
				PriorityEntries.Add(item);
				return;
			}
			queuedEntries.Add(item);
		}
	}

	/// <summary>
	/// Counts IncStatStep steps in the active list from index 1 up, but the count starts at 1.
	/// Active [X, Offerwall, Y, Offerwall] gives 3, and an empty or one-entry list gives 1.
	/// </summary>
	public int CountEntriesOfKindA()
	{
		int count = 1;
		for (int index = entries.Count - 1; index >= 1; index--)
		{
			IncStatStep offerwallHandler = null;
			// An exception thrown while getting the step is logged and counted as no match, so one
			// bad entry does not stop the scan.
			try
			{
				offerwallHandler = entries[index].GetStep() as IncStatStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogExceptionWithPrefix(applicationException);
			}
			if (offerwallHandler != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Scans the whole active list from the end and returns the newest entry whose step is a
	/// ShowItemCommand. If none is found, it logs a debug message and returns null.
	/// </summary>
	public QueueEntry FindLastTextEntry()
	{
		for (int index = entries.Count - 1; index >= 0; index--)
		{
			ShowItemCommand showItemCommand = null;
			try
			{
				showItemCommand = entries[index].GetStep() as ShowItemCommand;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogException3(applicationException);
			}
			if (showItemCommand != null)
			{
				return entries[index];
			}
		}
		GameUtils.LogDebugIfEnabled("OnRestorePurchasesFailedInvalidPlatform");
		return null;
	}

	/// <summary>
	/// Calls Update on every active entry in list order. Pending entries are not updated until
	/// a merge moves them into entries.
	/// </summary>
	public void ExecuteAllEntries()
	{
		for (int i = 0; i < entries.Count; i++)
		{
			entries[i].Update();
		}
	}

	/// <summary>
	/// Returns the last active entry without any check, so an empty list makes the List indexer
	/// throw ArgumentOutOfRangeException.
	/// </summary>
	public QueueEntry GetLastEntry2()
	{
		return entries[entries.Count - 1];
	}

	/// <summary>
	/// Returns the newest AchievementCommand entry. The backward scan stops at index 1, so index 0
	/// is never returned. Returns null, without logging, when there is no match.
	/// </summary>
	public QueueEntry FindLastChoiceEntry()
	{
		for (int index = entries.Count - 1; index >= 1; index--)
		{
			AchievementCommand achievementCommand = null;
			try
			{
				achievementCommand = entries[index].GetStep() as AchievementCommand;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogExceptionWithPrefix(applicationException);
			}
			if (achievementCommand != null)
			{
				return entries[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Searches all active entries, index 0 included, for the newest ReadInputStep step. It
	/// logs a debug message and returns null when none is found.
	/// </summary>
	public QueueEntry FindLastDialogReadStep()
	{
		for (int index = entries.Count - 1; index >= 0; index--)
		{
			ReadInputStep textTemplate = null;
			try
			{
				textTemplate = entries[index].GetStep() as ReadInputStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogException3(applicationException);
			}
			if (textTemplate != null)
			{
				return entries[index];
			}
		}
		GameUtils.LogDebugIfEnabled("LastDialogReadInputStep() - could not find a dialog read input step.");
		return null;
	}

	/// <summary>
	/// Direct index access with no bounds check, so the caller must pass a value in 0 to
	/// GetEntryCount() - 1.
	/// </summary>
	public QueueEntry GetEntryAt(int index)
	{
		return entries[index];
	}

	/// <summary>
	/// True when all three lists are empty, or when the active list is not empty and the entry from
	/// GetLastEntry reports IsDone. If only pending lists hold entries and the active list is
	/// empty, the result is false.
	/// </summary>
	public bool IsEmpty()
	{
		if (entries.Count == 0 && PriorityEntries.Count == 0 && queuedEntries.Count == 0)
		{
			return true;
		}
		if (entries.Count > 0 && GetLastEntry().IsDone())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does the same count as CountEntriesOfKindA: it starts at 1 and skips index 0.
	/// </summary>
	public int CountEntriesOfKindB()
	{
		int count = 1;
		for (int index = entries.Count - 1; index >= 1; index--)
		{
			IncStatStep offerwallHandler = null;
			try
			{
				offerwallHandler = entries[index].GetStep() as IncStatStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogExceptionWithPrefix(applicationException);
			}
			if (offerwallHandler != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Short-circuit evaluation means PeekLastStep is only called when entries is not empty. Any
	/// empty active list returns true, even if pending entries are waiting.
	/// </summary>
	public bool IsAllEmpty()
	{
		if (entries.Count == 0 && PriorityEntries.Count == 0 && queuedEntries.Count == 0 || entries.Count <= 0 || PeekLastStep().IsDone())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Looks for the same ShowItemCommand type as FindLastTextEntry, but stops at index 1, so a
	/// match at index 0 is ignored.
	/// </summary>
	public QueueEntry FindLastAvatarFaceEntry()
	{
		for (int index = entries.Count - 1; index >= 1; index--)
		{
			ShowItemCommand showItemCommand = null;
			try
			{
				showItemCommand = entries[index].GetStep() as ShowItemCommand;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogExceptionWithPrefix(applicationException);
			}
			if (showItemCommand != null)
			{
				return entries[index];
			}
		}
		GameUtils.LogDebugIfEnabled("CLIENT.AVATAR.FACE");
		return null;
	}

	public int GetEntryCount()
	{
		return entries.Count;
	}

	/// <summary>
	/// True for zero or one active entry. Otherwise it asks the entry returned by TailEntry whether
	/// it IsAtTarget, which runs only when there are at least two entries.
	/// </summary>
	public bool HasAtMostOneEntry()
	{
		if (entries.Count <= 1 || TailEntry().IsAtTarget())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same unchecked indexing as GetEntryAt.
	/// </summary>
	public QueueEntry GetEntryByIndex(int index)
	{
		return entries[index];
	}

	public int GetTotalCount()
	{
		return entries.Count;
	}

	/// <summary>
	/// Runs every active entry, then every queued entry, then every priority entry, in list order.
	/// No list is changed, so entries are not dropped or merged here.
	/// </summary>
	public void RunAllEntries()
	{
		for (int i = 0; i < entries.Count; i++)
		{
			entries[i].Release();
		}
		for (int j = 0; j < queuedEntries.Count; j++)
		{
			queuedEntries[j].Release();
		}
		for (int k = 0; k < PriorityEntries.Count; k++)
		{
			PriorityEntries[k].Release();
		}
	}

	/// <summary>
	/// Unlike the two counters above, this one starts at 0 and includes index 0, so it returns the
	/// actual number of IncStatStep steps. For [Offerwall, X, Offerwall] it returns 2, where
	/// CountEntriesOfKindA returns 2 only by skipping index 0 and adding the initial 1.
	/// </summary>
	public int CountZeroKindEntries()
	{
		int count = 0;
		for (int index = entries.Count - 1; index >= 0; index--)
		{
			IncStatStep offerwallHandler = null;
			try
			{
				offerwallHandler = entries[index].GetStep() as IncStatStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogException3(applicationException);
			}
			if (offerwallHandler != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Has the same shape as IsAllEmpty, but reads the tail through PeekLastEntry. It returns true
	/// for any empty active list.
	/// </summary>
	public bool IsFullyEmpty()
	{
		if (entries.Count == 0 && PriorityEntries.Count == 0 && queuedEntries.Count == 0 || entries.Count <= 0 || PeekLastEntry().IsDone())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Scans forward from index 1 and returns the oldest NoteShowStep entry after the first.
	/// Returns null when there is none.
	/// </summary>
	public QueueEntry FindFirstEntryFromSecond()
	{
		for (int i = 1; i < entries.Count; i++)
		{
			NoteShowStep dialogueBubble = null;
			try
			{
				dialogueBubble = entries[i].GetStep() as NoteShowStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogException3(applicationException);
			}
			if (dialogueBubble != null)
			{
				return entries[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Looks only at the two pending lists. It can be true while the active list is empty, which is
	/// when a merge would add entries.
	/// </summary>
	public bool HasPendingEntries2()
	{
		if (queuedEntries.Count > 0 || PriorityEntries.Count > 0)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skips the first active entry and also the first priority entry, but runs every queued entry.
	/// </summary>
	public void RunPendingFromSecond()
	{
		for (int i = 1; i < entries.Count; i++)
		{
			entries[i].Release();
		}
		for (int j = 0; j < queuedEntries.Count; j++)
		{
			queuedEntries[j].Release();
		}
		for (int k = 1; k < PriorityEntries.Count; k++)
		{
			PriorityEntries[k].Release();
		}
	}

	/// <summary>
	/// Works like MergePendingLists, except the first queued entry is also dropped. With queued
	/// [Q0, Q1], active [A0, A1] and priority [P0], the result is [Q1, A1, P0], and both pending
	/// lists are then cleared.
	/// </summary>
	public void MergePendingSkippingFirst()
	{
		System.Collections.Generic.List<QueueEntry> list = new System.Collections.Generic.List<QueueEntry>();
		for (int i = 1; i < queuedEntries.Count; i++)
		{
			list.Add(queuedEntries[i]);
		}
		for (int j = 1; j < entries.Count; j++)
		{
			list.Add(entries[j]);
		}
		for (int k = 0; k < PriorityEntries.Count; k++)
		{
			list.Add(PriorityEntries[k]);
		}
		entries = list;
		queuedEntries.Clear();
		PriorityEntries.Clear();
	}

	/// <summary>
	/// Returns the newest UseItemStep entry at index 1 or later. It logs a debug message and returns
	/// null when none is found.
	/// </summary>
	public QueueEntry FindLastRetryEntry()
	{
		for (int index = entries.Count - 1; index >= 1; index--)
		{
			UseItemStep actionStep = null;
			try
			{
				actionStep = entries[index].GetStep() as UseItemStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogException3(applicationException);
			}
			if (actionStep != null)
			{
				return entries[index];
			}
		}
		GameUtils.LogDebugIfEnabled("retry");
		return null;
	}

	/// <summary>
	/// Searches every active index, 0 included, for the newest GiveItemStep entry. It logs and
	/// returns null when nothing matches.
	/// </summary>
	public QueueEntry FindLastSeparatorEntry()
	{
		for (int index = entries.Count - 1; index >= 0; index--)
		{
			GiveItemStep tutorialStep = null;
			try
			{
				tutorialStep = entries[index].GetStep() as GiveItemStep;
			}
			catch (System.Exception applicationException)
			{
				GameUtils.LogExceptionWithPrefix(applicationException);
			}
			if (tutorialStep != null)
			{
				return entries[index];
			}
		}
		GameUtils.LogDebugIfEnabled("-");
		return null;
	}

	/// <summary>
	/// Differs from RunPendingFromSecond only in that every priority entry runs here, including the
	/// first.
	/// </summary>
	public void RunEntriesFromSecond()
	{
		for (int i = 1; i < entries.Count; i++)
		{
			entries[i].Release();
		}
		for (int j = 0; j < queuedEntries.Count; j++)
		{
			queuedEntries[j].Release();
		}
		for (int k = 0; k < PriorityEntries.Count; k++)
		{
			PriorityEntries[k].Release();
		}
	}

	/// <summary>
	/// Has the same body as ExecuteAllEntries: it calls Update on each active entry and never
	/// touches the pending lists.
	/// </summary>
	public void FinishAllEntries()
	{
		for (int i = 0; i < entries.Count; i++)
		{
			entries[i].Update();
		}
	}

	/// <summary>
	/// Counts active entries only. Pending queued and priority entries are not included until they
	/// are merged.
	/// </summary>
	public int GetCount()
	{
		return entries.Count;
	}
}
