/*
 * Runs one dialogue panel from setup to teardown. PreInitialize resolves the speaker and body
 * text. Initialize then sorts the choices, creates one button per visible choice with the matching
 * prefab, and starts the timer and the staggered fade-in. Update drives the timer display, the
 * warning sound and the timeout auto-pick. The OnChoiceNClick handlers and AutoChoiceRoutine
 * report the picked index to the step and dispatch OnStoryChoiceClick. The confirmation event
 * later releases the timer and writes a save record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogPlayerCharacterManager : MonoBehaviour
{
	public bool enableMaxCriticalAspectRatioOffsetOverride;

	/// <summary>
	/// Every created button, in the order it was laid out; the fade-in routine, the auto-pick
	/// animation and OnDestroy all walk this list.
	/// </summary>
	private List<GameObject> choiceButtons = new List<GameObject>();

	/// <summary>
	/// Shared by all instances; each button is shifted by this vector times
	/// DisplayTuning.HalfPowerCurveC().
	/// </summary>
	public static Vector2 maxCriticalAspectRatioOffset = new Vector2(-40f, 0f);

	/// <summary>
	/// ChoiceFadeInRoutine uses literals equal to these three values rather than the constants, so
	/// changing a constant does not change the routine's timing.
	/// </summary>
	public const float buttonFadeInTime = 0.35f;

	public const float buttonWaitInLine = 0.25f;

	public const float firstButtonWaitInLine = 0.3f;

	public int additionalDialogOffsetY;

	public Vector2 maxCriticalAspectRatioOffsetOverride = new Vector2(-60f, 0f);

	public float choicesScaleCoefficient = 1f;

	public int choiceOffset = -130;

	public bool isSmallFont;

	public bool choicesAreCompact;

	public bool choicesAreMidSized;

	public bool textTypeAnimation = true;

	public int maxTitleCharactersCount = 128;

	public GameObject choiceStandardPrefab;

	public GameObject choicePremiumPrefab;

	public GameObject choiceStat0Prefab;

	public GameObject choiceStat1Prefab;

	public GameObject choiceStat2Prefab;

	public GameObject choiceStat3Prefab;

	public GameObject choiceStat4Prefab;

	public GameObject choiceStat5Prefab;

	public GameObject choiceStat6Prefab;

	public GameObject choicesPivot;

	public TextMeshProUGUI textTitle;

	public TextMeshProUGUI textBody;

	public TextMeshProUGUI textBodyTypeAnimation;

	public GameObject timerParent;

	public TextMeshProUGUI textTimer;

	public Image imageTimerFillDefault;

	public Image imageTimerFillRed;

	public GameObject timerArrowPivot;

	public GameObject statPivot;

	public GameObject decorObject;

	public GameObject currencyPivot;

	public GameObject premiumInfoPrefab;

	public GameObject stat0InfoPrefab;

	public GameObject stat1InfoPrefab;

	public GameObject stat2InfoPrefab;

	public GameObject stat3InfoPrefab;

	public GameObject stat4InfoPrefab;

	public GameObject stat5InfoPrefab;

	public GameObject stat6InfoPrefab;

	public Sprite bubbleSprite;

	/// <summary>
	/// Mapped choice index of the first standard button; stays -1 when no
	/// standard button was built.
	/// </summary>
	private int firstStandardChoiceIndex = -1;

	private List<GameObject> premiumChoices = new List<GameObject>();

	private GameObject currencyInfo;

	private GameObject statInfo;

	/// <summary>
	/// Maps button position to choice index. It is filled by Initialize and is empty when the step
	/// has no choices.
	/// </summary>
	private List<int> choiceOrder = new List<int>();

	private CanvasGroup canvasGroup;

	private RectTransform rectTransform;

	/// <summary>
	/// Counted in frames by Update: a click sets it to 20, and further clicks are ignored until it
	/// falls back to 0.
	/// </summary>
	private int clickCooldown = -1;

	private string localizedTitle = "";

	private string localizedBody = "";

	private DecayingPoolItem choiceTimer;

	private DialogueStep step;

	private int localizedTextLength;

	private bool choiceMade;

	private StorySaveData saveData;

	/// <summary>
	/// Runs only once per account: it sets bucket 0, after which story flag 0 is checked elsewhere,
	/// and hides the tip on every premium button built by this panel.
	/// </summary>
	private void OnPremiumChoiceSuccess()
	{
		if (!Account.Instance2.IsStoryFlagSet(0))
		{
			Account.Instance2.AddToBucket(0);
			for (int i = 0; i < premiumChoices.Count; i++)
			{
				premiumChoices[i].GetComponent<ChoicePremiumManager>().HideTip();
			}
		}
	}

	/// <summary>
	/// Matches the tween length used by DisappearAnimation, so callers can wait for the panel to
	/// finish hiding.
	/// </summary>
	public static float GetDisappearAnimationLength()
	{
		return 0.25f * GameBalance.Instance.GetAsf0Scale();
	}

	public int GetLocalizedTextLength()
	{
		return localizedTextLength;
	}

	private void Awake()
	{
		// The panel starts fully transparent and stays so until AppearAnimation fades the canvas
		// group in; the timer appears only when Initialize creates one.
		timerParent.SetActive(value: false);
		rectTransform = base.gameObject.GetComponent<RectTransform>();
		canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;
		// With typing enabled the typed copy shows the body, so the static body text is hidden;
		// without typing the typed copy is switched off.
		if (textTypeAnimation)
		{
			textBody.alpha = 0f;
		}
		else
		{
			textBodyTypeAnimation.gameObject.SetActive(value: false);
		}
	}

	private void Update()
	{
		// Accumulates the time spent deciding, starting from the reset in Initialize, until a
		// click sets choiceMade.
		if (!choiceMade)
		{
			SceneStoryManager.choiceDecisionTime += Time.deltaTime;
		}
		if (clickCooldown >= 0)
		{
			clickCooldown--;
		}
		// Everything below only runs while a choice timer exists, that is, after Initialize saw
		// TimerSeconds > 0 and before the timer is released.
		if (!(choiceTimer != null))
		{
			return;
		}
		// Truncates the remaining time, so 4.9 seconds shows as 4. The ratio drives one arrow turn
		// of -360 degrees times the ratio, and both fills.
		int num = (int)choiceTimer.GetRemainingCopy();
		textTimer.SetText(num.ToString());
		timerArrowPivot.transform.localRotation = Quaternion.Euler(0f, 0f, choiceTimer.ComputeRatioNormalized() * -360f);
		imageTimerFillDefault.fillAmount = choiceTimer.ComputeRatioNormalized();
		imageTimerFillRed.fillAmount = choiceTimer.ComputeRatioNormalized();
		// The red-fill activeSelf check makes this fire once. A negative checkpoint means no
		// choice has been reached yet. It tries the generic sound, then the fallback-slot variant,
		// then the plain name.
		if (num < 5 && !imageTimerFillRed.gameObject.activeSelf && step.GetCheckpoint() < 0)
		{
			if (!AudioManager.SharedInstance.PlaySfx("sfxtimeoutwarning", false))
			{
				if (!AudioManager.SharedInstance.PlaySfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, false))
				{
					AudioManager.SharedInstance.PlaySfx("timeoutwarning", false);
				}
			}
			imageTimerFillRed.gameObject.SetActive(value: true);
		}
		// When the timer's pending flag is consumed before any choice, the auto-pick starts and UX
		// is frozen until the routine resumes it.
		if (choiceTimer.TryConsumePendingFlag() && step.GetCheckpoint() < 0)
		{
			StartCoroutine(AutoChoiceRoutine());
			CommonUserInterface.Instance.FreezeUX();
		}
	}

	/// <summary>
	/// Releases the pooled timer. It removes listeners and kills tweens before destroying each
	/// button, so no tween or callback outlives the panel.
	/// </summary>
	private void OnDestroy()
	{
		if (choiceTimer != null)
		{
			DecayingPoolItem.ReleaseInstance(choiceTimer);
		}
		choiceTimer = null;
		for (int i = 0; i < choiceButtons.Count; i++)
		{
			choiceButtons[i].GetComponent<Button>().onClick.RemoveAllListeners();
			choiceButtons[i].GetComponent<CanvasGroup>().DOKill();
			UnityEngine.Object.Destroy(choiceButtons[i]);
		}
		choiceButtons.Clear();
		premiumChoices.Clear();
		if (null != currencyInfo)
		{
			UnityEngine.Object.Destroy(currencyInfo);
		}
		if (null != statInfo)
		{
			UnityEngine.Object.Destroy(statInfo);
		}
		canvasGroup.DOKill();
		rectTransform.DOKill();
	}

	/// <summary>
	/// Throws when position is outside choiceOrder; Initialize only calls it with positions below
	/// step.Choices.Count.
	/// </summary>
	private int GetChoiceIndex(int position)
	{
		return choiceOrder[position];
	}

	/// <summary>
	/// Stops all three warning sound variants and fades the timer out. It plays the auto-choice
	/// animation on the first button, waits its length and resumes UX. Then it reports
	/// firstStandardChoiceIndex as the reached checkpoint.
	/// </summary>
	private IEnumerator AutoChoiceRoutine()
	{
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		timerParent.GetComponent<AnimationCanvasGroupAlpha>().SetDirection(true);
		timerParent.GetComponent<AnimationCanvasGroupAlpha>().PlayAnimation(false);
		choiceButtons[0].GetComponent<ChoiceStandardManager>().ShowAutoChoiceAnimation();
		yield return new WaitForSeconds(ChoiceStandardManager.autoChoiceAnimationTime);
		CommonUserInterface.Instance.ResumeUX();
		step.OnCheckpointReached(firstStandardChoiceIndex);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	private void OnEnable()
	{
		// The event names must match the dispatched strings exactly, spelling included, or the
		// handlers never run.
		EventDispatcher.Instance.Subscribe("OnStoryChoiceClickConfimed", OnChoiceClickConfirmed);
		EventDispatcher.Instance.Subscribe("OnBackendPremiumChoiceSuccess", OnPremiumChoiceSuccess);
	}

	private void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC("OnStoryChoiceClickConfimed", OnChoiceClickConfirmed);
		EventDispatcher.Instance.UnsubscribeC("OnBackendPremiumChoiceSuccess", OnPremiumChoiceSuccess);
	}

	/// <summary>
	/// All buttons start invisible. With typing on, an extra 0.3s wait comes first, scaled by Asf2.
	/// Each button then waits 0.25s, fades in over 0.35s and grows from 0.65 to
	/// choicesScaleCoefficient. Example with all scales at 1: three buttons start at 0.55s, 0.8s
	/// and 1.05s.
	/// </summary>
	private IEnumerator ChoiceFadeInRoutine()
	{
		for (int i = 0; i < choiceButtons.Count; i++)
		{
			choiceButtons[i].GetComponent<CanvasGroup>().alpha = 0f;
		}
		if (textTypeAnimation)
		{
			yield return new WaitForSeconds(0.3f * GameBalance.Instance.GetAsf2Scale());
		}
		for (int j = 0; j < choiceButtons.Count; j++)
		{
			yield return new WaitForSeconds(0.25f * GameBalance.Instance.GetAsf2Scale());
			choiceButtons[j].GetComponent<CanvasGroup>().DOFade(1f, 0.35f * GameBalance.Instance.GetAsf1Scale());
			RectTransform component = choiceButtons[j].GetComponent<RectTransform>();
			LayoutHelper.SetScale(component, 0.65f, 0.65f, 0.65f);
			component.DOScale(choicesScaleCoefficient, 0.35f * GameBalance.Instance.GetAsf1Scale()).SetEase(Ease.OutBack);
		}
	}

	private IEnumerator TypeAnimationRoutine()
	{
		// Typing starts 0.5s (times Asf1) after the appear call, which overlaps the 0.25s-delayed
		// panel fade.
		yield return new WaitForSeconds(0.5f * GameBalance.Instance.GetAsf1Scale());
		textBodyTypeAnimation.GetComponent<AnimationTextType>().PlayAnimation();
	}

	public void DisappearAnimation(AnimationPhase animationKind)
	{
		// Only the cached kind animates: a 0.25s fade to 0, shrink to half size, and a slide by
		// (-200, -40). Other kinds leave the panel as it is.
		if (animationKind == AnimationPhase.animationDisappearCached)
		{
			canvasGroup.DOFade(0f, 0.25f * GameBalance.Instance.GetAsf0Scale());
			rectTransform.DOScale(0.5f, 0.25f * GameBalance.Instance.GetAsf0Scale());
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(-200f, -40f), 0.25f * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.InQuad);
		}
	}

	public void AppearAnimation(AnimationPhase animationKind)
	{
		if (textTypeAnimation)
		{
			StartCoroutine(TypeAnimationRoutine());
		}
		// The panel is first moved by (-50, 25) and shrunk to 0.7. After a 0.25s delay it tweens
		// back to its original position and to the aspect-based scale, so it ends where the layout
		// put it.
		if (animationKind == AnimationPhase.animationAppear)
		{
			canvasGroup.DOFade(1f, 0.35f * GameBalance.Instance.GetAsf0Scale()).SetDelay(0.25f * GameBalance.Instance.GetAsf0Scale());
			rectTransform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
			rectTransform.DOScale(DisplayTuning.LerpAspectLevelE(), 0.25f * GameBalance.Instance.GetAsf0Scale()).SetDelay(0.25f * GameBalance.Instance.GetAsf0Scale());
			LayoutHelper.OffsetAnchoredPosition(rectTransform, -50, 25);
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(50f, -25f), 0.25f * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.InSine).SetDelay(0.25f * GameBalance.Instance.GetAsf0Scale());
		}
		else if (animationKind == AnimationPhase.animationAppearCached)
		{
			canvasGroup.DOFade(1f, 0.35f * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.OutQuad).SetDelay(0.25f * GameBalance.Instance.GetAsf0Scale());
			// The scale is set instantly and only when the aspect value is below 1. Otherwise the
			// current scale is kept, and the panel slides back from a (-60, -20) offset.
			if (DisplayTuning.LerpAspectLevelE() < 1f)
			{
				rectTransform.DOScale(DisplayTuning.LerpAspectLevelE(), 0f);
			}
			LayoutHelper.OffsetAnchoredPosition(rectTransform, -60, -20);
			rectTransform.DOAnchorPos(rectTransform.anchoredPosition + new Vector2(60f, 20f), 0.25f * GameBalance.Instance.GetAsf0Scale()).SetEase(Ease.OutQuad).SetDelay(0.25f * GameBalance.Instance.GetAsf0Scale());
		}
	}

	/// <summary>
	/// Like the other click handlers: ignored unless the step is blocking and the cooldown has run
	/// out. It stops the warnings and reports its fixed choice index.
	/// </summary>
	public void OnChoice2Click()
	{
		if (!step.IsBlocking() || clickCooldown > 0)
		{
			return;
		}
		choiceMade = true;
		clickCooldown = 20;
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		step.OnCheckpointReached(2);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	public void OnChoice4Click()
	{
		if (!step.IsBlocking() || clickCooldown > 0)
		{
			return;
		}
		choiceMade = true;
		clickCooldown = 20;
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		step.OnCheckpointReached(4);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	private bool InputDataIsValid()
	{
		// Only the step is checked; a null storySaveData passes here.
		if (step == null)
		{
			GameUtils.LogDebugIfOn("DialogPlayerCharacterManager.InputDataIsValid() - step is null.");
			return false;
		}
		return true;
	}

	public void OnChoice5Click()
	{
		if (!step.IsBlocking() || clickCooldown > 0)
		{
			return;
		}
		choiceMade = true;
		clickCooldown = 20;
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		step.OnCheckpointReached(5);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	public void OnChoice3Click()
	{
		if (!step.IsBlocking() || clickCooldown > 0)
		{
			return;
		}
		choiceMade = true;
		clickCooldown = 20;
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		step.OnCheckpointReached(3);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	/// <summary>
	/// Must follow PreInitialize, because it shows the localized text that PreInitialize stored.
	/// Returns true only when a currency info panel was created, meaning at least one premium
	/// choice was not yet bought.
	/// </summary>
	public bool Initialize(DialogueStep dialogueStep, StorySaveData storySaveData, SafeCounter[] statValues)
	{
		step = dialogueStep;
		saveData = storySaveData;
		if (!InputDataIsValid())
		{
			return false;
		}
		if (dialogueStep.UsesBubble && null != bubbleSprite)
		{
			Image image = base.gameObject.GetComponent<Image>();
			if (null != image)
			{
				image.sprite = bubbleSprite;
			}
		}
		// For non-dynamic characters, the save state is applied only when EnsureCostCount reports
		// a change. Any error is logged and the build carries on.
		if (step.Choices != null && step.Choices.Count > 0)
		{
			if (step.Character != null)
			{
				if (step.Character.Flags.Contains("dynamic"))
				{
					// Example: 4 premium costs and 3 choices trims 1 cost.
					if (step.Character.Costs.Count > step.Choices.Count)
					{
						step.Character.RemoveChoiceDataFromStart(step.Character.Costs.Count - step.Choices.Count);
					}
				}
				else
				{
					try
					{
						if (step.Character.HasAnyChoiceCountMismatch(step.Choices.Count))
						{
							step.Character.RemoveSuffixedRows(storySaveData.Body.GetRecordedVideoLayers());
						}
					}
					catch (Exception ex)
					{
						GameUtils.LogException3(ex);
					}
				}
			}
			if (step.Character != null)
			{
				// Any bulk-tier product keeps the authored order 0..n-1 and skips the
				// premium-first sort below.
				for (int i = 0; i < step.Character.ChoiceOptions.Count; i++)
				{
					if (step.Character.ChoiceOptions[i].AssignTier() == ProductTier.bulk)
					{
						for (int j = 0; j < step.Choices.Count; j++)
						{
							choiceOrder.Add(j);
						}
						break;
					}
				}
			}
			if (choiceOrder.Count == 0)
			{
				// Two passes: pass 0 takes choices with a premium cost above 0, and pass 1 takes
				// all the rest, stat ones included. Example: premium costs [0,5,0] give the order
				// [1,0,2].
				for (int k = 0; k < 2; k++)
				{
					for (int l = 0; l < step.Choices.Count; l++)
					{
						int num = 0;
						if (step.Character != null)
						{
							if (l < step.Character.Costs.Count && step.Character.Costs[l] > 0)
							{
								num = 1;
							}
							else if (l < step.Character.Stats.Count && step.Character.Stats[l] > 0)
							{
								num = 2;
							}
						}
						if ((k == 0 && num == 1) || (k > 0 && num != 1))
						{
							choiceOrder.Add(l);
						}
					}
				}
			}
		}
		// The title is cut off rather than wrapped, and the font may shrink as far as size 12.
		textTitle.overflowMode = TextOverflowModes.Truncate;
		textTitle.fontSizeMin = 12f;
		textTitle.SetText(localizedTitle);
		textBody.SetText(localizedBody);
		// Publishes the shown line as "title: body", for example "Anna: Hello".
		SceneStoryManager.localizedLine = localizedTitle + ": " + localizedBody;
		if (textTypeAnimation)
		{
			textBodyTypeAnimation.GetComponent<AnimationTextType>().Initialize(localizedBody);
		}
		// A timer is created only for a character with a positive TimerSeconds; Update then
		// handles it until it is released.
		if (step.Character != null && step.Character.TimerSeconds > 0)
		{
			choiceTimer = DecayingPoolItem.CreateValueEntry(step.Character.TimerSeconds, true);
			timerParent.SetActive(value: true);
		}
		// Counts visible buttons only, so hidden choices leave no gap in the vertical layout.
		int num2 = 0;
		if (null != decorObject)
		{
			decorObject.SetActive(value: false);
		}
		if (step.Choices != null && step.Choices.Count > 0)
		{
			if (null != decorObject)
			{
				decorObject.SetActive(value: true);
			}
			for (int m = 0; m < step.Choices.Count; m++)
			{
				// The hidden check and all data below go through GetChoiceIndex(m).
				if (step.Choices[GetChoiceIndex(m)].IsHidden)
				{
					continue;
				}
				GameObject gameObject = null;
				int num3 = 0;
				// Costs are checked only in undefined cost mode; in any other mode, or with no
				// character, every choice gets a standard button. Premium wins over stat when both
				// costs are positive.
				if (step.Character != null && step.Character.category == StoryStepChoiceMeta.AssetCategory.text)
				{
					if (GetChoiceIndex(m) < step.Character.Costs.Count && step.Character.Costs[GetChoiceIndex(m)] > 0)
					{
						num3 = 1;
					}
					else if (GetChoiceIndex(m) < step.Character.Stats.Count && step.Character.Stats[GetChoiceIndex(m)] > 0)
					{
						num3 = 2;
					}
				}
				if (num3 == 2)
				{
					switch (step.Character.StatTypes[GetChoiceIndex(m)])
					{
					case PlayerStat.stat0:
						gameObject = UnityEngine.Object.Instantiate(choiceStat0Prefab);
						break;
					case PlayerStat.stat1:
						gameObject = UnityEngine.Object.Instantiate(choiceStat1Prefab);
						break;
					case PlayerStat.stat2:
						gameObject = UnityEngine.Object.Instantiate(choiceStat2Prefab);
						break;
					case PlayerStat.stat3:
						gameObject = UnityEngine.Object.Instantiate(choiceStat3Prefab);
						break;
					case PlayerStat.stat4:
						gameObject = UnityEngine.Object.Instantiate(choiceStat4Prefab);
						break;
					case PlayerStat.stat5:
						gameObject = UnityEngine.Object.Instantiate(choiceStat5Prefab);
						break;
					case PlayerStat.stat6:
						gameObject = UnityEngine.Object.Instantiate(choiceStat6Prefab);
						break;
					}
					gameObject.transform.SetParent(choicesPivot.transform, worldPositionStays: false);
					LayoutHelper.OffsetAnchoredPosition(gameObject.GetComponent<RectTransform>(), maxCriticalAspectRatioOffset * DisplayTuning.HalfPowerCurveC());
					// statValues is indexed by the stat's integer value, so it must cover every
					// stat a choice uses.
					gameObject.GetComponent<ChoiceStatManager>().Initialize(step.Choices[GetChoiceIndex(m)], step.Character.Stats[GetChoiceIndex(m)], statValues[(int)step.Character.StatTypes[GetChoiceIndex(m)]].Value(), -1);
					gameObject.GetComponent<ChoiceStatManager>().ExtendRightSide();
					try
					{
						// Only the first stat choice creates the info panel; later stat choices
						// reuse it even if they use another stat.
						if (null == statInfo)
						{
							switch (step.Character.StatTypes[GetChoiceIndex(m)])
							{
							case PlayerStat.stat0:
								statInfo = UnityEngine.Object.Instantiate(stat0InfoPrefab);
								break;
							case PlayerStat.stat1:
								statInfo = UnityEngine.Object.Instantiate(stat1InfoPrefab);
								break;
							case PlayerStat.stat2:
								statInfo = UnityEngine.Object.Instantiate(stat2InfoPrefab);
								break;
							case PlayerStat.stat3:
								statInfo = UnityEngine.Object.Instantiate(stat3InfoPrefab);
								break;
							case PlayerStat.stat4:
								statInfo = UnityEngine.Object.Instantiate(stat4InfoPrefab);
								break;
							case PlayerStat.stat5:
								statInfo = UnityEngine.Object.Instantiate(stat5InfoPrefab);
								break;
							case PlayerStat.stat6:
								statInfo = UnityEngine.Object.Instantiate(stat6InfoPrefab);
								break;
							}
							statInfo.transform.SetParent(currencyPivot.transform, worldPositionStays: false);
							statInfo.GetComponent<StatPointInfoManager>().Initialize(step.Character.StatTypes[GetChoiceIndex(m)], statValues[(int)step.Character.StatTypes[GetChoiceIndex(m)]].Value());
							try
							{
								if (step.Character.Flags.Contains("hidestatinfo"))
								{
									statInfo.SetActive(value: false);
								}
							}
							catch (Exception ex2)
							{
								GameUtils.LogException3(ex2);
							}
						}
					}
					catch (Exception ex3)
					{
						GameUtils.LogException3(ex3);
					}
				}
				else if (num3 == 1)
				{
					gameObject = UnityEngine.Object.Instantiate(choicePremiumPrefab);
					gameObject.transform.SetParent(choicesPivot.transform, worldPositionStays: false);
					LayoutHelper.OffsetAnchoredPosition(gameObject.GetComponent<RectTransform>(), maxCriticalAspectRatioOffset * DisplayTuning.HalfPowerCurveC());
					// An already bought choice is built with cost 0 and a false flag and creates
					// no currency panel. An unbought one gets its real cost, and its flag is true
					// only when story flag 0 is unset and BestScore is at least that cost.
					if (SceneStoryManager.PremiumChoicePurchased(step.Character.ChoiceOptions[GetChoiceIndex(m)], step.Character.HasAvatarAssets, step.Character.IgnoredEventId))
					{
						gameObject.GetComponent<ChoicePremiumManager>().Initialize(step.Character.ChoiceOptions[GetChoiceIndex(m)], step.Choices[GetChoiceIndex(m)], 0, -1, false, step.Character.NeedsSubscription(GetChoiceIndex(m), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), step.Character.IgnoredEventId);
					}
					else
					{
						if (null == currencyInfo)
						{
							currencyInfo = UnityEngine.Object.Instantiate(premiumInfoPrefab);
							currencyInfo.transform.SetParent(currencyPivot.transform, worldPositionStays: false);
							currencyInfo.GetComponent<StoryCurrencyInfoManager>().Initialize("OnStoryCurrencyInfoClick");
						}
						gameObject.GetComponent<ChoicePremiumManager>().Initialize(step.Character.ChoiceOptions[GetChoiceIndex(m)], step.Choices[GetChoiceIndex(m)], step.Character.Costs[GetChoiceIndex(m)], -1, !Account.Instance2.IsStoryFlagSet(0) && !(Account.Instance2.BestScore.Value() < step.Character.Costs[GetChoiceIndex(m)]), step.Character.NeedsSubscription(GetChoiceIndex(m), LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1)), step.Character.IgnoredEventId);
					}
					// Every premium button is then switched to an ad-based cost when
					// SceneStoryManager says the choice qualifies.
					gameObject.GetComponent<ChoicePremiumManager>().SwitchCost(SceneStoryManager.QualifiesAsAdBasedChoice(step.Character.ChoiceOptions[GetChoiceIndex(m)], step.Character.CostStrings[GetChoiceIndex(m)], step.Character.HasAvatarAssets));
					premiumChoices.Add(gameObject);
				}
				else
				{
					if (firstStandardChoiceIndex < 0)
					{
						firstStandardChoiceIndex = GetChoiceIndex(m);
					}
					gameObject = UnityEngine.Object.Instantiate(choiceStandardPrefab);
					gameObject.transform.SetParent(choicesPivot.transform, worldPositionStays: false);
					LayoutHelper.OffsetAnchoredPosition(gameObject.GetComponent<RectTransform>(), maxCriticalAspectRatioOffset * DisplayTuning.HalfPowerCurveC());
					gameObject.GetComponent<ChoiceStandardManager>().Initialize(step.Choices[GetChoiceIndex(m)], -1);
				}
				// Each button drops by choiceOffset per earlier visible button, so with -130 the
				// third visible one sits 260 units lower.
				gameObject.GetComponent<RectTransform>().anchoredPosition += new Vector2(0f, choiceOffset * num2);
				Button component = gameObject.GetComponent<Button>();
				// Handlers are bound by the real choice index, not the position. Indices above 5
				// get a button with no click handler.
				if (GetChoiceIndex(m) == 0)
				{
					component.onClick.AddListener(OnChoice0Click);
				}
				else if (GetChoiceIndex(m) == 1)
				{
					component.onClick.AddListener(OnChoice1Click);
				}
				else if (GetChoiceIndex(m) == 2)
				{
					component.onClick.AddListener(OnChoice2Click);
				}
				else if (GetChoiceIndex(m) == 3)
				{
					component.onClick.AddListener(OnChoice3Click);
				}
				else if (GetChoiceIndex(m) == 4)
				{
					component.onClick.AddListener(OnChoice4Click);
				}
				else if (GetChoiceIndex(m) == 5)
				{
					component.onClick.AddListener(OnChoice5Click);
				}
				choiceButtons.Add(gameObject);
				num2++;
			}
		}
		if (choiceButtons.Count > 0)
		{
			SceneStoryManager.choiceDecisionTime = 0f;
			StartCoroutine(ChoiceFadeInRoutine());
		}
		// Moves premium buttons to the end of the sibling list, so they draw above the standard
		// and stat buttons.
		for (int n = 0; n < premiumChoices.Count; n++)
		{
			premiumChoices[n].transform.SetAsLastSibling();
		}
		try
		{
			for (int num4 = 0; num4 < choiceButtons.Count; num4++)
			{
				if (null != choiceButtons[num4])
				{
					AnimationPress component2 = choiceButtons[num4].GetComponent<AnimationPress>();
					if (null != component2)
					{
						// Press animations return to the fade-in's final scale instead of 1.
						component2.SetOriginalScaleCoefficient(choicesScaleCoefficient);
					}
				}
			}
		}
		catch (Exception ex4)
		{
			GameUtils.LogException3(ex4);
		}
		return null != currencyInfo;
	}

	public void OnChoice0Click()
	{
		if (!step.IsBlocking() || clickCooldown > 0)
		{
			return;
		}
		choiceMade = true;
		clickCooldown = 20;
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		step.OnCheckpointReached(0);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}

	/// <summary>
	/// Stores the step and the resolved, capitalized text; a null step leaves the earlier values
	/// unchanged. The stored length can be read through GetLocalizedTextLength.
	/// </summary>
	public void PreInitialize(DialogueStep dialogueStep)
	{
		if (dialogueStep != null)
		{
			step = dialogueStep;
			localizedTitle = StoryVariables.ResolvePercentVariables(step.GetSpeakerName());
			localizedBody = StoryVariables.ResolvePercentVariables(step.GetTextSelectedLanguage());
			localizedBody = GameUtils.CapitalizeFirstLetterAlt(localizedBody);
			localizedTextLength = localizedBody.Length;
		}
	}

	private void OnChoiceClickConfirmed()
	{
		// Releasing here stops Update's timer handling, so a timeout cannot fire after a confirmed
		// choice.
		if (choiceTimer != null)
		{
			DecayingPoolItem.ReleaseInstance(choiceTimer);
		}
		choiceTimer = null;
		try
		{
			if (saveData != null && step.Character != null && step.Character.MapTarget != null && step.Character.MapTarget.Length > 0)
			{
				// Records the key and the reached checkpoint, for example SaveKey "intro" with
				// checkpoint 2 stores "intro+2"; nothing is stored without a save or a non-empty
				// key.
				saveData.Body.LogEvent(step.Character.MapTarget + "+" + step.GetCheckpoint());
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Choice 1 handler, with the same guard and cooldown as the other choices.
	/// </summary>
	public void OnChoice1Click()
	{
		if (!step.IsBlocking() || clickCooldown > 0)
		{
			return;
		}
		choiceMade = true;
		clickCooldown = 20;
		AudioManager.SharedInstance.KillSfx("timeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning", 1f);
		AudioManager.SharedInstance.KillSfx("sfxtimeoutwarning" + Account.Instance2.GetFallbackSlot().AnthologyIndex, 1f);
		step.OnCheckpointReached(1);
		EventDispatcher.Instance.Dispatch("OnStoryChoiceClick", 0f);
	}
}
