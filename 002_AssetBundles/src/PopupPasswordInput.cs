/*
 * Shows a password popup that fades its CanvasGroup in with DOTween, clears the text and focuses
 * the input field after a delay. Ending the edit sends the typed text, or a cancel event if the
 * edit was cancelled, and then asks the popup manager to hide the popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class PopupPasswordInput : MonoBehaviour
{
    public const string onPopupPasswordInputEndEdit = "OnPopupPasswordInputEndEdit";
    public const string onPopupPasswordInputCancel = "OnPopupPasswordInputCancel";

    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;

    public AnimatedPopupManager animatedPopupManager;

    public const float fadeInTime = 0.5f;
    public const float fadeOutTime = 0.5f;

    public void OnEndEdit()
    {
        // A cancelled edit takes the same path as the close button, so listeners get the cancel
        // event instead of the text.
        if (inputField.wasCanceled == false)
        {
            inputField.DeactivateInputField(false);
            EventDispatcher.Instance.Dispatch(onPopupPasswordInputEndEdit, textInput.text);
            animatedPopupManager.Hide();
        }
        else
        {
            OnCloseClick();
        }
    }

    public void OnCloseClick()
    {
        inputField.DeactivateInputField(false);
        // The cancel event carries 0f as its payload, so listeners can tell it from a submit only
        // by the event name.
        EventDispatcher.Instance.Dispatch(onPopupPasswordInputCancel, 0f);
        animatedPopupManager.Hide();
    }

    private CanvasGroup canvasGroup;


    public void Show()
    {
        gameObject.SetActive(true);
        FadeIn();
        textInput.SetText("", true);

        StartCoroutine(SelectInputField());
    }

    void OnEnable()
    {
        FadeIn();
        textInput.SetText("", true);
        textInput.text = "";
        inputField.text = "";
    }

    private void Awake()
    {
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (null != canvasGroup)
        {
            // Alpha starts at zero so the first FadeIn tweens up from invisible.
            canvasGroup.alpha = 0.0f;
        }
    }
    private void Start()
    {
        
    }

    private void OnDestroy()
    {
        if (null != canvasGroup)
        {
            // Kills running fade tweens so none act on the destroyed object.
            canvasGroup.DOKill();
        }
    }

    void FadeIn()
    {
        if (null != canvasGroup)
        {
            canvasGroup.DOFade(1.0f, fadeInTime);
        }
    }

    public void DisappearAnimation()
    {
        if (null != canvasGroup)
        {
            canvasGroup.DOFade(0f, fadeOutTime);
        }
    }

    IEnumerator SelectInputField()
    {
        inputField.Select();
        // Waits 0.5 s, the same as fadeInTime, so the field becomes active once the fade-in has
        // finished.
        yield return new WaitForSeconds(fadeOutTime);
        inputField.ActivateInputField();
    }

}
