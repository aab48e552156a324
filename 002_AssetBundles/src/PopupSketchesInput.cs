/*
 * Shows a text prompt that fades its CanvasGroup in and focuses the input field. When editing
 * ends, it either dispatches the typed text or a cancel event through EventDispatcher, then asks
 * the AnimatedPopupManager to hide it.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupSketchesInput : MonoBehaviour
{
    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;
    public AnimatedPopupManager animatedPopupManager;
    public const string onPopupSketchesInputEndEdit = "OnPopupSketchesInputEndEdit";
    public const string onPopupSketchesInputCancel = "OnPopupSketchesInputCancel";
    public const float fadeInTime = 0.5f;
    public const float fadeOutTime = 0.5f;
    public static int extraData = -1;

    private CanvasGroup canvasGroup;

    void Awake()
    {
        // The CanvasGroup is optional; without one the popup shows at full opacity and every fade
        // is skipped.
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (null != canvasGroup)
        {
            canvasGroup.alpha = 0;
        }
    }
    void Start()
    {
    }
    void OnEnable()
    {
        AppearAnimation();
        textInput.SetText("");
        textInput.text = "";
        inputField.text = "";
    }
    public void Show()
    {
        gameObject.SetActive(true);
        AppearAnimation();
        textInput.SetText("", true);
        StartCoroutine(FocusInputRoutine());
    }
    private IEnumerator FocusInputRoutine()
    {
        inputField.Select();
        // The field is selected at once but activated for typing only after half a second of
        // scaled time.
        yield return new WaitForSeconds(0.5F);
        inputField.ActivateInputField();
    }
    private void AppearAnimation()
    {
        if (null != canvasGroup)
        {
            canvasGroup.DOFade(1, 0.5F);
        }
    }
    public void DisappearAnimation()
    {
        if (null != canvasGroup)
        {
            canvasGroup.DOFade(0, 0.5F);
        }
    }
    public void OnEndEdit()
    {
        // wasCanceled is true when the edit ended by cancelling, so that case takes the
        // close-button path instead of sending text.
        if (!inputField.wasCanceled)
        {
            inputField.DeactivateInputField();
            EventDispatcher.Instance.Dispatch(onPopupSketchesInputEndEdit, textInput.text);
            animatedPopupManager.Hide();
        }
        else
        {
            OnCloseClick();
        }
    }
    public void OnCloseClick()
    {
        inputField.DeactivateInputField();
        EventDispatcher.Instance.Dispatch(onPopupSketchesInputCancel, 0F);
        animatedPopupManager.Hide();
    }
    void OnDestroy()
    {
        if (null != canvasGroup)
        {
            // Passing false stops any running fade without snapping it to its end alpha.
            canvasGroup.DOKill(false);
        }
    }
    public PopupSketchesInput()
    {
    }
}
