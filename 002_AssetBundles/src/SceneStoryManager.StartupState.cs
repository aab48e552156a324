/*
 * On scene start, Awake resets static flags that outlive scene loads, builds the player character
 * render texture and its composite material, then loads the active story progress and copies its
 * chat ordering and counters into CutsceneStep before resolving the story header and anthology
 * that other managers read from static fields. ParseStoryCommands restores saved variables into
 * StoryVariables, picking the setter from a type suffix on each key. PremiumChoicePurchasedReal
 * answers whether a premium choice key is free for the current story, and
 * RequestLoungePremiumChoicesHistory asks the backend about lounge choices, sending at most eight
 * ids and keeping the rest in LoungeOverflowChoices. StopStoryCoroutines and ApplyVignetteAndSpeed
 * halt running story routines, and ShowStoryChat switches the progress into chat mode and spawns
 * the chat window.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public partial class SceneStoryManager : MonoBehaviour {
    public List<FaderManager> fadeLayers = new List<FaderManager>();
    public List<Sprite> availableStoryLogos = new List<Sprite>();
    public List<Canvas> canvases = new List<Canvas>();
    public List<Camera> cameras = new List<Camera>();
    private List<StoryEnvironmentManager> environments = new List<StoryEnvironmentManager>();
    private List<StoryEnvironmentManager> frontEnvironments = new List<StoryEnvironmentManager>();
    private List<StoryEnvironmentLayerManager> environmentLayers = new List<StoryEnvironmentLayerManager>();
    private List<AssetStoryItem> storyItems = new List<AssetStoryItem>();
    private List<AssetStoryNpc> storyNpcs = new List<AssetStoryNpc>();
    /// <summary>
    /// StopStoryCoroutines reads the top step of this router through PeekTopStep, so it is expected
    /// to hold at least one step by then.
    /// </summary>
    private ChoiceTextRouter ScreenOverlay = new ChoiceTextRouter();
    private List<BundleViewHolder> PendingChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> RevealedChoices = new List<BundleViewHolder>();
    private List<int> ChoiceIds = new List<int>();
    private List<BundleViewHolder> LockedChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> PurchasedChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> SkippedChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> ChoicesOnScreen = new List<BundleViewHolder>();
    private List<BundleViewHolder> AnsweredChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> ChoiceHistory = new List<BundleViewHolder>();
    private List<BundleViewHolder> playerCharacters = new List<BundleViewHolder>();
    private List<BundleViewHolder> ChoiceQueue = new List<BundleViewHolder>();
    private List<GameObject> ChoiceObjects = new List<GameObject>();
    private List<BundleViewHolder> ShownChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> HiddenChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> ChoiceCandidates = new List<BundleViewHolder>();
    private List<BundleViewHolder> ChoiceBuffer = new List<BundleViewHolder>();
    private List<int> ChoiceOrder = new List<int>();
    private List<BundleViewHolder> ActiveChoices = new List<BundleViewHolder>();
    private List<BundleViewHolder> ActiveChatEntries = new List<BundleViewHolder>();
    private float ChatFadeDuration = 0.5f;
    private float ChoiceRevealDelay = 0.35f;
    private float TextSpeed = 1f;
    private float MaxCameraDistance = 15f;
    private string PendingSceneName = "";
    private string PendingChapterName = "";
    private string PendingAvatarName = "";
    private string PendingVoiceOverName = "";
    private string PendingMusicName = "";
    private float LastSpeedFactor = -1f;
    /// <summary>
    /// Starts at -1, the same value Awake passes to PlayerCharacterManager when no anthology is
    /// found.
    /// </summary>
    private int PendingAnthologyIndex = -1;
    private float DialogueAlpha = 0.85f;
    private List<int> PremiumChoiceIds = new List<int>();
    private List<string> PremiumChoiceLabels = new List<string>();
    private List<LoungeCharacter> PremiumChoiceEntries = new List<LoungeCharacter>();
    private List<string> FreeChoiceLabels = new List<string>();
    private List<int> FreeChoiceIds = new List<int>();
    private List<int> PurchasedChoiceIds = new List<int>();

    public List<Sprite> statsIcons = new List<Sprite>();

    private void ClearStoryState3()
    {
    }

    /// <summary>
    /// Each key is passed by ref to GetVariableValue, so the lookup may rewrite it before the
    /// suffix checks run. Variable names are cut from the key with IndexOf on the ValueKind name it
    /// ends in, and if that name is absent in its case IndexOf gives -1 and Substring throws, which
    /// this loop does not catch.
    /// </summary>
    private void ParseStoryCommands(StorySaveData saveData, List<string> commands) {
        for (int i = 0; i < commands.Count; i++) {
            string key = commands[i];
            string value = saveData.Body.FindSuffixedValue(ref key);
            // A null value means the saved body holds nothing for this key; it is only logged and
            // the key is skipped.
            if (value != null) {
                // The key is lowercased but the ValueKind names are compared as they stand, with a
                // case-sensitive EndsWith.
                if (key.ToLower().EndsWith(ValueKind._bool.ToString())) {
                    if (StoryVariables.HasVariableNonNull(key.Substring(0, key.IndexOf(ValueKind._bool.ToString())))) {
                        if (value.Equals("' c=")) {
                            StoryVariables.SetBoolVariableSimple(key.Substring(0, key.IndexOf(ValueKind._bool.ToString())), true);
                        } else {
                            StoryVariables.SetBoolVariableSimple(key.Substring(0, key.IndexOf(ValueKind._bool.ToString())), false);
                        }
                    } else {
                        GameUtils.LogDebugIfOn("sfxtimeoutwarning" + key);
                    }
                } else if (key.ToLower().EndsWith(ValueKind._int.ToString())) {
                    if (StoryVariables.HasVariableNonNull(key.Substring(0, key.IndexOf(ValueKind._int.ToString())))) {
                        // Convert.ToInt32 throws FormatException if the saved text is not an
                        // integer.
                        StoryVariables.SetNumberVariable(key.Substring(0, key.IndexOf(ValueKind._int.ToString())), Convert.ToInt32(value));
                    } else {
                        GameUtils.LogDebugIfOn("PremiumChoicePurchased(2) - Could not parse choice data:" + key);
                    }
                } else if (key.ToLower().EndsWith(ValueKind._string.ToString())) {
                    if (StoryVariables.HasVariableNonNull(key.Substring(0, key.IndexOf(ValueKind._string.ToString())))) {
                        StoryVariables.SetTextVariable(key.Substring(0, key.IndexOf(ValueKind._string.ToString())), value);
                    } else {
                        GameUtils.LogDebugIfOn("@" + key);
                    }
                } else if (key.ToLower().EndsWith(ValueKind._list.ToString())) {
                    if (StoryVariables.HasVariableNonNull(key.Substring(0, key.IndexOf(ValueKind._list.ToString())))) {
                        // The whole saved value goes to AddItemsToListByBracket in one call, which
                        // splits it into list items.
                        StoryVariables.AddItemsToListVariable(key.Substring(0, key.IndexOf(ValueKind._list.ToString())), value);
                    } else {
                        GameUtils.LogDebugLineIfEnabled("$AVATARCONFIG" + key);
                    }
                } else {
                    // Keys that end in no recognised ValueKind suffix are logged and left
                    // unrestored.
                    GameUtils.LogDebugLineIfEnabled(string.Concat("", key));
                }
            } else {
                GameUtils.LogDebugLineIfEnabled("endsInSeconds" + key + "importanttitle");
            }
        }
    }

    /// <summary>
    /// The exact-string fallback list is checked before any parsing, so a key listed there counts
    /// as purchased even if it cannot be parsed. Otherwise the id is the digits after the first
    /// "id" and the story index the digits between the first character and "id"; for "s12id345",
    /// IndexOf("id") is 3, the id is Substring(5) = 345 and the story is Substring(1, 2) = 12.
    /// </summary>
    public static bool PremiumChoicePurchasedReal(string choiceKey) {
        for (int i = 0; i < freePremiumChoicesFallback.Count; i++) {
            if (freePremiumChoicesFallback[i].Equals(choiceKey)) {
                return true;
            }
        }
        int num = -1;
        try {
            // If parsing fails, num stays -1, and the later search then matches only if
            // freePremiumChoices holds -1.
            num = int.Parse(choiceKey.Substring(choiceKey.IndexOf("id") + 2));
        } catch (Exception ex) {
            GameUtils.LogDebugIfOn("PremiumChoicePurchased(2) - Could not parse choice data:" + choiceKey);
            GameUtils.LogException3(ex);
        }
        try {
            // When "id" is missing, IndexOf gives -1 and the length becomes -2, so Substring
            // throws; the catch then logs it and the story check is skipped rather than returning
            // false.
            int num2 = int.Parse(choiceKey.Substring(1, choiceKey.IndexOf("id") - 1));
            if (num2 != Account.Instance2.ResolveCurrentStory().Header.Index) {
                return false;
            }
        } catch (Exception ex2) {
            GameUtils.LogException3(ex2);
        }
        for (int i = 0; i < freePremiumChoices.Count; i++) {
            if (freePremiumChoices[i] == num) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Both coroutine fields are set to null even when nothing was running, so later null checks
    /// always see the routines as gone.
    /// </summary>
    private void StopStoryCoroutines() {
        if (AutoAdvanceCoroutine != null) {
            StopCoroutine(AutoAdvanceCoroutine);
        }
        AutoAdvanceCoroutine = null;
        if (PendingDialogCoroutine != null) {
            StopCoroutine(PendingDialogCoroutine);
        }
        PendingDialogCoroutine = null;
        ResetLoadingAndHidePopup();
        CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
        ScreenOverlay.PeekTopStep().Advance(1404f, 0);
        ResetTransitionCounters();
    }

    /// <summary>
    /// Only the first camera whose name contains the tag is handled: every path inside the match
    /// ends in break, including when it has no VignetteFisheyeGrayscale.
    /// </summary>
    private void ApplyVignetteAndSpeed() {
        StopAutoReader();
        for (int i = 0; i < cameras.Count; i++) {
            if (cameras[i].gameObject.name.Contains("CameraBundlesVFXTopMost")) {
                if (!(null != cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>())) {
                    break;
                }
                // A nonzero lerp direction means the vignette is still animating, so it is reset
                // to direction 0 before the effect is switched on.
                if (cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>().GetLerpDirection() != 0) {
                    cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>().ResetLerp(0);
                }
                cameras[i].gameObject.GetComponent<VignetteFisheyeGrayscale>().enabled = true;
                if (VignetteLerpCoroutine == null) {
                    break;
                }
                StopCoroutine(VignetteLerpCoroutine);
                break;
            }
        }
        // The fast-forward speed is copied into DebugSettings.customSpeedFactor after the auto
        // reader is stopped.
        if (null != fastForwardManager) {
            DebugSettings.customSpeedFactor = fastForwardManager.GetSpeedFactor();
        }
    }

    /// <summary>
    /// State 1 marks a request already sent, so repeat calls return true without sending again. Any
    /// other state, including the 3 set on failure, lets the next call retry.
    /// </summary>
    public static bool RequestLoungePremiumChoicesHistory() {
        try {
            if (loungePremiumChoicesHistoryState == 1) {
                return true;
            }
            LoungeGroup loungeGroup = AssetsManager.Instance2.lobbyDataAsset.GetLoader().FindLoungeGroup(StoryInterfaceHeaderManager.anthologyIndex);
            if (loungeGroup == null) {
                return false;
            }
            List<int> list = new List<int>();
            // Ids come only from characters that pass IsLoungeCharacterInWardrobe; zero and
            // negative ids are dropped and duplicates are kept once, in first-seen order.
            for (int i = 0; i < loungeGroup.Characters.Count; i++) {
                if (IsLoungeCharacterInWardrobe(loungeGroup.Characters[i])) {
                    for (int j = 0; j < loungeGroup.Characters[i].Items.Count; j++) {
                        int num = loungeGroup.Characters[i].Items[j].PremiumChoiceId;
                        if (num > 0 && !list.Contains(num)) {
                            list.Add(num);
                        }
                    }
                }
            }
            // With no ids the state is left untouched and nothing is sent.
            if (list.Count == 0) {
                return false;
            }
            loungePremiumChoicesHistoryState = 1;
            LoungeOverflowChoices.Clear();
            // Only the first eight ids go out in this request; with 11 ids, positions 0 to 7 are
            // sent and positions 8 to 10 wait in LoungeOverflowChoices.
            for (int k = 8; k < list.Count; k++) {
                LoungeOverflowChoices.Add(list[k]);
            }
            List<int> list2 = new List<int>();
            for (int l = 0; l < list.Count && l < 8; l++) {
                list2.Add(list[l]);
            }
            // The success and failure handlers are passed by method name, as strings, to the
            // backend manager.
            BackendOperationsManager.Instance2.RequestGetPremiumChoicesHistory(list2, "OnLoungePremiumChoicesHistorySuccess", "OnLoungePremiumChoicesHistoryException");
            // The state is read again after the call rather than returning true outright, so a
            // change made during RequestGetPremiumChoicesHistory shows in the result.
            return loungePremiumChoicesHistoryState == 1;
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
            // Clearing the overflow on failure leaves no half-sent batch queued.
            loungePremiumChoicesHistoryState = 3;
            LoungeOverflowChoices.Clear();
            return false;
        }
    }

    private void Awake() {
        
        SpawnStoryInterface();
        consumeEnergyBackendOperationResult = -1;
        // These flags are static on SceneTransitionToLobbyManager, so they keep their values
        // across scene loads until reset here.
        SceneTransitionToLobbyManager.isRestartingChapter = false;
        SceneTransitionToLobbyManager.isRestoringUndoPoint = false;
        SceneTransitionToLobbyManager.isRestoringRewindPoint = false;
        inkInterpretingIsPaused = false;
        SceneAvatarManager.topPercentDifference = 0;
        // When stat6Prefab is unset, stat0Prefab is used in its place.
        if (null == stat6Prefab && null != stat0Prefab) {
            stat6Prefab = stat0Prefab;
        }
        ResetLoadingAndHidePopup();
        IsChapterLoadPending = false;
        Account.Instance2.CoinCount = 0;
        
        PlayerCharacterCanvasGroup = playerCharacterRenderTextureRawImage.GetComponent<CanvasGroup>();
        // The texture matches the screen size at Awake, with 0 depth bits, so it has no depth
        // buffer.
        PlayerCharacterRenderTexture = new RenderTexture(Screen.width, Screen.height, 0);
        playerCharacterOffscreenRenderCamera.targetTexture = PlayerCharacterRenderTexture;
        playerCharacterRenderTextureRawImage.texture = PlayerCharacterRenderTexture;
        try {
            Shader shader = Resources.Load<Shader>("ShaderFastDefaultUIRTCompositeClient");
            // If the shader is missing or unsupported, the RawImage keeps its existing material
            // and the scene carries on.
            if (null != shader && shader.isSupported) {
                CompositeMaterial = new Material(shader);
                playerCharacterRenderTextureRawImage.material = CompositeMaterial;
            } else {
                GameUtils.LogDebugIfOn("SceneStoryManager - composite shader not found in Resources or unsupported:ShaderFastDefaultUIRTCompositeClient");
            }
        } catch (Exception ex) {
            GameUtils.LogException3(ex);
        }
        ResetCharacterSlots();
        storyProgress = Account.Instance2.GetActiveStory2(-1);
        Account.Instance2.ApplyStoryProgress(storyProgress, 0);
        // A saved chat ordering of 1 is restored only when a chat prefab exists to show it; any
        // other case falls back to 0.
        if (storyProgress != null && storyProgress.Body.Multiplier == 1 && null != storyChatPrefab) {
            CutsceneStep.DefaultOrder = storyProgress.Body.Multiplier;
        } else {
            CutsceneStep.DefaultOrder = 0;
        }
        // Without saved progress the counters default to ZeroCount 0 and NoneIndex -1.
        if (storyProgress != null) {
            CutsceneStep.ZeroCount = storyProgress.Body.ActiveSlot2;
            CutsceneStep.NoneIndex = storyProgress.Body.FallbackIndex;
        } else {
            CutsceneStep.ZeroCount = 0;
            CutsceneStep.NoneIndex = -1;
        }
        StoryEnvironmentLayerManager.SetLayersSystemVersion(storyProgress.Body.GetDataVersion());
        storyHeader = AssetLookup.FindStoryHeaderByIndex(storyProgress.Header.Index);
        anthology = AssetLookup.GetAnthologyByStorySafe(storyHeader.index);
        // With no anthology, the anthology-wide defaults are cleared and PlayerCharacterManager
        // gets -1, while the voice-over setting and stat and purchasing anthology indexes keep
        // their earlier values.
        if (null != anthology) {
            PlayerCharacterManager.SetCurrentAnthologyIndex(anthology.header.index);
            TransitionEffects.DefaultsAsset = anthology.header;
            TransitionEffects.ChoiceEffectName = "";
            TransitionEffects.AcknowledgeEffectName = "";
            PopupSettingsManager.enableVoiceOverOptionInSettigs = anthology.header.enableVoiceOverOptionInSettigs;
            StoryInterfaceStatManager.currentAnthologyIndex = anthology.header.index;
            PurchasingViewManager.activeAnthology = anthology.header.index;
        } else {
            PlayerCharacterManager.SetCurrentAnthologyIndex(-1);
            TransitionEffects.DefaultsAsset = null;
            TransitionEffects.ChoiceEffectName = "";
            TransitionEffects.AcknowledgeEffectName = "";
        }
        // The active story index is set whether or not an anthology was found.
        PurchasingViewManager.activeStory = storyHeader.index;
        BackPivotTransform = environmentsBackPivot.GetComponent<RectTransform>();
        FrontPivotTransform = environmentsFrontPivot.GetComponent<RectTransform>();
    }

    private void ShowStoryChat(int appearMode)
    {
        // The pre-warm fader is faded out only when it is active and not already mid-fade.
        if (preWarmFader.gameObject.activeSelf && !preWarmFader.IsBusy())
        {
            preWarmFader.FadeOut();
        }
        IncrementLoungeCounter(100);
        // Setting DefaultOrder to 1 on the saved progress is what lets Awake bring the story back
        // in chat mode on the next load.
        Account.Instance2.GetActiveStory2(-1).Body.Multiplier = 1;
        Account.Instance2.GetActiveStory2(-1).Body.LocaleName = chatSettings.SessionId;
        // The message log is fetched by the session id just stored and the chat's Persistent flag,
        // and its stream feeds the new chat window.
        MessageLog messageLog = Account.Instance2.GetActiveStory2(-1).Body.GetOrAddEntry(Account.Instance2.GetActiveStory2(-1).Body.LocaleName, chatSettings.Persistent);
        GameObject gameObject = Instantiate(storyChatPrefab);
        // Passing false keeps the chat's local layout instead of its world position when it is
        // parented under the dialog pivot.
        gameObject.transform.SetParent(itemFoundDialogPivot.transform, false);
        // When rendering offscreen, the chat's RectTransform is held to at most 4096 by 4096.
        if (CurrentDisplayOptions.IsOffscreen)
        {
            LayoutHelper.ClampSize(gameObject.transform.GetComponent<RectTransform>(), 4096, 4096);
        }
        gameObject.GetComponent<StoryChatManager>().Initialize(messageLog.GetStream(), CurrentDisplayOptions, storyProgress);
        // Mode 0 plays the first appear animation; any other value plays the second and also hides
        // the story header.
        if (appearMode == 0)
        {
            gameObject.GetComponent<StoryChatManager>().AppearAnimation0();
        }
        else
        {
            gameObject.GetComponent<StoryChatManager>().AppearAnimation1();
            if (null != storyInterfaceHeaderManager)
            {
                storyInterfaceHeaderManager.Hide();
            }
        }
        // The chat entry is recorded under the active session id, next to its spawned object.
        ActiveChatEntries.Add(CreateCharacter(Account.Instance2.GetActiveStory2(-1).Body.LocaleName, gameObject));
        // The blur effects are shown only when posting is enabled, image effects exist and the
        // display is not offscreen.
        if (IsPostEnabled() && null != imageEffects && !CurrentDisplayOptions.IsOffscreen)
        {
            imageEffects.ShowAllEffectsWithTag("blur");
        }
    }
}
