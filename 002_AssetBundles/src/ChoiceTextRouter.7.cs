/*
 * Builds one story step from a line of script text and queues it, with an optional sweep of
 * finished entries first. AddEntry can release and drop finished items from the active list. It
 * then picks a step type: choice flags take precedence, then a long chain of case-sensitive
 * substring tests on the text, and finally a choice based on the tags and two static counters on
 * CutsceneStep. The new step is wrapped in a QueueEntry and goes to either the priority list or
 * the normal queue. The two query methods only scan the active list, from the newest entry back,
 * for steps of one particular type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ink.Runtime;

    /// <summary>
    /// Holds three separate lists of QueueEntry: the active list that is swept and searched, and
    /// two waiting lists that AddEntry appends to. Moving entries from the waiting lists into the
    /// active list happens elsewhere.
    /// </summary>
    public class ChoiceTextRouter
    {
        /// <summary>
        /// Active entries; only the clearFinished sweep in AddEntry and the two search methods read
        /// or replace this list.
        /// </summary>
        private List<QueueEntry> entries;
        /// <summary>
        /// Normal waiting list; AddEntry appends here when isPriority is false.
        /// </summary>
        private List<QueueEntry> queuedEntries;
        /// <summary>
        /// Priority waiting list; AddEntry appends here when isPriority is true and never touches
        /// queuedEntries in that call.
        /// </summary>
        private List<QueueEntry> PriorityEntries;
        /// <summary>
        /// Sweeps first if asked, then builds at most one step for the text. Choice flags win over
        /// text matching, and text matching wins over tags. Empty text still runs the sweep but
        /// queues nothing.
        /// </summary>
        public void AddEntry(string text, List<string> tags, List<Choice> choices, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
        {
            // The sweep runs before the empty-text check, so a call with empty text can still be
            // used only to clear finished entries.
            if (clearFinished)
            {
                // Unfinished entries are copied into a new list in their original order, so the
                // relative order of surviving entries is kept.
                List<QueueEntry> remaining = new List<QueueEntry>();
                for (int i = 0; i < entries.Count; i++)
                {
                    // A finished entry is released and left out of the new list; each finished
                    // entry is released exactly once per sweep.
                    if (entries[i].IsDone())
                    {
                        entries[i].Release();
                    }
                    else
                    {
                        remaining.Add(entries[i]);
                    }
                }
                // This pass walks the old list, which still includes the entries just released,
                // and starts at the second item, so the first entry's target is never reset here.
                for (int j = 1; j < entries.Count; j++)
                {
                    if (entries[j].IsAtTarget())
                    {
                        // Entries already at their target get a target of -1. The only other
                        // target values set in this file are 0 and 1, given at creation.
                        entries[j].GetStep().SetTarget(-1);
                    }
                }
                // The active list is replaced only after both passes. Any other holder of the old
                // list reference keeps seeing the released entries.
                entries = remaining;
            }
            // Returns before any step is built, so choice-list and choice-context flags are
            // ignored when the text is empty.
            if (text.Length == 0)
            {
                return;
            }
            // Exactly one branch of the chain below assigns the step. Every branch constructs a
            // new object.
            CutsceneStep step = null;
            // isChoiceList is checked before isChoiceContext, so if both are true a
            // StoryChoiceList is built from the choices list.
            if (isChoiceList)
            {
                step = new StoryChoiceList(choices);
            }
            else if (isChoiceContext)
            {
                step = new ChoiceContext(choices);
            }
            else if (text.Contains("anthology"))
            {
                step = new ChapterStartCommand(text);
            }
            else if (text.Contains("nam"))
            {
                step = new ChapterState(text);
            }
            else if (text.Contains("––"))
            {
                step = new StoryStepEnvironmentSet(text);
            }
            else if (text.Contains("gsec"))
            {
                step = new FlipTask(text);
            }
            else if (text.Contains("êêê"))
            {
                step = new StoryCommand2(text);
            }
            else if (text.Contains("importanttitle"))
            {
                step = new MoveCommand(text);
            }
            else if (text.Contains("=== RU FIREWALL === geo RESOLVED as "))
            {
                step = new FadeCommand(text);
            }
            else if (text.Contains("Collections/"))
            {
                step = new EnvironmentFadeStep(text);
            }
            else if (text.Contains("λλ"))
            {
                step = new ScreenFadeCommand(text);
            }
            else if (text.Contains("OnGetCdnDataForAvatarScreenException"))
            {
                step = new PlayAmbientStep(text);
            }
            else if (text.Contains("USD "))
            {
                step = new StopAmbientStep(text);
            }
            else if (text.Contains("ΨΨ"))
            {
                step = new PlayMusicAction(text);
            }
            else if (text.Contains("_Color"))
            {
                step = new StopMusicStep(text);
            }
            else if (text.Contains("XXX"))
            {
                step = new SoundEffectAction(text);
            }
            else if (text.Contains("OnNeedToDeactivateFocusItemCloseButton"))
            {
                step = new StopSfxStep(text);
            }
            else if (text.Contains("max"))
            {
                step = new PlayVoiceOverStep(text);
            }
            else if (text.Contains("ΔΔ"))
            {
                step = new StopVoiceOverStep(text);
            }
            else if (text.Contains("OnVideoLayerPlaybackEndsSoon"))
            {
                step = new FadeMusicStep(text);
            }
            else if (text.Contains(" "))
            {
                step = new StoryChoiceMeta(text);
            }
            else if (text.Contains("CharacterTransitionManager - shader unsupported, falling back to crossfade:"))
            {
                step = new StoryStepChoiceMeta(text);
            }
            else if (text.Contains("ok"))
            {
                step = new NoteShowStep(text);
                step.SetTarget(0);
            }
            else if (text.Contains("OnAchievementSyncException"))
            {
                // HintStep also starts at target 0, like NoteShowStep above.
                step = new HintStep(text);
                step.SetTarget(0);
            }
            else if (text.Contains("OnLoungeUnlockNpcSkinRetry() - invalid situation."))
            {
                step = new SubtitleLine(text);
            }
            else if (text.Contains("OnStoryInterfaceHeaderShopClick"))
            {
                step = new SendNotifStep(text);
            }
            else if (text.Contains("sendcardbyuserid"))
            {
                step = new LayerUtilStep(text);
            }
            else if (text.Contains("analogglitch"))
            {
                step = new EmotionLoopStartStep(text);
            }
            else if (text.Contains("wind"))
            {
                step = new EmotionLoopTrack(text);
            }
            else if (text.Contains("OnApplicationFocusBasicSyncSuccess"))
            {
                step = new LayerShowCommand(text);
            }
            else if (text.Contains("p"))
            {
                step = new ScriptCommand(text);
            }
            else if (text.Contains("OnBackendGetPublicProfileHallOfFameMoreSuccess"))
            {
                step = new SaveCutsceneStep(text);
            }
            else if (text.Contains("OnPopupProfileMessageInputCancel"))
            {
                step = new AchievementIsUnlockedStep(text);
            }
            else if (text.Contains("m"))
            {
                step = new AchievementCommand(text);
            }
            else if (text.Contains("ZZZ"))
            {
                step = new SetBitEffect(text);
            }
            else if (text.Contains("hidestatinfo"))
            {
                step = new IsBitSetStep(text);
            }
            else if (text.Contains("ok"))
            {
                step = new TimedWait(text);
            }
            else if (text.Contains("socialdequeubadgetitle"))
            {
                step = new ShakeScreenEffect(text);
            }
            else if (text.Contains("avataroverlay0"))
            {
                step = new IgnoreChoiceStep(text);
            }
            else if (text.Contains("continue"))
            {
                step = new EmptyStep(text);
            }
            else if (text.Contains("ZZZ"))
            {
                step = new DummyStep(text);
            }
            else if (text.Contains("SceneLobbyManager2.OnOfferwallContentDismissed() - a lost-show recovery, no rewards check"))
            {
                step = new UncacheAssetPackStep(text);
            }
            else if (text.Contains(": "))
            {
                step = new AssetLoadCommand(text);
            }
            else if (text.Contains("gptompatchestutorial"))
            {
                step = new AvatarExtensionStep(text);
            }
            else if (text.Contains("p"))
            {
                step = new DisableAvatarExtensionStep(text);
            }
            else if (text.Contains("aind"))
            {
                step = new InvokeAvatarExtensionStep(text);
            }
            else if (text.Contains("wshcdshc"))
            {
                step = new AdStep(text);
            }
            else if (text.Contains("OnAccountSave"))
            {
                step = new HideAdsStep(text);
            }
            else if (text.Contains("gpsku"))
            {
                step = new ShowHintsStep(text);
            }
            else if (text.Contains("OnApplicationFocusBasicSyncSuccess"))
            {
                step = new HideHintsStep(text);
            }
            else if (text.Contains("gamepassdurationtitle"))
            {
                step = new DefaultLangStep(text);
            }
            else if (text.Contains("OnBackendGetDropChancesSuccess"))
            {
                step = new ReadInputStep(text);
            }
            else if (text.Contains("OnPopupStoryRestartManagerRestartStory"))
            {
                step = new TryAvatarConfigStep(text);
            }
            else if (text.Contains("no"))
            {
                step = new AvatarLoadout(text);
            }
            else if (text.Contains("TopMatchEntriesAvailableForDisplay(): "))
            {
                step = new NpcFromAvatarStep(text);
            }
            else if (text.Contains("\n"))
            {
                step = new RemoveAvatarComponentStep(text);
            }
            else if (text.Contains("sph"))
            {
                step = new AddAvatarComponentCommand(text);
            }
            else if (text.Contains("unlockNpcSkin"))
            {
                step = new UnhideAvatarComponentStep(text);
            }
            else if (text.Contains("stat4long"))
            {
                step = new HideAvatarComponentCommand(text);
            }
            else if (text.Contains("CLIENT.AVATAR.HAIR"))
            {
                step = new StoryStepExportVars(text);
            }
            else if (text.Contains("dn"))
            {
                step = new ImportVariablesStep(text);
            }
            else if (text.Contains("getHallOfFame"))
            {
                step = new GetVarStep(text);
            }
            else if (text.Contains("acb"))
            {
                step = new LocalizedVariableStep(text);
            }
            else if (text.Contains("PurchaseManagerSteam.StartPurchase(): Start purchase "))
            {
                step = new HasAvatarComponentStep(text);
            }
            else if (text.Contains("ERROR: ChoiceExtendedManager.InputDataIsValid() - choices count is greater than assetList count."))
            {
                step = new ChoiceExecutedCommand(text);
            }
            else if (text.Contains("avatarstitle"))
            {
                step = new SkinUnlockedStep(text);
            }
            else if (text.Contains(" arrived while the window was closed, applying it now"))
            {
                step = new SkinAppliedStep(text);
            }
            else if (text.Contains("Npc id has been destroyed according to on demand data:"))
            {
                step = new CheckpointStep(text);
            }
            else if (text.Contains("ok"))
            {
                step = new SkinCheckpointEndStep(text);
            }
            else if (text.Contains("snap"))
            {
                // Within the "snap" branch, a second substring decides whether the constructor
                // gets the text unchanged or with a fixed sentence appended.
                if (text.Contains("saveslotstitle"))
                {
                    step = new AvatarMappingStep(text + "There needs to be one active VideoManager script on a GameObject in your scene.");
                }
                else
                {
                    step = new AvatarMappingStep(text);
                }
            }
            else if (text.Contains("Invalid npc animation bundle index in story header, skipped:"))
            {
                step = new RemoveMappingAction(text);
            }
            else if (text.Contains(" anthologies"))
            {
                step = new StrContainsStep(text);
            }
            else if (text.Contains("_2"))
            {
                step = new RandomIntStep(text);
            }
            else if (text.Contains("Ψ"))
            {
                step = new ImportSettingsStep(text);
            }
            else if (text.Contains("ok"))
            {
                step = new SetPovStep(text);
            }
            else if (text.Contains("cind"))
            {
                step = new AvatarCommand(text);
            }
            else if (text.Contains("veff"))
            {
                // IncStatStep is the only type created with target 1. These are the steps
                // CountSpecialEntries counts once they are in the active list.
                step = new IncStatStep(text);
                step.SetTarget(1);
            }
            else if (text.Contains("unknownerror"))
            {
                step = new GiveItemStep(text);
            }
            else if (text.Contains("OnPurchasingViewLeave"))
            {
                step = new UseItemStep(text);
            }
            else if (text.Contains(") is outside range"))
            {
                step = new LayerCommand(text);
            }
            else if (text.Contains("OnStoryChoiceClick"))
            {
                step = new UseLayersV3Step(text);
            }
            else if (text.Contains(" not found."))
            {
                step = new UseEnvmoveV2Step(text);
            }
            else if (text.Contains("errortitle"))
            {
                step = new UseFadersV2Step(text);
            }
            else if (text.Contains("ÖÖ"))
            {
                step = new UseEmotionsV2Step(text);
            }
            else if (text.Contains("There needs to be one active LobbyTopMatchSelectorManager script on a GameObject in your scene."))
            {
                step = new UseAvatarConfigV2Step(text);
            }
            else if (text.Contains("muspind"))
            {
                step = new UseDynamicMetaStep(text);
            }
            else if (text.Contains("ZZZ"))
            {
                step = new AssetPreloadStep(text);
            }
            else if (text.Contains("no"))
            {
                step = new UseDelayV2Step(text);
            }
            else if (text.Contains(" "))
            {
                step = new UseVideoV2Step(text);
            }
            else if (text.Contains("cardoptionssendasgift"))
            {
                step = new PrepareVideoStep(text);
            }
            else if (text.Contains("Open Web"))
            {
                step = new AnimationV2Task(text);
            }
            else if (text.Contains("AdsManagerLP: Received SdkInitializationCompletedEvent"))
            {
                step = new UseTranslationV2Step(text);
            }
            else if (text.Contains("OnBackendRequestSendMessageSuccess"))
            {
                step = new UseMappingV2Step(text);
            }
            else if (text.Contains("x"))
            {
                step = new EnableLocalizationExtensionStep(text);
            }
            else if (text.Contains(">"))
            {
                step = new ShowItemCommand(text);
            }
            else if (text.Contains("energyhinttitle"))
            {
                step = new AvatarLockStep(text);
            }
            else if (text.Contains("sk"))
            {
                step = new AvatarUnlockEffect(text);
            }
            else if (text.Contains("xx"))
            {
                step = new AvatarSetupStep(text);
            }
            else if (text.Contains("abpd3"))
            {
                step = new NpcPropEnableStep(text);
            }
            else if (text.Contains("OnNeedToShowNoMoreEnergyPopup"))
            {
                step = new NpcPropDisableStep(text);
            }
            else if (text.Contains("…"))
            {
                step = new NpcPropIgnoreClearAction(text);
            }
            else if (text.Contains(" "))
            {
                step = new NpcPropIgnoreStep(text);
            }
            else if (text.Contains("wmix"))
            {
                step = new DelayDialogStep(text);
            }
            else if (text.Contains("OnSaveSlotsUnlockContinueToPurchasingScreen"))
            {
                step = new FadeOutStep(text);
            }
            else if (text.Contains("OnPurchaseFailed"))
            {
                step = new NpcFadeInStep(text);
            }
            else if (text.Contains("AssetBundleLoadManifestHashBundleOperation: Could not get asset bundle manifest hash from remote hash container bundle."))
            {
                step = new AvatarSnapshotTask(text);
            }
            else if (text.Contains("ok"))
            {
                step = new RestoreAvatarSnapshotStep(text);
            }
            else if (text.Contains("', nothing to show"))
            {
                step = new AvatarRestoreStep(text);
            }
            else if (text.Contains("ok"))
            {
                step = new TakeEnvSnapshotStep(text);
            }
            else if (text.Contains("ü"))
            {
                step = new RestoreEnvSnapshotStep(text);
            }
            else if (text.Contains("SceneLobbyManager2: daily return rewards window waits for the portrait "))
            {
                step = new AvatarSyncTask(text);
            }
            else if (text.Contains("socialbadge"))
            {
                step = new StoryLogoStep(text);
            }
            else if (text.Contains("OnChapterSnapshotsBackendFetchSuccess2"))
            {
                step = new AssetLoadStep(text);
            }
            else if (text.Contains("OnMissingPreview2CdnSuccess"))
            {
                step = new ChatOpenStep(text);
            }
            else if (text.Contains("Starting non-parallel download:"))
            {
                step = new ChatMetaStep(text);
            }
            else if (text.Contains("Asset bundle load operation failed during parallel mode."))
            {
                step = new ChatDelayStep(text);
            }
            else if (text.Contains("collect"))
            {
                step = new ChatDiscardStep(text);
            }
            else if (text.Contains("ProductBridge.GetLocalizedCostData() - productBalanceData is null."))
            {
                step = new ChatNode(text);
            }
            else if (text.Contains("OnGenericPopupManagerHide"))
            {
                step = new WardrobeStep(text);
            }
            else if (text.Contains("app42error"))
            {
                step = new SetWardrobeStep(text);
            }
            else if (text.Contains("ontitle"))
            {
                step = new SetFaderFxStep(text);
            }
            else if (text.Contains("Snapshots/"))
            {
                step = new RemoveSuperMappingStep(text);
            }
            else
            {
                // Fallback for text that matched nothing above. A short word such as "Hi", with no
                // space and none of the tested substrings, lands here and is typed from its tags
                // instead.
                bool useAcomp = false;
                bool useDialogue = false;
                bool useCommand = false;
                bool usePlayer = false;
                // Scans every tag without stopping early, so a later matching tag sets its flag
                // again. Within the loop, each matching tag or condition can only turn its flag
                // on.
                for (int i = 0; i < tags.Count; i++)
                {
                    if (tags[i].Equals("CLIENT.AVATAR.BODY"))
                    {
                        useDialogue = true;
                    }
                    else if (tags[i].Equals("sid"))
                    {
                        useCommand = true;
                    }
                    else if (tags[i].Contains("OnBackendPrepareOfferwallSuccess") && tags[i].Contains(")"))
                    {
                        useAcomp = true;
                    }
                    else if (tags[i].Contains("p") && tags[i].Contains("OnLanguageChange") && CutsceneStep.DefaultOrder == 1)
                    {
                        usePlayer = true;
                    }
                }
                // The override fires when ZeroCount is at least 2, DefaultOrder is 1 and no tag
                // has set the player flag. It clears dialogue and command and sets acomp, so
                // AcompStep is chosen even when a body tag is present. For example, with ZeroCount
                // 3, DefaultOrder 1 and only the body tag, the result is AcompStep, not
                // StoryDialogue.
                if (CutsceneStep.ZeroCount >= 2 && CutsceneStep.DefaultOrder == 1 && !usePlayer)
                {
                    usePlayer = true;
                    useDialogue = false;
                    useCommand = false;
                    useAcomp = true;
                }
                // Flags are checked in a fixed order: dialogue, command, acomp, player. If the
                // override did not fire and both the body tag and the player condition matched,
                // StoryDialogue wins. With no flag set, the default is DialogueStep.
                if (useDialogue)
                {
                    step = new StoryDialogue(text, choices, tags);
                }
                else if (useCommand)
                {
                    step = new DialogueCommand(text, tags);
                }
                else if (useAcomp)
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
            // Each built step gets its own QueueEntry wrapper. Only the waiting lists change here,
            // so the new entry is not seen by the search methods below until it reaches the active
            // list.
            if (step != null)
            {
                QueueEntry item = new QueueEntry(step);
                // Priority and normal entries never share a list, so order is kept only within
                // each list.
                if (isPriority)
                {
                    PriorityEntries.Add(item);
                }
                else
                {
                    queuedEntries.Add(item);
                }
            }
        }
        /// <summary>
        /// Counts the active entries whose step is an IncStatStep. It returns 0 for an empty
        /// list.
        /// </summary>
        public int CountSpecialEntries()
        {
            int num = 0;
            // Walks from the last entry to the first. For a count the order does not change the
            // result, and the loop body never changes the list.
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                IncStatStep offerwall = null;
                // The as cast itself returns null instead of throwing, so any exception here comes
                // from GetStep. That entry is logged and treated as not matching.
                try
                {
                    offerwall = (entries[i].GetStep() as IncStatStep);
                }
                catch (Exception ex)
                {
                    GameUtils.LogException2(ex);
                }
                // An entry whose step is some other type gives null and is skipped. For example,
                // steps of IncStatStep, NoteShowStep and IncStatStep give 2.
                if (offerwall != null)
                {
                    num++;
                }
            }
            return num;
        }
        /// <summary>
        /// Returns the newest active entry whose step is a ReadInputStep, or null after
        /// logging a warning when there is none.
        /// </summary>
        public QueueEntry FindLastEntryOfKind()
        {
            // Searching from the end means that, with several matches, the one with the highest
            // index is returned.
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                ReadInputStep template = null;
                try
                {
                    template = (entries[i].GetStep() as ReadInputStep);
                }
                catch (Exception ex)
                {
                    GameUtils.LogException2(ex);
                }
                // Returns as soon as a match is found, so entries nearer the front of the list are
                // not looked at.
                if (template != null)
                {
                    return entries[i];
                }
            }
            // Reached for an empty list, or when no step matched or every GetStep call threw.
            // Callers must handle the null result.
            GameUtils.LogWarning2("ias");
            return null;
        }
    }
