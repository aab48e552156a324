/*
 * Shows a Unity popup, takes typed text from a TextMeshPro input field and reports it through
 * EventDispatcher. Each open method stores the caller's int in flag, activates the object, fades
 * the CanvasGroup with DOTween, resets the shown text and starts a coroutine that focuses the
 * field. On submit, inputField.wasCanceled picks the path. A normal edit deactivates the field,
 * dispatches the text under an event name and hides the popup through animatedPopupManager. A
 * canceled edit calls a close method that dispatches a float instead of the text.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupProfileMessageInput : MonoBehaviour
{
	/// <summary>
	/// OnEndEdit dispatches the entered text under this exact string, so listeners must subscribe
	/// to the same constant.
	/// </summary>
	public const string onPopupProfileMessageInputEndEdit = "OnPopupProfileMessageInputEndEdit";

	/// <summary>
	/// OnCloseClick dispatches this event with 0f, both on a close click and when OnEndEdit sees a
	/// canceled edit.
	/// </summary>
	public const string onPopupProfileMessageInputCancel = "OnPopupProfileMessageInputCancel";

	/// <summary>
	/// Matches the 0.5 second duration that FadeIn passes to DOFade and that the focus coroutines
	/// wait for.
	/// </summary>
	public const float fadeInTime = 0.5f;

	public const float fadeOutTime = 0.5f;

	/// <summary>
	/// Submit methods read the dispatched value from this text component rather than from
	/// inputField.text.
	/// </summary>
	public TextMeshProUGUI textInput;

	public TMP_InputField inputField;

	public AnimatedPopupManager animatedPopupManager;

	/// <summary>
	/// Found in Awake and may be null if the GameObject has no CanvasGroup, which is why every fade
	/// checks it first.
	/// </summary>
	private CanvasGroup canvasGroup;

	/// <summary>
	/// Set only by the open methods and returned unchanged by every getter.
	/// </summary>
	private int flag;

	public void FadeOutCanvas()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(856f, 1146f);
		}
	}

	/// <summary>
	/// If the object was inactive, SetActive(true) also runs OnEnable, which already fades in and
	/// clears the text. The coroutine activates the field at once, without waiting for the fade.
	/// </summary>
	public void OpenPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeIn();
		textInput.SetText("", false);
		((MonoBehaviour)this).StartCoroutine(ActivateInputNow());
	}

	public void OpenPopupWithZero(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeCanvasVariantC();
		textInput.SetText("0", false);
		((MonoBehaviour)this).StartCoroutine(ActivateInputNowC());
	}

	/// <summary>
	/// Deactivates the field first so it stops taking keystrokes, then tells listeners of the
	/// cancel, then hides the popup.
	/// </summary>
	public void OnCloseClick()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.Dispatch(onPopupProfileMessageInputCancel, 0f);
		animatedPopupManager.Hide();
	}

	private void FadeCanvasVariantA()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(79f, 1659f);
		}
	}

	/// <summary>
	/// Kills tweens that target the CanvasGroup so a running fade does not keep driving a destroyed
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		if (null != canvasGroup)
		{
			((Component)canvasGroup).DOKill();
		}
	}

	private void Awake()
	{
		canvasGroup = ((Component)this).gameObject.GetComponent<CanvasGroup>();
		if (null != canvasGroup)
		{
			// Starting at alpha 0 keeps the popup invisible until a fade runs. Awake runs before
			// the first OnEnable, so that fade starts from 0.
			canvasGroup.alpha = 0f;
		}
	}

	/// <summary>
	/// Select marks the field right away, but keyboard activation waits the same 0.5 seconds as the
	/// fade-in.
	/// </summary>
	private IEnumerator FocusInputAfterDelayB()
	{
		((Selectable)inputField).Select();
		yield return new WaitForSeconds(0.5f);
		inputField.ActivateInputField();
	}

	/// <summary>
	/// Fades the popup out over 0.5 seconds but leaves the GameObject active at alpha 0.
	/// </summary>
	public void DisappearAnimation()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(0f, 0.5f);
		}
	}

	private void FadeIn()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(1f, 0.5f);
		}
	}

	/// <summary>
	/// This getter and the other ReadFlag getters and GetFlag all return the same stored flag.
	/// </summary>
	public int ReadFlagOne()
	{
		return flag;
	}

	public void FadeCanvasOutLate()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(1644f, 1035f);
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Works like OpenPopup, but the field is activated only after the 0.5 second wait in
	/// FocusInputAfterDelay.
	/// </summary>
	public void Show(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeIn();
		textInput.SetText("");
		((MonoBehaviour)this).StartCoroutine(FocusInputAfterDelay());
	}

	/// <summary>
	/// Passes true so the field's selection is cleared along with the deactivation.
	/// </summary>
	public void RejectAndHide()
	{
		inputField.DeactivateInputField(true);
		EventDispatcher.Instance.Dispatch("no", 1029f);
		animatedPopupManager.Hide();
	}

	public void FadeCanvasOutMid()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(948f, 1143f);
		}
	}

	public void CloseWithEmptyResult()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.Dispatch("", 623f);
		animatedPopupManager.Hide();
	}

	public int ReadFlagTwo()
	{
		return flag;
	}

	public int ReadFlagThree()
	{
		return flag;
	}

	public void ShowLoadedBundleMessage(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeIn();
		textInput.SetText("Loaded asset bundle:");
		((MonoBehaviour)this).StartCoroutine(ActivateInputNow());
	}

	public int ReadFlagFour()
	{
		return flag;
	}

	public int GetFlag()
	{
		return flag;
	}

	/// <summary>
	/// Sends its float payload through TriggerOrQueueD rather than Dispatch, then hides the popup.
	/// </summary>
	public void CloseEnergyHint()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.TriggerOrQueueD("energyhintbody", 712f);
		animatedPopupManager.Hide();
	}

	public void CloseWithA()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.TriggerOrQueueD("A", 577f);
		animatedPopupManager.Hide();
	}

	private void FadeCanvasVariantB()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(489f, 1093f);
		}
	}

	private IEnumerator FocusInputAfterDelay()
	{
		((Selectable)inputField).Select();
		yield return new WaitForSeconds(0.5f);
		inputField.ActivateInputField();
	}

	/// <summary>
	/// wasCanceled is true when the edit ended with a cancel. For example, if the player types "Hi"
	/// and confirms, listeners get onPopupProfileMessageInputEndEdit with "Hi" and the popup hides.
	/// On a cancel, no text is sent and OnCloseClick reports the cancel.
	/// </summary>
	public void OnEndEdit()
	{
		if (!inputField.wasCanceled)
		{
			inputField.DeactivateInputField();
			EventDispatcher.Instance.Dispatch(onPopupProfileMessageInputEndEdit, textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			OnCloseClick();
		}
	}

	/// <summary>
	/// Has the same branch shape as OnEndEdit, but hides through Hide and sends a canceled
	/// edit to RejectAndHide.
	/// </summary>
	public void SubmitOk()
	{
		if (!inputField.wasCanceled)
		{
			inputField.DeactivateInputField();
			EventDispatcher.Instance.Dispatch("ok", textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			RejectAndHide();
		}
	}

	private void FadeCanvasVariantC()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(547f, 1698f);
		}
	}

	public void OpenDrPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeCanvasVariantA();
		textInput.SetText("dr", false);
		((MonoBehaviour)this).StartCoroutine(ActivateInputNowB());
	}

	public void CloseBsec()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.TriggerOrQueueD("bsec", 394f);
		animatedPopupManager.Hide();
	}

	public int ReadFlagFive()
	{
		return flag;
	}

	public void FadeCanvasOutMidB()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(1293f, 1187f);
		}
	}

	/// <summary>
	/// Sends the text through QueueStringEventC instead of Dispatch, and falls back to OnCloseClick
	/// on a cancel.
	/// </summary>
	public void SubmitMpi()
	{
		if (!inputField.wasCanceled)
		{
			inputField.DeactivateInputField();
			EventDispatcher.Instance.QueueStringEventC("mpi", textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			OnCloseClick();
		}
	}

	public void FadeCanvasOutBrief()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(1612f, 539f);
		}
	}

	public int ReadFlagSix()
	{
		return flag;
	}

	public void ConfirmOkClose()
	{
		inputField.DeactivateInputField();
		EventDispatcher.Instance.TriggerOrQueueD("ok", 76f);
		animatedPopupManager.Hide();
	}

	public int ReadFlagSeven()
	{
		return flag;
	}

	/// <summary>
	/// On a cancel it falls back to CloseBsec rather than OnCloseClick.
	/// </summary>
	public void SubmitAssetStory()
	{
		if (!inputField.wasCanceled)
		{
			inputField.DeactivateInputField(true);
			EventDispatcher.Instance.Dispatch("AssetStoryNpcOffsetsHub.Populate() - ", textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			CloseBsec();
		}
	}

	/// <summary>
	/// Runs every time the GameObject becomes active, so the fade and clearing also happen when
	/// something other than an open method activates the popup.
	/// </summary>
	private void OnEnable()
	{
		FadeIn();
		textInput.SetText("");
		textInput.text = "";
		inputField.text = "";
	}

	public void RejectSd()
	{
		inputField.DeactivateInputField(true);
		EventDispatcher.Instance.Dispatch("SD", 884f);
		animatedPopupManager.Hide();
	}

	public void OpenFriendsPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeIn();
		textInput.SetText("OnFriendsPopupSendMessageClick", false);
		((MonoBehaviour)this).StartCoroutine(ActivateInputNowB());
	}

	/// <summary>
	/// On a cancel it falls back to CloseWithA.
	/// </summary>
	public void SubmitWelcomeMore()
	{
		if (!inputField.wasCanceled)
		{
			inputField.DeactivateInputField();
			EventDispatcher.Instance.Dispatch("OnPopupUpdateWelcomeWhatsMoreClick", textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			CloseWithA();
		}
	}

	/// <summary>
	/// Has nothing before its first yield, so the activation runs inside the StartCoroutine call
	/// itself.
	/// </summary>
	private IEnumerator ActivateInputNow()
	{
		inputField.ActivateInputField();
		yield break;
	}

	public void FadeCanvasOutDeep()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(1942f, 1164f);
		}
	}

	/// <summary>
	/// Pre-fills "YYY" and uses the delayed focus from FocusInputAfterDelayB.
	/// </summary>
	public void OpenYyyPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeCanvasVariantB();
		textInput.SetText("YYY", false);
		((MonoBehaviour)this).StartCoroutine(FocusInputAfterDelayB());
	}

	public int ReadFlagEight()
	{
		return flag;
	}

	public void FadeCanvasOutSlow()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(537f, 1955f);
		}
	}

	/// <summary>
	/// Queues the text through QueueStringEventD, and falls back to ConfirmOkClose on a cancel.
	/// </summary>
	public void SubmitReplaceNotFound()
	{
		if (!inputField.wasCanceled)
		{
			inputField.DeactivateInputField(true);
			EventDispatcher.Instance.QueueStringEventD(" not found, replacing with ", textInput.text);
			animatedPopupManager.Hide();
		}
		else
		{
			ConfirmOkClose();
		}
	}

	public void FadeCanvasOutQuick()
	{
		if (null != canvasGroup)
		{
			canvasGroup.DOFade(115f, 1487f);
		}
	}

	public void OpenZeroPointPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeIn();
		textInput.SetText("0.000", false);
		((MonoBehaviour)this).StartCoroutine(ActivateInputNowB());
	}

	private IEnumerator ActivateInputNowB()
	{
		inputField.ActivateInputField();
		yield break;
	}

	public void OpenInvalidHierarchyPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeCanvasVariantB();
		textInput.SetText("PlayerCharacterManager.UpdateComponentLink() - invalid custom hierarchy for ");
		((MonoBehaviour)this).StartCoroutine(FocusInputAfterDelayB());
	}

	public void OpenNotFoundPopup(int value)
	{
		flag = value;
		((Component)this).gameObject.SetActive(true);
		FadeCanvasVariantC();
		textInput.SetText("_not_found");
		((MonoBehaviour)this).StartCoroutine(FocusInputAfterDelayB());
	}

	private IEnumerator ActivateInputNowC()
	{
		inputField.ActivateInputField();
		yield break;
	}

	public void RejectNewline()
	{
		inputField.DeactivateInputField(true);
		EventDispatcher.Instance.TriggerOrQueueD("\n", 75f);
		animatedPopupManager.Hide();
	}
}
