/*
 * Defines the shared base for scripted scene steps. Each step gets a random Id when it is
 * constructed and carries a CommandType naming its command, and each subclass fills in the
 * abstract checks from its own state. Progress is kept in two separate places. The subclass moves
 * its own state with Advance and reports it through IsDone and IsAtTarget, while the completed
 * flag changes only through MarkCompleted and ResetCompleted. SetTarget stores the value that
 * IsAtTarget compares against, and GetCheckpoint and OnCheckpointReached are do-nothing defaults
 * that a subclass can override.
 */
using UnityEngine;
using System;

/// <summary>
/// Base class for all cutscene steps.
/// </summary>
public abstract class CutsceneStep
{
    /// <summary>
    /// Assigns a random identifier to the step.
    /// </summary>
    public CutsceneStep()
    {
        // This runs before any subclass constructor body, so every step, FadeOutStep included,
        // gets its Id here; the subclass then sets Type itself afterwards.
        Id = GameUtils.GenerateRandomBase64();
    }

    /// <summary>
    /// Random identifier of this step.
    /// </summary>
    public string Id;

    /// <summary>
    /// Command type
    /// </summary>
    public CommandType Type;

    /// <summary>
    /// Members take implicit values counting from 0 in declaration order, so chapterStart is 0, and
    /// inserting or removing a member shifts the number of every later one.
    /// </summary>
    public enum CommandType
    {
        chapterStart,
        chapterEnd,
        environmentSet,
        environmentFlip,
        environmentMove,
        environmentMoveVertical,
        environmentFade,
        environmentFadeSrc,
        environmentFadeDst,
        dialogNarrator,
        dialogNonPlayerCharacter,
        dialogPlayerCharacter,
        playAmbient,
        stopAmbient,
        playMusic,
        stopMusic,
        playSfx,
        choiceMeta,
        choiceMetaOneToMany,
        choiceExtended,
        choiceExtendedOneToMany,
        noteShow,
        layerShow,
        layerHide,
        delay,
        shakeScreen,
        ignoreChoice,
        emptyStep,
        dummy,
        cacheAssetPack,
        uncacheAssetPack,
        enableAvatarExtension,
        disableAvatarExtension,
        invokeAvatarExtension,
        showAds,
        hideAds,
        defaultLang,
        readInput,
        avatarConfig,
        tryAvatarConfig,
        npcFromAvatar,
        removeAvatarComponent,
        addAvatarComponent,
        exportVars,
        importVars,
        getVar,
        hasAvatarComponent,
        choiceExecuted,
        addMappingInfo,
        removeMappingInfo,
        strContains,
        getRandomInt,
        importSettings,
        setPov,
        setAvatar,
        incStat,
        giveItem,
        useItem,
        showItem,
        avatarLock,
        avatarUnlock,
        avatarSetup,
        npcPropEnable,
        npcPropDisable,
        npcPropIgnore,
        npcPropIgnoreClear,
        npcHideDialog,
        /// <summary>
        /// FadeOutStep assigns this as its Type in its constructor.
        /// </summary>
        npcFadeOut,
        npcFadeIn,
        takeAvatarSnapshot,
        restoreAvatarSnapshot,
        takeAndRestoreAvatarSnapshot,
        takeEnvSnapshot,
        restoreEnvSnapshot,
        onDemandResoucesCheckpointHit,
        useLayersV2,
        useLayersV3,
        useDelayV2,
        useMappingV2,
        syncAvatar,
        setVar,
        useEnvmoveV2,
        useFadersV2,
        useEmotionsV2,
        useAvatarConfigV2,
        useDynamicMeta,
        preloadAsset,
        dialogTitle,
        layerUtil,
        stopSfx,
        fadeMusic,
        subtitleShow,
        storyLogo,
        useVideoV2,
        useAnimV2,
        useTranslationV2,
        prepareVideo,
        emotionLoopStart,
        emotionLoopEnd,
        hideAvatarComponent,
        unhideAvatarComponent,
        showHints,
        hideHints,
        saveCutscene,
        achievementUnlock,
        achievementIsUnlocked,
        setBit,
        isBitSet,
        chatOpen,
        chatMeta,
        chatMessage,
        chatDelay,
        chatClose,
        sendNotif,
        hintShow,
        chatDiscard,
        enableLocalizationExtension,
        setWardrobe,
        setWardrobeMeta,
        removeSuperMapping,
        setFaderFx,
        playVoiceOver,
        stopVoiceOver,
        skinUnlocked,
        skinApplied,
        skinCheckpointStart,
        skinCheckpointEnd
    }

    /// <summary>
    /// Completion flag of this step.
    /// </summary>
    protected bool completed = false;

    /// <summary>
    /// These are public static fields, not constants, so any code can reassign them; NoneIndex and
    /// NoneCode hold the same -1 that GetCheckpoint returns for no checkpoint.
    /// </summary>
    public static int DefaultOrder = 0;
    public static int ZeroCount = 0;
    public static int NoneIndex = -1;
    public static int NoneCode = -1;
    public static int BaseCount = 0;

    /// <summary>
    /// Returns true when the step has finished.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsDone();

    /// <summary>
    /// Returns the name of the current state of this step.
    /// </summary>
    /// <returns></returns>
    public abstract string GetStateName();

    /// <summary>
    /// Returns true when this step blocks the cutscene.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsBlocking();

    /// <summary>
    /// Returns true when the current state equals the target value.
    /// </summary>
    /// <returns></returns>
    public abstract bool IsAtTarget();

    /// <summary>
    /// Target state value
    /// </summary>
    protected int target2 = -1;

    /// <summary>
    /// Moves the state of the step forward by the given amount.
    /// </summary>
    public abstract void Advance(int amount = 1);

    /// <summary>
    /// Clears the completion flag.
    /// </summary>
    public void ResetCompleted()
    {
        // Only the flag is cleared; a subclass's own state, such as FadeOutStep.state, is left as
        // it is, so IsDone can still report true afterwards.
        completed = false;
    }

    /// <summary>
    /// Fallback method, returns no checkpoint.
    /// </summary>
    /// <returns></returns>
    public virtual int GetCheckpoint()
    {
        // Returning -1 means the step has no checkpoint; an override supplies a real value.
        return -1;
    }

    /// <summary>
    /// Fallback method, called when a checkpoint is reached.
    /// </summary>
    /// <param name="checkpoint"></param>
    public virtual void OnCheckpointReached(int checkpoint)
    {
        
    }

    /// <summary>
    /// Sets the completion flag.
    /// </summary>
    public void MarkCompleted()
    {
        // Advance never sets this flag, so a caller must call this explicitly; FadeOutStep.IsDone
        // does not read the flag either.
        completed = true;
    }

    /// <summary>
    /// Sets the target state value.
    /// </summary>
    /// <param name="target"></param>
    public void SetTarget(int target)
    {
        // A subclass's IsAtTarget compares its state against this value, which is -1 until this is
        // called and so matches no FadeOutState value; for example, SetTarget(3) makes
        // FadeOutStep.IsAtTarget true once its state reaches done.
        target2 = target;
    }

    /// <summary>
    /// Returns the completion flag.
    /// </summary>
    /// <returns></returns>
    public bool IsCompleted()
    {
        // This reports only the flag set by MarkCompleted, so it can disagree with IsDone.
        return completed;
    }
}
