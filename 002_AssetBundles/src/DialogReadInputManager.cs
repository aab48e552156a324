/*
 * Runs one text-answer dialog: Awake hides the panel, and OnEnable and Initialize fade it in with
 * DOTween. Initialize fills the title and placeholder, puts the player or a story character behind
 * the field, and then starts a coroutine that focuses the input. The character comes from a shared
 * render-texture pool slot, or from a prefab placed under characterPivot when no slot is
 * available. OnEndEdit sends the answer through the event dispatcher under
 * onDialogReadInputEndEdit. OnDestroy stops the fade, returns pool slots and destroys only the
 * managers it created itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class DialogReadInputManager : MonoBehaviour
{
    /// <summary>
    /// When true, the placeholder stays blank and is never sent as the answer.
    /// </summary>
    public bool disablePlaceholderText = true;
    /// <summary>
    /// Event name that OnEndEdit dispatches with the chosen text.
    /// </summary>
    public const string onDialogReadInputEndEdit = "OnDialogReadInputEndEdit";
    public TextMeshProUGUI textTitle;
    public TextMeshProUGUI textPlaceholder;
    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;
    public GameObject characterPivot;

    public const float fadeInTime = 0.4f;
    public const float fadeOutTime = 0.5f;
    /// <summary>
    /// Zero position handed to LayoutHelper.CopyPosition in Initialize.
    /// </summary>
    private Vector2 vstVector2 = new Vector2(0.0f, 0.0f);
    private List<AssetStoryNpc> storyNpcs = new List<AssetStoryNpc>();
    private NonPlayerCharacterManager npcManager = null;
    private PlayerCharacterManager pcManager = null;
    /// <summary>
    /// oldSlot1 holds the player's pooled slot and oldSlot2 the non-player slot. Each stays null
    /// when its character was not requested or the pool gave nothing.
    /// </summary>
    private CharacterRenderTexturePool.CharacterSlot oldSlot1 = null;
    private CharacterRenderTexturePool.CharacterSlot oldSlot2 = null;
    private CharacterRenderTexturePool renderTexturePool = null;
    private CanvasGroup vstCanvasGroup = null;
    /// <summary>
    /// Static, so every instance shares one value: the localized placeholder from the most recent
    /// Initialize call, whether or not it was shown.
    /// </summary>
    private static string placeholderText = "";

    private void Awake()
    {
        vstCanvasGroup = this.gameObject.GetComponent<CanvasGroup>();
        if (null != vstCanvasGroup) {
            // Starting at alpha 0 lets the fade in OnEnable run from invisible to 1.
            vstCanvasGroup.alpha = 0f;
        }
    }
    private void Start()
    {
    }
    private void OnEnable()
    {
        FadeDialogIn();
    }
    private void OnDestroy()
    {
        if (null != vstCanvasGroup) {
            vstCanvasGroup.DOKill(false);
        }
        // Managers of pooled slots belong to their slots, so those references are cleared here and
        // are not destroyed below. Only managers that came from prefabs fall through to
        // Object.Destroy.
        if (null != renderTexturePool) {
            if (oldSlot2 != null) {
                renderTexturePool.ReleaseSlot(oldSlot2);
                oldSlot2 = null;
                npcManager = null;
            }
            if (oldSlot1 != null) {
                renderTexturePool.ReleaseSlot(oldSlot1);
                oldSlot1 = null;
                pcManager = null;
            }
        }
        if (null != npcManager) {
            Object.Destroy(npcManager);
            npcManager = null;
        }
        if (null != pcManager) {
            Object.Destroy(pcManager);
            pcManager = null;
        }
        storyNpcs = null;
    }
    private void FadeDialogIn()
    {
        if (null != vstCanvasGroup) {
            vstCanvasGroup.DOFade(1f, fadeInTime);
        }
    }
    public void DisappearAnimation()
    {
        if (null != vstCanvasGroup) {
            vstCanvasGroup.DOFade(0f, fadeOutTime);
        }
    }
    /// <summary>
    /// Caches the pool in renderTexturePool so OnDestroy can release the slot later. A missing pool
    /// or any exception gives null, which makes Initialize fall back to a prefab.
    /// </summary>
    private CharacterRenderTexturePool.CharacterSlot AcquireCharacterSlot(bool isPlayer)
    {
        try {
            renderTexturePool = CharacterRenderTexturePool.GetOrCreate();
            if (null == renderTexturePool) {
                return null;
            }
            RectTransform pivotRect = characterPivot.GetComponent<RectTransform>();
            if (isPlayer) {
                return renderTexturePool.AcquirePlayerCharacter(pivotRect, pivotRect);
            }
            return renderTexturePool.AcquireNonPlayerCharacter(pivotRect, pivotRect);
        } catch (System.Exception ex) {
            GameUtils.LogException3(ex);
            return null;
        }
    }
    /// <summary>
    /// Needs a non-null input and saveState, and needs characterPivot set whenever showValue is not
    /// empty. An empty showValue shows no character.
    /// </summary>
    public void Initialize(ReadInputStep input, StorySaveData saveState, List<AssetStoryNpc> storyNpcList)
    {
        storyNpcs = storyNpcList;
        LayoutHelper.CopyPosition(this.gameObject.GetComponent<RectTransform>(), vstVector2);
        // The panel may already be fading in from OnEnable. Calling DOFade again starts another
        // fade toward alpha 1.
        FadeDialogIn();
        textInput.SetText("");
        textTitle.SetText(input.GetLocalizedTitleP());
        DialogReadInputManager.placeholderText = input.GetLocalizedPlaceholderI();
        if (disablePlaceholderText) {
            textPlaceholder.SetText("");
        } else {
            textPlaceholder.SetText(input.GetLocalizedPlaceholderI());
        }
        if (input.showValue.Length > 0) {
            // The exact value "player" picks the player character. Any other non-empty value is
            // treated as a character id.
            if (input.showValue.Equals("player")) {
                oldSlot1 = this.AcquireCharacterSlot(true);
                if (null != oldSlot1) {
                    RectTransform rtrRect = oldSlot1.RootObject.GetComponent<RectTransform>();
                    LayoutHelper.CopyPositionAndSize(rtrRect, GridAlignment.BottomCenter);
                    pcManager = oldSlot1.PlayerCharacter;
                    // Pooled slots draw into their own renderTexture, while the prefab fallback
                    // passes null.
                    pcManager.InitializeFromSaveData(saveState.Body.GetActiveAvatar(), TextAlignment.center, oldSlot1.canvasGroup);
                } else {
                    GameObject obj = GameObject.Instantiate(AssetsManager.Instance2.playerCharacterPrefab);
                    RectTransform rtrRect = obj.GetComponent<RectTransform>();
                    LayoutHelper.CopyPositionAndSize(rtrRect, GridAlignment.BottomCenter);
                    obj.transform.SetParent(characterPivot.transform, false);
                    pcManager = obj.GetComponent<PlayerCharacterManager>();
                    pcManager.InitializeFromSaveData(saveState.Body.GetActiveAvatar(), TextAlignment.center, null);
                }
                pcManager.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromLeft);
            } else {
                string characterId = input.showValue;
                try {
                    // If this throws, the error is logged and characterId keeps the raw showValue
                    // or the already resolved id.
                    characterId = saveState.Body.ResolveItemAlias(input.showValue);
                    if (null != storyNpcs) {
                        // If the character id is unknown, look it up in the mappings of the local story npcs
                        if (null == AssetLookup.FindStoryNpc(characterId, "")) {
                            for (int i = 0; i < storyNpcs.Count;i++) {
                                if (null != storyNpcs[i]) {
                                    // Example: resolving returns "guard", which has no story NPC
                                    // of its own, and some NPC whose id is "npc_a" lists "guard"
                                    // in its mappings, so characterId becomes "npc_a". The break
                                    // leaves only this inner loop, so later NPCs are compared
                                    // against the new id.
                                    for (int ii = 0; ii < storyNpcs[i].mappings.Count; ii++) {
                                        if (storyNpcs[i].mappings[ii].Equals(characterId)) {
                                            GameUtils.LogDebugIfEnabled("Character " + characterId + " not found, replacing with " + storyNpcs[i].id);
                                            characterId = storyNpcs[i].id;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                } catch (System.Exception ex) {
                    GameUtils.LogException3(ex);
                }
                oldSlot2 = this.AcquireCharacterSlot(false);
                if (null != oldSlot2) {
                    RectTransform rtrRect = oldSlot2.RootObject.GetComponent<RectTransform>();
                    LayoutHelper.CopyPositionAndSize(rtrRect, GridAlignment.BottomCenter);
                    npcManager = oldSlot2.NonPlayerCharacter;
                    npcManager.Initialize(characterId, saveState.Body.GetFilteredItems(), HorizontalDirection.center, false);
                } else {
                    GameObject obj = GameObject.Instantiate(AssetsManager.Instance2.nonPlayerCharacterPrefab);
                    RectTransform rtrRect = obj.GetComponent<RectTransform>();
                    LayoutHelper.CopyPositionAndSize(rtrRect, GridAlignment.BottomCenter);
                    obj.transform.SetParent(characterPivot.transform, false);
                    npcManager = obj.GetComponent<NonPlayerCharacterManager>();
                    npcManager.Initialize(characterId, saveState.Body.GetFilteredItems(), HorizontalDirection.center, false);
                }
                npcManager.AnimateAppearance(StoryTransitionType.animationChoiceMetaAppearFromRight);
            }
        }
        StartCoroutine(FocusInput());
    }
    /// <summary>
    /// Returns the placeholder saved by the most recent Initialize, even when
    /// disablePlaceholderText hid it.
    /// </summary>
    public static string GetPlaceholderText()
    {
        return placeholderText;
    }
    public void OnEndEdit()
    {
        // Only text longer than two characters is sent. Shorter text sends nothing when the
        // placeholder is disabled, and sends the placeholder's displayed text otherwise.
        if (disablePlaceholderText) {
            if (textInput.text.Length > 2) {
                EventDispatcher.Instance.Dispatch(onDialogReadInputEndEdit, textInput.text);
                return;
            }
        } else {
            if (textInput.text.Length > 2) {
                EventDispatcher.Instance.Dispatch(onDialogReadInputEndEdit, textInput.text);
                return;
            }
            EventDispatcher.Instance.Dispatch(onDialogReadInputEndEdit, textPlaceholder.text);
        }
    }
    /// <summary>
    /// Waits until three frames have ended after Initialize before activating and selecting the
    /// field.
    /// </summary>
    IEnumerator FocusInput()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        inputField.ActivateInputField();
        inputField.Select();
    }
}
