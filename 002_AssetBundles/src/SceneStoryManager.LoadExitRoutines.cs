/*
 * Covers internal helpers and coroutines of the story scene. SceneLoadRoutine covers the screen,
 * stops the splash music, loads the shared asset scene additively and merges it into the story
 * scene, then registers assets and loads the story. It also flags languages the chapter's revision
 * lacks and schedules the fade-out and the delayed story start. StoryExitRoutine saves state, sets
 * exactly one of the lobby transition's undo, rewind or restart flags, and fades into
 * OnBackClickPart2. BuildStatVariableEntries turns the header's stat variables that apply to the
 * current story and chapter into SafeCounters. The disappear coroutines animate every object in a
 * list, wait once, then destroy them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Video;
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityStandardAssets.ImageEffects;

public partial class SceneStoryManager : MonoBehaviour
{
    #region INTERNAL_METHODS
    /// <summary>
    /// Two passes use the same test: the first counts eligible variables to size the array, the
    /// second fills it in order. Index i qualifies when it has no min story or min chapter entry,
    /// when storyId is above its min story, or when storyId equals it and the first chapter id is
    /// at least its min chapter. With min story 2 and min chapter 3, story 2 chapter 4 qualifies,
    /// story 2 chapter 2 does not, and story 3 always does. Any exception yields null.
    /// </summary>
    private SafeCounter[] BuildStatVariableEntries()
    {
        SafeCounter[] result = null;
        int countMatch = 0;        
        try
        {            
            for(int i=0;i<anthology.header.inkStatVariables.Count;i++)
            {                
                if(i >= anthology.header.inkStatVariablesMinStory.Count || i >= anthology.header.inkStatVariablesMinChapter.Count
                    || (storyProgress.Header.Index > anthology.header.inkStatVariablesMinStory[i] ||
                    (storyProgress.Header.Index == anthology.header.inkStatVariablesMinStory[i]
                    && storyProgress.Header.Progress[0] >= anthology.header.inkStatVariablesMinChapter[i])))
                {
                    countMatch++;
                }
            }
            // With no match the array still gets one slot, and the second pass leaves that slot
            // null because no index passes the test.
            if(countMatch <= 0)
            {
                countMatch = 1;
            }
            result = new SafeCounter[countMatch];            
            int count = 0;            
            for(int i=0;i<anthology.header.inkStatVariables.Count;i++)
            {
                if(i >= anthology.header.inkStatVariablesMinStory.Count || i >= anthology.header.inkStatVariablesMinChapter.Count
                    || (storyProgress.Header.Index > anthology.header.inkStatVariablesMinStory[i] ||
                    (storyProgress.Header.Index == anthology.header.inkStatVariablesMinStory[i]
                    && storyProgress.Header.Progress[0] >= anthology.header.inkStatVariablesMinChapter[i])))
                {
                    // Keeps the fill within the size counted by the first pass.
                    if(count < result.Length)
                    {                        
                        result[count] = new SafeCounter();
                        // A saved non-null ink value wins; otherwise the header default at the
                        // same index is used. A short default list throws, and the catch then
                        // returns null.
                        if (StoryVariables.HasVariableNonNull(anthology.header.inkStatVariables[i]))
                        {
                            result[count].SetValue(StoryVariables.GetIntOrZero(anthology.header.inkStatVariables[i]));
                        }
                        else
                        {
                            result[count].SetValue(anthology.header.inkStatVariablesDefaultValues[i]);
                        }
                        count++;
                    }
                }
            }
        } 
        catch (Exception e)
        {
            result = null;
            GameUtils.LogException3(e);     
        }
        return result;
    }

    /// <summary>
    /// Forwards the message to the PlayerCharacterManager on the active story's main character;
    /// does nothing when that character's object is not found.
    /// </summary>
    private void InvokeCharacterExtension(string message)
    {
        BundleViewHolder character = FindStoryObject(Account.Instance2.GetActiveStory2(-1).Body.AvatarId);
        if (character != null)
        {
            PlayerCharacterManager playerCharacterManager = character.Target.GetComponent<PlayerCharacterManager>();
            playerCharacterManager.InvokeExtension(message);
        }
        return; 
    } 

    /// <summary>
    /// A missing "post" preference counts as 1. Any other stored value, such as 0 or 2, disables
    /// it, and DisplayTuning.IsAlwaysEnabled() must also be true.
    /// </summary>
    private bool IsPostEnabled()
    {
        int post = 0;
        if (PlayerPrefs.HasKey("post"))
        {
            post = (PlayerPrefs.GetInt("post")); 
        }
        else
        {
            post = 1;           
        }
        return post == 1 && DisplayTuning.IsAlwaysEnabled();
    }
    
    /// <summary>
    /// Clears the pending and alternate premium choices. The primary button stays interactable only
    /// while undo is enabled or undo points exist.
    /// </summary>
    private void ResetStoryState3()
    {
        EventDispatcher.Instance.Dispatch(onStoryChoiceClickConfirmed, 0f);
        pendingChoice = null;
        alternatePremiumChoiceSet = null;
        ApplicationFocusManager.Deactivate();
        SetPrimaryButtonInteractable(Account.Instance2.GetActiveStory2(-1).Body.Offset == 1 || Account.Instance2.GetActiveStory2(-1).Body.AvatarId.Length > 0);
    }

    /// <summary>
    /// Stores only the first space-separated token as the active story's choice target, so "knot_a
    /// extra" becomes "knot_a". Null or empty input and a missing active save do nothing;
    /// exceptions are logged, not thrown.
    /// </summary>
    private static void ApplyChoiceTarget(string story)
    {       
        try
        {
            if (story == null || story.Length == 0)
            {               
                return;
            }
            string tempProcessedStory = story;
            if (tempProcessedStory.Contains(" "))
            {
                tempProcessedStory = tempProcessedStory.Substring(0, tempProcessedStory.IndexOf(" "));
            }
            StorySaveData saveData = Account.Instance2.GetActiveStory2(-1);
            if (saveData == null)
            {
                return;
            }
            saveData.Body.AvatarId = tempProcessedStory;
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }
    #endregion // INTERNAL_METHODS
    /// <summary>
    /// Simply the negation of LoungeMappingUnlockReached for the same arguments.
    /// </summary>
    public static bool LoungeMappingIsLockedPreview(ShopOfferRules loungeUIMap, StorySaveData gameStoryChapter)
    {
        return !LoungeMappingUnlockReached(loungeUIMap, gameStoryChapter);
    }

    #region HELPERS
    public static class SeasonResolver
    {
        /// <summary>
        /// Gets the season of the given date where Northern Hemisphere is used as reference:
        /// Spring - March, April, May
        /// Summer - June, July, August
        /// Autumn - September, October, November
        /// Winter - December, January, February
        /// </summary>
        public static Season GetSeason(DateTime date)
        {
            // Only months 3 to 11 are tested, so 12, 1 and 2 fall through to winter.
            int month = date.Month;
            if (month >= 3 && month <= 5)
            {
                return Season.spring;
            }
            if (month >= 6 && month <= 8)
            {
                return Season.summer;
            }
            if (month >= 9 && month <= 11)
            {
                return Season.autumn;
            }
            return Season.winter;
        }
    }
    #endregion // HELPERS

    #region COROUTINES
    private IEnumerator SceneLoadRoutine()
    {
        EmotionLoopManager.WipeLoops();
        CommonUserInterface.Instance.GetFader().FadeIn(null);
        AudioManager.SharedInstance.KillMusic("splash", 1f);
        AudioManager.SharedInstance.KillMusic("mussplash", 1f);
        AudioManager.SharedInstance.KillMusic("mussplash" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        // Waits the fader's full fade-in so splash teardown and scene loading happen behind a
        // covered screen.
        yield return new WaitForSeconds(CommonUserInterface.Instance.GetFader().GetFadeInDuration());

        foreach (StorySplashManager splash in FindObjectsOfType<StorySplashManager>())
        {
            Destroy(splash.gameObject);
        }
        SceneManager.LoadScene("SceneStoryAssetPackSharedClient", LoadSceneMode.Additive);
        // Polls once per frame because the merge below needs the additively loaded scene to be
        // fully loaded.
        while (!SceneManagerUtils.Instance.SceneLoaded("SceneStoryAssetPackSharedClient"))
        {
            yield return null;
        }

        // A negative assetsIndex means the story uses its own index: index 4 with assetsIndex -1
        // gives 4, while assetsIndex 2 gives 2.
        int storySceneIndex = storyHeader.assetsIndex < 0 ? storyHeader.index : storyHeader.assetsIndex;
        // Moves the shared scene's objects into the story scene so they belong to it from here on.
        SceneManager.MergeScenes(SceneManager.GetSceneByName(TextFormatter.BuildSceneName(AssetGroup.SceneStoryAssetPackSharedClient, -1, -1, -1)), SceneManager.GetSceneByName(TextFormatter.BuildSceneName(AssetGroup.SceneStory, storySceneIndex, -1, -1)));

        // Asset packs are collected and registered after the merge, then the splash bundle's
        // assets are released.
        CollectAssetPacks();
        if (AssetsManager.IsInitialized())
        {
            AssetsManager.Instance2.RegisterStoryAssets(this);
        }
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleStorySplash, -1);

        // LoadStory returns an extra delay. The fade-out waits for it, and LoadStoryDelayed always
        // starts 2.25 s after that delay, for example at 3.25 s when the delay is 1.
        float delay = LoadStory();
        // The missing-language list is cleared and rebuilt for each supported language the chapter
        // revision does not cover.
        LanguageManager.Instance.ClearCurrentChapterMissingLanguages();
        for (int i = 0; i < LanguageManager.Instance.environmentSettings.supportedLanguages.Count; i++)
        {
            if (!IsLanguageSupportedByRevision(chapterIndex, storyProgress.Header.IncrementValue, LanguageManager.Instance.environmentSettings.supportedLanguages[i]))
            {
                LanguageManager.Instance.RegisterCurrenChapterMissingLanguages(LanguageManager.Instance.environmentSettings.supportedLanguages[i]);
            }
        }
        if (delay > 0f)
        {
            StartCoroutine(DelayRoutine(delay));
        }
        else
        {
            CommonUserInterface.Instance.GetFader().FadeOut(null);
        }
        StartCoroutine(LoadStoryDelayed(2.25f + delay));

        // Flags 56, 57 and 58 are added one per pass, in that order. Intro characters start only
        // when a flag was added on this pass, so they play on at most three passes; otherwise the
        // header components are prewarmed.
        if (storyProgress == null || storyProgress.Body.Multiplier != 1 || storyChatPrefab == null || CurrentDisplayOptions == null || chatSettings == null)
        {
            bool flagAdded = false;
            if (!Account.Instance2.IsStoryFlagSet(56))
            {
                Account.Instance2.AddToBucket(56);
                flagAdded = true;
            }
            else if (!Account.Instance2.IsStoryFlagSet(57))
            {
                Account.Instance2.AddToBucket(57);
                flagAdded = true;
            }
            else if (!Account.Instance2.IsStoryFlagSet(58))
            {
                Account.Instance2.AddToBucket(58);
                flagAdded = true;
            }
            if (flagAdded && Account.Instance2.GetActiveStory2(-1).Body.introCharacters != null && Account.Instance2.GetActiveStory2(-1).Body.introCharacters.Length > 0)
            {
                StartCoroutine(DelayedCharacterCoroutine(1.25f + delay));
            }
            else if (storyInterfaceHeaderManager != null)
            {
                storyInterfaceHeaderManager.PrewarmComponents();
            }
        }
        // These three run in the same frame as the scheduling above, before the delayed coroutines
        // fire.
        InitTopMatchData();
        LoadLoungeVariableNames();
        SyncInkVariables();
        yield return null;
    }

    private IEnumerator DelayedCallbackRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Runs ShowUndoButtonIfNeeded once after the delay.
        ShowUndoButtonIfNeeded();
    }

    private IEnumerator DelayedDisappearRoutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Runs RemoveDelayedObjects once after the delay.
        ShowUndoButtonIfNeeded();
    }

    /// <summary>
    /// Static, so it keeps no scene state and only triggers the shared fader's fade-out.
    /// </summary>
    private static IEnumerator FadeOutAfterDelayRoutine(float _resumeInSeconds)
    {
        yield return new WaitForSeconds(_resumeInSeconds);
        CommonUserInterface.Instance.GetFader().FadeOut(null);
    }

    private IEnumerator StoryTransitionIterator()
    {
        // After one second, looks only at the first camera whose name contains
        // CameraBundlesVFXTopMost, and stops after it whether or not its vignette was active.
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < cameras.Count; i++)
        {
            if (cameras[i].gameObject.name.Contains("CameraBundlesVFXTopMost"))
            {
                VignetteFisheyeGrayscale vignette = cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>();
                if (vignette == null || !vignette.enabled)
                {
                    break;
                }
                vignette.ResetLerp(0);
                vignette.enabled = false;
                break;
            }
        }
        // Clears the field on every path, so it no longer refers to this finished routine.
        VignetteLerpCoroutine = null;
    }

    private IEnumerator StoryExitRoutine(bool _isUndo, bool _isRewind)
    {
        // Guards against re-entry: a second exit request while one is pending returns at once.
        if (IsChapterLoadPending)
        {
            yield break;
        }
        if (storyInterfaceHeaderManager != null)
        {
            // On undo the header stays visible, but its undo button is always hidden.
            if (!_isUndo)
            {
                storyInterfaceHeaderManager.Hide();
            }
            storyInterfaceHeaderManager.HideInterfaceUndoButton();
        }
        IsChapterLoadPending = true;
        isBackRequested = true;
        // State is saved before the transition flags are set and before any fading starts.
        SaveStoryState();
        // Exactly one flag ends up true. When both undo and rewind are passed, undo wins, and when
        // neither is passed it is a restart.
        if (_isUndo)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            SceneTransitionToLobbyManager.isRestoringRewindPoint = false;
            SceneTransitionToLobbyManager.isRestoringUndoPoint = true;
            SceneTransitionToLobbyManager.isRestartingChapter = false;
        }
        else if (_isRewind)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            SceneTransitionToLobbyManager.isRestoringRewindPoint = true;
            SceneTransitionToLobbyManager.isRestoringUndoPoint = false;
            SceneTransitionToLobbyManager.isRestartingChapter = false;
        }
        else
        {
            // Only the restart path shows the saving hint text.
            CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintsaving"), 96);
            SceneTransitionToLobbyManager.isRestoringRewindPoint = false;
            SceneTransitionToLobbyManager.isRestoringUndoPoint = false;
            SceneTransitionToLobbyManager.isRestartingChapter = true;
        }
        yield return new WaitForSeconds(1f);

        // Music and ambient die over the fader's fade-in time, so the sound ends as the screen
        // goes dark.
        AudioManager.SharedInstance.FadeMusic(1f, 1f);
        AudioManager.SharedInstance.KillMusic("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
        AudioManager.SharedInstance.KillAmbient("", CommonUserInterface.Instance.GetFader().GetFadeInDuration());
        CommonUserInterface.Instance.HideConnectingAnimation();
        // OnBackClickPart2 is the fade's completion callback, so the exit continues only once the
        // screen is covered.
        CommonUserInterface.Instance.GetFader().FadeIn(new TweenCallback(OnBackClickPart2));
        ApplicationFocusManager.Deactivate();
    }

    /// <summary>
    /// All narrator animations start together and share one wait of the static disappear length
    /// before their Target objects are destroyed. Every Target must carry a DialogNarratorManager.
    /// </summary>
    private static IEnumerator DeleteObjectsIterator(List<BundleViewHolder> _objectsToDelete)
    {
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            _objectsToDelete[i].Target.GetComponent<DialogNarratorManager>().DisappearAnimation();
        }
        yield return new WaitForSeconds(DialogNarratorManager.GetDisappearAnimationLength());
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            Destroy(_objectsToDelete[i].Target);
        }
        yield return null;
    }

    /// <summary>
    /// Same pattern for titles, timed by DialogTitleManager's disappear length; each Target needs a
    /// DialogTitleManager.
    /// </summary>
    private static IEnumerator DialogTitleDisappearRoutine(List<BundleViewHolder> _objectsToDelete)
    {
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            _objectsToDelete[i].Target.GetComponent<DialogTitleManager>().DisappearAnimation();
        }
        yield return new WaitForSeconds(DialogTitleManager.GetDisappearAnimationLength());
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            Destroy(_objectsToDelete[i].Target);
        }
        yield return null;
    }

    /// <summary>
    /// Same pattern for logos, timed by StoryLogoManager's disappear length; each Target needs a
    /// StoryLogoManager.
    /// </summary>
    private static IEnumerator StoryLogoDisappearRoutine(List<BundleViewHolder> _objectsToDelete)
    {
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            _objectsToDelete[i].Target.GetComponent<StoryLogoManager>().DisappearAnimation();
        }
        yield return new WaitForSeconds(StoryLogoManager.GetDisappearAnimationLength());
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            Destroy(_objectsToDelete[i].Target);
        }
        yield return null;
    }

    /// <summary>
    /// Characters exit to the right and are destroyed after NonPlayerCharacterManager's disappear
    /// time; each Target needs that component.
    /// </summary>
    private static IEnumerator CharacterDisappearRoutine(List<BundleViewHolder> _objectsToDelete)
    {
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            _objectsToDelete[i].Target.GetComponent<NonPlayerCharacterManager>().AnimateDisappearance(StoryTransitionType.animationStoryDisappearToRight);
        }
        yield return new WaitForSeconds(NonPlayerCharacterManager.GetAnimationDisappearTime());
        for (int i = 0; i < _objectsToDelete.Count; i++)
        {
            Destroy(_objectsToDelete[i].Target);
        }
        yield return null;
    }
    #endregion // COROUTINES
}
