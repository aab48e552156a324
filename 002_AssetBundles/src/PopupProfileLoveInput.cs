/*
 * Awake hides the group at zero alpha, and OnEnable and Show fade it in while clearing the text.
 * Show also starts a coroutine that focuses the input field. OnEndEdit sends a cancelled edit to
 * OnCloseClick and any other edit to the confirm event. Both paths release the field and hand
 * hiding to animatedPopupManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using DG.Tweening;

public class PopupProfileLoveInput : MonoBehaviour
{
	public const string onPopupProfileLoveInputEndEdit = "OnPopupProfileLoveInputEndEdit";
	public const string onPopupProfileLoveInputCancel = "OnPopupProfileLoveInputCancel";
	
	public const float fadeInTime = 0.5f;
	public const float fadeOutTime = 0.5f;
	
	public TextMeshProUGUI textInput;
	public TMP_InputField inputField;
	public AnimatedPopupManager animatedPopupManager;
	
	CanvasGroup canvasGroup;

	void Awake()
	{
		// Starting at zero alpha gives the first fade something to rise from; with no CanvasGroup
		// every fade is skipped.
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if (null != canvasGroup)
		{
			canvasGroup.alpha = 0.0f;
		}
	}
	
	void OnEnable()
	{
		AppearAnimation();
		textInput.SetText("");
		textInput.text = "";
		inputField.text = "";
	}
	
	void OnDestroy()
	{
		if (null != canvasGroup)
		{
			// Stops any running fade so that it does not keep driving this object after it is
			// destroyed.
			canvasGroup.DOKill();
		}
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
		AppearAnimation();
		
		textInput.SetText("");
		StartCoroutine(ActivateInputField());
	}
	
	public void OnCloseClick()
	{
		inputField.DeactivateInputField();
		// The cancel event carries 0 as its payload.
		EventDispatcher.Instance.Dispatch(onPopupProfileLoveInputCancel, 0.0f);
		animatedPopupManager.Hide();
	}
	
	public void OnEndEdit()
	{
		// A cancelled edit, such as one ended with Escape, takes the close path.
		if (inputField.wasCanceled)
		{
			OnCloseClick();
		}
		else
		{
			inputField.DeactivateInputField();
			EventDispatcher.Instance.Dispatch(onPopupProfileLoveInputEndEdit, textInput.text);
			animatedPopupManager.Hide();
		}
	}
	
	void AppearAnimation()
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
			canvasGroup.DOFade(0.0f, fadeOutTime);
		}
	}
	
	/// <summary>
	/// The field is selected at once but only activated half a second later, the same length as
	/// fadeInTime.
	/// </summary>
	IEnumerator ActivateInputField()
	{
		inputField.Select();
		yield return new WaitForSeconds(0.5f);
		inputField.ActivateInputField();
	}
}
