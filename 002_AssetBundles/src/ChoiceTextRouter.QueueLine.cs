/*
 * Turns one story script line into a playback step and queues it, and offers lookups over the
 * entries list. QueueLine can first prune finished entries from entries. It then returns on an
 * empty line, or else tests the line against a fixed chain of marker substrings, where the first
 * match decides the step type. Lines that match no marker fall back to a choice among dialogue
 * step types driven by tags. The new step is wrapped in a QueueEntry and appended to
 * PriorityEntries or queuedEntries, never directly to entries. The finder methods walk entries
 * backwards for the newest UseItemStep, while HasPendingEntries and LogPendingRows read all three
 * collections.
 */
using System.Collections.Generic;
using Ink.Runtime;
using System;

public partial class ChoiceTextRouter {
    /// <summary>
    /// The choices argument is used only by the choice-list, choice-context and fallback dialogue
    /// steps, and tags only by the fallback. Both flags are checked before any text marker, and
    /// isChoiceList before isChoiceContext, so a call with both set builds a StoryChoiceList
    /// whatever the line says.
    /// </summary>
    public void QueueLine(
        string line,
        List<string> tags,
        List<Choice> choices,
        bool isChoiceList,
        bool isChoiceContext,
        bool isPriority,
        bool clearDone
    ) {
        // Pruning walks entries from index 0 and calls Release on every entry reporting IsDone.
        // Unfinished entries are kept, in their order, in a new list that replaces entries at the
        // end of this block.
        if (clearDone) {
            List<QueueEntry> remaining = new List<QueueEntry>();

            for (int i = 0; i < entries.Count; i++) {
                if (entries[i].IsDone()) {
                    entries[i].Release();
                } else {
                    remaining.Add(entries[i]);
                }
            }

            // This runs over the old list, released entries included, and must come before the
            // swap below. After the swap, entries dropped by pruning could no longer have their
            // step target reset to -1.
            for (int i = 0; i < entries.Count; i++) {
                if (entries[i].IsAtTarget()) {
                    entries[i].GetStep().SetTarget(-1);
                }
            }

            entries = remaining;
        }

        // The empty-line check comes after pruning, so a call with an empty line and clearDone
        // true acts as a cleanup only. A null line throws here, because Length is read on it.
        if (line.Length == 0) {
            return;
        }

        // The step stays null only if no branch below assigns it, and then nothing is queued.
        CutsceneStep step = null;

        // string.Contains with a string argument is an ordinal, case-sensitive substring test, and
        // the chain stops at the first true test. A line holding several markers therefore gets
        // the type of the earliest one. For example, a line containing both "ok" and "p" becomes
        // an EmotionLoopTrack, because the "ok" test comes before the "p" test. A new marker only
        // takes effect if it is placed above every broader marker its lines would also contain.
        if (isChoiceList) {
            step = new StoryChoiceList(choices);
        } else if (isChoiceContext) {
            step = new ChoiceContext(choices);
        } else if (line.Contains("assetpack")) {
            step = new ChapterStartCommand(line);
        } else if (line.Contains("<color=#FFEB04>")) {
            step = new ChapterState(line);
        } else if (line.Contains("Error. GetActiveStory(), activeStory is negative.")) {
            step = new StoryStepEnvironmentSet(line);
        } else if (line.Contains("activestoredisplayname")) {
            step = new FlipTask(line);
        } else if (line.Contains("cardvolsalethankings")) {
            step = new StoryCommand2(line);
        } else if (line.Contains("$DEFAULTLANG")) {
            step = new MoveCommand(line);
        } else if (line.Contains("syncoll2")) {
            step = new FadeCommand(line);
        } else if (line.Contains("importanttitle")) {
            step = new EnvironmentFadeStep(line);
        } else if (line.Contains("OnLobbyProfileDataCdnFailed")) {
            step = new ScreenFadeCommand(line);
        } else if (line.Contains("onPopupCardOptionsCloseClick")) {
            step = new PlayAmbientStep(line);
        } else if (line.Contains("OnStoryChoiceClick")) {
            step = new StopAmbientStep(line);
        } else if (line.Contains(" never made it onto the window (applied ")) {
            step = new PlayMusicAction(line);
        } else if (line.Contains("cdnerror")) {
            step = new StopMusicStep(line);
        } else if (line.Contains("tutrecommbody")) {
            step = new SoundEffectAction(line);
        } else if (line.Contains("favstostr2")) {
            step = new StopSfxStep(line);
        } else if (line.Contains("UpdateStatsOnOffState")) {
            step = new PlayVoiceOverStep(line);
        } else if (line.Contains("OnFullscreenLiveOfferContinueToCardsVolSaleMenu")) {
            step = new StopVoiceOverStep(line);
        } else if (line.Contains("FF7670")) {
            step = new FadeMusicStep(line);
        } else if (line.Contains("OnSketchThumbnailEditTitle")) {
            step = new StoryChoiceMeta(line);
        } else if (line.Contains("null")) {
            step = new StoryStepChoiceMeta(line);
        } else if (line.Contains(" crafted (mode ")) {
            step = new NoteShowStep(line);
            // Only NoteShowStep starts with target 1. HintStep and IncStatStep start with
            // 0, and the pruning block resets to -1 the target of any entry that reports
            // IsAtTarget.
            step.SetTarget(1);
        } else if (line.Contains("OnPopupProfileSaveCutsceneInputEndEdit")) {
            step = new HintStep(line);
            step.SetTarget(0);
        } else if (line.Contains("signinsuccessrestart")) {
            step = new SubtitleLine(line);
        } else if (line.Contains(" not found.")) {
            step = new SendNotifStep(line);
        } else if (line.Contains("StoriesSearchRanker: query '")) {
            step = new LayerUtilStep(line);
        } else if (line.Contains("ProfileItem2.OnProfileThemesButtonClick(): the profile window is closed, the previews cannot be downloaded")) {
            step = new EmotionLoopStartStep(line);
        } else if (line.Contains("ok")) {
            step = new EmotionLoopTrack(line);
        } else if (line.Contains("p")) {
            step = new LayerShowCommand(line);
        } else if (line.Contains(" not found.")) {
            step = new ScriptCommand(line);
        } else if (line.Contains("Failed downloading bundle {0} from {1}: {2}")) {
            step = new SaveCutsceneStep(line);
        } else if (line.Contains("no")) {
            step = new AchievementIsUnlockedStep(line);
        } else if (line.Contains("Audio asset bundle loading skipped due forced option:")) {
            step = new AchievementCommand(line);
        } else if (line.Contains("id")) {
            step = new SetBitEffect(line);
        } else if (line.Contains("<CfDJ8NbLUSPzk8lFmyGzHCyu9LODQr7wkCFnP0hwOVFnUmsT42mRT53L-ra5TgkQKgImTFYH4S2HHBFGN2jfX3TwatYp8Jlbw5Ln4CyZv7Xn5ky-nBE-EzUAXcG_udP7Hg8PYU0Q56ujKf0cham8fX_7Bp\":token,:appId,:name,:section")) {
            step = new IsBitSetStep(line);
        } else if (line.Contains("Loaded asset bundle:")) {
            step = new TimedWait(line);
        } else if (line.Contains("seq")) {
            step = new ShakeScreenEffect(line);
        } else if (line.Contains("sfxtimeoutwarning")) {
            step = new IgnoreChoiceStep(line);
        } else if (line.Contains("@")) {
            step = new EmptyStep(line);
        } else if (line.Contains("XXX")) {
            step = new DummyStep(line);
        } else if (line.Contains("OnAllCollectableCardsDownloadFailed")) {
            step = new UncacheAssetPackStep(line);
        } else if (line.Contains("story")) {
            step = new AssetLoadCommand(line);
        } else if (line.Contains("rat")) {
            step = new AvatarExtensionStep(line);
        } else if (line.Contains("socialbadgelocked")) {
            step = new DisableAvatarExtensionStep(line);
        } else if (line.Contains("/")) {
            step = new InvokeAvatarExtensionStep(line);
        } else if (line.Contains("<CfDJ8NbLUSPzk8lFmyGzHCyu9LODQr7wkCFnP0hwOVFnUmsT42mRT53L-ra5TgkQKgImTFYH4S2HHBFGN2jfX3TwatYp8Jlbw5Ln4CyZv7WNNUeahGo7EDd0hYqrWIJ3QwBKveYntSNCnF4Hka9Fu4J8x5OD_JScZCqKi9h6_NrLoBLhYRpeF50Op1Vr2P1QSQCB2i-4sypErIWs9tTrjrJdAICq\">")) {
            step = new AdStep(line);
        } else if (line.Contains("pid")) {
            step = new HideAdsStep(line);
        } else if (line.Contains("hdr")) {
            step = new ShowHintsStep(line);
        } else if (line.Contains("ContentProfileThemesPage.AddThemePreviewPart(): preview part ")) {
            step = new HideHintsStep(line);
        } else if (line.Contains("drccrownsilver")) {
            step = new DefaultLangStep(line);
        } else if (line.Contains("OnPopupCardOptionsSendGiftClick")) {
            step = new ReadInputStep(line);
        } else if (line.Contains("fdnpr")) {
            step = new TryAvatarConfigStep(line);
        } else if (line.Contains("?subject=")) {
            step = new AvatarLoadout(line);
        } else if (line.Contains(" ")) {
            step = new NpcFromAvatarStep(line);
        } else if (line.Contains("ProfileItem2.OnProfileThemePreviewsEndReached(): the list reached its last loaded row, preview part ")) {
            step = new RemoveAvatarComponentStep(line);
        } else if (line.Contains("anthologycompletetitle")) {
            step = new AddAvatarComponentCommand(line);
        } else if (line.Contains("AvatarNameResolver.Initialize(): could not extract variable:")) {
            step = new UnhideAvatarComponentStep(line);
        } else if (line.Contains("af_order_id")) {
            step = new HideAvatarComponentCommand(line);
        } else if (line.Contains(" not found.")) {
            step = new StoryStepExportVars(line);
        } else if (line.Contains("abfc")) {
            step = new ImportVariablesStep(line);
        } else if (line.Contains("c")) {
            step = new GetVarStep(line);
        } else if (line.Contains("loungeskinnotenough")) {
            step = new LocalizedVariableStep(line);
        } else if (line.Contains("\",\"story\":\"")) {
            step = new HasAvatarComponentStep(line);
        } else if (line.Contains("XXX")) {
            step = new ChoiceExecutedCommand(line);
        } else if (line.Contains("")) {
            step = new SkinUnlockedStep(line);
        } else if (line.Contains("socialdequeulevelup")) {
            step = new SkinAppliedStep(line);
        } else if (line.Contains("timeoutwarning")) {
            step = new CheckpointStep(line);
        } else if (line.Contains("copyuidbtn")) {
            step = new SkinCheckpointEndStep(line);
        } else if (line.Contains("")) {
            // Both paths build an AvatarMappingStep. The extra marker only decides whether the
            // fixed suffix is appended to the text handed to it.
            if (line.Contains(",Confirmation Failure Details: ")) {
                step = new AvatarMappingStep(line + "franchisepattern");
            } else {
                step = new AvatarMappingStep(line);
            }
        } else if (line.Contains("*")) {
            step = new RemoveMappingAction(line);
        } else if (line.Contains("newtutorialgifts")) {
            step = new StrContainsStep(line);
        } else if (line.Contains(" ")) {
            step = new RandomIntStep(line);
        } else if (line.Contains("$$$")) {
            step = new ImportSettingsStep(line);
        } else if (line.Contains("BackendCacheManager: Resetting timeToLive and updating backend response payload for ")) {
            step = new SetPovStep(line);
        } else if (line.Contains("1")) {
            step = new AvatarCommand(line);
        } else if (line.Contains("rewards menu open")) {
            step = new IncStatStep(line);
            step.SetTarget(0);
        } else if (line.Contains("socialprivatenofriendsuse")) {
            step = new GiveItemStep(line);
        } else if (line.Contains(" ")) {
            step = new UseItemStep(line);
        } else if (line.Contains("Collections/")) {
            step = new LayerCommand(line);
        } else if (line.Contains("")) {
            step = new UseLayersV3Step(line);
        } else if (line.Contains("lsvv")) {
            step = new UseEnvmoveV2Step(line);
        } else if (line.Contains("Asset bundle load operation failed during parallel mode.")) {
            step = new UseFadersV2Step(line);
        } else if (line.Contains("YYY")) {
            step = new UseEmotionsV2Step(line);
        } else if (line.Contains("idmr")) {
            step = new UseAvatarConfigV2Step(line);
        } else if (line.Contains(";")) {
            step = new UseDynamicMetaStep(line);
        } else if (line.Contains("anthology")) {
            step = new AssetPreloadStep(line);
        } else if (line.Contains(".json")) {
            step = new UseDelayV2Step(line);
        } else if (line.Contains("<lowercase><nobr><color=#95B8C8DD>")) {
            step = new UseVideoV2Step(line);
        } else if (line.Contains("OnBackendPassResourcesChangedType0")) {
            step = new PrepareVideoStep(line);
        } else if (line.Contains("fog")) {
            step = new AnimationV2Task(line);
        } else if (line.Contains("(")) {
            step = new UseTranslationV2Step(line);
        } else if (line.Contains("liveEventId")) {
            step = new UseMappingV2Step(line);
        } else if (line.Contains("acomp2")) {
            step = new EnableLocalizationExtensionStep(line);
        } else if (line.Contains(", rid:")) {
            step = new ShowItemCommand(line);
        } else if (line.Contains("iac")) {
            step = new AvatarLockStep(line);
        } else if (line.Contains("/")) {
            step = new AvatarUnlockEffect(line);
        } else if (line.Contains("overlay")) {
            step = new AvatarSetupStep(line);
        } else if (line.Contains("onAppOpenAttribution")) {
            step = new NpcPropEnableStep(line);
        } else if (line.Contains("loungeopenwardrobe")) {
            step = new NpcPropDisableStep(line);
        } else if (line.Contains("x")) {
            step = new NpcPropIgnoreClearAction(line);
        } else if (line.Contains(" (")) {
            step = new NpcPropIgnoreStep(line);
        } else if (line.Contains("SetDepot(), cdnDepot:")) {
            step = new DelayDialogStep(line);
        } else if (line.Contains("ltwt")) {
            step = new FadeOutStep(line);
        } else if (line.Contains("h")) {
            step = new NpcFadeInStep(line);
        } else if (line.Contains("OnSceneLobbyManagerRound0AssetsDownloadSuccess")) {
            step = new AvatarSnapshotTask(line);
        } else if (line.Contains("OnPublicProfileThemeDownloadSuccess")) {
            step = new RestoreAvatarSnapshotStep(line);
        } else if (line.Contains("<style=\"vassal\"><sprite=35 name=\"vassal\">")) {
            step = new AvatarRestoreStep(line);
        } else if (line.Contains("spectrum")) {
            step = new TakeEnvSnapshotStep(line);
        } else if (line.Contains("StorySave.GetChapterSnapshotGuid(), chapterSnapshots/chapterSnapshotsGuids length unsync")) {
            step = new RestoreEnvSnapshotStep(line);
        } else if (line.Contains("collect")) {
            step = new AvatarSyncTask(line);
        } else if (line.Contains("ok")) {
            step = new StoryLogoStep(line);
        } else if (line.Contains("Asset bundle assets destroyed:")) {
            step = new AssetLoadStep(line);
        } else if (line.Contains("cdnerror")) {
            step = new ChatOpenStep(line);
        } else if (line.Contains(" theme applied on the ")) {
            step = new ChatMetaStep(line);
        } else if (line.Contains("rat")) {
            step = new ChatDelayStep(line);
        } else if (line.Contains("<u><link=https://www.gameanalytics.com/terms-of-service/")) {
            step = new ChatDiscardStep(line);
        } else if (line.Contains("cdnerror")) {
            step = new ChatNode(line);
        } else if (line.Contains("onThemeChange")) {
            step = new WardrobeStep(line);
        } else if (line.Contains("OnPopupStoryRestartManagerRestartChapter")) {
            step = new SetWardrobeStep(line);
        } else if (line.Contains("YYY")) {
            step = new SetFaderFxStep(line);
        } else if (line.Contains("CLIENT.AVATAR.OVERLAY")) {
            step = new RemoveSuperMappingStep(line);
        } else {
            // Reached only when no marker matched. AcompStep is the default, and the flags below
            // decide which dialogue-style step is built instead.
            bool useAcomp = true;
            bool useStoryDialogue = false;
            bool useDialogueCommand = false;
            bool useStoryPlayer = false;

            // Tags are read only on this path, so a null tags list throws only for lines that
            // reach the fallback. A tag holding both ".type == Symbol." and the icons-pack marker
            // clears useAcomp. A tag holding both "OnRewardsItemClose" and the colour marker sets
            // useStoryPlayer, but only while CutsceneStep.DefaultOrder is 0.
            for (int i = 0; i < tags.Count; i++) {
                if (tags[i].Equals("envlsrw")) {
                    useStoryDialogue = false;
                } else if (tags[i].Equals("[LoadingTheme] already the loading theme: ")) {
                    useDialogueCommand = false;
                } else if (tags[i].Contains(".type == Symbol.") && tags[i].Contains("assetbundleiconspack")) {
                    useAcomp = false;
                } else if (tags[i].Contains("OnRewardsItemClose") && tags[i].Contains("<color=#CD0303>")) {
                    if (CutsceneStep.DefaultOrder == 0) {
                        useStoryPlayer = true;
                    }
                }
            }

            // This override uses shared static counters on CutsceneStep, so the same line can map
            // differently over time. Example: with ZeroCount 9, DefaultOrder 0 and no qualifying
            // tags, useAcomp is cleared and a DialogueStep is built. With ZeroCount 7 the same
            // line yields an AcompStep.
            if (CutsceneStep.ZeroCount >= 8 && CutsceneStep.DefaultOrder == 0 && !useStoryPlayer) {
                useStoryPlayer = false;
                useStoryDialogue = false;
                useDialogueCommand = false;
                useAcomp = false;
            }

            // The flags are tested in a fixed order: StoryDialogue, then DialogueCommand, then
            // AcompStep, then ChatMessageStep, and DialogueStep when none is set. The first true flag
            // wins even if others are also set.
            if (useStoryDialogue) {
                step = new StoryDialogue(line, choices, tags);
            } else if (useDialogueCommand) {
                step = new DialogueCommand(line, tags);
            } else if (useAcomp) {
                step = new AcompStep(line, tags);
            } else if (useStoryPlayer) {
                step = new ChatMessageStep(line, tags, choices);
            } else {
                step = new DialogueStep(line, tags, choices);
            }
        }

        // Each step gets its own QueueEntry. The priority flag only chooses which list receives
        // it, and the order within each list is the order of the calls.
        if (step != null) {
            QueueEntry entry = new QueueEntry(step);
            if (isPriority) {
                PriorityEntries.Add(entry);
            } else {
                queuedEntries.Add(entry);
            }
        }
    }

    /// <summary>
    /// Scans from the newest entry down to index 0 and returns the first entry whose step is an
    /// UseItemStep, subclasses included. The as cast yields null instead of throwing, so the catch
    /// covers failures raised by GetStep. Those are logged and the scan moves on to the next older
    /// entry. Returns null, after a debug log, when none match, including when entries is empty.
    /// </summary>
    public QueueEntry FindLastChoiceEntry2() {
        for (int i = entries.Count - 1; i >= 0; i--) {
            UseItemStep actionStep = null;

            try {
                actionStep = entries[i].GetStep() as UseItemStep;
            } catch (Exception e) {
                GameUtils.LogException3(e);
            }

            if (actionStep != null) {
                return entries[i];
            }
        }

        GameUtils.LogDebugIfEnabled(" listed, ");

        return null;
    }

    /// <summary>
    /// Returns false on every path and is used for its side effect on lastLogText. It exits early
    /// when more than one normal entry or any priority entry is waiting. Otherwise it appends,
    /// after a fixed prefix, the state name of each unfinished step from index 1 onward. The result
    /// is stored only when it differs from the last stored text, so repeated calls with unchanged
    /// state leave lastLogText as it was.
    /// </summary>
    public bool LogPendingRows() {
        if (queuedEntries.Count > 1 || PriorityEntries.Count > 0) {
            return false;
        }

        string text = " ms, rows ";

        // Index 0 is skipped here, just as in the pruning loop, so its state never appears in the
        // text.
        for (int i = 1; i < entries.Count; i++) {
            if (!entries[i].GetStep().IsDone()) {
                text += entries[i].GetStep().GetStateName();
            }
        }

        if (text.Length == 0 || text.Equals(lastLogText)) {
            return false;
        }

        lastLogText = text;

        return false;
    }

    /// <summary>
    /// Returns false when all three collections are empty, or when entries is not empty and its
    /// tail entry is not done. Example: entries empty and one item in queuedEntries gives true. An
    /// unfinished tail gives false, however many entries are queued.
    /// </summary>
    public bool HasPendingEntries() {
        if (entries.Count == 0 && PriorityEntries.Count == 0 && queuedEntries.Count == 0) {
            return false;
        }

        if (entries.Count > 0 && !GetTailEntry().IsDone()) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Despite the name, this returns the newest UseItemStep entry, not the oldest. It works like
    /// FindLastChoiceEntry2 but stops at index 1, so the entry at index 0 is never returned.
    /// Failures from GetStep go to a different logging helper, and null is returned when nothing
    /// matches or entries holds at most one item.
    /// </summary>
    public QueueEntry FindFirstChoiceEntry() {
        for (int i = entries.Count - 1; i >= 1; i--) {
            UseItemStep actionStep = null;

            try {
                actionStep = entries[i].GetStep() as UseItemStep;
            } catch (Exception e) {
                GameUtils.LogExceptionWithPrefix(e);
            }

            if (actionStep != null) {
                return entries[i];
            }
        }

        GameUtils.LogDebugIfEnabled("<space=0.13em>");

        return null;
    }
}
