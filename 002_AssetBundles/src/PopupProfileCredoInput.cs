/*
 * Fades a CanvasGroup-based input popup in, clears its text, then selects the field and activates
 * it once the fade time has passed. Ending an edit dispatches the typed text through
 * EventDispatcher, while a canceled edit or a close click dispatches the cancel event with 0. Both
 * paths then hide through animatedPopupManager.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class PopupProfileCredoInput : MonoBehaviour
{
	public const string onPopupProfileCredoInputEndEdit = "OnPopupProfileCredoInputEndEdit";
	public const string onPopupProfileCredoInputCancel = "OnPopupProfileCredoInputCancel";
	public const float fadeInTime = 0.5f;
	public const float fadeOutTime = 0.5f;
	public TextMeshProUGUI textInput;
	public TMP_InputField inputField;
	public AnimatedPopupManager animatedPopupManager;
	private CanvasGroup canvasGroup;

	void Awake()
	{
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if(null != canvasGroup)
		{
			// Starting at alpha 0 makes the first fade-in begin from transparent; without a
			// CanvasGroup every fade is skipped.
			canvasGroup.alpha = 0.0f;
		}
	}

	// Start is called before the first frame update
	void Start()
	{
	}

	void OnEnable()
	{
		AppearInputFieldAnimation();
		textInput.SetText("", true);
		textInput.text = "";
		inputField.text = "";
	}

	void OnDestroy()
	{
		if(null != canvasGroup)
		{
			// Stops any running fade so no tween keeps driving this group after destruction.
			canvasGroup.DOKill();
		}
	}

	public void OnCloseClick()
	{
		inputField.DeactivateInputField(false);
		EventDispatcher.Instance.Dispatch(onPopupProfileCredoInputCancel, 0.0f);
		animatedPopupManager.Hide();
	}

	public void OnEndEdit()
	{
		// When editing was aborted, no text is sent and the cancel path runs instead.
		if(!inputField.wasCanceled)
		{
			inputField.DeactivateInputField(false);
			EventDispatcher.Instance.Dispatch(onPopupProfileCredoInputEndEdit, textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			OnCloseClick();
		}
	}

	public void Show()
	{
		// If the object was inactive, this triggers OnEnable, which already starts the same fade
		// and clear.
		gameObject.SetActive(true);
		AppearInputFieldAnimation();
		textInput.SetText("", true);
		StartCoroutine(MoveInputCaretToBeginming());
	}

	private IEnumerator MoveInputCaretToBeginming()
	{
		inputField.Select();

		// Waits as long as the fade-in, so the caret is activated only once the popup is fully
		// visible.
		yield return new WaitForSeconds(PopupProfileCredoInput.fadeInTime);

		inputField.ActivateInputField();
	}

	private void AppearInputFieldAnimation()
	{
		if(null != canvasGroup)
		{
			canvasGroup.DOFade(1.0f, PopupProfileCredoInput.fadeInTime);
		}
	}

	public void DisappearAnimation()
	{
		if(null != canvasGroup)
		{
			canvasGroup.DOFade(0.0f, PopupProfileCredoInput.fadeOutTime);
		}
	}
}
