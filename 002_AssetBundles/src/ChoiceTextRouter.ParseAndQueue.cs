/*
 * Turns each Ink story line into one CutsceneStep wrapped in a QueueEntry, and manages the three
 * lists those entries pass through. ParseAndQueue can first prune finished active entries, then
 * picks the step type by the first matching keyword in the text, or by the line's tags when no
 * keyword matches, and appends it to the normal or the priority pending list. FlushPendingCommands
 * later merges the pending lists into the active list, putting priority entries at the tail. The
 * Find and query methods all read that active list, mostly scanning backwards from the tail. The
 * two signature methods share lastLogText to detect when the set of unfinished steps has changed.
 */
using Ink.Runtime;
using UnityEngine;
using System.Collections.Generic;
using System;

public partial class ChoiceTextRouter {

	/// <summary>
	/// Builds one command from a line and its flags and queues it as pending; nothing reaches the
	/// active list until FlushPendingCommands runs. isChoiceList and isChoiceContext take
	/// precedence over any keyword in the text, and clearFinished prunes the active list before the
	/// new line is examined.
	/// </summary>
	public void ParseAndQueue(string text, List<string> tags, List<Choice> choices, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished) {
        // Pruning runs before the empty-text check, so a call with empty text and clearFinished
        // set still cleans the active list.
        if (clearFinished)
        {
            // Entries whose IsDone is true are released and dropped, and all others keep their
            // order. For example, with [A done, B, C done], A and C are released and the active
            // list becomes [B].
            List<QueueEntry> remaining = new List<QueueEntry>();
            for (int n = 0; n < entries.Count; n++)
            {
                if (entries[n].IsDone())
                {
                    entries[n].Release();
                }
                else
                {
                    remaining.Add(entries[n]);
                }
            }
            // This pass walks the old list, dropped entries included, and resets the target of
            // every entry that is at its target to -1 before the list is replaced.
            for (int n = 0; n < entries.Count; n++)
            {
                if (entries[n].IsAtTarget())
                {
                    entries[n].GetStep().SetTarget(-1);
                }
            }
            entries = remaining;
        }

        // An empty line queues nothing, even when isChoiceList or isChoiceContext is set.
        if (text.Length == 0)
        {
            return;
        }
        CutsceneStep command = null;
        // Each line yields at most one command. The branches are tested in order with Contains, so
        // when a line holds two keywords, only the earlier branch applies. Choice lists and choice
        // contexts are built from the choices argument and ignore the text.
        if (isChoiceList)
        {
            command = new StoryChoiceList(choices);
        }
        else if (isChoiceContext)
        {
            command = new ChoiceContext(choices);
        }
        // SYSTEM COMMANDS
        else if (text.Contains("$CHAPTSTART"))
        {
            command = new ChapterStartCommand(text);
        }
        else if (text.Contains("$CHAPTEND"))
        {
            command = new ChapterState(text);
        }
        else if (text.Contains("$ENVSET"))
        {
            command = new StoryStepEnvironmentSet(text);
        }
        else if (text.Contains("$ENVFLIP"))
        {
            command = new FlipTask(text);
        }
        else if (text.Contains("$ENVMOVEV"))
        {
            command = new StoryCommand2(text);
        }
        else if (text.Contains("$ENVMOVE"))
        {
            command = new MoveCommand(text);
        }
        else if (text.Contains("$ENVFADESRC"))
        {
            command = new FadeCommand(text);
        }
        else if (text.Contains("$ENVFADEDST"))
        {
            command = new EnvironmentFadeStep(text);
        }
        else if (text.Contains("$ENVFADE"))
        {
            command = new ScreenFadeCommand(text);
        }
        else if (text.Contains("$PLAYAMB"))
        {
            command = new PlayAmbientStep(text);
        }
        else if (text.Contains("$STOPAMB"))
        {
            command = new StopAmbientStep(text);
        }
        else if (text.Contains("$PLAYMUS"))
        {
            command = new PlayMusicAction(text);
        }
        else if (text.Contains("$STOPMUS"))
        {
            command = new StopMusicStep(text);
        }
        else if (text.Contains("$PLAYSFX"))
        {
            command = new SoundEffectAction(text);
        }
        else if (text.Contains("$STOPSFX"))
        {
            command = new StopSfxStep(text);
        }
        else if (text.Contains("$PLAYVOICEOVER"))
        {
            command = new PlayVoiceOverStep(text);
        }
        else if (text.Contains("$STOPVOICEOVER"))
        {
            command = new StopVoiceOverStep(text);
        }
        else if (text.Contains("$FADEMUS"))
        {
            command = new FadeMusicStep(text);
        }
        else if (text.Contains("$CHOICEMETAONETOMANY"))
        {
            command = new StoryChoiceMeta(text);
        }
        else if (text.Contains("$CHOICEMETA"))
        {
            command = new StoryStepChoiceMeta(text);
        }
        else if (text.Contains("$NOTESHOW"))
        {
            command = new NoteShowStep(text);
            // Note and hint steps start with target 0. Most other commands keep whatever target
            // their constructor sets.
            command.SetTarget(0);
        }
        else if (text.Contains("$HINTSHOW"))
        {
            command = new HintStep(text);
            command.SetTarget(0);
        }
        else if (text.Contains("$SUBTITLE"))
        {
            command = new SubtitleLine(text);
        }
        else if (text.Contains("$SENDNOTIF"))
        {
            command = new SendNotifStep(text);
        }
        else if (text.Contains("$LAYERUTIL"))
        {
            command = new LayerUtilStep(text);
        }
        else if (text.Contains("$EMLOOPSTART"))
        {
            command = new EmotionLoopStartStep(text);
        }
        else if (text.Contains("$EMLOOPEND"))
        {
            command = new EmotionLoopTrack(text);
        }
        else if (text.Contains("$LAYERSHOW"))
        {
            command = new LayerShowCommand(text);
        }
        else if (text.Contains("$LAYERHIDE"))
        {
            command = new ScriptCommand(text);
        }
        else if (text.Contains("$SAVECUTSCENE"))
        {
            command = new SaveCutsceneStep(text);
        }
        else if (text.Contains("ACHIEVEMENTISUNLOCKED"))
        {
            command = new AchievementIsUnlockedStep(text);
        }
        else if (text.Contains("ACHIEVEMENTUNLOCK"))
        {
            command = new AchievementCommand(text);
        }
        else if (text.Contains("SETBIT"))
        {
            command = new SetBitEffect(text);
        }
        else if (text.Contains("ISBITSET"))
        {
            command = new IsBitSetStep(text);
        }
        else if (text.Contains("$DELAY"))
        {
            command = new TimedWait(text);
        }
        else if (text.Contains("$SHAKESCREEN"))
        {
            command = new ShakeScreenEffect(text);
        }
        else if (text.Contains("$IGNORECHOICE"))
        {
            command = new IgnoreChoiceStep(text);
        }
        else if (text.Contains("$EMPTYSTEP"))
        {
            command = new EmptyStep(text);
        }
        else if (text.Contains("$DUMMY"))
        {
            command = new DummyStep(text);
        }
        else if (text.Contains("$UNCACHEASSETPACK"))
        {
            command = new UncacheAssetPackStep(text);
        }
        else if (text.Contains("$CACHEASSETPACK"))
        {
            command = new AssetLoadCommand(text);
        }
        else if (text.Contains("$ENABLEAVATAREXTENSION"))
        {
            command = new AvatarExtensionStep(text);
        }
        else if (text.Contains("$DISABLEAVATAREXTENSION"))
        {
            command = new DisableAvatarExtensionStep(text);
        }
        else if (text.Contains("$INVOKEAVATAREXTENSION "))
        {
            command = new InvokeAvatarExtensionStep(text);
        }
        else if (text.Contains("$SHOWADS"))
        {
            command = new AdStep(text);
        }
        else if (text.Contains("$HIDEADS"))
        {
            command = new HideAdsStep(text);
        }
        else if (text.Contains("$SHOWHINTS"))
        {
            command = new ShowHintsStep(text);
        }
        else if (text.Contains("$HIDEHINTS"))
        {
            command = new HideHintsStep(text);
        }
        else if (text.Contains("$DEFAULTLANG"))
        {
            command = new DefaultLangStep(text);
        }
        else if (text.Contains("$READINPUT"))
        {
            command = new ReadInputStep(text);
        }
        else if (text.Contains("$TRYAVATARCONFIG"))
        {
            command = new TryAvatarConfigStep(text);
        }
        else if (text.Contains("$AVATARCONFIG"))
        {
            command = new AvatarLoadout(text);
        }
        else if (text.Contains("$NPCFROMAVATAR"))
        {
            command = new NpcFromAvatarStep(text);
        }
        else if (text.Contains("REMOVEAVATARCOMPONENT"))
        {
            command = new RemoveAvatarComponentStep(text);
        }
        else if (text.Contains("ADDAVATARCOMPONENT"))
        {
            command = new AddAvatarComponentCommand(text);
        }
        else if (text.Contains("UNHIDEAVATARCOMPONENT"))
        {
            command = new UnhideAvatarComponentStep(text);
        }
        else if (text.Contains("HIDEAVATARCOMPONENT"))
        {
            command = new HideAvatarComponentCommand(text);
        }
        else if (text.Contains("$EXPORTVARS"))
        {
            command = new StoryStepExportVars(text);
        }
        else if (text.Contains("$IMPORTVARS"))
        {
            command = new ImportVariablesStep(text);
        }
        else if (text.Contains("$GETVAR"))
        {
            command = new GetVarStep(text);
        }
        else if (text.Contains("$SETVAR"))
        {
            command = new LocalizedVariableStep(text);
        }
        else if (text.Contains("$HASAVATARCOMPONENT"))
        {
            command = new HasAvatarComponentStep(text);
        }
        else if (text.Contains("$CHOICEEXECUTED"))
        {
            command = new ChoiceExecutedCommand(text);
        }
        else if (text.Contains("$SKINUNLOCKED"))
        {
            command = new SkinUnlockedStep(text);
        }
        else if (text.Contains("$SKINAPPLIED"))
        {
            command = new SkinAppliedStep(text);
        }
        else if (text.Contains("$SKINCHECKPOINTSTART"))
        {
            command = new CheckpointStep(text);
        }
        else if (text.Contains("$SKINCHECKPOINTEND"))
        {
            command = new SkinCheckpointEndStep(text);
        }
        else if (text.Contains("$ADDMAPPINGINFO"))
        {
            if (text.Contains("ADDMAPPINGINFOIFMISSING"))
            {
                command = new AvatarMappingStep(text + ", ifmissing(1)");
            }
            else
            {
                command = new AvatarMappingStep(text);
            }
        }
        else if (text.Contains("REMOVEMAPPINGINFO"))
        {
            command = new RemoveMappingAction(text);
        }
        else if (text.Contains("$STRCONTAINS"))
        {
            command = new StrContainsStep(text);
        }
        else if (text.Contains("$GETRANDOMINT"))
        {
            command = new RandomIntStep(text);
        }
        else if (text.Contains("$IMPORTSETTINGS"))
        {
            command = new ImportSettingsStep(text);
        }
        else if (text.Contains("$SETPOV"))
        {
            command = new SetPovStep(text);
        }
        else if (text.Contains("$SETAVATAR"))
        {
            command = new AvatarCommand(text);
        }
        else if (text.Contains("$INCSTAT"))
        {
            command = new IncStatStep(text);
            // Stat-increment steps start with target 1, unlike the note and hint steps, which
            // start at 0.
            command.SetTarget(1);
        }
        else if (text.Contains("$GIVEITEM"))
        {
            command = new GiveItemStep(text);
        }
        else if (text.Contains("$USEITEM"))
        {
            command = new UseItemStep(text);
        }
        else if (text.Contains("$USELAYERSV2"))
        {
            command = new LayerCommand(text);
        }
        else if (text.Contains("$USELAYERSV3"))
        {
            command = new UseLayersV3Step(text);
        }
        else if (text.Contains("$USEENVMOVEV2"))
        {
            command = new UseEnvmoveV2Step(text);
        }
        else if (text.Contains("$USEFADERSV2"))
        {
            command = new UseFadersV2Step(text);
        }
        else if (text.Contains("$USEEMOTIONSV2"))
        {
            command = new UseEmotionsV2Step(text);
        }
        else if (text.Contains("$USEAVATARCONFIGV2"))
        {
            command = new UseAvatarConfigV2Step(text);
        }
        else if (text.Contains("$USEDYNAMICMETA"))
        {
            command = new UseDynamicMetaStep(text);
        }
        else if (text.Contains("$PRELOADASSET"))
        {
            command = new AssetPreloadStep(text);
        }
        else if (text.Contains("$USEDELAYV2"))
        {
            command = new UseDelayV2Step(text);
        }
        else if (text.Contains("$USEVIDEOV2"))
        {
            command = new UseVideoV2Step(text);
        }
        else if (text.Contains("$PREPAREVIDEO"))
        {
            command = new PrepareVideoStep(text);
        }
        else if (text.Contains("$USEANIMV2"))
        {
            command = new AnimationV2Task(text);
        }
        else if (text.Contains("$USETRANSLATIONV2"))
        {
            command = new UseTranslationV2Step(text);
        }
        else if (text.Contains("$USEMAPPINGV2"))
        {
            command = new UseMappingV2Step(text);
        }
        else if (text.Contains("$ENABLELOCALIZATIONEXTENSION"))
        {
            command = new EnableLocalizationExtensionStep(text);
        }
        else if (text.Contains("$SHOWITEM"))
        {
            command = new ShowItemCommand(text);
        }
        else if (text.Contains("$AVATARLOCK"))
        {
            command = new AvatarLockStep(text);
        }
        else if (text.Contains("$AVATARUNLOCK"))
        {
            command = new AvatarUnlockEffect(text);
        }
        else if (text.Contains("$AVATARSETUP"))
        {
            command = new AvatarSetupStep(text);
        }
        else if (text.Contains("$NPCPROPENABLE"))
        {
            command = new NpcPropEnableStep(text);
        }
        else if (text.Contains("$NPCPROPDISABLE"))
        {
            command = new NpcPropDisableStep(text);
        }
        else if (text.Contains("$NPCPROPIGNORECLEAR"))
        {
            command = new NpcPropIgnoreClearAction(text);
        }
        else if (text.Contains("$NPCPROPIGNORE"))
        {
            command = new NpcPropIgnoreStep(text);
        }
        else if (text.Contains("$NPCHIDEDIALOG"))
        {
            command = new DelayDialogStep(text);
        }
        else if (text.Contains("$NPCFADEOUT"))
        {
            command = new FadeOutStep(text);
        }
        else if (text.Contains("$NPCFADEIN"))
        {
            command = new NpcFadeInStep(text);
        }
        else if (text.Contains("$TAKEAVATARSNAPSHOT"))
        {
            command = new AvatarSnapshotTask(text);
        }
        else if (text.Contains("$RESTOREAVATARSNAPSHOT"))
        {
            command = new RestoreAvatarSnapshotStep(text);
        }
        else if (text.Contains("TAKEANDRESTOREAVATARSNAPSHOT"))
        {
            command = new AvatarRestoreStep(text);
        }
        else if (text.Contains("$TAKEENVSNAPSHOT"))
        {
            command = new TakeEnvSnapshotStep(text);
        }
        else if (text.Contains("$RESTOREENVSNAPSHOT"))
        {
            command = new RestoreEnvSnapshotStep(text);
        }
        else if (text.Contains("$SYNCAVATAR"))
        {
            command = new AvatarSyncTask(text);
        }
        else if (text.Contains("$SHOWLOGO"))
        {
            command = new StoryLogoStep(text);
        }
        else if (text.Contains("ONDEMANDRESOURCESCHECKPOINTHIT"))
        {
            command = new AssetLoadStep(text);
        }
        else if (text.Contains("CHATOPEN"))
        {
            command = new ChatOpenStep(text);
        }
        else if (text.Contains("CHATMETA"))
        {
            command = new ChatMetaStep(text);
        }
        else if (text.Contains("CHATDELAY"))
        {
            command = new ChatDelayStep(text);
        }
        else if (text.Contains("CHATDISCARD"))
        {
            command = new ChatDiscardStep(text);
        }
        else if (text.Contains("CHATCLOSE"))
        {
            command = new ChatNode(text);
        }
        else if (text.Contains("$SETWARDROBEMETA"))
        {
            command = new WardrobeStep(text);
        }
        else if (text.Contains("$SETWARDROBE"))
        {
            command = new SetWardrobeStep(text);
        }
        else if (text.Contains("$SETFADERFX"))
        {
            command = new SetFaderFxStep(text);
        }
        else if (text.Contains("$REMOVESUPERMAPPING"))
        {
            command = new RemoveSuperMappingStep(text);
        }
        // not system commands
        else
        {
            // No keyword matched, so the line's tags decide the step type. Each tag sets at most
            // one flag, but different tags can set several flags at once.
            bool isCharacter = false;
            bool isNarrator = false;
            bool isTitle = false;
            bool isStoryItem = false;
            for (int n = 0; n < tags.Count; n++)
            {
                // "narrator" and "title" must match a tag exactly, including case. The character
                // and item rules only need both substrings to appear somewhere in the same tag.
                if (tags[n].Equals("narrator"))
                {
                    isNarrator = true;
                }
                else if (tags[n].Equals("title"))
                {
                    isTitle = true;
                }
                else if (tags[n].Contains("char") && tags[n].Contains("story"))
                {
                    isCharacter = true;
                }
                else if (tags[n].Contains("item") && tags[n].Contains("story") && CutsceneStep.DefaultOrder == 1)
                {
                    isStoryItem = true;
                }
            }

            // When ZeroCount is at least 2 and DefaultOrder is 1, every plain line becomes a story
            // item, whatever its tags say, and the other flags are cleared.
            if (CutsceneStep.ZeroCount >= 2 && CutsceneStep.DefaultOrder == 1)
            {
                isStoryItem = true;
                isNarrator = false;
                isTitle = false;
                isCharacter = false;
            }
            // When several flags are set, narrator wins, then title, then character, then story
            // item. For example, tags ["narrator", "story_char"] set both isNarrator and
            // isCharacter, and the result is a StoryDialogue.
            if (isNarrator)
            {
                command = new StoryDialogue(text, choices, tags);
            }
            else if (isTitle)
            {
                command = new DialogueCommand(text, tags);
            }
            else if (isCharacter)
            {
                command = new AcompStep(text, tags);
            }
            else if (isStoryItem)
            {
                command = new ChatMessageStep(text, tags, choices);
            }
            else
            {
                command = new DialogueStep(text, tags, choices);
            }

        }
        // Priority commands go to PriorityEntries and the rest to queuedEntries. This split only
        // matters for the tail position that FlushPendingCommands gives to priority entries.
        if (command != null)
        {
            QueueEntry entry = new QueueEntry(command);
            if (isPriority)
            {
                PriorityEntries.Add(entry);
            }
            else
            {
                queuedEntries.Add(entry);
            }
        }
    }

    /// <summary>
    /// Returns true at once while anything is still pending. Otherwise it joins the state names of
    /// unfinished active steps, starting at index 1 so the entry at index 0 is never included, and
    /// reports true only when the result differs from lastLogText, which it then updates. For
    /// example, unfinished steps named A and B give "usyncsAB", and a second call with the same
    /// steps returns false.
    /// </summary>
    public bool HasNewSignature()
    {
        if (queuedEntries.Count > 0 || PriorityEntries.Count > 0)
        {
            return true;
        }

        string signature = "usyncs";
        for (int n = 1; n < entries.Count; n++)
        {
            if (!entries[n].GetStep().IsDone())
            {
                signature += entries[n].GetStep().GetStateName();
            }
        }

        if (signature.Length == 0 || signature.Equals(lastLogText))
        {
            return false;
        }
        lastLogText = signature;
        return true;
    }

    /// <summary>
    /// Holds the last recorded signature. HasNewSignature and UpdateSignatureChanged both read and
    /// overwrite it.
    /// </summary>
    private string lastLogText = "";

    /// <summary>
    /// The active list, in execution order. Its last element is the entry that GetLastEntry and
    /// GetTailEntry return.
    /// </summary>
    private List<QueueEntry> entries = new List<QueueEntry>();
    /// <summary>
    /// Normal commands waiting for FlushPendingCommands.
    /// </summary>
    private List<QueueEntry> queuedEntries = new List<QueueEntry>();
    /// <summary>
    /// Priority commands waiting for FlushPendingCommands, which moves them behind all other
    /// entries.
    /// </summary>
    private List<QueueEntry> PriorityEntries = new List<QueueEntry>();


    /// <summary>
    /// Returns the newest active entry whose step is an UseItemStep, scanning from the tail down to
    /// index 1, so index 0 is never checked. If reading a step throws, the exception is logged and
    /// that entry is skipped. Returns null, after a debug log, when none is found.
    /// </summary>
    public QueueEntry FindNpcEntry()
    {
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            UseItemStep step = null;
            try
            {
                step = entries[n].GetStep() as UseItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("npc");
        return null;
    }

    /// <summary>
    /// Same backward search for a GiveItemStep, except that this one also checks index 0.
    /// </summary>
    public QueueEntry FindGiveItemEntry()
    {
        for (int n = entries.Count - 1; n >= 0; n--)
        {
            GiveItemStep step = null;
            try
            {
                step = entries[n].GetStep() as GiveItemStep;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("XXX");
        return null;
    }


    /// <summary>
    /// Counts only active entries. Pending normal and priority entries are not included until they
    /// are flushed.
    /// </summary>
    public int GetCommandCount()
    {
        return entries.Count;
    }

    /// <summary>
    /// Returns the newest entry from index 1 upward whose checkpoint is at least 1. For example,
    /// checkpoints [-1, 0, 2, -1] yield the entry at index 2, while [-1, 0, -1] yield null, because
    /// checkpoint 0 does not qualify here.
    /// </summary>
    public QueueEntry FindFireEntry()
    {
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            if (entries[n].GetStep().GetCheckpoint() >= 1)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("fire");
        return null;
    }

    /// <summary>
    /// Counts active IncStatStep steps, which are the ones built from $INCSTAT lines,
    /// excluding index 0. An entry whose step throws on read is logged and not counted.
    /// </summary>
    public int CountIncStatEntries()
    {
        int count = 0;
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            IncStatStep step = null;
            try
            {
                step = entries[n].GetStep() as IncStatStep;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (step != null)
            {
                count += 1;
            }
        }
        return count;
    }

    /// <summary>
    /// True when there are no active entries or when the entry PeekLastEntry returns is at its
    /// target. The length check comes first, so PeekLastEntry is never called on an empty list.
    /// </summary>
    public bool IsEmptyOrCurrentFinished()
    {
        return entries.Count <= 0 || PeekLastEntry().IsAtTarget();
    }

    /// <summary>
    /// The second clause already requires a non-empty active list. As a result, the method is true
    /// only when there are active entries and the peeked entry is done, and pending entries alone
    /// never make it true.
    /// </summary>
    public bool HasActiveCommand()
    {
        return (entries.Count != 0 || PriorityEntries.Count != 0 || queuedEntries.Count != 0) && (entries.Count > 0 && PeekLastEntry().IsDone());
    }

    /// <summary>
    /// Like IsEmptyOrCurrentFinished, but it checks the step from GetLastStep instead of the peeked
    /// entry.
    /// </summary>
    public bool IsRemainingFinished()
    {
        return entries.Count <= 0 || GetLastStep().IsAtTarget();
    }

    /// <summary>
    /// Returns the newest AchievementCommand entry above index 0, or null without logging.
    /// Exceptions thrown while reading a step are logged and that entry is skipped.
    /// </summary>
    public QueueEntry FindAchievementEntry()
    {
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            AchievementCommand step = null;
            try
            {
                step = entries[n].GetStep() as AchievementCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        return null;
    }

    /// <summary>
    /// The only search that scans forwards, so it returns the oldest NoteShowStep entry, index 0
    /// included, rather than the newest.
    /// </summary>
    public QueueEntry FindNoteEntry()
    {
        for (int n = 0; n < entries.Count; n++)
        {
            NoteShowStep step = null;
            try
            {
                step = entries[n].GetStep() as NoteShowStep;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the newest ShowItemCommand entry above index 0, logging a debug message and
    /// returning null if none exists.
    /// </summary>
    public QueueEntry FindShowItemEntry()
    {
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            ShowItemCommand step = null;
            try
            {
                step = entries[n].GetStep() as ShowItemCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("newseasonawaits");
        return null;
    }

    /// <summary>
    /// Passes the story's current text, tags and choices, along with all four flags, to AddEntry2.
    /// </summary>
    public void QueueFromStory(Story story, bool isChoiceList, bool isChoiceContext, bool isPriority, bool clearFinished)
    {
        AddEntry2(story.currentText, story.currentTags, story.currentChoices, isChoiceList, isChoiceContext, isPriority, clearFinished);
    }


    /// <summary>
    /// Returns the newest ReadInputStep entry, which is the kind built from $READINPUT
    /// lines, skipping index 0.
    /// </summary>
    public QueueEntry FindReadInputEntry()
    {
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            ReadInputStep step = null;
            try
            {
                step = entries[n].GetStep() as ReadInputStep;
            }
            catch (Exception e)
            {
                GameUtils.LogExceptionWithPrefix(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("OnFriendsPopupDeleteClick");
        return null;
    }


    /// <summary>
    /// Builds the new active list in three parts: normal pending entries first, then the existing
    /// active entries, then priority entries. For example, queued [Q], active [E0, E1] and priority
    /// [P] become [Q, E0, E1, P]. Priority entries therefore become the tail that the backward
    /// searches and GetLastEntry see first, and index 0 moves to Q whenever anything was queued.
    /// </summary>
    public void FlushPendingCommands()
    {
        List<QueueEntry> merged = new List<QueueEntry>();
        for (int n = 0; n < queuedEntries.Count; n++)
        {
            merged.Add(queuedEntries[n]);
        }
        for (int n = 0; n < entries.Count; n++)
        {
            merged.Add(entries[n]);
        }
        for (int n = 0; n < PriorityEntries.Count; n++)
        {
            merged.Add(PriorityEntries[n]);
        }

        entries = merged;
        // Both pending lists are cleared so that a second flush cannot add the same entries again.
        queuedEntries.Clear();
        PriorityEntries.Clear();
    }

    /// <summary>
    /// Returns true while more than one normal entry or any priority entry is pending. Otherwise it
    /// builds the same kind of state-name string as HasNewSignature, but without a prefix, and
    /// stores it in lastLogText when it is non-empty and new.
    /// </summary>
    public bool UpdateSignatureChanged()
    {
        if (queuedEntries.Count > 1 || PriorityEntries.Count > 0)
        {
            return true;
        }

        string signature = "";
        for (int n = 1; n < entries.Count; n++)
        {
            if (!entries[n].GetStep().IsDone())
            {
                signature += entries[n].GetStep().GetStateName();
            }
        }

        if (signature.Length == 0 || signature.Equals(lastLogText))
        {
            return false;
        }
        lastLogText = signature;

        return false;
    }

    /// <summary>
    /// Returns the tail of the active list. An empty list makes the index -1, which throws
    /// ArgumentOutOfRangeException, so callers should check GetCommandCount first.
    /// </summary>
    public QueueEntry GetLastEntry()
    {
        return entries[entries.Count - 1];
    }

    /// <summary>
    /// Runs the same search as FindShowItemEntry, returning the newest ShowItemCommand entry above
    /// index 0. It differs only in the logging calls it uses.
    /// </summary>
    public QueueEntry FindRewardEntry()
    {
        for (int n = entries.Count - 1; n >= 1; n--)
        {
            ShowItemCommand step = null;
            try
            {
                step = entries[n].GetStep() as ShowItemCommand;
            }
            catch (Exception e)
            {
                GameUtils.LogException3(e);
            }
            if (step != null)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("drcreward");
        return null;
    }

    /// <summary>
    /// Unlike FindFireEntry, this accepts a checkpoint of 0 and also checks index 0. With
    /// checkpoints [0, -1], for example, it returns the entry at index 0.
    /// </summary>
    public QueueEntry FindLastFireableEntry()
    {
        for (int n = entries.Count - 1; n >= 0; n--)
        {
            if (entries[n].GetStep().GetCheckpoint() >= 0)
            {
                return entries[n];
            }
        }
        GameUtils.LogDebugIfEnabled("Shaders/VideoGlitchShift");
        return null;
    }


    /// <summary>
    /// Calls Release on every entry in all three lists but leaves the lists themselves intact, so
    /// the released entries remain in place until the lists are replaced or cleared.
    /// </summary>
    public void UpdateAllEntries()
    {
        for (int n = 0; n < entries.Count; n++)
        {
            entries[n].Release();
        }
        for (int n = 0; n < queuedEntries.Count; n++)
        {
            queuedEntries[n].Release();
        }
        for (int n = 0; n < PriorityEntries.Count; n++)
        {
            PriorityEntries[n].Release();
        }
    }

    /// <summary>
    /// Returns the same entry as GetLastEntry and has the same requirement that the active list is
    /// not empty.
    /// </summary>
    public QueueEntry GetTailEntry()
    {
        return entries[entries.Count - 1];
    }

}
