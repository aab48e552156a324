/*
 * Turns one story line, with its tags and choices, into a single concrete step object, wraps it in
 * a QueueEntry and parks it in either the priority list or the normal pending list. Nothing
 * reaches the active list `entries` until MergePendingIntoActive folds both pending lists into it.
 * Most other methods read only `entries`: they scan it backwards or forwards for the newest or
 * oldest step of one type, update or release its steps, or report its size. HasNewContent and
 * ShouldRefreshTitle both read and overwrite the shared `lastLogText`, so calling one changes what
 * the other compares against.
 */
using System;
using System.Collections.Generic;
using Ink.Runtime;

public partial class ChoiceTextRouter
{
    /// <summary>
    /// Works in a fixed order: optional pruning of the active list, an early return on empty text,
    /// the two choice flags, a long chain of substring tests on the text, and finally a tag-driven
    /// fallback. The chosen step goes only to a pending list, never straight into `entries`.
    /// </summary>
    public void AddStep(string text, List<string> tags, List<Choice> choices, bool isChoiceList, bool isChoiceContext, bool isPriority, bool pruneDone)
    {
        // Pruning builds a new list instead of removing in place, so the indexes of the loop stay
        // valid and the kept entries keep their relative order.
        if (pruneDone)
        {
            List<QueueEntry> keptEntries = new List<QueueEntry>();
            for (int index = 0; index < entries.Count; index++)
            {
                // A finished entry is released and left out of the kept list. An unfinished entry
                // is carried over unchanged.
                if (entries[index].IsDone())
                    entries[index].Release();
                else
                    keptEntries.Add(entries[index]);
            }
            // This pass still walks the old list, before the swap below. Any entry at its target
            // has its step's target set to -1, including entries that the first pass has just
            // released.
            for (int index = 0; index < entries.Count; index++)
            {
                if (entries[index].IsAtTarget())
                    entries[index].GetStep().SetTarget(-1);
            }
            // From here `entries` holds only the unfinished entries, in their previous order.
            entries = keptEntries;
        }
        // Empty text queues nothing, even when a choice flag is set. Pruning above has already run
        // by this point, so a call with empty text and pruneDone set acts as a pure prune.
        if (text.Length == 0)
            return;
        CutsceneStep step = null;
        // The choice flags are tested before any text test. When both flags are set, the choice
        // list wins and the choice context is never built.
        if (isChoiceList)
            step = new StoryChoiceList(choices);
        else if (isChoiceContext)
            step = new ChoiceContext(choices);
        else if (text.Contains("USB Audio/Speaker ("))
            step = new ChapterStartCommand(text);
        else if (text.Contains("OnProfileNamePopupOpenException"))
            step = new ChapterState(text);
        else if (text.Contains("OnBackendGetPublicProfileHallOfFameMoreSuccess"))
            step = new StoryStepEnvironmentSet(text);
        else if (text.Contains("]</b>"))
            step = new FlipTask(text);
        else if (text.Contains(" franchise(s), "))
            step = new StoryCommand2(text);
        else if (text.Contains(" "))
            step = new MoveCommand(text);
        else if (text.Contains("assetbundlekeepalivepack"))
            step = new FadeCommand(text);
        else if (text.Contains("</i>"))
            step = new EnvironmentFadeStep(text);
        else if (text.Contains("onFriendsPopupOpenMessageHistory"))
            step = new ScreenFadeCommand(text);
        else if (text.Contains("profilenametitleshort"))
            step = new PlayAmbientStep(text);
        else if (text.Contains(", out:"))
            step = new StopAmbientStep(text);
        else if (text.Contains("' key='"))
            step = new PlayMusicAction(text);
        else if (text.Contains("$ENVFADESRC"))
            step = new StopMusicStep(text);
        else if (text.Contains("OnRestartChapterUpsellGetPassNegative"))
            step = new SoundEffectAction(text);
        else if (text.Contains("OnPopupProfileCredoInputEndEdit"))
            step = new StopSfxStep(text);
        else if (text.Contains(" "))
            step = new PlayVoiceOverStep(text);
        else if (text.Contains("HD"))
            step = new StopVoiceOverStep(text);
        else if (text.Contains("OnPublicProfileThemeDownloadSuccess"))
            step = new FadeMusicStep(text);
        else if (text.Contains("acli20"))
            step = new StoryChoiceMeta(text);
        else if (text.Contains("NEWSAVE: Retrieving additional "))
            step = new StoryStepChoiceMeta(text);
        else if (text.Contains("fid"))
        {
            // NoteShowStep, HintStep and IncStatStep are the only text-chosen steps that
            // are given target 1 at creation. The pruning pass later resets a step's target to -1
            // once its entry reports IsAtTarget.
            step = new NoteShowStep(text);
            step.SetTarget(1);
        }
        else if (text.Contains("NEWSAVE: (save slot "))
        {
            step = new HintStep(text);
            step.SetTarget(1);
        }
        else if (text.Contains("OnSettingsPopupCloseAndNeedToRestartGame2"))
            step = new SubtitleLine(text);
        else if (text.Contains("AssetsManager.UpdateUrlPingManagerState(): urlPingManager.StartPing()"))
            step = new SendNotifStep(text);
        else if (text.Contains("objectives="))
            step = new LayerUtilStep(text);
        else if (text.Contains(">"))
            step = new EmotionLoopStartStep(text);
        else if (text.Contains("guaranteedcarddrophint"))
            step = new EmotionLoopTrack(text);
        else if (text.Contains("assli"))
            step = new LayerShowCommand(text);
        else if (text.Contains("nastring"))
            step = new ScriptCommand(text);
        else if (text.Contains(" scene load issued for "))
            step = new SaveCutsceneStep(text);
        else if (text.Contains("Mini version preview2 assets loaded:"))
            step = new AchievementIsUnlockedStep(text);
        else if (text.Contains("id"))
            step = new AchievementCommand(text);
        else if (text.Contains("    #"))
            step = new SetBitEffect(text);
        else if (text.Contains("Icon"))
            step = new IsBitSetStep(text);
        else if (text.Contains("sma"))
            step = new TimedWait(text);
        else if (text.Contains("OnSkinShopCardSelected"))
            step = new ShakeScreenEffect(text);
        else if (text.Contains("errortitle"))
            step = new IgnoreChoiceStep(text);
        else if (text.Contains(" "))
            step = new EmptyStep(text);
        else if (text.Contains("OnPopupStoryRestartManagerRestartStory0"))
            step = new DummyStep(text);
        else if (text.Contains("drcwday"))
            step = new UncacheAssetPackStep(text);
        else if (text.Contains("OnBackendRequestBreakCardException"))
            step = new AssetLoadCommand(text);
        else if (text.Contains("prw"))
            step = new AvatarExtensionStep(text);
        else if (text.Contains("OnSettingsPopupCloseAndNeedToShowGameModeNotif"))
            step = new DisableAvatarExtensionStep(text);
        else if (text.Contains("_not_found"))
            step = new InvokeAvatarExtensionStep(text);
        else if (text.Contains("failed to load assetBundle {0}."))
            step = new AdStep(text);
        else if (text.Contains("%"))
            step = new HideAdsStep(text);
        else if (text.Contains("body"))
            step = new ShowHintsStep(text);
        else if (text.Contains("OnStoryInterfaceHeaderHideComplete"))
            step = new HideHintsStep(text);
        else if (text.Contains("stat2long"))
            step = new DefaultLangStep(text);
        else if (text.Contains("……()QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnmÄäÖöÜüẞßÀàÂâÆæÄäÇçÉéÈèÊêËëÎîÏïÔôŒœÖöÙùÛûÜüŸÿÑñáéíóúüñ¿¡ÁÉÍÓÚÜÑéëïóöüÉËÏÓÖÜãáàâçéêíõóôúüÃÁÀÂÇÉÊÍÕÓÔÚÜłśćąęźżńŁŚĆĄĘŹŻŃабвгдеёжзийклмнопрстуфхцчшщъыьэюяАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯÅåÄäÖöÅåÆæØøğĞşŞİıÌÒìòőűŐŰčďěňřšťůýžČĎĚŇŘŠŤŮÝŽ.,-+?!¿¡_)(*&^@\"\'|:;[]{}\\`~1234567890—–ÂâĂăÎîşŞţŢșȘțȚŌō«»’”“„‟″  ūΨψ"))
            step = new ReadInputStep(text);
        else if (text.Contains("socialcreategiftcardbodysmall"))
            step = new TryAvatarConfigStep(text);
        else if (text.Contains("clth"))
            step = new AvatarLoadout(text);
        else if (text.Contains("hdr"))
            step = new NpcFromAvatarStep(text);
        else if (text.Contains("rain"))
            step = new RemoveAvatarComponentStep(text);
        else if (text.Contains("("))
            step = new AddAvatarComponentCommand(text);
        else if (text.Contains("cdnerror"))
            step = new UnhideAvatarComponentStep(text);
        else if (text.Contains("progress="))
            step = new HideAvatarComponentCommand(text);
        else if (text.Contains("..."))
            step = new StoryStepExportVars(text);
        else if (text.Contains("sprite"))
            step = new ImportVariablesStep(text);
        else if (text.Contains("chapterrewindhint0"))
            step = new GetVarStep(text);
        else if (text.Contains("passhintdiscount"))
            step = new LocalizedVariableStep(text);
        else if (text.Contains("ok"))
            step = new HasAvatarComponentStep(text);
        else if (text.Contains("/"))
            step = new ChoiceExecutedCommand(text);
        else if (text.Contains("splash"))
            step = new SkinUnlockedStep(text);
        else if (text.Contains("retry"))
            step = new SkinAppliedStep(text);
        else if (text.Contains("layervideo"))
            step = new CheckpointStep(text);
        else if (text.Contains("aby"))
            step = new SkinCheckpointEndStep(text);
        else if (text.Contains("EnvironmentsPivot"))
        {
            // An "s" is appended to the text before it is passed on only when the text also
            // contains a comma followed by a space. Otherwise the text is passed as it is.
            if (text.Contains(", "))
                step = new AvatarMappingStep(text + "s");
            else
                step = new AvatarMappingStep(text);
        }
        else if (text.Contains("sp2"))
            step = new RemoveMappingAction(text);
        else if (text.Contains(") synced, clearing data."))
            step = new StrContainsStep(text);
        else if (text.Contains("?subject="))
            step = new RandomIntStep(text);
        else if (text.Contains("OnStoryChoiceClick"))
            step = new ImportSettingsStep(text);
        else if (text.Contains("errortitle"))
            step = new SetPovStep(text);
        else if (text.Contains("Loaded asset bundle:"))
            step = new AvatarCommand(text);
        else if (text.Contains("upgcds"))
        {
            step = new IncStatStep(text);
            step.SetTarget(1);
        }
        else if (text.Contains("msg64"))
            step = new GiveItemStep(text);
        else if (text.Contains("muslounge"))
            step = new UseItemStep(text);
        else if (text.Contains("saveslotstitleempty"))
            step = new LayerCommand(text);
        else if (text.Contains("OnSceneStoryManagerPremiumChoiceAdsProviderAdSuccess"))
            step = new UseLayersV3Step(text);
        else if (text.Contains("OnLoungePremiumChoicesHistoryException"))
            step = new UseEnvmoveV2Step(text);
        else if (text.Contains("OnBackendGetDropChancesException"))
            step = new UseFadersV2Step(text);
        else if (text.Contains("cdnerror"))
            step = new UseEmotionsV2Step(text);
        else if (text.Contains("Error. GetActiveStory(), activeStory is negative."))
            step = new UseAvatarConfigV2Step(text);
        else if (text.Contains("<i>"))
            step = new UseDynamicMetaStep(text);
        else if (text.Contains("ok"))
            step = new AssetPreloadStep(text);
        else if (text.Contains("page="))
            step = new UseDelayV2Step(text);
        else if (text.Contains("_TVDotsBlend"))
            step = new UseVideoV2Step(text);
        else if (text.Contains("OnPromoCodeConsumeException"))
            step = new PrepareVideoStep(text);
        else if (text.Contains("id="))
            step = new AnimationV2Task(text);
        else if (text.Contains("YYY"))
            step = new UseTranslationV2Step(text);
        else if (text.Contains("passgoldlockeddescX"))
            step = new UseMappingV2Step(text);
        else if (text.Contains("%"))
            step = new EnableLocalizationExtensionStep(text);
        else if (text.Contains("<nobr>"))
            step = new ShowItemCommand(text);
        else if (text.Contains("OnStoryInterfaceHeaderFastForwardEnable"))
            step = new AvatarLockStep(text);
        else if (text.Contains("flame"))
            step = new AvatarUnlockEffect(text);
        else if (text.Contains(">"))
            step = new AvatarSetupStep(text);
        else if (text.Contains("Bundles"))
            step = new NpcPropEnableStep(text);
        else if (text.Contains("$"))
            step = new NpcPropDisableStep(text);
        else if (text.Contains("OnPopupStoryRestartManagerRestartChapter"))
            step = new NpcPropIgnoreClearAction(text);
        else if (text.Contains("AvatarCollectionsItem.OnAvatarCollectionDelete(): index out of range"))
            step = new NpcPropIgnoreStep(text);
        else if (text.Contains("importanttitle"))
            step = new DelayDialogStep(text);
        else if (text.Contains("OnLiveProfileThemesLoaderStop"))
            step = new FadeOutStep(text);
        else if (text.Contains("Account_"))
            step = new NpcFadeInStep(text);
        else if (text.Contains("p"))
            step = new AvatarSnapshotTask(text);
        else if (text.Contains("Store"))
            step = new RestoreAvatarSnapshotStep(text);
        else if (text.Contains("emailcollecheader"))
            step = new AvatarRestoreStep(text);
        else if (text.Contains("acomp"))
            step = new TakeEnvSnapshotStep(text);
        else if (text.Contains("ok"))
            step = new RestoreEnvSnapshotStep(text);
        else if (text.Contains("s"))
            step = new AvatarSyncTask(text);
        else if (text.Contains(". Retrieving persistent save data is impossible."))
            step = new StoryLogoStep(text);
        else if (text.Contains("congratstitle"))
            step = new AssetLoadStep(text);
        else if (text.Contains("timeoutwarning"))
            step = new ChatOpenStep(text);
        else if (text.Contains("OnApplicationFocusBasicSyncSuccess"))
            step = new ChatMetaStep(text);
        else if (text.Contains(""))
            step = new ChatDelayStep(text);
        else if (text.Contains("OnPopupSaveSlotInputEndEdit"))
            step = new ChatDiscardStep(text);
        else if (text.Contains("total while iterations:"))
            step = new ChatNode(text);
        else if (text.Contains("avatarcollectionsuntitle"))
            step = new WardrobeStep(text);
        else if (text.Contains("timeoutwarning"))
            step = new SetWardrobeStep(text);
        else if (text.Contains("$FADEMUS"))
            step = new SetFaderFxStep(text);
        else if (text.Contains("OnBackendCollectDailyReturnRewardsSuccess"))
            step = new RemoveSuperMappingStep(text);
        else
        {
            // These are the fallback flags for text that no test above matched. By default the
            // dialogue command is on, the player is on, and the acomp and dialogue flags are off.
            bool useAcomp = false;
            bool useDialogue = false;
            bool useDialogueCommand = true;
            bool usePlayer = true;
            // Each tag can change at most one flag. The first test is an exact match and the
            // second is an exact match too. The last two need both substrings in the same tag. The
            // player flag can be cleared only when CutsceneStep.DefaultOrder is 1.
            for (int index = 0; index < tags.Count; index++)
            {
                if (tags[index].Equals("acb"))
                    useDialogue = true;
                else if (tags[index].Equals("Starting non-parallel download:"))
                    useDialogueCommand = false;
                else if (tags[index].Contains("line") && tags[index].Contains("OnBackendUpgradeToGiftCardException"))
                    useAcomp = true;
                else if (tags[index].Contains("a") && tags[index].Contains("odrci") && CutsceneStep.DefaultOrder == 1)
                    usePlayer = false;
            }
            // This override applies only after a tag has cleared the player flag. Example:
            // ZeroCount 3, DefaultOrder 1 and such a tag give usePlayer true, useDialogueCommand
            // false and useAcomp true. Because acomp is tested before player below, the result is
            // an AcompStep.
            if (CutsceneStep.ZeroCount >= 3 && CutsceneStep.DefaultOrder == 1 && !usePlayer)
            {
                usePlayer = true;
                useDialogue = false;
                useDialogueCommand = false;
                useAcomp = true;
            }
            // The flags are checked in this priority: dialogue, dialogue command, acomp, player,
            // and then DialogueStep as the last resort. With the default flags and no matching
            // tags, the result is a DialogueCommand.
            if (useDialogue)
                step = new StoryDialogue(text, choices, tags);
            else if (useDialogueCommand)
                step = new DialogueCommand(text, tags);
            else if (useAcomp)
                step = new AcompStep(text, tags);
            else if (usePlayer)
                step = new ChatMessageStep(text, tags, choices);
            else
                step = new DialogueStep(text, tags, choices);
        }
        if (step != null)
        {
            // A new wrapper is made for each step. A priority step goes to PriorityEntries and
            // every other step to queuedEntries, where it waits for the next merge.
            QueueEntry entry = new QueueEntry(step);
            if (isPriority)
                PriorityEntries.Add(entry);
            else
                queuedEntries.Add(entry);
        }
    }

    /// <summary>
    /// Returns the newest active entry. The List indexer throws ArgumentOutOfRangeException when
    /// `entries` is empty.
    /// </summary>
    public QueueEntry PeekLastStep()
    {
        return entries[entries.Count - 1];
    }

    /// <summary>
    /// Scans from the newest entry to the oldest, index 0 included, and returns the first entry
    /// whose step is a GiveItemStep. The `as` cast gives null for other step types, so they are
    /// just skipped.
    /// </summary>
    public QueueEntry FindLastGiveItemStep()
    {
        for (int index = entries.Count - 1; index >= 0; index--)
        {
            GiveItemStep giveItemStep = null;
            try
            {
                giveItemStep = entries[index].GetStep() as GiveItemStep;
            }
            catch (Exception e)
            {
                // An exception from reading the step is logged and treated as no match, so one bad
                // entry does not end the scan.
                GameUtils.LogException3(e);
            }
            if (giveItemStep != null)
                return entries[index];
        }
        // When nothing matches, this logs a debug message and returns null, so callers must check
        // for null.
        GameUtils.LogDebugIfEnabled("LastGiveItemStep() - could not find a give item step.");

        return null;
    }

    public void UpdateSteps()
    {
        // Calls UpdateStep on every active entry from the oldest to the newest, index 0 included.
        // Pending entries are not updated until they are merged.
        for (int index = 0; index < entries.Count; index++)
        {
            entries[index].Update();
        }
    }

    public QueueEntry FindLastNonNegativeStep()
    {
        // Returns the newest entry whose step reports a checkpoint of 0 or more. Steps with a
        // negative checkpoint are passed over.
        for (int index = entries.Count - 1; index >= 0; index--)
        {
            if (entries[index].GetStep().GetCheckpoint() >= 0)
            {
                return entries[index];
            }
        }
        // Logs a debug message and returns null when no step has a non-negative checkpoint,
        // including when `entries` is empty.
        GameUtils.LogDebugIfEnabled("saveslotstitleempty");

        return null;
    }

    public QueueEntry GetStepAt2(int position)
    {
        // Returns the entry at this position by direct index. The List indexer throws for a
        // position below 0 or at or past the count.
        return entries[position];
    }

    public int CountUpgradeSteps()
    {
        // The count starts at 1, so the result is the number of IncStatStep steps plus one.
        // For example, two such entries give 3, and an empty list gives 1.
        int count = 1;
        for (int index = entries.Count - 1; index >= 0; index--)
        {
            IncStatStep upgradeStep = null;
            try
            {
                upgradeStep = entries[index].GetStep() as IncStatStep;
            }
            catch (Exception e)
            {
                // An exception from reading a step is logged and that entry is simply not counted.
                GameUtils.LogException3(e);
            }
            if (upgradeStep != null)
            {
                count++;
            }
        }
        return count;
    }

    public QueueEntry FindFirstMarkerStep()
    {
        // Unlike the other finders, this one scans forward, so it returns the oldest
        // NoteShowStep entry. It returns null without logging when there is none.
        for (int index = 0; index < entries.Count; index++)
        {
            NoteShowStep markerStep = null;
            try
            {
                markerStep = entries[index].GetStep() as NoteShowStep;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (markerStep != null)
                return entries[index];
        }
        return null;
    }

    public bool HasNewContent()
    {
        // Any pending entry, normal or priority, counts as new content at once, and `lastLogText`
        // is then left untouched.
        if (queuedEntries.Count > 0 || PriorityEntries.Count > 0)
            return true;

        // Builds a fingerprint by joining the state names of the active steps that are not done,
        // in list order. For example, unfinished steps named A and B give "AB".
        string stateText = "";
        for (int index = 0; index < entries.Count; index++)
        {
            if (!entries[index].GetStep().IsDone())
            {
                stateText += entries[index].GetStep().GetStateName();
            }
        }
        // Reports new content only when the fingerprint is non-empty and differs from the one
        // stored last time. Calling this twice with the same states gives true and then false.
        // When every step is done, it always gives false.
        if (stateText.Length == 0 || stateText.Equals(lastLogText))
            return false;

        // Storing the fingerprint is a side effect of the check, so each call consumes the change
        // it reports.
        lastLogText = stateText;

        return true;
    }

    public bool CanContinue()
    {
        return queuedEntries.Count <= 0 && PriorityEntries.Count <= 1 || true;
    }

    public void ResetAllSteps()
    {
        // Releases every active entry, every normal pending entry and every priority entry.
        for (int index = 0; index < entries.Count; index++)
        {
            entries[index].Release();
        }
        // None of the lists is cleared here, so the released entries stay in them until a later
        // prune or merge replaces the lists.
        for (int index = 0; index < queuedEntries.Count; index++)
        {
            queuedEntries[index].Release();
        }
        for (int index = 0; index < PriorityEntries.Count; index++)
        {
            PriorityEntries[index].Release();
        }
    }

    public int GetStepTotal()
    {
        // Counts only the active list. Entries still waiting in either pending list are not
        // included.
        return entries.Count;
    }

    public QueueEntry FindLastGiveItemStepSkipFirst()
    {
        // Same search as FindLastGiveItemStep, but the loop stops at index 1, so the entry at
        // index 0 is never returned.
        for (int index = entries.Count - 1; index >= 1; index--)
        {
            GiveItemStep giveItemStep = null;
            try
            {
                giveItemStep = entries[index].GetStep() as GiveItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (giveItemStep != null)
                return entries[index];
        }
        GameUtils.LogDebugIfEnabled("OnLobbyLoungeAssetsDownloadFailed");

        return null;
    }

    public int GetQueuedStepCount()
    {
        // Returns the size of the active list, the same value that GetStepTotal and
        // GetActiveStepCount return.
        return entries.Count;
    }

    public bool HasActiveStep()
    {
        // True only when the active list has at least one entry and the entry from GetLastEntry2
        // reports that it is done. When the active list is empty, the result is false even if
        // steps are pending.
        return (entries.Count != 0 || PriorityEntries.Count != 0 || queuedEntries.Count != 0) && (entries.Count > 0 && GetLastEntry2().IsDone());
    }

    public bool ShouldRefreshTitle()
    {
        // More than one normal pending entry, or any priority entry, returns true at once without
        // touching `lastLogText`.
        if (queuedEntries.Count > 1 || PriorityEntries.Count > 0)
            return true;

        // The fingerprint here starts from a fixed prefix and skips the entry at index 0. Because
        // of this it never equals a fingerprint written by HasNewContent, and the two methods
        // overwrite each other's stored value.
        string stateText = "importanttitle";
        for (int index = 1; index < entries.Count; index++)
        {
            if (!entries[index].GetStep().IsDone())
            {
                stateText += entries[index].GetStep().GetStateName();
            }
        }
        // Every path through this method returns true. The comparison only decides whether
        // `lastLogText` is overwritten.
        if (stateText.Length == 0 || stateText.Equals(lastLogText))
            return true;

        lastLogText = stateText;

        return true;
    }

    public void ResetStepsSkipFirst()
    {
        // Like ResetAllSteps, but entries from index 1 upward, normal pending entries from index 1
        // upward, and all priority entries. The lists keep their references.
        for (int index = 1; index < entries.Count; index++)
        {
            entries[index].Release();
        }
        for (int index = 1; index < queuedEntries.Count; index++)
        {
            queuedEntries[index].Release();
        }
        for (int index = 0; index < PriorityEntries.Count; index++)
        {
            PriorityEntries[index].Release();
        }
    }

    public QueueEntry GetStepByIndex(int position)
    {
        // Returns the entry at this position by direct index, with the same bounds rule as
        // GetStepAt2.
        return entries[position];
    }

    public void MergePendingIntoActive()
    {
        // The new active list holds the normal pending entries first, then the old active entries,
        // then all priority entries.
        List<QueueEntry> merged = new List<QueueEntry>();
        for (int index = 0; index < queuedEntries.Count; index++)
        {
            merged.Add(queuedEntries[index]);
        }
        // Example: pending [Q0, Q1], active [E0, E1, E2] and priority [P0] merge into [Q0, Q1, E0,
        // E1, E2, P0].
        for (int index = 0; index < entries.Count; index++)
        {
            merged.Add(entries[index]);
        }
        for (int index = 0; index < PriorityEntries.Count; index++)
        {
            merged.Add(PriorityEntries[index]);
        }
        entries = merged;
        // Both pending lists are emptied after the swap, so every surviving entry is held only by
        // `entries`.
        queuedEntries.Clear();
        PriorityEntries.Clear();
    }

    public QueueEntry FindLastUseItemStep()
    {
        // Returns the newest entry whose step is an UseItemStep, with index 0 included. An
        // exception from reading a step is logged and skipped, and a missing step gives a debug
        // log and null.
        for (int index = entries.Count - 1; index >= 0; index--)
        {
            UseItemStep useItemStep = null;
            try
            {
                useItemStep = entries[index].GetStep() as UseItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (useItemStep != null)
                return entries[index];
        }
        GameUtils.LogDebugIfEnabled("LastUseItemStep() - could not find a give item step.");

        return null;
    }

    public QueueEntry FindLastPrimaryStep()
    {
        // Returns the newest AchievementCommand entry, but the loop stops at index 1, so the entry
        // at index 0 is never returned. It returns null without logging when there is no match.
        for (int index = entries.Count - 1; index >= 1; index--)
        {
            AchievementCommand primaryStep = null;
            try
            {
                primaryStep = entries[index].GetStep() as AchievementCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (primaryStep != null)
                return entries[index];
        }
        return null;
    }

    public QueueEntry FindLastGiveItemIncludingFirst()
    {
        // The loop stops at index 1, so this search matches FindLastGiveItemStepSkipFirst and
        // never returns the entry at index 0. Only the log call differs: a failure is logged with
        // a prefix and a different debug message.
        for (int index = entries.Count - 1; index >= 1; index--)
        {
            GiveItemStep giveItemStep = null;
            try
            {
                giveItemStep = entries[index].GetStep() as GiveItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (giveItemStep != null)
                return entries[index];
        }
        GameUtils.LogDebugIfEnabled("no");

        return null;
    }

    public int GetActiveStepCount()
    {
        // Returns the size of the active list only.
        return entries.Count;
    }

    public QueueEntry PeekTopStep()
    {
        // Returns the newest active entry, the same as PeekLastStep, and throws the same way on an
        // empty list.
        return entries[entries.Count - 1];
    }

    public QueueEntry FindLastShowItemStep()
    {
        // Returns the newest entry whose step is a ShowItemCommand, with index 0 included. It logs
        // a debug message and returns null when there is none.
        for (int index = entries.Count - 1; index >= 0; index--)
        {
            ShowItemCommand showItemStep = null;
            try
            {
                showItemStep = entries[index].GetStep() as ShowItemCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (showItemStep != null)
                return entries[index];
        }
        GameUtils.LogDebugIfEnabled("LastShowItemStep() - could not find a give item step.");

        return null;
    }

    public void UpdateStepsSkipFirst()
    {
        // Same as UpdateSteps, except the entry at index 0 is not updated.
        for (int index = 1; index < entries.Count; index++)
        {
            entries[index].Update();
        }
    }
}
