/*
 * Classifies one line of story text into a concrete CutsceneStep and queues it, and answers
 * queries about the main entries list. AddFromStory hands the Ink Story's current text, tags and
 * choices onward. AddStep2 can first prune finished main entries. It then picks a step type from
 * the choice flags, from an ordered chain of substring checks on the text or, failing those, from
 * the line's tags, and wraps the step in a QueueEntry added to either the priority list or the
 * normal queue. New steps never go straight into entries, and the Find and Get methods read
 * entries only, newest first, while RunAllSteps, HasQueuedOverlays and RefreshSummary also look at
 * queuedEntries and PriorityEntries.
 */
using System;
using System.Collections.Generic;
using Ink.Runtime;

public partial class ChoiceTextRouter
{
    /// <summary>
    /// Walks entries from newest to oldest and returns the first whose step is a ShowItemCommand,
    /// or null if none is found; index 0 is included, so a list holding one ShowItemCommand entry
    /// returns that entry.
    /// </summary>
    public QueueEntry FindLastHistoryStep()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            ShowItemCommand item = null;

            // An exception thrown while fetching a step is passed to GameUtils.LogException3 and
            // the entry counts as a non-match, so the scan moves on to the next older entry
            // instead of aborting.
            try
            {
                item = entries[i].GetStep() as ShowItemCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            if (item != null)
            {
                return entries[i];
            }
        }

        // Reached only when no entry matched, including when entries is empty.
        GameUtils.LogDebugIfEnabled("");
        return null;
    }

    /// <summary>
    /// Returns true only when the joined state names of unfinished main steps are non-empty and
    /// differ from the previous result, which it then stores in lastLogText so the next call
    /// reports only a change.
    /// </summary>
    public bool RefreshSummary()
    {
        // Bails out while more than one normal entry or any priority entry is waiting, which is
        // the same condition HasQueuedOverlays reports as true; lastLogText is left unchanged in
        // that case.
        if (queuedEntries.Count > 1 || PriorityEntries.Count > 0)
        {
            return false;
        }

        // Names are joined with no separator, in list order. Example: unfinished steps reporting A
        // then B give AB, and a second call with the same steps finds AB equal to lastLogText and
        // returns false.
        string summary = "";
        for (int i = 0; i < entries.Count; i++)
        {
            if (!entries[i].GetStep().IsDone())
            {
                summary += entries[i].GetStep().GetStateName();
            }
        }

        // An all-finished or empty entries list yields an empty summary and false without clearing
        // lastLogText, so a later return to the same summary still counts as unchanged.
        if (summary.Length == 0 || summary.Equals(lastLogText))
        {
            return false;
        }

        lastLogText = summary;
        return true;
    }

    /// <summary>
    /// Counts only the main entries list; queued and priority entries are not included.
    /// </summary>
    public int StepCount()
    {
        return entries.Count;
    }

    /// <summary>
    /// Uses the same newest-first scan as FindLastHistoryStep but matches UseItemStep, and it
    /// reaches index 0, unlike FindLastTitleStep, which stops at index 1.
    /// </summary>
    public QueueEntry FindLastActorStep()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            UseItemStep action = null;

            try
            {
                action = entries[i].GetStep() as UseItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            if (action != null)
            {
                return entries[i];
            }
        }

        GameUtils.LogDebugIfEnabled("actor");
        return null;
    }

    /// <summary>
    /// Returns the same value as StepCount.
    /// </summary>
    public int MainStepCount()
    {
        return entries.Count;
    }

    /// <summary>
    /// Reads currentText, currentTags and currentChoices from the Ink Story at call time, so it
    /// must be called after the story has been continued to the wanted line; the five flags pass
    /// through unchanged.
    /// </summary>
    public void AddFromStory(Story story, bool choiceList, bool choiceContext, bool priority, bool pruneFinished)
    {
        ParseAndEnqueueLine(story.currentText, story.currentTags, story.currentChoices, choiceList, choiceContext, priority, pruneFinished);
    }

    /// <summary>
    /// Returns the newest entry whose step reports a checkpoint of zero or more; a negative
    /// checkpoint means the step is not treated as a choice point by this search.
    /// </summary>
    public QueueEntry FindLastChoiceStep()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            if (entries[i].GetStep().GetCheckpoint() >= 0)
            {
                return entries[i];
            }
        }

        GameUtils.LogDebugIfEnabled("LastChoiceStep() - could not find a choice step.");
        return null;
    }

    /// <summary>
    /// Reads the newest main entry; on an empty list the List indexer throws
    /// ArgumentOutOfRangeException, so callers need StepCount() above zero.
    /// </summary>
    public QueueEntry GetLastStep()
    {
        return entries[entries.Count - 1];
    }

    /// <summary>
    /// Index must lie between 0 and StepCount() minus one, or the List indexer throws.
    /// </summary>
    public QueueEntry GetStepAt(int index)
    {
        return entries[index];
    }

    /// <summary>
    /// Counts IncStatStep steps among entries at index 1 and up, plus one. Example: entries
    /// holding Dialogue, IncStatStep, Dialogue, IncStatStep give 1 + 2 = 3. An
    /// IncStatStep at index 0 is never counted, and an empty or single-entry list gives 1.
    /// </summary>
    public int GetStepBaseline()
    {
        int count = 1;
        for (int i = entries.Count - 1; i >= 1; i--)
        {
            IncStatStep offerwall = null;

            // A failing GetStep is passed to GameUtils.LogExceptionWithPrefix and that entry is
            // simply not counted.
            try
            {
                offerwall = entries[i].GetStep() as IncStatStep;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }

            if (offerwall != null)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Advances every main entry once, oldest first; queued and priority entries are not updated
    /// here.
    /// </summary>
    public void UpdateAllSteps()
    {
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].Update();
        }
    }

    /// <summary>
    /// Calls Release on every entry in the main, normal queue and priority lists, in that order,
    /// without removing any of them, so the lists keep their sizes and the Find methods still see
    /// the finished entries.
    /// </summary>
    public void RunAllSteps()
    {
        for (int i = 0; i < entries.Count; i++)
        {
            entries[i].Release();
        }

        for (int i = 0; i < queuedEntries.Count; i++)
        {
            queuedEntries[i].Release();
        }

        for (int i = 0; i < PriorityEntries.Count; i++)
        {
            PriorityEntries[i].Release();
        }
    }

    /// <summary>
    /// Matches the same step type over the same range as FindLastHistoryStep and differs only in
    /// the debug text sent when nothing is found.
    /// </summary>
    public QueueEntry FindLastPremiumHistoryStep()
    {
        for (int i = entries.Count - 1; i >= 0; i--)
        {
            ShowItemCommand item = null;

            try
            {
                item = entries[i].GetStep() as ShowItemCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            if (item != null)
            {
                return entries[i];
            }
        }

        GameUtils.LogDebugIfEnabled("OnLoungePremiumChoicesHistoryException");
        return null;
    }

    /// <summary>
    /// The loop stops at index 1, so an UseItemStep at index 0 is never returned, and with only one
    /// entry the result is always null.
    /// </summary>
    public QueueEntry FindLastTitleStep()
    {
        for (int i = entries.Count - 1; i >= 1; i--)
        {
            UseItemStep action = null;

            try
            {
                action = entries[i].GetStep() as UseItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }

            if (action != null)
            {
                return entries[i];
            }
        }

        GameUtils.LogDebugIfEnabled("importanttitle");
        return null;
    }

    /// <summary>
    /// True while more than one normal entry or at least one priority entry is waiting; a single
    /// normal entry on its own reports false.
    /// </summary>
    public bool HasQueuedOverlays()
    {
        if (queuedEntries.Count > 1 || PriorityEntries.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds at most one step from one story line and appends it to PriorityEntries when priority
    /// is set, otherwise to queuedEntries; the main entries list is only ever shrunk here, by
    /// pruning.
    /// </summary>
    public void AddStep2(string text, List<string> tags, List<Choice> choices, bool choiceList, bool choiceContext, bool priority, bool pruneFinished)
    {
        CutsceneStep step;

        // Pruning runs before the empty-text check, so a call with empty text still finishes and
        // removes completed main entries.
        if (pruneFinished)
        {
            List<QueueEntry> remaining = new List<QueueEntry>();
            for (int i = 0; i < entries.Count; i++)
            {
                // Done entries get Finish called once more as they are dropped, while entries not
                // yet done keep their order in remaining.
                if (entries[i].IsDone())
                {
                    entries[i].Release();
                }
                else
                {
                    remaining.Add(entries[i]);
                }
            }

            // This pass walks the old list before entries is replaced, so entries that were just
            // pruned also have a reached target reset to -1, along with those that stay.
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].IsAtTarget())
                {
                    entries[i].GetStep().SetTarget(-1);
                }
            }

            // Building a new list rather than removing in place keeps the indexes of the first
            // loop stable while it runs.
            entries = remaining;
        }

        // Text must be non-null, since Length is read directly; an empty line creates no step.
        if (text.Length == 0)
        {
            return;
        }

        step = null;

        // The two choice flags are tested before any text keyword, and choiceList wins if both are
        // set; both build from the choices list, not from the text.
        if (choiceList)
        {
            step = new StoryChoiceList(choices);
        }
        else if (choiceContext)
        {
            step = new ChoiceContext(choices);
        }
        else if (text.Contains("OnResolutionChanged"))
        {
            // This and every later text branch uses an ordinal, case-sensitive substring test, and
            // only the first matching branch in this order creates a step, so moving a branch
            // changes which type a line holding several keywords becomes.
            step = new ChapterStartCommand(text);
        }
        else if (text.Contains("production"))
        {
            step = new ChapterState(text);
        }
        else if (text.Contains("grayscale"))
        {
            step = new StoryStepEnvironmentSet(text);
        }
        else if (text.Contains("anm"))
        {
            step = new FlipTask(text);
        }
        else if (text.Contains(""))
        {
            step = new StoryCommand2(text);
        }
        else if (text.Contains("overlay"))
        {
            step = new MoveCommand(text);
        }
        else if (text.Contains("offerToken"))
        {
            step = new FadeCommand(text);
        }
        else if (text.Contains("continue"))
        {
            step = new EnvironmentFadeStep(text);
        }
        else if (text.Contains("OnLobbySkinShopCdnFailed"))
        {
            step = new ScreenFadeCommand(text);
        }
        else if (text.Contains("profilenametitleshort"))
        {
            step = new PlayAmbientStep(text);
        }
        else if (text.Contains("tm"))
        {
            step = new StopAmbientStep(text);
        }
        else if (text.Contains("ZZZ"))
        {
            step = new PlayMusicAction(text);
        }
        else if (text.Contains("varCondition"))
        {
            step = new StopMusicStep(text);
        }
        else if (text.Contains(""))
        {
            step = new SoundEffectAction(text);
        }
        else if (text.Contains("aspks"))
        {
            step = new StopSfxStep(text);
        }
        else if (text.Contains("syncoll2"))
        {
            step = new PlayVoiceOverStep(text);
        }
        else if (text.Contains("0 / "))
        {
            step = new StopVoiceOverStep(text);
        }
        else if (text.Contains("wind"))
        {
            step = new FadeMusicStep(text);
        }
        else if (text.Contains(""))
        {
            step = new StoryChoiceMeta(text);
        }
        else if (text.Contains("energyhinttitle"))
        {
            step = new StoryStepChoiceMeta(text);
        }
        else if (text.Contains("ok"))
        {
            step = new NoteShowStep(text);
            // NoteShowStep starts with target 1; a later pruning pass resets the entry's target
            // to -1 once IsAtTarget reports it reached.
            step.SetTarget(1);
        }
        else if (text.Contains(""))
        {
            step = new HintStep(text);
            // HintStep uses the same starting target of 1 as NoteShowStep.
            step.SetTarget(1);
        }
        else if (text.Contains(" "))
        {
            step = new SubtitleLine(text);
        }
        else if (text.Contains("nam"))
        {
            step = new SendNotifStep(text);
        }
        else if (text.Contains(""))
        {
            step = new LayerUtilStep(text);
        }
        else if (text.Contains("msrc"))
        {
            step = new EmotionLoopStartStep(text);
        }
        else if (text.Contains("app42error"))
        {
            step = new EmotionLoopTrack(text);
        }
        else if (text.Contains(" ("))
        {
            step = new LayerShowCommand(text);
        }
        else if (text.Contains("ok"))
        {
            step = new ScriptCommand(text);
        }
        else if (text.Contains("Character "))
        {
            step = new SaveCutsceneStep(text);
        }
        else if (text.Contains("m"))
        {
            step = new AchievementIsUnlockedStep(text);
        }
        else if (text.Contains("OnPopupCardOptionsBackClick"))
        {
            step = new AchievementCommand(text);
        }
        else if (text.Contains(". "))
        {
            step = new SetBitEffect(text);
        }
        else if (text.Contains("ok"))
        {
            step = new IsBitSetStep(text);
        }
        else if (text.Contains("OnSkinShopCardSelected"))
        {
            step = new TimedWait(text);
        }
        else if (text.Contains("Starting parallel download:"))
        {
            step = new ShakeScreenEffect(text);
        }
        else if (text.Contains("OnPostEffectSettingsChanged"))
        {
            step = new IgnoreChoiceStep(text);
        }
        else if (text.Contains("psk"))
        {
            step = new EmptyStep(text);
        }
        else if (text.Contains("ProfileItem.OnBackendGetPublicProfileProfileItemException() - Account.Instance.userPublicProfile is null, replacing with temp copy"))
        {
            step = new DummyStep(text);
        }
        else if (text.Contains(" psi "))
        {
            step = new UncacheAssetPackStep(text);
        }
        else if (text.Contains(""))
        {
            step = new AssetLoadCommand(text);
        }
        else if (text.Contains("$ENABLEAVATAREXTENSION"))
        {
            step = new AvatarExtensionStep(text);
        }
        else if (text.Contains("importanttitle"))
        {
            step = new DisableAvatarExtensionStep(text);
        }
        else if (text.Contains("item"))
        {
            step = new InvokeAvatarExtensionStep(text);
        }
        else if (text.Contains("pmtsuccess"))
        {
            step = new AdStep(text);
        }
        else if (text.Contains(""))
        {
            step = new HideAdsStep(text);
        }
        else if (text.Contains("sindbns"))
        {
            step = new ShowHintsStep(text);
        }
        else if (text.Contains("Warning. Import variable not found in save data:"))
        {
            step = new HideHintsStep(text);
        }
        else if (text.Contains("Could not find an existent component for tryAvatarConfig/face, forcing default option."))
        {
            step = new DefaultLangStep(text);
        }
        else if (text.Contains(""))
        {
            step = new ReadInputStep(text);
        }
        else if (text.Contains("ans"))
        {
            step = new TryAvatarConfigStep(text);
        }
        else if (text.Contains("SceneAvatarManager.AvatarComponentsDependsOnAvatarScreenPack(), unsupported wardrobe index:"))
        {
            step = new AvatarLoadout(text);
        }
        else if (text.Contains(""))
        {
            step = new NpcFromAvatarStep(text);
        }
        else if (text.Contains(""))
        {
            step = new RemoveAvatarComponentStep(text);
        }
        else if (text.Contains("<space=-0.1em><voffset=0.035em>"))
        {
            step = new AddAvatarComponentCommand(text);
        }
        else if (text.Contains("Asset bundle assets destroyed:"))
        {
            step = new UnhideAvatarComponentStep(text);
        }
        else if (text.Contains("pmterror004"))
        {
            step = new HideAvatarComponentCommand(text);
        }
        else if (text.Contains("isa"))
        {
            step = new StoryStepExportVars(text);
        }
        else if (text.Contains("ok"))
        {
            step = new ImportVariablesStep(text);
        }
        else if (text.Contains("."))
        {
            step = new GetVarStep(text);
        }
        else if (text.Contains("OnNeedToDeactivateFocusItemCloseButton"))
        {
            step = new LocalizedVariableStep(text);
        }
        else if (text.Contains("NEWSAVE: Warning: Missing anthology save data, yet story save data ("))
        {
            step = new HasAvatarComponentStep(text);
        }
        else if (text.Contains("\nINK:"))
        {
            step = new ChoiceExecutedCommand(text);
        }
        else if (text.Contains(""))
        {
            step = new SkinUnlockedStep(text);
        }
        else if (text.Contains("\r"))
        {
            step = new SkinAppliedStep(text);
        }
        else if (text.Contains("PurchaseManagerUnity.OnBackendValidateTransactionSuccess()."))
        {
            step = new CheckpointStep(text);
        }
        else if (text.Contains("lg"))
        {
            step = new SkinCheckpointEndStep(text);
        }
        else if (text.Contains("{percent}"))
        {
            // A line with the outer keyword always becomes an AvatarMappingStep; when it also
            // holds this second keyword, a fixed rich-text markup suffix is appended to the text
            // before construction.
            if (text.Contains("ACHIEVEMENTUNLOCK"))
            {
                step = new AvatarMappingStep(text + "<alpha=#FF><align=\"left\">\n\n<i>");
            }
            else
            {
                step = new AvatarMappingStep(text);
            }
        }
        else if (text.Contains("XXX"))
        {
            step = new RemoveMappingAction(text);
        }
        else if (text.Contains("abap"))
        {
            step = new StrContainsStep(text);
        }
        else if (text.Contains("ok"))
        {
            step = new RandomIntStep(text);
        }
        else if (text.Contains("unsynced"))
        {
            step = new ImportSettingsStep(text);
        }
        else if (text.Contains(" not implemented."))
        {
            step = new SetPovStep(text);
        }
        else if (text.Contains("MORPH_LUM"))
        {
            step = new AvatarCommand(text);
        }
        else if (text.Contains("OnStorySplashManagerAssetsDownloadFailed"))
        {
            step = new IncStatStep(text);
            // IncStatStep starts with target 0 instead of 1; these are the steps counted by
            // GetStepBaseline.
            step.SetTarget(0);
        }
        else if (text.Contains("PlayerCharacterManager.SetEmotion() - npcAsset is null."))
        {
            step = new GiveItemStep(text);
        }
        else if (text.Contains(""))
        {
            step = new UseItemStep(text);
        }
        else if (text.Contains("JJJ"))
        {
            step = new LayerCommand(text);
        }
        else if (text.Contains("CLIENT.POSTEFFECTS.NOISEANALOG.OVR"))
        {
            step = new UseLayersV3Step(text);
        }
        else if (text.Contains("retry"))
        {
            step = new UseEnvmoveV2Step(text);
        }
        else if (text.Contains("_HorizontalShake"))
        {
            step = new UseFadersV2Step(text);
        }
        else if (text.Contains("asp"))
        {
            step = new UseEmotionsV2Step(text);
        }
        else if (text.Contains(""))
        {
            step = new UseAvatarConfigV2Step(text);
        }
        else if (text.Contains(""))
        {
            step = new UseDynamicMetaStep(text);
        }
        else if (text.Contains("frcnt"))
        {
            step = new AssetPreloadStep(text);
        }
        else if (text.Contains(" lobby), resident"))
        {
            step = new UseDelayV2Step(text);
        }
        else if (text.Contains("sp0"))
        {
            step = new UseVideoV2Step(text);
        }
        else if (text.Contains("lobbysearchbutton"))
        {
            step = new PrepareVideoStep(text);
        }
        else if (text.Contains("t"))
        {
            step = new AnimationV2Task(text);
        }
        else if (text.Contains(" ("))
        {
            step = new UseTranslationV2Step(text);
        }
        else if (text.Contains("skduplicatecant0"))
        {
            step = new UseMappingV2Step(text);
        }
        else if (text.Contains(" rows, the rest is ignored"))
        {
            step = new EnableLocalizationExtensionStep(text);
        }
        else if (text.Contains("UpdatePostOnOffState"))
        {
            // ShowItemCommand is the step type that FindLastHistoryStep and
            // FindLastPremiumHistoryStep search for.
            step = new ShowItemCommand(text);
        }
        else if (text.Contains("sma"))
        {
            step = new AvatarLockStep(text);
        }
        else if (text.Contains("congratstitle"))
        {
            step = new AvatarUnlockEffect(text);
        }
        else if (text.Contains("center"))
        {
            step = new AvatarSetupStep(text);
        }
        else if (text.Contains("video"))
        {
            step = new NpcPropEnableStep(text);
        }
        else if (text.Contains("App was minimized"))
        {
            step = new NpcPropDisableStep(text);
        }
        else if (text.Contains("offerToken"))
        {
            step = new NpcPropIgnoreClearAction(text);
        }
        else if (text.Contains("Fixed transform child out of bounds issue."))
        {
            step = new NpcPropIgnoreStep(text);
        }
        else if (text.Contains(""))
        {
            step = new DelayDialogStep(text);
        }
        else if (text.Contains("sc"))
        {
            step = new FadeOutStep(text);
        }
        else if (text.Contains("OnPopupProfileNicknameInputCancel"))
        {
            step = new NpcFadeInStep(text);
        }
        else if (text.Contains("<i>"))
        {
            step = new AvatarSnapshotTask(text);
        }
        else if (text.Contains(""))
        {
            step = new RestoreAvatarSnapshotStep(text);
        }
        else if (text.Contains("assetpack"))
        {
            step = new AvatarRestoreStep(text);
        }
        else if (text.Contains(""))
        {
            step = new TakeEnvSnapshotStep(text);
        }
        else if (text.Contains(") has no cover name, group skipped"))
        {
            step = new RestoreEnvSnapshotStep(text);
        }
        else if (text.Contains("OnApplicationFocusBasicSyncSuccess"))
        {
            step = new AvatarSyncTask(text);
        }
        else if (text.Contains("OnAccountSignInRequestException"))
        {
            step = new StoryLogoStep(text);
        }
        else if (text.Contains("socialgiftpurchasevoltitl"))
        {
            step = new AssetLoadStep(text);
        }
        else if (text.Contains(""))
        {
            step = new ChatOpenStep(text);
        }
        else if (text.Contains("Icon"))
        {
            step = new ChatMetaStep(text);
        }
        else if (text.Contains("OnRestartChapterUpsellGetPassNegative"))
        {
            step = new ChatDelayStep(text);
        }
        else if (text.Contains("OnCutsceneViewLobbyAssetsDownloadSuccess"))
        {
            step = new ChatDiscardStep(text);
        }
        else if (text.Contains(""))
        {
            step = new ChatNode(text);
        }
        else if (text.Contains("fruidres2"))
        {
            step = new WardrobeStep(text);
        }
        else if (text.Contains("hintsaving"))
        {
            step = new SetWardrobeStep(text);
        }
        else if (text.Contains("OnStoryChoiceClick"))
        {
            step = new SetFaderFxStep(text);
        }
        else if (text.Contains("loungelockedinfo"))
        {
            step = new RemoveSuperMappingStep(text);
        }
        else
        {
            // No keyword matched, so the line is classified from its tags and the CutsceneStep
            // static counters instead.
            bool isAcomp = false;
            bool isDialogue = false;
            bool isCommand = false;
            bool isPlayer = false;

            // Each tag sets at most one flag because the tests are chained with else-if: two exact
            // tag matches, one tag that must hold two substrings, and one that must hold two
            // substrings while CutsceneStep.DefaultOrder is 0. Flags set by different tags
            // accumulate.
            for (int i = 0; i < tags.Count; i++)
            {
                if (tags[i].Equals("drcwcollectedtitle"))
                {
                    isDialogue = true;
                }
                else if (tags[i].Equals("esv"))
                {
                    isCommand = true;
                }
                else if (tags[i].Contains("Loaded asset bundle:") && tags[i].Contains("acomp"))
                {
                    isAcomp = true;
                }
                else if (tags[i].Contains("[LoadingEnv] skipped, asset bundle cache clean scheduled") && tags[i].Contains("{pointsicon}") && CutsceneStep.DefaultOrder == 0)
                {
                    isPlayer = true;
                }
            }

            // Once CutsceneStep.ZeroCount reaches 7 with DefaultOrder 0, any line not marked as
            // player is forced onto the dialogue path; isCommand is also set, but it is never
            // reached because isDialogue is tested first. Example: with ZeroCount 7 and tags
            // setting only isAcomp, the result is StoryDialogue.
            if (CutsceneStep.ZeroCount >= 7 && CutsceneStep.DefaultOrder == 0 && !isPlayer)
            {
                isPlayer = false;
                isDialogue = true;
                isCommand = true;
                isAcomp = false;
            }

            // Precedence is dialogue, command, acomp, player, then the plain DialogueStep default,
            // so a line whose tags set both the dialogue and command flags becomes StoryDialogue.
            if (isDialogue)
            {
                step = new StoryDialogue(text, choices, tags);
            }
            else if (isCommand)
            {
                step = new DialogueCommand(text, tags);
            }
            else if (isAcomp)
            {
                step = new AcompStep(text, tags);
            }
            else if (isPlayer)
            {
                step = new ChatMessageStep(text, tags, choices);
            }
            else
            {
                step = new DialogueStep(text, tags, choices);
            }
        }

        // A null step queues nothing.
        if (step != null)
        {
            QueueEntry entry = new QueueEntry(step);
            // Priority entries go only to PriorityEntries and the method returns, so an entry is
            // never placed in both lists.
            if (priority)
            {
                PriorityEntries.Add(entry);
                return;
            }

            queuedEntries.Add(entry);
        }
    }

    /// <summary>
    /// Returns the same entry as GetLastStep and has the same non-empty precondition.
    /// </summary>
    public QueueEntry GetTopStep()
    {
        return entries[entries.Count - 1];
    }
}
