/*
 * Runs the chat screen of a story scene: it turns story records into chat bubbles for the player,
 * other characters and the system, then builds a block of choice buttons with optional stat and
 * currency headers. Story code calls PushMessage, PushMessageChoice, PushMessageWaitForInput and
 * PushChoices, and each starts a coroutine. Every coroutine polls every 0.1 s while the chat is
 * scrolled away from rest or SceneStoryManager.inkInterpretingIsPaused is set. The shared flags
 * _isBusyTyping and _isWaitingForInput let callers tell when a message is still being typed or is
 * waiting for a tap. A choice click locks input, reports the checkpoint and raises events. The
 * confirm event then saves progress and fades the buttons out before they are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Owns every object it instantiates for one chat screen: bubbles, typing and tap indicators,
/// choice buttons, headers and spacers. These are destroyed in CleanChoices or OnDestroy.
/// </summary>
public class StoryChatManager : MonoBehaviour
{
    /// <summary>
    /// Heights of the empty spacers placed above and below the stat header and the currency header.
    /// A value of zero or less adds no spacer.
    /// </summary>
    public int verticalSpaceToAddBeforeStatInfo;
    public int verticalSpaceToAddAfterStatInfo;
    public int verticalSpaceToAddBeforeGemsInfo;
    public int verticalSpaceToAddAfterGemsInfo;
    /// <summary>
    /// When on, the bottom padding of the message layout becomes chateOffsetOnInput while the tap
    /// prompt shows, and chateOffsetRevertOnInput after it fades.
    /// </summary>
    public bool enableChatOffsetOnInput = true;
    public int chateOffsetOnInput = 80;
    public int chateOffsetRevertOnInput = 40;
    /// <summary>
    /// Final uniform scale of each choice button after its entrance tween. It is also handed to
    /// AnimationPress so a pressed button returns to this scale.
    /// </summary>
    public float choicesScaleCoefficient = 1.0f;
    /// <summary>
    /// Base durations in seconds. Entrance and exit tweens multiply them by
    /// GameBalance.GetAsf1Scale and GetAsf2Scale.
    /// </summary>
    public const float buttonFadeInTime = 0.15f;
    public const float buttonWaitInLine = 0.05f;
    public GameObject choiceStandardPrefab;
    public GameObject choicePremiumPrefab;
    public GameObject choiceStat0Prefab;
    public GameObject choiceStat1Prefab;
    public GameObject choiceStat2Prefab;
    public GameObject choiceStat3Prefab;
    public GameObject choiceStat4Prefab;
    public GameObject choiceStat5Prefab;
    public GameObject choiceStat6Prefab;
    /// <summary>
    /// Parent of the choice block. It is shown and moved to the last sibling whenever a header or
    /// button is added, so the block sits below the newest message.
    /// </summary>
    public GameObject choicesPivot;
    public GameObject statPivot;
    /// <summary>
    /// Shown while the chat is scrolled away from its rest position (see OnMessagesScrollChanged).
    /// </summary>
    public GameObject pausePivot;
    public GameObject premiumInfoPrefab;
    public GameObject stat0InfoPrefab;
    public GameObject stat1InfoPrefab;
    public GameObject stat2InfoPrefab;
    public GameObject stat3InfoPrefab;
    public GameObject stat4InfoPrefab;
    public GameObject stat5InfoPrefab;
    public GameObject stat6InfoPrefab;
    public RectTransform chatImageRectTransform;
    public GameObject fadeObject;
    /// <summary>
    /// At most one stat header and one currency header exist per choice block. A non-null value
    /// stops a second one from being built.
    /// </summary>
    private GameObject _statInfoGameObject;
    private GameObject _gemsInfoGameObject;
    /// <summary>
    /// Spacer objects made by SpawnVerticalSpace, kept here so CleanChoices can destroy them.
    /// </summary>
    private List<GameObject> _vspacesGameObject = new List<GameObject>();
    /// <summary>
    /// Every live choice button, in the order it was built. _choicesPremium holds only the premium
    /// ones, so their tips can be hidden when the backend reports success.
    /// </summary>
    private List<GameObject> _choices = new List<GameObject>();
    private List<GameObject> _choicesPremium = new List<GameObject>();
    /// <summary>
    /// Index of the first standard (type 0) button in the current block, or -1 when none has been
    /// built since the last CleanChoices.
    /// </summary>
    private int _firstStandardMessageIndex = -1;
    /// <summary>
    /// Filled by PushChoiceCoroutine and reset to a new list by CleanChoices.
    /// </summary>
    private List<int> _messageOrderList = new List<int>();
    /// <summary>
    /// Frame countdown that blocks repeat clicks. Click handlers set it to 20, Update decrements it
    /// each frame while it is zero or more, and -1 means idle.
    /// </summary>
    private int _choiceLockTime = -1;
    private ChatMessageStep _sceneMain;
    /// <summary>
    /// While true, Update stops adding frame time to SceneStoryManager.choiceDecisionTime. Set on
    /// click, cleared by CleanChoices.
    /// </summary>
    private bool _choicePaused;
    private StorySaveData _storySave;
    public GameObject inputAnimationPivot;
    public GameObject typeAnimationPivotNpc;
    public GameObject typeAnimationPivotPlayer;
    public Transform messagesContainer;
    public ScrollRect messagesScrollView;
    public GameObject playerMessagePrefab;
    public GameObject nonPlayerMessagePrefab;
    public GameObject systemMessagePrefab;
    public GameObject typeAnimationPrefab;
    public GameObject inputAnimationPrefab;
    public TextMeshProUGUI titleText;
    private CanvasGroup _canvasGroupActive;
    /// <summary>
    /// Bubbles and indicators made by the message coroutines. Each one's CanvasGroup tweens are
    /// killed before it is destroyed in OnDestroy.
    /// </summary>
    private List<GameObject> _instantiatedPrefabs = new List<GameObject>();
    /// <summary>
    /// True from the start to the end of ShowMessageCoroutine. Read by PushChoiceCoroutine, and
    /// through IsBusyTyping, so nothing is added while a message is being laid out.
    /// </summary>
    private bool _isBusyTyping = false;
    /// <summary>
    /// Set when a message or PushMessageWaitForInput needs a tap. Only UserInputProcessed or the
    /// next ShowMessage call clears it, and tap-prompt loops poll it.
    /// </summary>
    private bool _isWaitingForInput;
    /// <summary>
    /// Delay returned by the last PushMessage call, for callers that need it afterwards.
    /// </summary>
    private float _lastPostMessageWaitTime;
    private bool _isInScrollState = false;
    /// <summary>
    /// The tap-to-continue prompt currently on screen, if any. It is hidden during scroll and
    /// reshown at rest, and set back to null once it fades.
    /// </summary>
    private GameObject _chatAnimationActive;
    /// <summary>
    /// Taken from chatMeta.IsOffscreen in Initialize. Scales all message delays by 0.1 and mutes
    /// the notification sound.
    /// </summary>
    private bool _isCutscene;

    void Start()
    {
        // Registered once here and removed in OnDestroy. Enable and disable cycles do not touch
        // it.
        messagesScrollView.onValueChanged.AddListener(OnMessagesScrollChanged);
    }

    void OnEnable()
    {
        // Reapplied on every enable, so a value changed elsewhere in the meantime is overwritten.
        messagesScrollView.scrollSensitivity = 100.0f;
        // Subscriptions are paired with the UnsubscribeC calls in OnDisable, so a disabled screen
        // ignores click confirmations and premium results.
        EventDispatcher.Instance.Subscribe("OnStoryChoiceClickConfimed", OnStoryChoiceClickConfirmedHandler);
        EventDispatcher.Instance.Subscribe("OnBackendPremiumChoiceSuccess", OnBackendPremiumChoiceSuccessHandler);
    }

    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnStoryChoiceClickConfimed", OnStoryChoiceClickConfirmedHandler);
        EventDispatcher.Instance.UnsubscribeC("OnBackendPremiumChoiceSuccess", OnBackendPremiumChoiceSuccessHandler);
    }

    void Awake()
    {
        // Starts fully transparent until AppearAnimation0 or AppearAnimation1 fades it in. Assumes
        // a CanvasGroup on the same object.
        _canvasGroupActive = gameObject.GetComponent<CanvasGroup>();
        _canvasGroupActive.alpha = 0f;
    }

    void OnDestroy()
    {
        // Cleared first so a late scroll callback does not toggle a prompt that is about to be
        // destroyed.
        _chatAnimationActive = null;
        CleanChoices();
        for (int i = 0; i < _instantiatedPrefabs.Count; i++)
        {
            _instantiatedPrefabs[i].GetComponent<CanvasGroup>().DOKill();
            Destroy(_instantiatedPrefabs[i]);
        }
        _instantiatedPrefabs.Clear();
        _canvasGroupActive.DOKill();
        chatImageRectTransform.DOKill();
        messagesScrollView.onValueChanged.RemoveListener(OnMessagesScrollChanged);
    }

    /// <summary>
    /// Treats any container offset beyond ±0.5 on y as "scrolled". For example, y = 12 shows
    /// pausePivot and hides the tap prompt, and y = 0.2 hides pausePivot and shows it again. The
    /// resulting _isInScrollState is what every waiting loop in this class polls, so scrolling up
    /// freezes message and choice delivery.
    /// </summary>
    private void OnMessagesScrollChanged(Vector2 value)
    {
        float _positionY = messagesContainer.GetComponent<RectTransform>().anchoredPosition.y;
        if (_positionY < -0.5f || _positionY > 0.5f)
        {
            _isInScrollState = true;
            if (!pausePivot.gameObject.activeSelf)
            {
                pausePivot.gameObject.SetActive(true);
            }
            if (_chatAnimationActive != null && _chatAnimationActive.activeSelf)
            {
                _chatAnimationActive.SetActive(false);
            }
        }
        else
        {
            _isInScrollState = false;
            if (pausePivot.gameObject.activeSelf)
            {
                pausePivot.gameObject.SetActive(false);
            }
            if (_chatAnimationActive != null && !_chatAnimationActive.activeSelf)
            {
                _chatAnimationActive.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs on "OnStoryChoiceClickConfimed". It writes "&lt;nextId&gt;+&lt;checkpoint&gt;" into the
    /// save body only when a save exists and nextId is non-empty. Errors are logged, and the
    /// buttons are faded out and destroyed either way.
    /// </summary>
    private void OnStoryChoiceClickConfirmedHandler()
    {
        try
        {
            if (_storySave != null && _sceneMain.Variables != null && _sceneMain.Variables.MapTarget != null && _sceneMain.Variables.MapTarget.Length > 0)
            {
                _storySave.Body.LogEvent(_sceneMain.Variables.MapTarget + "+" + _sceneMain.GetCheckpoint().ToString());
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        StartCoroutine(CleanChoicesWithAnimation());
    }

    /// <summary>
    /// Runs on "OnBackendPremiumChoiceSuccess". Because it checks story flag 0 before calling
    /// AddToBucket(0), only the first success hides the tips on all premium buttons currently
    /// shown.
    /// </summary>
    private void OnBackendPremiumChoiceSuccessHandler()
    {
        if (!Account.Instance2.IsStoryFlagSet(0))
        {
            Account.Instance2.AddToBucket(0);
            for (int i = 0; i < _choicesPremium.Count; i++)
            {
                _choicesPremium[i].GetComponent<ChoicePremiumManager>().HideTip();
            }
        }
    }

    /// <summary>
    /// Click handler for choice index 0. Handlers 1 to 5 are identical apart from the index they
    /// pass. A click counts only while the story is blocking and the frame lock has run out. It
    /// then stops the decision timer, locks further clicks for 20 frames, stops the three timeout
    /// warning sounds, reports the index through OnCheckpointReached, and dispatches
    /// "OnStoryChoiceClick".
    /// </summary>
    private void OnStoryChoiceClickHandler0()
    {
        if (!_sceneMain.IsBlocking() || _choiceLockTime > 0)
        {
            return;
        }
        _choicePaused = true;
        _choiceLockTime = 20;
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        _sceneMain.OnCheckpointReached(0);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnStoryChoiceClickHandler1()
    {
        if (!_sceneMain.IsBlocking() || _choiceLockTime > 0)
        {
            return;
        }
        _choicePaused = true;
        _choiceLockTime = 20;
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        _sceneMain.OnCheckpointReached(1);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnStoryChoiceClickHandler2()
    {
        if (!_sceneMain.IsBlocking() || _choiceLockTime > 0)
        {
            return;
        }
        _choicePaused = true;
        _choiceLockTime = 20;
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        _sceneMain.OnCheckpointReached(2);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnStoryChoiceClickHandler3()
    {
        if (!_sceneMain.IsBlocking() || _choiceLockTime > 0)
        {
            return;
        }
        _choicePaused = true;
        _choiceLockTime = 20;
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        _sceneMain.OnCheckpointReached(3);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnStoryChoiceClickHandler4()
    {
        if (!_sceneMain.IsBlocking() || _choiceLockTime > 0)
        {
            return;
        }
        _choicePaused = true;
        _choiceLockTime = 20;
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        _sceneMain.OnCheckpointReached(4);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    private void OnStoryChoiceClickHandler5()
    {
        if (!_sceneMain.IsBlocking() || _choiceLockTime > 0)
        {
            return;
        }
        _choicePaused = true;
        _choiceLockTime = 20;
        AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
        AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), 1f);
        _sceneMain.OnCheckpointReached(5);
        EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
    }

    /// <summary>
    /// Hides every button first so none shows before its turn, then staggers them. With three
    /// buttons and both scales at 1, fades start at 0.05, 0.10 and 0.15 s, each lasting 0.15 s
    /// while the button grows from 0.95 to choicesScaleCoefficient with an OutBack ease.
    /// </summary>
    private IEnumerator AnimateEntranceChoices()
    {
        for (int ai = 0; ai < _choices.Count; ai++)
        {
            _choices[ai].GetComponent<CanvasGroup>().alpha = 0f;
        }
        for (int ai = 0; ai < _choices.Count; ai++)
        {
            yield return new WaitForSeconds(buttonWaitInLine * GameBalance.Instance.GetAsf2Scale());
            _choices[ai].GetComponent<CanvasGroup>().DOFade(1f, buttonFadeInTime * GameBalance.Instance.GetAsf1Scale());
            var _rect = _choices[ai].GetComponent<RectTransform>();
            LayoutHelper.SetLocalScaleFloat(_rect, 0.95f, 0.95f, 0.95f);
            _rect.DOScale(choicesScaleCoefficient, buttonFadeInTime * GameBalance.Instance.GetAsf1Scale()).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Reverse of the entrance: buttons fade and shrink one after another, then one more fade
    /// duration passes before CleanChoices destroys them. With three buttons and scales of 1, that
    /// is 3 × 0.05 + 0.15 = 0.30 s.
    /// </summary>
    private IEnumerator CleanChoicesWithAnimation()
    {
        for (int ai = 0; ai < _choices.Count; ai++)
        {
            yield return new WaitForSeconds(buttonWaitInLine * GameBalance.Instance.GetAsf2Scale());
            _choices[ai].GetComponent<CanvasGroup>().DOFade(0f, buttonFadeInTime * GameBalance.Instance.GetAsf1Scale());
            _choices[ai].GetComponent<RectTransform>().DOScale(new Vector3(0.95f, 0.95f, 0.95f), buttonFadeInTime * GameBalance.Instance.GetAsf1Scale()).SetEase(Ease.OutBack);
        }
        yield return new WaitForSeconds(buttonFadeInTime * GameBalance.Instance.GetAsf1Scale());
        CleanChoices();
    }

    /// <summary>
    /// The flag is raised before the coroutine starts, so IsBusyTyping and the wait loop both see
    /// the pending tap at once.
    /// </summary>
    public void PushMessageWaitForInput()
    {
        _isWaitingForInput = true;
        StartCoroutine(PushMessageWaitForInputCoroutine());
    }

    /// <summary>
    /// Only starts the coroutine. The buttons appear later, once scrolling, typing and ink
    /// interpretation have all stopped.
    /// </summary>
    public void PushChoices(ChatMessageStep _step, StorySaveData _storySave, SafeCounter[] _stats)
    {
        StartCoroutine(PushChoiceCoroutine(_step, _storySave, _stats));
    }

    /// <summary>
    /// Builds one choice block in four steps. It fixes up the step's choice variables, records an
    /// order list, spawns at most one stat header and one currency header above the buttons, then
    /// instantiates and wires one button per visible choice. The step and save are stored in fields
    /// because the click and confirm handlers read them later.
    /// </summary>
    private IEnumerator PushChoiceCoroutine(ChatMessageStep _step, StorySaveData _storySave, SafeCounter[] _stats)
    {
        // Waits until no message is typing and the chat is at rest, so the buttons are laid out
        // under the final message.
        while (IsInScrollState() || _isBusyTyping || SceneStoryManager.inkInterpretingIsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }
        _sceneMain = _step;
        this._storySave = _storySave;
        if (_sceneMain.Variables != null)
        {
            // For "dynamic" steps with more sparkle entries than choices, the surplus is removed.
            // For example, 5 entries and 3 choices call RemoveChoicesForIndex(2). Other steps may
            // reload choice data from the saved body when IndexOutOfRangeCheck reports a mismatch,
            // and any error there is only logged.
            if (_sceneMain.Variables.Flags.Contains("dynamic"))
            {
                if (_sceneMain.Variables.Costs.Count > _sceneMain.Choices.Count)
                {
                    _sceneMain.Variables.RemoveChoiceDataFromStart(_sceneMain.Variables.Costs.Count - _sceneMain.Choices.Count);
                }
            }
            else
            {
                try
                {
                    if (_sceneMain.Variables.HasAnyChoiceCountMismatch(_sceneMain.Choices.Count))
                    {
                        _sceneMain.Variables.RemoveSuffixedRows(_storySave.Body.GetRecordedVideoLayers());
                    }
                }
                catch (System.Exception e)
                {
                    GameUtils.LogException3(e);
                }
            }
        }
        // If any choice product is of the bulk tier, the order list is simply 0..n-1 and the
        // two-pass ordering below is skipped.
        if (_sceneMain.Variables != null)
        {
            for (int i = 0; i < _sceneMain.Variables.ChoiceOptions.Count; i++)
            {
                if (_sceneMain.Variables.ChoiceOptions[i].AssignTier() == ProductTier.bulk)
                {
                    for (int ai = 0; ai < _sceneMain.Choices.Count; ai++)
                    {
                        _messageOrderList.Add(ai);
                    }
                    break;
                }
            }
        }
        // Two passes: the first keeps premium (sparkle) choices and the second keeps all others,
        // in original order. For example, sparklesRequired [0, 5, 0] over three choices gives [1,
        // 0, 2]. Sparkles are checked before cost, so a choice with both counts as premium.
        if (_messageOrderList.Count == 0)
        {
            for (int i = 0; i < 2; i++)
            {
                for (int ai = 0; ai < _sceneMain.Choices.Count; ai++)
                {
                    int _buttonType = 0;
                    if (_sceneMain.Variables != null)
                    {
                        if (ai < _sceneMain.Variables.Costs.Count && _sceneMain.Variables.Costs[ai] > 0)
                        {
                            _buttonType = 1;
                        }
                        else if (ai < _sceneMain.Variables.Stats.Count && _sceneMain.Variables.Stats[ai] > 0)
                        {
                            _buttonType = 2;
                        }
                    }
                    if ((i == 0 && _buttonType == 1) || (i != 0 && _buttonType != 1))
                    {
                        _messageOrderList.Add(ai);
                    }
                }
            }
        }

        // Header pass. It runs before any button is made, so the headers sit above the buttons in
        // choicesPivot. Types are computed only for store-type steps; any other step yields only
        // standard buttons and no headers.
        try
        {
            for (int ai = 0; ai < _sceneMain.Choices.Count; ai++)
            {
                if (!_sceneMain.Choices[ai].IsHidden)
                {
                    int _buttonType = 0;
                    if (_sceneMain.Variables != null && _sceneMain.Variables.category == StoryStepChoiceMeta.AssetCategory.text)
                    {
                        if (MessageOrderGetByIndex(ai) < _sceneMain.Variables.Costs.Count && _sceneMain.Variables.Costs[MessageOrderGetByIndex(ai)] > 0)
                        {
                            _buttonType = 1;
                        }
                        else if (MessageOrderGetByIndex(ai) < _sceneMain.Variables.Stats.Count && _sceneMain.Variables.Stats[MessageOrderGetByIndex(ai)] > 0)
                        {
                            _buttonType = 2;
                        }
                    }

                    if (_buttonType == 2)
                    {
                        try
                        {
                            // The first stat-gated choice decides which stat header appears. It is
                            // initialized with that stat and the player's current value, read from
                            // _stats indexed by the stat's enum value.
                            if (_statInfoGameObject == null)
                            {
                                choicesPivot.SetActive(true);
                                choicesPivot.transform.SetAsLastSibling();
                                SpawnVerticalSpace(choicesPivot.transform, verticalSpaceToAddBeforeStatInfo);
                                switch (_sceneMain.Variables.StatTypes[MessageOrderGetByIndex(ai)])
                                {
                                    case PlayerStat.stat0:
                                        _statInfoGameObject = Instantiate(stat0InfoPrefab);
                                        break;
                                    case PlayerStat.stat1:
                                        _statInfoGameObject = Instantiate(stat1InfoPrefab);
                                        break;
                                    case PlayerStat.stat2:
                                        _statInfoGameObject = Instantiate(stat2InfoPrefab);
                                        break;
                                    case PlayerStat.stat3:
                                        _statInfoGameObject = Instantiate(stat3InfoPrefab);
                                        break;
                                    case PlayerStat.stat4:
                                        _statInfoGameObject = Instantiate(stat4InfoPrefab);
                                        break;
                                    case PlayerStat.stat5:
                                        _statInfoGameObject = Instantiate(stat5InfoPrefab);
                                        break;
                                    case PlayerStat.stat6:
                                        _statInfoGameObject = Instantiate(stat6InfoPrefab);
                                        break;
                                }
                                _statInfoGameObject.transform.SetParent(choicesPivot.transform, false);
                                _statInfoGameObject.GetComponent<StatPointInfoManager>().Initialize(_sceneMain.Variables.StatTypes[MessageOrderGetByIndex(ai)],
                                _stats[(int)_sceneMain.Variables.StatTypes[MessageOrderGetByIndex(ai)]].Value());
                                try
                                {
                                    // The "hidestatinfo" tag keeps the header and its spacers in
                                    // the layout but hides the header itself.
                                    if (_sceneMain.Variables.Flags.Contains("hidestatinfo"))
                                    {
                                        _statInfoGameObject.SetActive(false);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    GameUtils.LogException3(e);
                                }
                                SpawnVerticalSpace(choicesPivot.transform, verticalSpaceToAddAfterStatInfo);
                            }
                        }
                        catch (System.Exception e)
                        {
                            GameUtils.LogException3(e);
                        }
                    }
                    else if (_buttonType == 1 && _gemsInfoGameObject == null)
                    {
                        // The currency header appears only when the first premium choice met is
                        // not yet purchased or unlocked. If it is already owned, later premium
                        // choices are still checked, because _gemsInfoGameObject stays null.
                        if (!SceneStoryManager.PremiumChoicePurchased(_sceneMain.Variables.ChoiceOptions[MessageOrderGetByIndex(ai)],
                        _sceneMain.Variables.HasAvatarAssets, _sceneMain.Variables.IgnoredEventId))
                        {
                            choicesPivot.SetActive(true);
                            choicesPivot.transform.SetAsLastSibling();
                            SpawnVerticalSpace(choicesPivot.transform, verticalSpaceToAddBeforeGemsInfo);
                            _gemsInfoGameObject = Instantiate(premiumInfoPrefab);
                            _gemsInfoGameObject.transform.SetParent(choicesPivot.transform, false);
                            _gemsInfoGameObject.GetComponent<StoryCurrencyInfoManager>().Initialize("OnStoryCurrencyInfoClick");
                            SpawnVerticalSpace(choicesPivot.transform, verticalSpaceToAddAfterGemsInfo);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }

        // Passed unchanged to every button's Initialize: 520 when CutsceneStep.BaseCount is
        // exactly 1, otherwise -1.
        int _scaleOffset = -1;
        if (CutsceneStep.BaseCount == 1)
        {
            _scaleOffset = 520;
        }

        // Button pass. It uses the same type rules as the header pass: 2 is stat-gated, 1 is
        // premium, anything else is standard. Hidden choices get no button and no click listener.
        for (int ai = 0; ai < _sceneMain.Choices.Count; ai++)
        {
            if (!_sceneMain.Choices[ai].IsHidden)
            {
                GameObject _choiceButton = null;
                int _buttonType = 0;
                if (_sceneMain.Variables != null && _sceneMain.Variables.category == StoryStepChoiceMeta.AssetCategory.text)
                {
                    if (MessageOrderGetByIndex(ai) < _sceneMain.Variables.Costs.Count && _sceneMain.Variables.Costs[MessageOrderGetByIndex(ai)] > 0)
                    {
                        _buttonType = 1;
                    }
                    else if (MessageOrderGetByIndex(ai) < _sceneMain.Variables.Stats.Count && _sceneMain.Variables.Stats[MessageOrderGetByIndex(ai)] > 0)
                    {
                        _buttonType = 2;
                    }
                }

                if (_buttonType == 2)
                {
                    // The stat prefab matches the choice's stat. The button receives the choice,
                    // its cost and the player's current value of that stat.
                    switch (_sceneMain.Variables.StatTypes[MessageOrderGetByIndex(ai)])
                    {
                        case PlayerStat.stat0:
                            _choiceButton = Instantiate(choiceStat0Prefab);
                            break;
                        case PlayerStat.stat1:
                            _choiceButton = Instantiate(choiceStat1Prefab);
                            break;
                        case PlayerStat.stat2:
                            _choiceButton = Instantiate(choiceStat2Prefab);
                            break;
                        case PlayerStat.stat3:
                            _choiceButton = Instantiate(choiceStat3Prefab);
                            break;
                        case PlayerStat.stat4:
                            _choiceButton = Instantiate(choiceStat4Prefab);
                            break;
                        case PlayerStat.stat5:
                            _choiceButton = Instantiate(choiceStat5Prefab);
                            break;
                        case PlayerStat.stat6:
                            _choiceButton = Instantiate(choiceStat6Prefab);
                            break;
                    }
                    choicesPivot.SetActive(true);
                    choicesPivot.transform.SetAsLastSibling();
                    _choiceButton.transform.SetParent(choicesPivot.transform, false);
                    _choiceButton.GetComponent<ChoiceStatManager>().Initialize(_sceneMain.Choices[MessageOrderGetByIndex(ai)],
                        _sceneMain.Variables.Stats[MessageOrderGetByIndex(ai)],
                        _stats[(int)_sceneMain.Variables.StatTypes[MessageOrderGetByIndex(ai)]].Value(),
                        _scaleOffset
                    );
                    _choiceButton.GetComponent<ChoiceStatManager>().ExtendRightSide();
                    // The layout is rebuilt after every button so the pivot and the message
                    // container have their real sizes before the next button is added.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(choicesPivot.GetComponent<RectTransform>());
                    LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                }
                else if (_buttonType == 1)
                {
                    choicesPivot.SetActive(true);
                    choicesPivot.transform.SetAsLastSibling();
                    _choiceButton = Instantiate(choicePremiumPrefab);
                    _choiceButton.transform.SetParent(choicesPivot.transform, false);
                    // An owned premium choice shows cost 0 with the flag off. An unowned one shows
                    // its sparkle price, and the flag is on only while story flag 0 is unset and
                    // BestScore is at least that price; for example, a price of 30 with BestScore
                    // 30 turns it on. SwitchCost then chooses the display according to
                    // QualifiesAsAdBasedChoice.
                    if (SceneStoryManager.PremiumChoicePurchased(_sceneMain.Variables.ChoiceOptions[MessageOrderGetByIndex(ai)],
                    _sceneMain.Variables.HasAvatarAssets, _sceneMain.Variables.IgnoredEventId))
                    {
                        _choiceButton.GetComponent<ChoicePremiumManager>().Initialize(_sceneMain.Variables.ChoiceOptions[MessageOrderGetByIndex(ai)],
                        _sceneMain.Choices[MessageOrderGetByIndex(ai)], 0, _scaleOffset, false,
                        _sceneMain.Variables.NeedsSubscription(MessageOrderGetByIndex(ai), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), _sceneMain.Variables.IgnoredEventId);
                    }
                    else
                    {
                        _choiceButton.GetComponent<ChoicePremiumManager>().Initialize(_sceneMain.Variables.ChoiceOptions[MessageOrderGetByIndex(ai)],
                        _sceneMain.Choices[MessageOrderGetByIndex(ai)], _sceneMain.Variables.Costs[MessageOrderGetByIndex(ai)], _scaleOffset, !Account.Instance2.IsStoryFlagSet(0) && !(Account.Instance2.BestScore.Value() < _sceneMain.Variables.Costs[MessageOrderGetByIndex(ai)]),
                        _sceneMain.Variables.NeedsSubscription(MessageOrderGetByIndex(ai), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), _sceneMain.Variables.IgnoredEventId);
                    }
                    _choiceButton.GetComponent<ChoicePremiumManager>().SwitchCost(SceneStoryManager.QualifiesAsAdBasedChoice(_sceneMain.Variables.ChoiceOptions[MessageOrderGetByIndex(ai)], _sceneMain.Variables.CostStrings[MessageOrderGetByIndex(ai)],
                    _sceneMain.Variables.HasAvatarAssets));
                    // Tracked separately so OnBackendPremiumChoiceSuccessHandler can hide their
                    // tips.
                    _choicesPremium.Add(_choiceButton);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(choicesPivot.GetComponent<RectTransform>());
                    LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                }
                else
                {
                    if (_firstStandardMessageIndex < 0)
                    {
                        _firstStandardMessageIndex = ai;
                    }
                    choicesPivot.SetActive(true);
                    choicesPivot.transform.SetAsLastSibling();
                    _choiceButton = Instantiate(choiceStandardPrefab);
                    _choiceButton.transform.SetParent(choicesPivot.transform, false);
                    _choiceButton.GetComponent<ChoiceStandardManager>().Initialize(_sceneMain.Choices[MessageOrderGetByIndex(ai)], _scaleOffset);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(choicesPivot.GetComponent<RectTransform>());
                    LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                }
                RectTransform _rectTransform = _choiceButton.GetComponent<RectTransform>();
                Button _button = _choiceButton.GetComponent<Button>();
                // Each button gets the handler whose index matches its choice, so
                // OnCheckpointReached receives that choice's index. Indices 0 to 5 have handlers.
                if (MessageOrderGetByIndex(ai) == 0)
                {
                    _button.onClick.AddListener(OnStoryChoiceClickHandler0);
                }
                else if (MessageOrderGetByIndex(ai) == 1)
                {
                    _button.onClick.AddListener(OnStoryChoiceClickHandler1);
                }
                else if (MessageOrderGetByIndex(ai) == 2)
                {
                    _button.onClick.AddListener(OnStoryChoiceClickHandler2);
                }
                else if (MessageOrderGetByIndex(ai) == 3)
                {
                    _button.onClick.AddListener(OnStoryChoiceClickHandler3);
                }
                else if (MessageOrderGetByIndex(ai) == 4)
                {
                    _button.onClick.AddListener(OnStoryChoiceClickHandler4);
                }
                else if (MessageOrderGetByIndex(ai) == 5)
                {
                    _button.onClick.AddListener(OnStoryChoiceClickHandler5);
                }
                _choices.Add(_choiceButton);
            }
        }

        // The decision timer restarts when the buttons appear. From here Update adds frame time to
        // it until a click sets _choicePaused.
        if (_choices.Count > 0)
        {
            SceneStoryManager.choiceDecisionTime = 0f;
            StartCoroutine(AnimateEntranceChoices());
        }

        try
        {
            // Lets the press animation return each button to choicesScaleCoefficient instead of
            // its own default scale.
            for (int ai = 0; ai < _choices.Count; ai++)
            {
                if (_choices[ai] != null)
                {
                    AnimationPress animationPress = _choices[ai].GetComponent<AnimationPress>();
                    if (animationPress != null)
                    {
                        animationPress.SetOriginalScaleCoefficient(choicesScaleCoefficient);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }

        // Raised only when a currency header was actually built.
        if (_gemsInfoGameObject != null)
        {
            EventDispatcher.Instance.Dispatch("OnShowStoryHeaderInterfaceGamePassAndUndoButton", 0f);
        }
    }

    /// <summary>
    /// False while a tap is pending, so callers do not treat a message waiting for input as still
    /// typing.
    /// </summary>
    public bool IsBusyTyping()
    {
        return _isBusyTyping && !_isWaitingForInput;
    }

    /// <summary>
    /// Releases the tap wait loops in ShowMessageCoroutine and PushMessageWaitForInputCoroutine.
    /// Their prompt then fades on the next 0.1 s poll once scrolling stops.
    /// </summary>
    public void UserInputProcessed()
    {
        _isWaitingForInput = false;
    }

    /// <summary>
    /// Shows a chosen reply with timings but without the typing indicator, and returns the caller's
    /// delay.
    /// </summary>
    public float PushMessageChoice(ChatMessageStep _step, ChatMetaStep chatMeta, int messageIndex)
    {
        return ShowMessage(_step.BuildChoiceMessage(chatMeta, messageIndex), chatMeta, true, false);
    }

    /// <summary>
    /// Shows a timed message with the typing indicator. The returned delay is also stored for
    /// GetLastPostMessageWaitTime.
    /// </summary>
    public float PushMessage(ChatMessageStep _step, ChatMetaStep chatMeta)
    {
        _lastPostMessageWaitTime = ShowMessage(_step.BuildTimestampMessage(chatMeta), chatMeta, true, true);
        return _lastPostMessageWaitTime;
    }

    public float GetLastPostMessageWaitTime()
    {
        return _lastPostMessageWaitTime;
    }

    /// <summary>
    /// Starts the display coroutine and returns how long the caller should wait. Progress 0 is a
    /// player bubble, 1 another character's bubble and 2 a system line. For 0 and 1 the delay is
    /// 1.5 × footer width, scaled by the walkthrough coefficient and GetMessageDelayCoefficient.
    /// For example, a width of 2 gives 3 s, or 0.3 s in a cutscene. This matches the typing wait w
    /// plus the w/2 after posting, but leaves out the 0.35 s fade and any scroll pauses. Untimed
    /// calls return 0, and unknown progress values only log.
    /// </summary>
    private float ShowMessage(SaveRecord message, ChatMetaStep chatMeta, bool enableTimings, bool enableTypeAnimation)
    {
        // Any earlier pending tap is dropped here. Only non-automatic player messages shown with
        // timings raise the flag again.
        _isWaitingForInput = false;
        if (message.Progress == 0)
        {
            if (!chatMeta.IsAutomatic && enableTimings)
            {
                _isWaitingForInput = true;
            }
            StartCoroutine(ShowMessageCoroutine(message, chatMeta, enableTimings, enableTypeAnimation));
            if (enableTimings)
            {
                return (message.ComputeFooterWidth(chatMeta.Speed) + message.ComputeFooterWidth(chatMeta.Speed) / 2f) * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient();
            }
            return 0f;
        }
        else if (message.Progress == 1)
        {
            StartCoroutine(ShowMessageCoroutine(message, chatMeta, enableTimings, enableTypeAnimation));
            if (enableTimings)
            {
                return (message.ComputeFooterWidth(chatMeta.Speed) + message.ComputeFooterWidth(chatMeta.Speed) / 2f) * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient();
            }
            return 0f;
        }
        else if (message.Progress == 2)
        {
            StartCoroutine(ShowMessageCoroutine(message, chatMeta, enableTimings, enableTypeAnimation));
            if (enableTimings)
            {
                // System lines report a flat 1 s, the sum of the coroutine's 0.5 s waits before
                // and after posting.
                return 1f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient();
            }
            return 0f;
        }
        GameUtils.LogDebugIfOn("StoryChatManager.ShowMessage(), unsupported message type:" + message.Progress.ToString());
        return 0f;
    }

    /// <summary>
    /// Restores a saved conversation. The save and cutscene mode are set first, so the coroutines
    /// started below already use them. A null chatMeta leaves the screen empty apart from storing
    /// the save.
    /// </summary>
    public void Initialize(List<string> _messages, ChatMetaStep chatMeta, StorySaveData _storySave)
    {
        this._storySave = _storySave;
        if (chatMeta == null)
        {
            GameUtils.LogDebugIfOn("StoryChatManager.Initialize(), _chatMeta is null");
            return;
        }
        _isCutscene = chatMeta.IsOffscreen;
        if (_isCutscene && fadeObject != null)
        {
            fadeObject.SetActive(false);
        }
        if (titleText != null)
        {
            // Falls back to the unresolved localized title if resolving the percent variables
            // throws.
            string _title = chatMeta.LocalizedLine02();
            try
            {
                _title = StoryVariables.ResolvePercentVariables(chatMeta.LocalizedLine02());
            }
            catch (System.Exception e)
            {
                GameUtils.LogException3(e);
            }
            titleText.SetText(_title);
            titleText.text = _title;
        }
        // Saved records are replayed without timings or typing indicators. When the chat is at
        // rest, each bubble is added at once, in list order, inside its coroutine's first step.
        // Records flagged IsModified are added at once as well.
        for (int i = 0; i < _messages.Count; i++)
        {
            SaveRecord _message = new SaveRecord();
            _message.Deserialize(_messages[i]);
            ShowMessage(_message, chatMeta, false, false);
        }
    }

    /// <summary>
    /// Waits, optionally shows a typing indicator or tap prompt, then instantiates the bubble for
    /// the record's progress type. Every wait first polls for scroll and ink pauses, so a scrolled
    /// chat holds messages back. _isBusyTyping is true for the whole run. Coroutines from separate
    /// calls can overlap, and all of them write that one flag.
    /// </summary>
    private IEnumerator ShowMessageCoroutine(SaveRecord _message, ChatMetaStep _chatMeta, bool _enableTimings, bool _enableTypeAnimation)
    {
        _isBusyTyping = true;
        if (_message.Progress == 0)
        {
            // Modified player records skip both the tap prompt and the typing indicator and get
            // only a fixed 0.5 s pause when shown with timings.
            if (_message.IsModified)
            {
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                if (_enableTimings)
                {
                    yield return new WaitForSeconds(0.5f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
                }
            }
            else if (!_chatMeta.IsAutomatic && _enableTimings)
            {
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // Tap-to-continue path: raise the bottom padding, show the prompt, wait until
                // UserInputProcessed clears the flag, fade the prompt, then restore the padding.
                if (enableChatOffsetOnInput)
                {
                    messagesContainer.GetComponent<VerticalLayoutGroup>().padding.bottom = chateOffsetOnInput;
                    LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                }
                _chatAnimationActive = Instantiate(inputAnimationPrefab);
                _instantiatedPrefabs.Add(_chatAnimationActive);
                _chatAnimationActive.transform.SetParent(inputAnimationPivot.transform, false);
                while (_isWaitingForInput || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                _chatAnimationActive.GetComponent<TapToContinueManager>().FadeOut();
                yield return new WaitForSeconds(0.1f);
                // Cleared after the fade so later scroll changes no longer show or hide this
                // prompt. The object itself stays in _instantiatedPrefabs until OnDestroy.
                _chatAnimationActive = null;
                if (enableChatOffsetOnInput)
                {
                    messagesContainer.GetComponent<VerticalLayoutGroup>().padding.bottom = chateOffsetRevertOnInput;
                    LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                }
            }
            else if (_enableTypeAnimation)
            {
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                // Earlier typing indicators under this pivot are hidden, so only the new one
                // shows. They stay in _instantiatedPrefabs.
                foreach (Transform child in typeAnimationPivotPlayer.transform)
                {
                    child.gameObject.SetActive(false);
                }
                GameObject _typeAnimationGameObject = Instantiate(typeAnimationPrefab);
                _instantiatedPrefabs.Add(_typeAnimationGameObject);
                typeAnimationPivotPlayer.SetActive(true);
                typeAnimationPivotPlayer.transform.SetAsLastSibling();
                _typeAnimationGameObject.transform.SetParent(typeAnimationPivotPlayer.transform, false);
                // -1 mirrors the indicator for the player side; the character path below uses 1.
                _typeAnimationGameObject.GetComponent<StoryChatDelayManager>().SetScaleX(-1);
                LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                // Typing lasts the full footer width. Then comes the fade, a fixed 0.35 s, and
                // only after that the bubble, which waits w/2 more.
                yield return new WaitForSeconds(_message.ComputeFooterWidth(_chatMeta.Speed) * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                _typeAnimationGameObject.GetComponent<StoryChatDelayManager>().FadeOut();
                yield return new WaitForSeconds(0.35f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                typeAnimationPivotPlayer.SetActive(false);
                LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                _typeAnimationGameObject = null;
            }
            while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
            {
                yield return new WaitForSeconds(0.1f);
            }
            GameObject _playerMessageActive = Instantiate(playerMessagePrefab);
            _instantiatedPrefabs.Add(_playerMessageActive);
            _playerMessageActive.transform.SetParent(messagesContainer.transform, false);
            _playerMessageActive.GetComponent<StoryChatPlayerMessageManager>().Initialize(_message, _chatMeta, _storySave);
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
            // The notification sound plays only for timed, non-cutscene messages, so restoring
            // history and cutscenes stay silent.
            if (_enableTimings)
            {
                if (!_isCutscene)
                {
                    AudioManager.SharedInstance.PlaySfx("sfxchatnotification" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false);
                }
                yield return new WaitForSeconds(_message.ComputeFooterWidth(_chatMeta.Speed) / 2f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
            }
        }
        else if (_message.Progress == 1)
        {
            if (_enableTypeAnimation)
            {
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                foreach (Transform child in typeAnimationPivotNpc.transform)
                {
                    child.gameObject.SetActive(false);
                }
                GameObject _typeAnimationGameObject = Instantiate(typeAnimationPrefab);
                _instantiatedPrefabs.Add(_typeAnimationGameObject);
                typeAnimationPivotNpc.SetActive(true);
                typeAnimationPivotNpc.transform.SetAsLastSibling();
                _typeAnimationGameObject.transform.SetParent(typeAnimationPivotNpc.transform, false);
                _typeAnimationGameObject.GetComponent<StoryChatDelayManager>().SetScaleX(1);
                LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                yield return new WaitForSeconds(_message.ComputeFooterWidth(_chatMeta.Speed) * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                _typeAnimationGameObject.GetComponent<StoryChatDelayManager>().FadeOut();
                yield return new WaitForSeconds(0.35f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
                while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                typeAnimationPivotNpc.SetActive(false);
                LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
                _typeAnimationGameObject = null;
            }
            while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
            {
                yield return new WaitForSeconds(0.1f);
            }
            GameObject _nonPlayerMessageActive = Instantiate(nonPlayerMessagePrefab);
            _instantiatedPrefabs.Add(_nonPlayerMessageActive);
            _nonPlayerMessageActive.transform.SetParent(messagesContainer.transform, false);
            _nonPlayerMessageActive.GetComponent<StoryChatNonPlayerMessageManager>().Initialize(_message, _chatMeta, _storySave);
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
            if (_enableTimings)
            {
                if (!_isCutscene)
                {
                    AudioManager.SharedInstance.PlaySfx("sfxchatnotification" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false);
                }
                yield return new WaitForSeconds(_message.ComputeFooterWidth(_chatMeta.Speed) / 2f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
            }
        }
        else if (_message.Progress == 2)
        {
            while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
            {
                yield return new WaitForSeconds(0.1f);
            }
            // Timed system lines wait 0.5 s before and after appearing. The second wait keeps
            // _isBusyTyping raised until it ends.
            if (_enableTimings)
            {
                yield return new WaitForSeconds(0.5f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
            }
            GameObject _systemMessageActive = Instantiate(systemMessagePrefab);
            _instantiatedPrefabs.Add(_systemMessageActive);
            _systemMessageActive.transform.SetParent(messagesContainer.transform, false);
            _systemMessageActive.GetComponent<StoryChatSystemMessageManager>().Initialize(_message, _chatMeta);
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
            if (_enableTimings)
            {
                if (!_isCutscene)
                {
                    AudioManager.SharedInstance.PlaySfx("sfxchatnotification" + Account.Instance2.GetFallbackSlot().AnthologyIndex.ToString(), false);
                }
                yield return new WaitForSeconds(0.5f * AppManager.Instance.debugSettings.GetWalkthroughDelayCoefficient(1f) * GetMessageDelayCoefficient());
            }
        }
        else
        {
            GameUtils.LogDebugIfOn("StoryChatManager.ShowMessageCoroutine(), unsupported message type:" + _message.Progress.ToString());
        }
        // Cleared on every path, including an unsupported progress value, so a bad record cannot
        // block PushChoiceCoroutine forever.
        _isBusyTyping = false;
    }

    /// <summary>
    /// Adds an empty, sized RectTransform as a layout gap and records it for CleanChoices. A null
    /// parent or a height of zero or less does nothing.
    /// </summary>
    private void SpawnVerticalSpace(Transform parent, int spaceOffset)
    {
        if (parent == null || spaceOffset <= 0)
        {
            return;
        }
        GameObject _vsGameObject = new GameObject();
        RectTransform _vsRectTransform = _vsGameObject.AddComponent<RectTransform>();
        LayoutHelper.SetSizeDelta(_vsRectTransform, spaceOffset);
        LayoutHelper.HardcodedStretchy2(_vsRectTransform, spaceOffset);
        _vsGameObject.transform.SetParent(parent, false);
        _vspacesGameObject.Add(_vsGameObject);
    }

    /// <summary>
    /// Same tap prompt sequence as the input path in ShowMessageCoroutine, but standalone. It does
    /// not raise _isBusyTyping, so only _isWaitingForInput reports the pending tap.
    /// </summary>
    private IEnumerator PushMessageWaitForInputCoroutine()
    {
        while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (enableChatOffsetOnInput)
        {
            messagesContainer.GetComponent<VerticalLayoutGroup>().padding.bottom = chateOffsetOnInput;
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
        }
        _chatAnimationActive = Instantiate(inputAnimationPrefab);
        _instantiatedPrefabs.Add(_chatAnimationActive);
        _chatAnimationActive.transform.SetParent(inputAnimationPivot.transform, false);
        while (_isWaitingForInput || SceneStoryManager.inkInterpretingIsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }
        while (IsInScrollState() || SceneStoryManager.inkInterpretingIsPaused)
        {
            yield return new WaitForSeconds(0.1f);
        }
        _chatAnimationActive.GetComponent<TapToContinueManager>().FadeOut();
        yield return new WaitForSeconds(0.1f);
        _chatAnimationActive = null;
        if (enableChatOffsetOnInput)
        {
            messagesContainer.GetComponent<VerticalLayoutGroup>().padding.bottom = chateOffsetRevertOnInput;
            LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Returns its argument unchanged, so every lookup through it uses the choice's own index.
    /// </summary>
    private int MessageOrderGetByIndex(int index)
    {
        return index;
    }

    /// <summary>
    /// Cutscenes run all message waits at a tenth of normal length: a 3 s delay becomes 0.3 s.
    /// </summary>
    private float GetMessageDelayCoefficient()
    {
        if (_isCutscene)
        {
            return 0.1f;
        }
        return 1f;
    }

    /// <summary>
    /// Case-insensitive match of "slow", "normal", "fast" or "offscreen". Any other text maps to
    /// normal, and a null string throws on ToLowerInvariant.
    /// </summary>
    public static TransitionSpeed StringToChatMessageInputSpeed(string value)
    {
        if (value.ToLowerInvariant().Equals("slow"))
        {
            return TransitionSpeed.slow;
        }
        if (value.ToLowerInvariant().Equals("normal"))
        {
            return TransitionSpeed.normal;
        }
        if (value.ToLowerInvariant().Equals("fast"))
        {
            return TransitionSpeed.fast;
        }
        if (value.ToLowerInvariant().Equals("offscreen"))
        {
            return TransitionSpeed.offscreen;
        }
        return TransitionSpeed.normal;
    }

    public bool IsInScrollState()
    {
        return _isInScrollState;
    }

    /// <summary>
    /// Resets all per-block state so the next PushChoices starts fresh. The pivot is hidden and the
    /// container rebuilt first, so the chat collapses the gap before the buttons are destroyed.
    /// Listeners are removed so a destroyed button cannot fire a handler. The order list, first
    /// standard index, click lock and timer pause are all reset.
    /// </summary>
    private void CleanChoices()
    {
        choicesPivot.SetActive(false);
        LayoutRebuilder.ForceRebuildLayoutImmediate(messagesContainer.GetComponent<RectTransform>());
        for (int i = 0; i < _choices.Count; i++)
        {
            _choices[i].GetComponent<Button>().onClick.RemoveAllListeners();
            _choices[i].GetComponent<CanvasGroup>().DOKill();
            Destroy(_choices[i]);
        }
        _choices.Clear();
        _choicesPremium.Clear();
        if (_gemsInfoGameObject != null)
        {
            Destroy(_gemsInfoGameObject);
        }
        _gemsInfoGameObject = null;
        if (_statInfoGameObject != null)
        {
            Destroy(_statInfoGameObject);
        }
        _statInfoGameObject = null;
        for (int i = 0; i < _vspacesGameObject.Count; i++)
        {
            if (_vspacesGameObject[i] != null)
            {
                Destroy(_vspacesGameObject[i]);
            }
        }
        _vspacesGameObject.Clear();
        _firstStandardMessageIndex = -1;
        _messageOrderList = new List<int>();
        _choiceLockTime = -1;
        _choicePaused = false;
    }

    /// <summary>
    /// Both counters are frame-driven. The decision timer runs whenever no choice has been clicked,
    /// and the click lock drops by one per frame, stopping at -1. A lock of 20 lets clicks through
    /// again on the 20th frame, once it reaches 0.
    /// </summary>
    private void Update()
    {
        if (!_choicePaused)
        {
            SceneStoryManager.choiceDecisionTime += Time.deltaTime;
        }
        if (_choiceLockTime >= 0)
        {
            _choiceLockTime--;
        }
    }

    /// <summary>
    /// Fades in while the chat image grows from 0.9 of its narrow-screen scale to full scale,
    /// sliding back from a (-50, 25) offset. The slide target is taken after the offset is applied,
    /// so the image ends where it started.
    /// </summary>
    public void AppearAnimation1()
    {
        _canvasGroupActive.DOFade(1f, 0.35f * GameBalance.Instance.GetAsf0Scale());
        // 822 and AspectRatioPreset.doNotOverride feed NarrowScreenScaler. The same call is used
        // in all three animations, so appear and disappear scales stay consistent.
        chatImageRectTransform.localScale = 0.9f * NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822f, AspectRatioPreset.doNotOverride);
        LayoutHelper.AddToAnchoredPosition2f(chatImageRectTransform, -50, 25);
        chatImageRectTransform.DOScale(NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822f, AspectRatioPreset.doNotOverride).x, 0.35f * GameBalance.Instance.GetAsf0Scale());
        chatImageRectTransform.DOAnchorPos(chatImageRectTransform.anchoredPosition + new Vector2(50f, -25f), 0.35f * GameBalance.Instance.GetAsf0Scale());
    }

    /// <summary>
    /// Plain fade-in at full narrow-screen scale, with no slide.
    /// </summary>
    public void AppearAnimation0()
    {
        chatImageRectTransform.localScale = NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822f, AspectRatioPreset.doNotOverride);
        _canvasGroupActive.DOFade(1f, 0.35f * GameBalance.Instance.GetAsf0Scale());
    }

    /// <summary>
    /// Fades out while shrinking to 0.9 and moving by (50, -25) from the current anchored position.
    /// A later AppearAnimation1 starts from wherever this tween leaves the image.
    /// </summary>
    public void DisappearAnimation()
    {
        _canvasGroupActive.DOFade(0f, 0.35f * GameBalance.Instance.GetAsf0Scale());
        chatImageRectTransform.DOScale(0.9f * NarrowScreenScaler.CalculateNewScaleUtil(new Vector3(1f, 1f, 1f), 822f, AspectRatioPreset.doNotOverride).x, 0.35f * GameBalance.Instance.GetAsf0Scale());
        chatImageRectTransform.DOAnchorPos(chatImageRectTransform.anchoredPosition + new Vector2(50f, -25f), 0.35f * GameBalance.Instance.GetAsf0Scale());
    }
}
