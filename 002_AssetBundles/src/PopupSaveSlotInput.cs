/*
 * Shows a name-entry popup by fading its CanvasGroup in, clearing the text and then focusing the
 * input field. Ending the edit dispatches the typed text, while cancelling or closing dispatches
 * the cancel event, and both paths then ask animatedPopupManager to hide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro; 
using DG.Tweening;

public class PopupSaveSlotInput : MonoBehaviour
{    
    #region Constants    
    public const string onPopupSaveSlotInputEndEdit	= "OnPopupSaveSlotInputEndEdit";
    public const string onPopupSaveSlotInputCancel	= "OnPopupSaveSlotInputCancel";
	public const float fadeInTime = 0.5f;
	public const float fadeOutTime = 0.5f;
	#endregion
	
	#region Static variables	
	public static int	extraData = -1;
	#endregion

	#region Script exposed variables
	public TextMeshProUGUI			textInput			= null;
    public TMP_InputField			inputField			= null;
	public AnimatedPopupManager		animatedPopupManager = null;
	#endregion

	#region Private variables
	private CanvasGroup				canvasGroup			= null;
	#endregion
	
	#region Unity Functions
	private void Awake() 
	{
		// Alpha starts at zero so the first fade-in begins from invisible.
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if (null != canvasGroup)
		{
			canvasGroup.alpha = 0;
		}
	}

	private void Start()
	{
		// Dummy
	}

	private void OnEnable()
	{
		FadeIn();
		textInput.SetText("", true);
		textInput.text = "";
	}

	private void OnDestroy()
	{
		if (null != canvasGroup)
		{
			// Stops tweens on the group without completing them, so no fade keeps running against
			// a destroyed object.
			canvasGroup.DOKill(false);
		}
	}

	private IEnumerator MoveToInputControlCo() 
	{
		// @fix Need to show 1st char after fade-in

		inputField.Select();

		// Waits for the fade-in to finish before activating, so typing starts once the popup is
		// visible.
		yield return new WaitForSeconds(fadeInTime);

		inputField.ActivateInputField();
	}
	#endregion

	#region Public Functions
	public void Show()
	{
		gameObject.SetActive(true);
		FadeIn();
		textInput.SetText("", true);
		StartCoroutine(MoveToInputControlCo());
	}

	public void DisappearAnimation()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(0f, fadeOutTime);
		}
	}
	#endregion
	
	#region UI Events
	public void OnEndEdit()
    {
        // A cancelled edit takes the same path as the close button.
        if (false == inputField.wasCanceled)
        {
			inputField.DeactivateInputField();

			// Sends the text shown in textInput, not inputField.text.
			EventDispatcher.Instance.Dispatch(onPopupSaveSlotInputEndEdit, textInput.text);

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

		// The cancel event carries 0f as its payload.
		EventDispatcher.Instance.Dispatch(onPopupSaveSlotInputCancel, 0f);

		animatedPopupManager.Hide();
    }
	#endregion

	#region Events
    #endregion

	#region Private Functions
	private void FadeIn()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(1f, fadeInTime);
		}
	}
	#endregion
}
