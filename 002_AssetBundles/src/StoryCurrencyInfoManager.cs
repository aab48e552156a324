/*
 * Shows a balance read from Account.Instance2.BestScore in a TextMeshPro label and keeps a stage
 * string that every click or scroll call sends through EventDispatcher. The stage string and the
 * label are both set by Initialize or one of the SetStoryIdAnd methods, so one of these must run
 * before any dispatch, or the initial value is sent. While the component is enabled, it listens
 * for purchase, premium-choice and app-focus events and re-reads the balance on each. A premium
 * choice can also show a falling-currency image, then start a delayed canvas-group animation on
 * the same GameObject.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoryCurrencyInfoManager : MonoBehaviour
{
	/// <summary>
	/// Sent as the event name by OnStoryCurrencyInfoClick and every ScrollStoryTo method; it is
	/// replaced on each Initialize or SetStoryIdAnd call.
	/// </summary>
	private string _mStage = "";

	public TextMeshProUGUI premiumAmountText;

	public Image currencyHardFallingImage;

	/// <summary>
	/// Looked up once in Awake; it stays null if the GameObject has no such component, which
	/// FadeInRoutine checks.
	/// </summary>
	private AnimationCanvasGroupAlpha animationWingCanvasGroupAlpha;

	public void Initialize(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), true);
		_mStage = stageString;
	}

	public void OnStoryCurrencyInfoClick()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 0f);
	}

	/// <summary>
	/// All SetStoryIdAnd methods run the same two steps and differ only in the bool passed to
	/// SetText: true for Bright, Show, Update and Play, false for the rest. None of them fades,
	/// hides or clears anything else.
	/// </summary>
	public void SetStoryIdAndRefreshBright(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), true);
		_mStage = stageString;
	}

	public void SetStoryIdAndRefreshDim(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), false);
		_mStage = stageString;
	}

	public void SetStoryIdAndFade(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), false);
		_mStage = stageString;
	}

	public void SetStoryIdAndHide(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), false);
		_mStage = stageString;
	}

	public void SetStoryIdAndClear(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), false);
		_mStage = stageString;
	}

	public void SetStoryIdAndReset(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), false);
		_mStage = stageString;
	}

	public void SetStoryIdAndShow(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), true);
		_mStage = stageString;
	}

	public void SetStoryIdAndUpdate(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), true);
		_mStage = stageString;
	}

	public void SetStoryIdAndPlay(string stageString)
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), true);
		_mStage = stageString;
	}

	/// <summary>
	/// Each ScrollStoryTo method sends the current stage with a fixed float. Some use Dispatch and
	/// others use TriggerOrQueueD, so keep the call as it is when editing one.
	/// </summary>
	public void ScrollStoryTo1643()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 1643f);
	}

	private void Awake()
	{
		animationWingCanvasGroupAlpha = base.gameObject.GetComponent<AnimationCanvasGroupAlpha>();
	}

	public void ScrollStoryTo1689()
	{
		EventDispatcher.Instance.TriggerOrQueueD(_mStage, 1689f);
	}

	/// <summary>
	/// Subscribing here and unsubscribing the same four event names in OnDisable limits refreshes
	/// to the time the panel is enabled.
	/// </summary>
	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe("OnPurchasingViewLeave", new UnityAction(UpdateCurrencyText));
		EventDispatcher.Instance.Subscribe("OnPremiumChoiceExecutedHardBased", new UnityAction(OnPremiumChoiceExecuted));
		EventDispatcher.Instance.Subscribe("OnApplicationFocusNeedToUpdateCurrency", new UnityAction(OnApplicationFocusUpdate));
		EventDispatcher.Instance.Subscribe("OnLoungePremiumChoiceExecutedHardBased", new UnityAction(OnLoungePremiumChoiceExecuted));
	}

	private void OnApplicationFocusUpdate()
	{
		UpdateCurrencyText();
	}

	private void OnLoungePremiumChoiceExecuted()
	{
		UpdateCurrencyText();
	}

	private void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC("OnPurchasingViewLeave", new UnityAction(UpdateCurrencyText));
		EventDispatcher.Instance.UnsubscribeC("OnPremiumChoiceExecutedHardBased", new UnityAction(OnPremiumChoiceExecuted));
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusNeedToUpdateCurrency", new UnityAction(OnApplicationFocusUpdate));
		EventDispatcher.Instance.UnsubscribeC("OnLoungePremiumChoiceExecutedHardBased", new UnityAction(OnLoungePremiumChoiceExecuted));
	}

	public void ScrollStoryTo1972()
	{
		EventDispatcher.Instance.TriggerOrQueueD(_mStage, 1972f);
	}

	public void ScrollStoryTo710()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 710f);
	}

	public void ScrollStoryTo1618()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 1618f);
	}

	public void ScrollStoryTo1558()
	{
		EventDispatcher.Instance.TriggerOrQueueD(_mStage, 1558f);
	}

	public void ScrollStoryTo1342()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 1342f);
	}

	public void ScrollStoryTo1187()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 1187f);
	}

	public void ScrollStoryTo454()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 454f);
	}

	public void ScrollStoryTo200()
	{
		EventDispatcher.Instance.TriggerOrQueueD(_mStage, 200f);
	}

	public void ScrollStoryTo1221()
	{
		EventDispatcher.Instance.TriggerOrQueueD(_mStage, 1221f);
	}

	public void ScrollStoryTo1552()
	{
		EventDispatcher.Instance.Dispatch(_mStage, 1552f);
	}

	/// <summary>
	/// Waits half a second before playing the animation in reverse without deactivating the object
	/// afterwards.
	/// </summary>
	private IEnumerator FadeInRoutine()
	{
		yield return new WaitForSeconds(0.5f);
		if (null != animationWingCanvasGroupAlpha)
		{
			animationWingCanvasGroupAlpha.SetDirection(isReverse: true);
			animationWingCanvasGroupAlpha.PlayAnimation(isDeactivateAfter: false);
		}
	}

	private void OnPremiumChoiceExecuted()
	{
		UpdateCurrencyText();
		// The falling image is turned on only when the hard-currency difference is nonzero, but
		// the fade routine starts either way.
		if (Account.Instance2.GetScoreDifference(CurrencyType2.hardCurrency) != 0)
		{
			currencyHardFallingImage.gameObject.SetActive(value: true);
		}
		StartCoroutine(FadeInRoutine());
	}

	/// <summary>
	/// Every refresh path ends here and always passes true to SetText.
	/// </summary>
	private void UpdateCurrencyText()
	{
		premiumAmountText.SetText(Account.Instance2.BestScore.ToString(), true);
	}

	public void ScrollStoryTo857()
	{
		EventDispatcher.Instance.TriggerOrQueueD(_mStage, 857f);
	}
}
