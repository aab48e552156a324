/*
 * Drives the name-entry pop-up: Awake hides it through the CanvasGroup alpha, Show and OnEnable
 * clear the fields and fade it in, and a coroutine focuses the field after the fade. A submitted
 * edit dispatches the typed text through EventDispatcher; a canceled edit or the close button
 * dispatches the cancel event with 0f instead. Both paths then ask AnimatedPopupManager to hide
 * it.
 */
using System.Collections;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class PopupProfileSaveCutsceneInput : MonoBehaviour
{

	public const string onPopupProfileSaveCutsceneInputEndEdit = "OnPopupProfileSaveCutsceneInputEndEdit";
	public const string onPopupProfileSaveCutsceneInputCancel = "OnPopupProfileSaveCutsceneInputCancel";

	public TextMeshProUGUI textInput;
	public TMP_InputField inputField;
	public AnimatedPopupManager animatedPopupManager;

	public const float fadeInTime = 0.5f;
	public const float fadeOutTime = 0.5f;

	private CanvasGroup canvasGroup;

	private void Start ()
	{
	
	}

	public void DisappearAnimation ()
	{
		if(canvasGroup != null) canvasGroup.DOFade(0, fadeOutTime);
	}

	public void OnEndEdit ()
	{
		// wasCanceled is true when editing ended by cancelling rather than submitting, so that
		// case reports a cancel and never sends text.
		if(inputField.wasCanceled == false)
		{
			inputField.DeactivateInputField();
			EventDispatcher.Instance.Dispatch(onPopupProfileSaveCutsceneInputEndEdit, textInput.text);
			animatedPopupManager.Hide();
		}
		else OnCloseClick();
	}
	
	private void AppearAnimation ()
	{
		if(canvasGroup != null) canvasGroup.DOFade(1, fadeInTime);
	}
	
	public void Show ()
	{
		this.gameObject.SetActive(true);
		AppearAnimation();
		textInput.SetText("", true);
		inputField.text = "";
		StartCoroutine(FocusInputField());
	}

	private void OnDestroy ()
	{
		if(canvasGroup != null)
		{
			canvasGroup.DOKill();	
		}
	}

	public void OnCloseClick ()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.Dispatch(onPopupProfileSaveCutsceneInputCancel, 0f);
		animatedPopupManager.Hide();
	}

	private IEnumerator FocusInputField ()
	{
		inputField.Select();
		// Waits half a second, matching fadeInTime, before activating the caret.
		yield return new WaitForSeconds(0.5f);
		inputField.ActivateInputField();
	}
	
	private void Awake ()
	{
		canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
		if(canvasGroup != null) canvasGroup.alpha = 0;
	}

	private void OnEnable ()
	{
		AppearAnimation();
		textInput.SetText("", true);
		textInput.text = "";
		inputField.text = "";
	}
}
