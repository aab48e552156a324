/*
 * A popup for entering a nickname that fades its CanvasGroup in and focuses the input field. It
 * reports the result through EventDispatcher, sending the typed text when editing ends or a cancel
 * event when it is closed, and then hides itself through animatedPopupManager.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupProfileNicknameInput : MonoBehaviour
{
	public const string onPopupProfileNicknameInputEndEdit = "OnPopupProfileNicknameInputEndEdit";
	public const string onPopupProfileNicknameInputCancel = "OnPopupProfileNicknameInputCancel";
	public const float fadeInTime = 0.5f;
	public const float fadeOutTime = 0.5f;
	public TextMeshProUGUI textInput;
	public TMP_InputField inputField;
	public AnimatedPopupManager animatedPopupManager;
	private CanvasGroup canvasGroup;
	private void Awake ()
	{
		// Alpha starts at 0 so that the first fade-in begins from invisible, and the null checks
		// let the popup work without a CanvasGroup.
		canvasGroup = gameObject.GetComponent<CanvasGroup> ();
		if (null != canvasGroup) {
			canvasGroup.alpha = 0f;
		}
	}
	private void OnEnable ()
	{
		FadeIn ();
		textInput.SetText ("", true);
		textInput.text = "";
		inputField.text = "";
	}
	private void OnDestroy ()
	{
		if (null != canvasGroup) {
			// Kills running fades so that no tween keeps driving the destroyed group.
			canvasGroup.DOKill (false);
		}
	}
	public void Show ()
	{
		// Activating the object also runs OnEnable when it was inactive, so FadeIn starts twice
		// and the second DOFade takes over.
		gameObject.SetActive (true);
		FadeIn ();
		textInput.SetText ("", true);
		StartCoroutine (SelectInputRoutine ());
	}
	private void FadeIn ()
	{
		if (null != canvasGroup) {
			canvasGroup.DOFade (1f, 0.5f);
		}
	}
	private IEnumerator SelectInputRoutine ()
	{
		inputField.Select ();
		// Waits as long as the fade-in before activating the field.
		yield return new WaitForSeconds (0.5f);
		inputField.ActivateInputField ();
	}
	public void DisappearAnimation ()
	{
		if (null != canvasGroup) {
			canvasGroup.DOFade (0f, 0.5f);
		}
	}
	public void OnCloseClick ()
	{
		inputField.DeactivateInputField (false);
		EventDispatcher.Instance.Dispatch (onPopupProfileNicknameInputCancel, 0f);
		animatedPopupManager.Hide ();
	}
	public void OnEndEdit ()
	{
		// A cancelled edit takes the same path as the close button. Otherwise the label text is
		// sent, not inputField.text.
		if (false == inputField.wasCanceled) {
			inputField.DeactivateInputField (false);
			EventDispatcher.Instance.Dispatch (onPopupProfileNicknameInputEndEdit, textInput.text);
			animatedPopupManager.Hide ();
		} else {
			OnCloseClick ();
		}
	}
}
