/*
 * Drives a name-entry popup. Awake finds the CanvasGroup and sets its alpha to 0. Every enable
 * fades it in with DOTween and clears the text, and Show also focuses the TMP input field through
 * a coroutine. When editing ends, OnEndEdit checks TMP_InputField.wasCanceled: if the edit was not
 * cancelled it sends the typed text, otherwise it falls back to OnCloseClick, which sends the
 * cancel event; either way the AnimatedPopupManager is then asked to hide. The other public entry
 * points repeat three shapes: activate, fade, set text and focus; deactivate, dispatch and close;
 * and submit unless cancelled, with a fallback method.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections;

public class PopupUsernameInput : MonoBehaviour {
    /// <summary>
    /// Event keys for EventDispatcher listeners: OnEndEdit sends the typed string under the first,
    /// and OnCloseClick sends 0f under the second.
    /// </summary>
    public const string onPopupUsernameInputEndEdit = "OnPopupUsernameInputEndEdit";
    public const string onPopupUsernameInputCancel = "OnPopupUsernameInputCancel";
    /// <summary>
    /// Durations in seconds for AppearAnimation and DisappearAnimation; DOFade tweens
    /// CanvasGroup.alpha from its current value to the target over this time.
    /// </summary>
    public const float fadeInTime = 0.5f;
    public const float fadeOutTime = 0.5f;
    /// <summary>
    /// Its text is what every submit method sends, and OnEnable empties it each time the popup is
    /// enabled.
    /// </summary>
    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;
    public AnimatedPopupManager animatedPopupManager;
    /// <summary>
    /// Found in Awake on this same GameObject; when it is null, every fade method does nothing.
    /// </summary>
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Select gives the field UI focus at once, while ActivateInputField, which starts editing,
    /// waits 0.5 s of scaled time, so the wait does not end while Time.timeScale is 0.
    /// </summary>
    private IEnumerator FocusInputRoutine() {
        inputField.Select();
        yield return new WaitForSeconds(0.5f);
        inputField.ActivateInputField();
    }
    /// <summary>
    /// Activates the field with no delay; yield break ends the coroutine inside the StartCoroutine
    /// call, so it acts like a direct call.
    /// </summary>
    private IEnumerator ActivateInputRoutine() {
        inputField.ActivateInputField();
        yield break;
    }
    /// <summary>
    /// Only changes alpha: the GameObject stays active.
    /// </summary>
    public void DisappearAnimation() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(0f, fadeOutTime);
        }
    }
    /// <summary>
    /// Like every FadeCanvasStep method, tweens alpha to a fixed target over a fixed duration in
    /// seconds, and is skipped when there is no CanvasGroup.
    /// </summary>
    private void FadeCanvasStepOne() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1207f, 809f);
        }
    }
    /// <summary>
    /// Same shape as OnEndEdit: unless the edit was cancelled, stop editing, send textInput.text
    /// under a key and close through animatedPopupManager; a cancelled edit goes to
    /// DismissInputWithRetry instead.
    /// </summary>
    public void SubmitPInputRetry() {
        if (!inputField.wasCanceled) {
            // The argument chooses whether the selection is cleared; false keeps it.
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.QueueStringEventA("p", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputWithRetry();
    }
    /// <summary>
    /// SetActive(true) runs OnEnable first when the object was inactive, so the fade from alpha 0
    /// and the text clear have already started before these lines repeat them.
    /// </summary>
    public void Show() {
        base.gameObject.SetActive(true);
        AppearAnimation();
        textInput.SetText("", true);
        StartCoroutine(FocusInputRoutine());
    }
    public void HidePopupWithMessageOne() {
        FadeCanvasStepEight();
        textInput.SetText("avts1", true);
        StartCoroutine(ActivateInputRoutine());
        base.gameObject.SetActive(false);
    }
    private void FadeCanvasStepTwo() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1971f, 632f);
        }
    }
    private void FadeCanvasStepThree() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1355f, 1550f);
        }
    }
    /// <summary>
    /// Cancel-style close: clears the selection, sends a fixed float under a fixed key instead of
    /// any typed text, then hides; SubmitNewlineInput falls back here.
    /// </summary>
    public void CancelInputAndHide() {
        inputField.DeactivateInputField(true);
        EventDispatcher.Instance.Dispatch("OnApplicationFocusBasicSyncEcxeption", 403f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// Fallback for SubmitExploreRowInput, SubmitOkInput and SubmitPercentInput when their edit was
    /// cancelled.
    /// </summary>
    public void DismissInputAndHide() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.Dispatch("apkshe2", 900f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// Same as Show, except the field is activated at once instead of after the select-then-wait
    /// focus routine.
    /// </summary>
    public void ShowPopupWithMessageOne() {
        base.gameObject.SetActive(true);
        AppearAnimation();
        textInput.SetText("", true);
        StartCoroutine(ActivateInputRoutine());
    }
    public void FadeCanvasStepFour() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(708f, 935f);
        }
    }
    /// <summary>
    /// Also the fallback of SubmitNonParallelDownload when its edit was cancelled.
    /// </summary>
    public void ConfirmInputAndHide() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.TriggerOrQueueD("yes", 859f);
        animatedPopupManager.Hide();
    }
    public void HidePopupWithMessageTwo() {
        FadeCanvasStepOne();
        textInput.SetText("%", false);
        StartCoroutine(FocusInputRoutine());
        base.gameObject.SetActive(false);
    }
    void Start() {
    }
    public void DismissInputWithFlag() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.TriggerOrQueueD("cbtosp", 1354f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// Uses FadeCanvasStepThirteen in place of AppearAnimation, so the target alpha comes from that
    /// method's fixed values rather than 1.
    /// </summary>
    public void ShowPopupWithMessageTwo() {
        base.gameObject.SetActive(true);
        FadeCanvasStepThirteen();
        textInput.SetText("", true);
        StartCoroutine(ActivateInputRoutine());
    }
    public void FadeCanvasStepFive() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(372f, 814f);
        }
    }
    public void ShowPopupWithNoise() {
        base.gameObject.SetActive(true);
        FadeCanvasStepEight();
        textInput.SetText("noiseanalog_1", false);
        StartCoroutine(ActivateInputRoutine());
    }
    /// <summary>
    /// Ends with ShowAnimated rather than Hide; it is the fallback of SubmitPInputClose for a
    /// cancelled edit.
    /// </summary>
    public void CloseInputWithBackendEvent() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.Dispatch("OnBackendGetDefaultBundlesException", 744f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// A cancelled edit goes to OnCloseClick, so it sends the username cancel event.
    /// </summary>
    public void SubmitHeldBundles() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.Dispatch(" held bundles", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        OnCloseClick();
    }
    /// <summary>
    /// DOKill(false) stops the alpha tweens on the CanvasGroup without jumping them to their end
    /// values, so no tween keeps running against a destroyed component.
    /// </summary>
    void OnDestroy() {
        if (null != canvasGroup) {
            canvasGroup.DOKill(false);
        }
    }
    public void SubmitNonParallelDownload() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.QueueStringEventC("Starting non-parallel download:", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        ConfirmInputAndHide();
    }
    /// <summary>
    /// Alpha 1 is full opacity; because Awake sets alpha to 0, the first call fades the popup in
    /// from invisible over fadeInTime.
    /// </summary>
    private void AppearAnimation() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1f, fadeInTime);
        }
    }
    public void DismissInputSiblingFlag() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.TriggerOrQueueD("/sibling", 683f);
        animatedPopupManager.Hide();
    }
    public void HidePopupWithSeasonText() {
        FadeCanvasStepEight();
        textInput.SetText("seasoncompletedesc", true);
        StartCoroutine(FocusInputRoutine());
        base.gameObject.SetActive(false);
    }
    private void FadeCanvasStepSix() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(121f, 1766f);
        }
    }
    public void ShowPopupWithFriendsAccept() {
        base.gameObject.SetActive(true);
        FadeCanvasStepThree();
        textInput.SetText("OnFriendsPopupManagerAcceptClick", false);
        StartCoroutine(FocusInputRoutine());
    }
    public void SubmitIconInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.Dispatch(") icon(", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputWithRetry();
    }
    public void CloseInputWithFlagP() {
        inputField.DeactivateInputField(true);
        EventDispatcher.Instance.TriggerOrQueueD("p", 524f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// Runs on every activation, including the SetActive(true) inside Show, so a previously typed
    /// name is not shown again; the second line sets the same empty string through the text
    /// property.
    /// </summary>
    void OnEnable() {
        AppearAnimation();
        textInput.SetText("", true);
        textInput.text = "";
        inputField.text = "";
    }
    /// <summary>
    /// Passes false, so the selection is kept; OnEndEdit and SubmitHeldBundles call this when the
    /// edit was cancelled.
    /// </summary>
    public void OnCloseClick() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.Dispatch(onPopupUsernameInputCancel, 0f);
        animatedPopupManager.Hide();
    }
    public void FadeCanvasStepNine() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1899f, 1963f);
        }
    }
    /// <summary>
    /// TMP_InputField ends the edit on both submit and cancel (for example Escape), so wasCanceled
    /// picks the event. Example: typing abc and pressing Enter dispatches
    /// onPopupUsernameInputEndEdit with "abc"; pressing Escape instead dispatches
    /// onPopupUsernameInputCancel with 0f.
    /// </summary>
    public void OnEndEdit() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.Dispatch(onPopupUsernameInputEndEdit, textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        OnCloseClick();
    }
    /// <summary>
    /// A cancelled edit falls back to DismissInputWithX, which ends with ShowAnimated.
    /// </summary>
    public void SubmitSlohInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.Dispatch("sloh", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputWithX();
    }
    private void FadeCanvasStepSeven() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(370f, 1730f);
        }
    }
    public void FadeCanvasStepTen() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1472f, 524f);
        }
    }
    public void FadeCanvasStepTwelve() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(814f, 316f);
        }
    }
    public void SubmitNewlineInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.QueueStringEventC("\n\n", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        CancelInputAndHide();
    }
    public void DismissDeleteProfile() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.Dispatch("deleteprofilebtn", 364f);
        animatedPopupManager.Hide();
    }
    private void FadeCanvasStepEight() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1941f, 969f);
        }
    }
    public void HidePopupWithYyyMessage() {
        FadeCanvasStepSeven();
        textInput.SetText("YYY", false);
        StartCoroutine(FocusInputRoutine());
        base.gameObject.SetActive(false);
    }
    private void FadeCanvasStepEleven() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(804f, 1199f);
        }
    }
    public void CloseInputWithMsg64() {
        inputField.DeactivateInputField(true);
        EventDispatcher.Instance.Dispatch("msg64", 1798f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// A cancelled edit falls back to CloseInputWithMsg64, which also clears the selection.
    /// </summary>
    public void SubmitChtmetInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.QueueStringEventC("chtmet", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        CloseInputWithMsg64();
    }
    public void DismissInputEmptyFlag() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.TriggerOrQueueD("", 1188f);
        animatedPopupManager.Hide();
    }
    public void FadeCanvasStepSixteen() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(428f, 1572f);
        }
    }
    public void HidePopupWithSystemBack() {
        FadeCanvasStepEleven();
        textInput.SetText("OnSystemBackButton", false);
        StartCoroutine(ActivateInputRoutine());
        base.gameObject.SetActive(false);
    }
    public void HidePopupWithRefMessage() {
        FadeCanvasStepThirteen();
        textInput.SetText("ref", true);
        StartCoroutine(FocusInputRoutine());
        base.gameObject.SetActive(false);
    }
    private void FadeCanvasStepThirteen() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1456f, 902f);
        }
    }
    /// <summary>
    /// Unity calls Awake before OnEnable on first activation, so the CanvasGroup is found and alpha
    /// reset to 0 before AppearAnimation starts its tween.
    /// </summary>
    void Awake() {
        canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
        if (null != canvasGroup) {
            canvasGroup.alpha = 0f;
        }
    }
    /// <summary>
    /// A cancelled edit falls back to DismissInputWithRetry, as in SubmitPInputRetry and
    /// SubmitIconInput.
    /// </summary>
    public void SubmitTrialModeInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.Dispatch("trialmode", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputWithRetry();
    }
    public void FadeCanvasStepEighteen() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1749f, 1305f);
        }
    }
    /// <summary>
    /// On success it calls ShowAnimated rather than Hide after queuing the text.
    /// </summary>
    public void SubmitExploreRowInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.QueueStringEventB("ExploreHub.Populate() - row ", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputAndHide();
    }
    public void ShowPopupProfileUid() {
        base.gameObject.SetActive(true);
        FadeCanvasStepSix();
        textInput.SetText("OnPopupProfileUIDInputCancel", false);
        StartCoroutine(FocusInputRoutine());
    }
    public void SubmitHidsInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.QueueStringEventC("hids", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputWithX();
    }
    /// <summary>
    /// Fallback for SubmitSlohInput and SubmitHidsInput when their edit was cancelled.
    /// </summary>
    public void DismissInputWithX() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.TriggerOrQueueD("x", 91f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// A cancelled edit goes to CloseInputWithAnthology, which hides the popup.
    /// </summary>
    public void SubmitMusSplashInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.QueueStringEventA("mussplash", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        CloseInputWithAnthology();
    }
    public void HidePopupWithLongWarning() {
        FadeCanvasStepOne();
        textInput.SetText("ProfileItem2.OnAllCollectableCardsDownloadFailed(): the pool run failed but the scroll index card is resident, showing", true);
        StartCoroutine(ActivateInputRoutine());
        base.gameObject.SetActive(false);
    }
    public void CloseInputWithOk() {
        inputField.DeactivateInputField(true);
        EventDispatcher.Instance.Dispatch("ok", 346f);
        animatedPopupManager.Hide();
    }
    public void SubmitPInputClose() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.Dispatch("p", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        CloseInputWithBackendEvent();
    }
    public void HidePopupWithScrollMessage() {
        FadeCanvasStepSeven();
        textInput.SetText("FilterScrollMoveSmooth", false);
        StartCoroutine(ActivateInputRoutine());
        base.gameObject.SetActive(false);
    }
    /// <summary>
    /// Fallback for three submit methods; ends with ShowAnimated rather than Hide.
    /// </summary>
    public void DismissInputWithRetry() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.TriggerOrQueueD("retry", 167f);
        animatedPopupManager.Hide();
    }
    public void ShowPopupWithHtme() {
        base.gameObject.SetActive(true);
        FadeCanvasStepTwo();
        textInput.SetText("htme", false);
        StartCoroutine(FocusInputRoutine());
    }
    public void FadeCanvasStepTwentyOne() {
        if (null != canvasGroup) {
            canvasGroup.DOFade(1831f, 1378f);
        }
    }
    public void CloseInputWithAnthology() {
        inputField.DeactivateInputField(false);
        EventDispatcher.Instance.Dispatch("SceneLobbyManager2.RunStorySearch() - ranker returned non-candidate anthology ", 733f);
        animatedPopupManager.Hide();
    }
    /// <summary>
    /// Queues the text, then calls ShowAnimated; a cancelled edit goes to DismissInputAndHide.
    /// </summary>
    public void SubmitOkInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.QueueStringEventA("ok", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputAndHide();
    }
    /// <summary>
    /// A cancelled edit also goes to DismissInputAndHide, which passes false and so keeps the
    /// selection.
    /// </summary>
    public void SubmitPercentInput() {
        if (!inputField.wasCanceled) {
            inputField.DeactivateInputField(true);
            EventDispatcher.Instance.QueueStringEventB("%)", textInput.text);
            animatedPopupManager.Hide();
            return;
        }
        DismissInputAndHide();
    }
}
