/*
 * Shows a text-entry popup by fading its CanvasGroup in, clearing the text, and activating the
 * input field once the fade time has passed. Confirming sends the field's text through the
 * EventDispatcher under the end-edit key. Cancelling or closing sends the cancel key with 0f. Both
 * paths then hide the popup through animatedPopupManager. Show(header) runs Show first, so the
 * header fills the field after it has been cleared.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupAvatarCollectionsInput : MonoBehaviour
{
    /// <summary>
    /// Listeners receive the field's string with the end-edit key and 0f with the cancel key.
    /// </summary>
    public const string onPopupAvatarCollectionsInputEndEdit = "OnPopupAvatarCollectionsInputEndEdit";
    public const string onPopupAvatarCollectionsInputCancel = "OnPopupAvatarCollectionsInputCancel";

    /// <summary>
    /// This also sets how long the coroutine waits before activating the field.
    /// </summary>
    public const float fadeInTime = 0.5f;
    public const float fadeOutTime = 0.5f;

    public TextMeshProUGUI textInput;
    public TMP_InputField inputField;
    public AnimatedPopupManager animatedPopupManager;
    
    private CanvasGroup canvasGroup;
    
    public static int extraData = -1;
    
    public void OnCloseClick()
    {
        inputField.DeactivateInputField();
        EventDispatcher.Instance.Dispatch(onPopupAvatarCollectionsInputCancel, 0f);
        animatedPopupManager.Hide();
    }
    
    public void OnEndEdit()
    {
        // A cancelled edit still ends editing, so it goes to the cancel path instead of sending
        // text.
        if (!inputField.wasCanceled)
        {
            inputField.DeactivateInputField();
            EventDispatcher.Instance.Dispatch(onPopupAvatarCollectionsInputEndEdit, inputField.text);
            animatedPopupManager.Hide();
        }
        else
        {
            OnCloseClick();
        }
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
        
        FadeShow();
        
        textInput.SetText("", true);
        
        inputField.text = "";

        StartCoroutine(FadeInAndSelectCoroutine());
    }
    
    public void Show(string header)
    {
        Show();
        
        // A null header leaves the field empty, as Show cleared it.
        if (header != null)
        {
            inputField.text = header;
        }
    }
    
    /// <summary>
    /// Typing only becomes active once the fade has had time to make the popup visible.
    /// </summary>
    private IEnumerator<YieldInstruction> FadeInAndSelectCoroutine()
    {
        // Select input field
        inputField.Select();
        
        // Wait for the fade-in to finish
        yield return new WaitForSeconds(fadeInTime);
        
        // Activate input field
        inputField.ActivateInputField();
    }

    private void FadeShow()
    {
        if (canvasGroup != null)
        {
            // Play animation to end state
            canvasGroup.DOFade(1.0f, fadeInTime);
        }
    }
    
    public void DisappearAnimation()
    {
        if (canvasGroup != null)
        {
            // Play animation to end state
            canvasGroup.DOFade(0.0f, 0.5f);
        }
    }
    
    private void Start()
    {
        
    }

    private void OnEnable()
    {
        FadeShow();
        textInput.SetText("", true);
        textInput.text = "";
    }
    
    private void Awake()
    {
        // Reference the canvas group
        canvasGroup = gameObject.GetComponent<CanvasGroup>();
        
        // Make this canvas not visible
        if (canvasGroup != null)
        {
            // Starting at alpha 0 makes the first fade run from invisible; without a CanvasGroup
            // the popup appears with no fade.
            canvasGroup.alpha = 0;
        }
    }

    private void OnDestroy()
    {
        // Avoid DOTween errors
        if (canvasGroup != null)
        {
            // Stops running fades so they do not touch the destroyed group.
            canvasGroup.DOKill(false);
        }
    }
}
