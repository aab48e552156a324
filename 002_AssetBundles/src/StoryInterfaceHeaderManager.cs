/*
 * Drives the header bar over the story screen, which fades in for about six seconds at a time and
 * then fades out. Show and Hide start ShowRoutine and HideRoutine, and the two cancel each other
 * through the showCoroutine and hideCoroutine fields. While the header is visible,
 * RefreshGamePassDisplay draws the pass counters, and UpdateGamePassOptions syncs the option
 * buttons, the love-interest and stats panels, and the fast-forward and auto-read flags, which
 * other screens learn about from dispatched events. Most user actions go through
 * ResetVisibleTimer, so using the header keeps it open. Update places the separate undo button and
 * the blur gradient under however many panels are open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StoryInterfaceHeaderManager : MonoBehaviour
{
	/// <summary>
	/// Event names sent through EventDispatcher.Instance. Other screens listen for these strings,
	/// so renaming a value breaks those listeners even though this file still compiles.
	/// </summary>
	public const string onStoryInterfaceHeaderFastForwardEnable = "OnStoryInterfaceHeaderFastForwardEnable";

	public const string onStoryInterfaceHeaderFastForwardDisable = "OnStoryInterfaceHeaderFastForwardDisable";

	public const string onStoryInterfaceHeaderAutoReadEnable = "OnStoryInterfaceHeaderAutoReadEnable";

	public const string onStoryInterfaceHeaderAutoReadDisable = "OnStoryInterfaceHeaderAutoReadDisable";

	public const string onStoryInterfaceHeaderShowStart = "OnStoryInterfaceHeaderShowStart";

	public const string onStoryInterfaceHeaderHideComplete = "OnStoryInterfaceHeaderHideComplete";

	public const string onStoryInterfaceHeaderBackClick = "OnStoryInterfaceHeaderBackClick";

	public const string onStoryInterfaceHeaderShopClick = "OnStoryInterfaceHeaderShopClick";

	public const string onStoryInterfaceHeaderAvatarClick = "OnStoryInterfaceHeaderAvatarClick";

	public const string onStoryInterfaceHeaderSettingsClick = "OnStoryInterfaceHeaderSettingsClick";

	public const string onStoryInterfaceHeaderShown = "OnStoryInterfaceHeaderShown";

	public const string onStoryInterfaceHeaderRewindClick = "OnStoryInterfaceHeaderRewindClick";

	public const string onGamePassRefillSuccess = "OnGamePassRefillSuccess";

	public const string onGamePassExpire = "OnGamePassExpire";

	/// <summary>
	/// Used as the story argument when checking whether the free-story live event is active for the
	/// pass event icon.
	/// </summary>
	public static int storyIndex;

	/// <summary>
	/// Selects the lounge group and the pending-reward count for the wardrobe button and the lounge
	/// actions.
	/// </summary>
	public static int anthologyIndex;

	/// <summary>
	/// While true, ShowRoutine stops counting down visibleTimeLeft, so the header stays up behind a
	/// modal dialog.
	/// </summary>
	public static bool modalDialogActive;

	public TextMeshProUGUI progressText;

	public GameObject progressImage;

	public GameObject gamePassParent;

	public GameObject premGamePassActive;

	public GameObject premGamePassInactive;

	public GameObject goldGamePassActive;

	public GameObject goldGamePassInactive;

	public GameObject gamePassChoices;

	public TextMeshProUGUI gamePassChoicesText;

	public GameObject gamePassChoicesVisualChangePos;

	public GameObject gamePassChoicesVisualChangeNeg;

	public GameObject gamePassDiscount;

	public TextMeshProUGUI gamePassDiscountText;

	public GameObject gamePassDiscountVisualChangePos;

	public GameObject gamePassDiscountVisualChangeNeg;

	public GameObject gamePassUndo;

	public TextMeshProUGUI gamePassUndoText;

	public GameObject gamePassUndoVisualChangePos;

	public GameObject gamePassUndoVisualChangeNeg;

	public GameObject gamePassEvent;

	public GameObject gamePassChoiceState;

	public GameObject gamePassInterfaceUndoButtonPrefab;

	public GameObject otherParent;

	public GameObject optionsParent;

	public GameObject loveInterestsParent;

	public GameObject loveInterestsParent2;

	public GameObject statsParent;

	public GameObject statsParent2;

	public CanvasGroup loveInterestsParentCanvasGroup;

	public CanvasGroup loveInterestsParentCanvasGroup2;

	public CanvasGroup statsParentCanvasGroup;

	public CanvasGroup statsParentCanvasGroup2;

	public VariableVisualStateManager settingsButton;

	public VariableVisualStateManager fastForwardButton;

	public VariableVisualStateManager autoReadButton;

	public VariableVisualStateManager loveInterestsButton;

	public VariableVisualStateManager wardrobeButton;

	public GameObject wardrobeNewLooksDisc;

	public TextMeshProUGUI wardrobeNewLooksText;

	public VariableVisualStateManager statsButton;

	public VariableVisualStateManager rewindButton;

	public TextMeshProUGUI textCurrencies;

	public GameObject currenciesParent;

	public GameObject imageProgressParent;

	/// <summary>
	/// Sprite names that limit which love-interest rows are shown. When it is null there is no
	/// filter and every sprite passes IsSpriteInLoungeFilter.
	/// </summary>
	[NonSerialized]
	public List<string> loungeLoveInterestSpriteFilter;

	/// <summary>
	/// Looks counts that pair by index with loungeLoveInterestSpriteFilter. GetLoungeLooksCount
	/// reads only as far as the shorter of the two lists.
	/// </summary>
	[NonSerialized]
	public List<int> loungeLoveInterestSpriteFilterCounts;

	/// <summary>
	/// When a filter is set, rows whose sprite is not in the filter are hidden rather than merely
	/// stripped of their hearts and numbers.
	/// </summary>
	[NonSerialized]
	public bool loungeLoveInterestSpriteFilterHidesOthers;

	/// <summary>
	/// A value of 1 turns off every options feature. The option clicks, UpdateGamePassOptions,
	/// UpdateLoveInterests, UpdateStats and the Dispatch methods all return early, and Update uses
	/// the fixed undo offsets.
	/// </summary>
	public int prefabVersion = 1;

	/// <summary>
	/// Row slots for the full love-interest panel. UpdateLoveInterests fills row j from save entry
	/// j, so the slot index matches the save index.
	/// </summary>
	public List<StoryInterfaceLoveInterestManager> loveInterests = new List<StoryInterfaceLoveInterestManager>();

	/// <summary>
	/// Row slots for the compact panel. It is used only when at most four love interests are active
	/// and no lounge filter is set.
	/// </summary>
	public List<StoryInterfaceLoveInterestManager> loveInterests2 = new List<StoryInterfaceLoveInterestManager>();

	public List<Image> statsIcons = new List<Image>();

	/// <summary>
	/// Second-row stat slots. UpdateStats indexes them with i minus the split point it computes.
	/// </summary>
	public List<Image> statsIcons2 = new List<Image>();

	public List<TextMeshProUGUI> statsTexts = new List<TextMeshProUGUI>();

	public List<TextMeshProUGUI> statsTexts2 = new List<TextMeshProUGUI>();

	private CanvasGroup canvasGroup;

	private CanvasGroup gamePassCanvasGroup;

	private CanvasGroup optionsCanvasGroup;

	/// <summary>
	/// Plays the header fade. SetDirection(false) is used to show and SetDirection(true) is used on
	/// every hide path.
	/// </summary>
	private AnimationCanvasGroupAlpha alphaAnimation;

	private Coroutine showCoroutine;

	private Coroutine hideCoroutine;

	private bool timedOutFadeOut;

	/// <summary>
	/// The running counter-change animation. It is stopped before a new one starts, so two
	/// animations never fight over the same texts.
	/// </summary>
	private Coroutine gamePassEffectCoroutine;

	private bool initialized;

	/// <summary>
	/// Set by PauseEvents. It blocks only the back, avatar, settings and shop handlers, not the
	/// pass and options handlers.
	/// </summary>
	private bool eventsPaused;

	/// <summary>
	/// Becomes true the first time SetupGamePassLayout finds a pass entry, and nothing in the shown
	/// code clears it.
	/// </summary>
	private bool gamePassParentVisible;

	/// <summary>
	/// Guards the one-time layout change in SetupGamePassLayout. Update also uses it to push the
	/// undo button lower when the pass row is present.
	/// </summary>
	private bool gamePassLayoutApplied;

	private bool undoButtonCreated;

	/// <summary>
	/// The undo button instantiated from gamePassInterfaceUndoButtonPrefab beside the header. It
	/// stays null if the prefab is missing or creation throws.
	/// </summary>
	private StoryInterfaceChoiceUndo interfaceUndoButton;

	/// <summary>
	/// Remembers whether the previous refresh saw an active pass, so onGamePassExpire fires once on
	/// the switch from active to inactive, not on every refresh.
	/// </summary>
	private bool gamePassWasActive;

	private StorySaveData currentStorySave;

	/// <summary>
	/// Stats supplied by UpdateStatsData. UpdateStats draws them only when both these values and
	/// statsSprites are set.
	/// </summary>
	private SafeCounter[] statsValues;

	private List<Sprite> statsSprites;

	private bool statsEnabled;

	private bool fastForwardEnabled;

	private bool loveInterestsEnabled;

	private bool loveInterestsForced;

	private bool autoReadEnabled;

	/// <summary>
	/// Recomputed every frame in Update for prefab versions above 1. It is a negative vertical
	/// offset that grows with each open panel.
	/// </summary>
	private int undoButtonOffset;

	/// <summary>
	/// Seconds left before ShowRoutine fades the header out. ResetVisibleTimer sets it back to 6.
	/// </summary>
	private float visibleTimeLeft;

	/// <summary>
	/// Counted in UpdateLoveInterests. It decides between the compact and the full panel, and
	/// Update uses it to size the undo offset.
	/// </summary>
	private int activeLoveInterestCount;

	private float blurOffset;

	/// <summary>
	/// Makes the first ShowRoutine read the saved toggle states from the account. Later shows keep
	/// the toggles chosen during the session.
	/// </summary>
	private bool firstShow = true;

	/// <summary>
	/// Hides the currencies section at startup. Only SetLoungeCurrenciesText with a non-empty
	/// string turns it back on.
	/// </summary>
	private void Awake()
	{
		if (this.currenciesParent != null)
		{
			this.currenciesParent.SetActive(false);
		}
		else if (this.textCurrencies != null)
		{
			this.textCurrencies.gameObject.SetActive(false);
		}
		try
		{
			// For prefab version 1 the progress image is moved by this helper before
			// SetupGamePassLayout may apply its own call with different arguments.
			if (this.progressImage != null && this.prefabVersion == 1)
			{
				LayoutHelper.OffsetAnchoredPosition(this.progressImage.GetComponent<RectTransform>(), -18, 0);
			}
			this.SetupGamePassLayout();
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Start calls Initialize. Show and Hide call it too, so they still work if they run before
	/// Start.
	/// </summary>
	private void Start()
	{
		this.Initialize();
	}

	/// <summary>
	/// RefreshGamePassDisplay asks the backend for a basic sync with this event named as its
	/// success callback. Subscribing here lets the result come back while the header is enabled.
	/// </summary>
	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe("OnApplicationFocusBasicSyncSuccess", new UnityAction(this.OnApplicationFocusBasicSyncSuccess));
	}

	private void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusBasicSyncSuccess", new UnityAction(this.OnApplicationFocusBasicSyncSuccess));
	}

	private void OnDestroy()
	{
		this.statsValues = null;
		this.statsSprites = null;
		if (this.showCoroutine != null)
		{
			base.StopCoroutine(this.showCoroutine);
		}
		if (this.hideCoroutine != null)
		{
			base.StopCoroutine(this.hideCoroutine);
		}
		if (this.gamePassEffectCoroutine != null)
		{
			base.StopCoroutine(this.gamePassEffectCoroutine);
		}
		this.showCoroutine = null;
		this.hideCoroutine = null;
		this.gamePassEffectCoroutine = null;
	}

	/// <summary>
	/// Keeps the love-interest panel on. UpdateGamePassOptions ORs loveInterestsForced into the
	/// saved setting whenever it reloads states.
	/// </summary>
	public void ForceLoveInterestsSection()
	{
		this.loveInterestsForced = true;
		this.loveInterestsEnabled = true;
	}

	public void PauseEvents()
	{
		this.eventsPaused = true;
	}

	public void ResumeEvents()
	{
		this.eventsPaused = false;
	}

	public bool IsPaused()
	{
		return this.eventsPaused;
	}

	public void OnBackClick()
	{
		if (this.eventsPaused)
		{
			return;
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderBackClick, 0f);
	}

	public void OnAvatarClick()
	{
		if (this.eventsPaused)
		{
			return;
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderAvatarClick, 0f);
	}

	public void OnSettingsClick()
	{
		if (this.eventsPaused)
		{
			return;
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderSettingsClick, 0f);
	}

	public void OnShopClick()
	{
		if (this.eventsPaused)
		{
			return;
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderShopClick, 0f);
	}

	/// <summary>
	/// Returns true when there is no CanvasGroup or its alpha is at least 0.1. A header halfway
	/// through its fade therefore counts as visible even though CanInteract returns false.
	/// </summary>
	public bool IsVisible()
	{
		if (this.canvasGroup != null && this.canvasGroup.alpha < 0.1f)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Counts a pending ShowRoutine as shown. During the first 0.1 s delay the alpha can still be
	/// 0.
	/// </summary>
	public bool IsShowingOrVisible()
	{
		if (this.showCoroutine != null)
		{
			return true;
		}
		return this.IsVisible();
	}

	/// <summary>
	/// Requires alpha above 0.9, so touches during a fade in or fade out are not treated as
	/// interaction.
	/// </summary>
	public bool CanInteract()
	{
		return this.canvasGroup != null && this.canvasGroup.alpha > 0.9;
	}

	public bool GamePassParentVisible()
	{
		return this.gamePassParentVisible;
	}

	public void HideInterfaceUndoButton()
	{
		if (this.interfaceUndoButton != null)
		{
			this.interfaceUndoButton.HideButton();
		}
	}

	public void ShowInterfaceUndoButton()
	{
		if (this.interfaceUndoButton != null)
		{
			this.interfaceUndoButton.ShowButton();
		}
	}

	public void HideProgressForLounge()
	{
		if (this.imageProgressParent != null)
		{
			this.imageProgressParent.SetActive(false);
		}
	}

	public void RefreshGamePass()
	{
		this.RefreshGamePassDisplay();
	}

	/// <summary>
	/// Called when a basic sync succeeds. It redraws the pass counters with the synced values and
	/// then tells listeners that the refill came through.
	/// </summary>
	public void OnApplicationFocusBasicSyncSuccess()
	{
		this.RefreshGamePassDisplay();
		EventDispatcher.Instance.Dispatch(onGamePassRefillSuccess, 0f);
	}

	/// <summary>
	/// Does nothing without textCurrencies. A null or empty string hides the section, and the old
	/// text is left in place because SetText runs only for non-empty input.
	/// </summary>
	public void SetLoungeCurrenciesText(string text)
	{
		if (this.textCurrencies == null)
		{
			return;
		}
		bool hasText = text != null && text.Length > 0;
		if (this.currenciesParent != null)
		{
			this.currenciesParent.SetActive(hasText);
		}
		else
		{
			this.textCurrencies.gameObject.SetActive(hasText);
		}
		if (hasText)
		{
			this.textCurrencies.SetText(text, true);
		}
	}

	/// <summary>
	/// Returns false straight away when otherParent exists but is inactive, which means the header
	/// body is not showing. Otherwise it hit-tests each active section in turn, and useAltInput is
	/// passed on to GameUtils.IsPointInsideRectAlt.
	/// </summary>
	public bool IsTouchInside(bool useAltInput)
	{
		if (this.otherParent != null && !this.otherParent.activeSelf)
		{
			return false;
		}
		if (this.gamePassParent != null && this.gamePassParent.activeSelf && GameUtils.IsPointInsideRectAlt(this.gamePassParent, useAltInput))
		{
			return true;
		}
		if (this.optionsParent != null && this.optionsParent.activeSelf && GameUtils.IsPointInsideRectAlt(this.optionsParent, useAltInput))
		{
			return true;
		}
		if (this.loveInterestsParent != null && this.loveInterestsParent.activeSelf && GameUtils.IsPointInsideRectAlt(this.loveInterestsParent, useAltInput))
		{
			return true;
		}
		if (this.loveInterestsParent2 != null && this.loveInterestsParent2.activeSelf && GameUtils.IsPointInsideRectAlt(this.loveInterestsParent2, useAltInput))
		{
			return true;
		}
		if (this.statsParent != null && this.statsParent.activeSelf && GameUtils.IsPointInsideRectAlt(this.statsParent, useAltInput))
		{
			return true;
		}
		if (this.statsParent2 != null && this.statsParent2.activeSelf && GameUtils.IsPointInsideRectAlt(this.statsParent2, useAltInput))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Applies the saved fast-forward or auto-read state before the header is first shown.
	/// Fast-forward wins because auto-read is checked only in the else branch. The undo button
	/// shows the pass undos while the pass has time left, and 0 otherwise.
	/// </summary>
	public void PrewarmComponents()
	{
		try
		{
			if (this.prefabVersion == 1)
			{
				return;
			}
			// The fallback lookup can return a pass that has expired, so HasAnyTimeLeft is checked
			// separately before any feature is switched on.
			PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
			if (gamePass != null)
			{
				if (gamePass.HasAnyTimeLeft() && Account.Instance2.SentGiftCount == 1)
				{
					this.fastForwardEnabled = (Account.Instance2.SentGiftCount == 1);
					this.DispatchFastForwardState();
				}
				else if (gamePass.HasAnyTimeLeft() && Account.Instance2.ExperiencePoints == 1)
				{
					this.autoReadEnabled = (Account.Instance2.ExperiencePoints == 1);
					this.DispatchAutoReadState();
				}
				if (this.interfaceUndoButton != null)
				{
					if (gamePass.HasAnyTimeLeft())
					{
						this.interfaceUndoButton.SetText(gamePass.Undos, gamePass.HasAnyTimeLeft());
					}
					else
					{
						this.interfaceUndoButton.SetText(0, gamePass.HasAnyTimeLeft());
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Every options handler first drops clicks made while the options group or the whole header is
	/// below 0.9 alpha, which means mid-fade. The check is skipped until both groups are known, and
	/// optionsCanvasGroup is cached by the first UpdateGamePassOptions call.
	/// </summary>
	public void OnGamePassOptionsSettingsClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		this.ResetVisibleTimer();
		CommonUserInterface.Instance.ShowGamePassSettings();
		// Re-applies button states only (updateButtons true), which clears any pressed look
		// without reloading the toggles from the account.
		this.UpdateGamePassOptions(false, true, false);
	}

	/// <summary>
	/// Toggles the love-interest panel for this session only. UpdateLoveInterests redraws it, a
	/// one-time hint is queued, and the options container layout is rebuilt on the next frame
	/// because the panel's height changed.
	/// </summary>
	public void OnGamePassOptionsTopMatchesClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		this.ResetVisibleTimer();
		this.loveInterestsEnabled = !this.loveInterestsEnabled;
		this.UpdateLoveInterests();
		this.ShowTutorialOnce(54);
		if (this.optionsParent != null)
		{
			base.StartCoroutine(this.RebuildLayoutNextFrame(this.optionsParent.transform.parent.GetComponent<RectTransform>()));
		}
		this.UpdateGamePassOptions(false, true, false);
	}

	/// <summary>
	/// Same flow as the love-interest toggle, but for the stats panel and the hint under flag 55.
	/// </summary>
	public void OnGamePassOptionsStatsClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		this.ResetVisibleTimer();
		this.statsEnabled = !this.statsEnabled;
		this.UpdateStats();
		this.ShowTutorialOnce(55);
		if (this.optionsParent != null)
		{
			base.StartCoroutine(this.RebuildLayoutNextFrame(this.optionsParent.transform.parent.GetComponent<RectTransform>()));
		}
		this.UpdateGamePassOptions(false, true, false);
	}

	/// <summary>
	/// Auto-read needs an active pass. FindActiveEntryByKey returning null leads to the
	/// subscription popup, with subAuto stored as the pending upsell for OnSubscribeYes to log.
	/// </summary>
	public void OnGamePassOptionsAutoReadClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (gamePass == null)
		{
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subAuto);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("gpautoreadsubrequired"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
		}
		else
		{
			this.autoReadEnabled = !this.autoReadEnabled;
			// Auto-read and fast-forward cannot both be on. Fast-forward's disable event is sent
			// before auto-read's enable event, so listeners never see both enabled.
			if (this.autoReadEnabled && this.fastForwardEnabled)
			{
				this.fastForwardEnabled = false;
				this.DispatchFastForwardState();
			}
			this.DispatchAutoReadState();
			this.ShowTutorialOnce(72);
			if (this.optionsParent != null)
			{
				base.StartCoroutine(this.RebuildLayoutNextFrame(this.optionsParent.transform.parent.GetComponent<RectTransform>()));
			}
		}
		// Runs on both branches, so the button states are redrawn even when the upsell popup
		// appeared instead of a toggle.
		this.UpdateGamePassOptions(false, true, false);
	}

	/// <summary>
	/// Mirror of the auto-read handler. It requires an active pass, turns auto-read off when
	/// fast-forward turns on, and queues the hint under flag 53.
	/// </summary>
	public void OnGamePassOptionsFastForwardClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (gamePass == null)
		{
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subFwd);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("gpforwardsubrequired"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
		}
		else
		{
			this.fastForwardEnabled = !this.fastForwardEnabled;
			if (this.fastForwardEnabled && this.autoReadEnabled)
			{
				this.autoReadEnabled = false;
				this.DispatchAutoReadState();
			}
			this.DispatchFastForwardState();
			this.ShowTutorialOnce(53);
			if (this.optionsParent != null)
			{
				base.StartCoroutine(this.RebuildLayoutNextFrame(this.optionsParent.transform.parent.GetComponent<RectTransform>()));
			}
		}
		this.UpdateGamePassOptions(false, true, false);
	}

	/// <summary>
	/// Rewind needs an active pass too. Unlike the toggles it keeps no state here and only sends
	/// the rewind event for another screen to handle.
	/// </summary>
	public void OnGamePassOptionsRewindClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (gamePass == null)
		{
			SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subRewind);
			CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("rewindsubrequired"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
		}
		else
		{
			EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderRewindClick, 0f);
		}
	}

	/// <summary>
	/// Has three outcomes. The lounge opens through OnNeedToOpenLoveInterestsLounge when a lounge
	/// group exists for anthologyIndex, the feature is enabled, its PPHDJEGHOPI is true and a
	/// lounge character is in the active wardrobe. Without a usable group or with PPHDJEGHOPI false
	/// it shows the coming-soon popup. Otherwise it shows the not-available popup.
	/// </summary>
	public void OnGamePassOptionsWardrobeClick()
	{
		if (this.optionsCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		if (this.prefabVersion == 1)
		{
			return;
		}
		LoungeGroup lounge = null;
		if (AssetsManager.Instance2 != null && AssetsManager.Instance2.lobbyDataAsset != null)
		{
			lounge = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().GetCategoryById(StoryInterfaceHeaderManager.anthologyIndex);
		}
		// A lounge group found while GameBalance reports the feature disabled is treated exactly
		// like a missing one.
		if (lounge != null && !GameBalance.Instance.IsLngfeEnabled())
		{
			lounge = null;
		}
		if (lounge != null && lounge.PPHDJEGHOPI && SceneStoryManager.AnyLoungeCharacterInActiveWardrobe())
		{
			this.ResetVisibleTimer();
			this.UpdateGamePassOptions(false, true, false);
			EventDispatcher.Instance.Dispatch("OnNeedToOpenLoveInterestsLounge", 0f);
			return;
		}
		if (lounge == null || !lounge.PPHDJEGHOPI)
		{
			this.ResetVisibleTimer();
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("comingsoontitle3"), LocalizationManager2.Instance.GetLocalizedText("loungeindevelopment"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
			this.UpdateGamePassOptions(false, true, false);
			return;
		}
		this.ResetVisibleTimer();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
		this.UpdateGamePassOptions(false, true, false);
	}

	/// <summary>
	/// Same branching as the wardrobe click, but it first records the lounge character for
	/// spriteName as pending. That pending character is cleared on both popup paths, so a later
	/// lounge opening does not start on this character.
	/// </summary>
	public void OpenLoungeForLoveInterestSprite(string spriteName)
	{
		try
		{
			if (this.prefabVersion == 1)
			{
				return;
			}
			SceneLoungeManager.SetPendingLoungeCharacter(SceneLoungeManager.GetLoungeCharacterOidForSprite(spriteName));
			LoungeGroup lounge = null;
			if (AssetsManager.Instance2 != null && AssetsManager.Instance2.lobbyDataAsset != null)
			{
				lounge = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().GetCategoryById(StoryInterfaceHeaderManager.anthologyIndex);
			}
			if (lounge != null && !GameBalance.Instance.IsLngfeEnabled())
			{
				lounge = null;
			}
			if (lounge != null && lounge.PPHDJEGHOPI && SceneStoryManager.AnyLoungeCharacterInActiveWardrobe())
			{
				this.ResetVisibleTimer();
				this.UpdateGamePassOptions(false, true, false);
				EventDispatcher.Instance.Dispatch("OnNeedToOpenLoveInterestsLounge", 0f);
			}
			else if (lounge == null || !lounge.PPHDJEGHOPI)
			{
				SceneLoungeManager.SetPendingLoungeCharacter(null);
				this.ResetVisibleTimer();
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("comingsoontitle3"), LocalizationManager2.Instance.GetLocalizedText("loungeindevelopment"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
				this.UpdateGamePassOptions(false, true, false);
			}
			else
			{
				SceneLoungeManager.SetPendingLoungeCharacter(null);
				this.ResetVisibleTimer();
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("loungenotavailable"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
				this.UpdateGamePassOptions(false, true, false);
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// The pass icon handlers use gamePassCanvasGroup, which SetupGamePassLayout sets, as their
	/// fade gate. With a pass that has time left they explain the item, and with an expired pass
	/// they offer a subscription. Nothing happens when no pass entry exists at all.
	/// </summary>
	public void OnGamePassIconClick()
	{
		if (this.gamePassCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.gamePassCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		if (this.gamePassParent != null && gamePass != null)
		{
			string dtext = "";
			if (gamePass.HasAnyTimeLeft())
			{
				dtext = LocalizationManager2.Instance.GetLocalizedText("passhintactivesub");
				// Fills the hint template. XXX becomes the time until the next refill and YYY the
				// time the pass stays active, each formatted by FormatDurationWithDays with
				// different flags.
				dtext = dtext.Replace("XXX", GameUtils.FormatDurationWithDays(gamePass.GetRefillTimerSeconds(), false, true));
				dtext = dtext.Replace("YYY", GameUtils.FormatDurationWithDays(gamePass.GetActiveTimerSeconds(), true, true));
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), dtext, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
			}
			else
			{
				SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subHint);
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintinactivesub"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
			}
		}
	}

	public void OnGamePassChoicesClick()
	{
		if (this.gamePassCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.gamePassCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		if (this.gamePassParent != null && gamePass != null)
		{
			if (gamePass.HasAnyTimeLeft())
			{
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintchoices"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
			}
			else
			{
				SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subHint);
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintinactivesub"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
			}
		}
	}

	public void OnGamePassDiscountClick()
	{
		if (this.gamePassCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.gamePassCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		if (this.gamePassParent != null && gamePass != null)
		{
			if (gamePass.HasAnyTimeLeft())
			{
				string dtext = LocalizationManager2.Instance.GetLocalizedText("passhintdiscount");
				// The percentage comes from the balance slot gpbpEndDiscount for this pass type's
				// SKU. The last argument is true only when Account.Instance2.CoinLimit equals 1.
				dtext = dtext.Replace("XXX", GameBalance.Instance.GetPurchaseSlotValueAlt(GameBalance.Instance.GetGpskuWithSuffix(gamePass.PassType), GamePassBalanceKey.gpbpEndDiscount, 1 == Account.Instance2.CoinLimit).ToString() + "%");
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), dtext, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
			}
			else
			{
				SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subHint);
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintinactivesub"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
			}
		}
	}

	public void OnGamePassUndosClick()
	{
		if (this.gamePassCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.gamePassCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		if (this.gamePassParent != null && gamePass != null)
		{
			if (gamePass.HasAnyTimeLeft())
			{
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintundo"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
			}
			else
			{
				SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subHint);
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintinactivesub"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
			}
		}
	}

	public void OnGamePassEventClick()
	{
		if (this.gamePassCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.gamePassCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		this.ResetVisibleTimer();
		PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		if (this.gamePassParent != null && gamePass != null)
		{
			if (gamePass.HasAnyTimeLeft())
			{
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintevent"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
			}
			else
			{
				SubscriptionUpsellTracker.SetPendingUpsell(AnalyticsEventId.subHint);
				CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("passhintinactivesub"), LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), new UnityAction(this.OnSubscribeYes), new UnityAction(this.OnSubscribeNo), UiScreenId.popupSignInQuestion, 0f, 28);
			}
		}
	}

	/// <summary>
	/// Only extends the visible time. The choice-state item has no popup.
	/// </summary>
	public void OnGamePassChoiceStateClick()
	{
		if (this.gamePassCanvasGroup != null && this.canvasGroup != null)
		{
			if (this.gamePassCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
			{
				return;
			}
		}
		this.ResetVisibleTimer();
	}

	/// <summary>
	/// Safe to call repeatedly. RefreshGamePassDisplay calls it every time, so a pass entry that
	/// appears after Awake still gets its layout. The two flags make each part run once, and each
	/// part has its own try block so a layout failure does not stop the undo button from being
	/// created.
	/// </summary>
	private void SetupGamePassLayout()
	{
		try
		{
			if (!this.gamePassLayoutApplied && this.gamePassParent != null && EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) != null)
			{
				if (this.progressImage != null && this.prefabVersion == 1)
				{
					LayoutHelper.OffsetAnchoredPosition(this.progressImage.GetComponent<RectTransform>(), 0, -89);
				}
				this.gamePassCanvasGroup = this.gamePassParent.GetComponent<CanvasGroup>();
				this.gamePassParentVisible = true;
				this.gamePassLayoutApplied = true;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		if (!this.undoButtonCreated)
		{
			try
			{
				if (this.gamePassInterfaceUndoButtonPrefab != null)
				{
					// The undo button is parented to the header's grandparent, not to the header,
					// so the header's fade does not hide it. It is anchored and pivoted top-right
					// with zero offset, and Update then moves it down with OffsetVertical.
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.gamePassInterfaceUndoButtonPrefab, base.gameObject.transform.parent.transform.parent.transform, false);
					RectTransform component = base.gameObject.transform.parent.transform.parent.gameObject.GetComponent<RectTransform>();
					RectTransform component2 = gameObject.GetComponent<RectTransform>();
					component2.anchorMin = new Vector2(1f, 1f);
					component2.anchorMax = new Vector2(1f, 1f);
					component2.pivot = new Vector2(1f, 1f);
					component2.anchoredPosition = Vector2.zero;
					this.interfaceUndoButton = gameObject.GetComponent<StoryInterfaceChoiceUndo>();
					this.undoButtonCreated = true;
				}
			}
			catch (Exception ex2)
			{
				// undoButtonCreated stays false on failure, so the next call tries to create the
				// button again.
				this.interfaceUndoButton = null;
				GameUtils.LogException3(ex2);
			}
		}
	}

	/// <summary>
	/// Runs only once. Alpha starts at 0, so the header stays invisible until Show, and IsVisible
	/// reports false until then.
	/// </summary>
	private void Initialize()
	{
		if (this.initialized)
		{
			return;
		}
		this.initialized = true;
		this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
		if (this.canvasGroup != null)
		{
			this.canvasGroup.alpha = 0f;
		}
		this.alphaAnimation = base.gameObject.GetComponent<AnimationCanvasGroupAlpha>();
		try
		{
			GameObject buttonBack = GameUtils.FindChildByName(base.gameObject, "ButtonBack");
			if (buttonBack != null)
			{
				// The back button gets system-back handling scoped to popups, passed through
				// checkAgainstSemaphoreTag.
				buttonBack.AddComponent<SystemBackButtonManager>();
				buttonBack.GetComponent<SystemBackButtonManager>().checkAgainstSemaphoreTag = UiResetScope.popups;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Returns true only when it actually starts HideRoutine. On every early exit it still sends
	/// onStoryInterfaceHeaderHideComplete, so listeners waiting for the hide are not left hanging
	/// when the header was already hidden or already hiding.
	/// </summary>
	public bool Hide()
	{
		if (!base.gameObject.activeSelf)
		{
			EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderHideComplete, 0f);
			return false;
		}
		this.Initialize();
		if (this.hideCoroutine != null)
		{
			EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderHideComplete, 0f);
			return false;
		}
		if (this.canvasGroup != null && this.canvasGroup.alpha < 0.01f && this.showCoroutine == null)
		{
			EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderHideComplete, 0f);
			return false;
		}
		// A hide stops a pending show, so the fade-out cannot be undone by ShowRoutine finishing
		// its delay.
		if (this.showCoroutine != null)
		{
			base.StopCoroutine(this.showCoroutine);
			this.showCoroutine = null;
		}
		this.hideCoroutine = base.StartCoroutine(this.HideRoutine());
		return true;
	}

	/// <summary>
	/// Updates the progress label every time, even if the header is already visible, and starts
	/// ShowRoutine only when the header is hidden or hiding. A call made while ShowRoutine is
	/// running only refreshes the pass display, so the countdown is not restarted.
	/// </summary>
	public void Show(float progress = 0f)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.Initialize();
		try
		{
			if (this.progressText != null)
			{
				progress = Mathf.Clamp(progress, 0f, 1f);
				// Scales by 102 and caps at 100, so the label reaches 100% a little before
				// progress reaches 1. For example 0.5 gives 51 and shows 51%, while 0.99 gives
				// 100.98, which becomes 100.
				int num = (int)(progress * 102f);
				if (num > 100)
				{
					num = 100;
				}
				// A progress of 0 or less, after the clamp, hides both the label and the progress
				// image, because the image follows the label's active state.
				if (progress <= 0.00001f)
				{
					this.progressText.gameObject.SetActive(false);
				}
				else
				{
					this.progressText.gameObject.SetActive(true);
					this.progressText.text = num.ToString() + "%";
					this.progressText.SetText(num.ToString() + "%", true);
				}
				if (this.progressImage != null)
				{
					this.progressImage.SetActive(this.progressText.gameObject.activeSelf);
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		if (this.showCoroutine != null)
		{
			this.RefreshGamePassDisplay();
			return;
		}
		// The header is already visible and not fading out, so there is nothing to start.
		if (this.canvasGroup != null && this.canvasGroup.alpha > 0.01f && this.hideCoroutine == null && !this.timedOutFadeOut)
		{
			return;
		}
		if (this.hideCoroutine != null)
		{
			base.StopCoroutine(this.hideCoroutine);
			this.hideCoroutine = null;
		}
		this.showCoroutine = base.StartCoroutine(this.ShowRoutine());
	}

	/// <summary>
	/// Waits 0.1 s, shows the sections and fades in. It then counts visibleTimeLeft down one frame
	/// at a time, pausing while modalDialogActive is set. Because the loop re-reads the field every
	/// frame, any ResetVisibleTimer call during this time extends the display.
	/// </summary>
	private IEnumerator ShowRoutine()
	{
		yield return new WaitForSeconds(0.1f);
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderShown, 0f);
		if (this.otherParent != null)
		{
			this.otherParent.SetActive(true);
		}
		// The pass row is shown only when a pass entry exists, whether active or expired.
		// Otherwise it is hidden.
		if (this.gamePassParent != null && EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass) != null)
		{
			this.gamePassParent.SetActive(true);
			this.RefreshGamePassDisplay();
		}
		else if (this.gamePassParent != null)
		{
			this.gamePassParent.SetActive(false);
		}
		if (this.optionsParent != null)
		{
			this.optionsParent.SetActive(true);
		}
		// The first show loads the saved toggle states with updateStates true. Later shows keep
		// the toggles chosen during the session.
		if (this.firstShow)
		{
			this.UpdateGamePassOptions(true, true, true);
			this.firstShow = false;
		}
		else
		{
			this.UpdateGamePassOptions(false, true, true);
		}
		this.hideCoroutine = null;
		this.timedOutFadeOut = false;
		if (this.alphaAnimation != null)
		{
			this.alphaAnimation.SetDirection(false);
			this.alphaAnimation.PlayAnimation(false);
		}
		this.ResetVisibleTimer();
		float timeLeft = this.visibleTimeLeft;
		while (timeLeft > 0f)
		{
			if (!StoryInterfaceHeaderManager.modalDialogActive)
			{
				this.visibleTimeLeft -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			else
			{
				yield return new WaitForEndOfFrame();
			}
			timeLeft = this.visibleTimeLeft;
		}
		// The timed-out path sends HideComplete itself and fades out directly, without
		// HideRoutine.
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderHideComplete, 0f);
		this.timedOutFadeOut = true;
		if (this.alphaAnimation != null)
		{
			this.alphaAnimation.SetDirection(true);
			this.alphaAnimation.PlayAnimation(false);
		}
		this.showCoroutine = null;
		yield break;
	}

	/// <summary>
	/// Waits 0.1 s, fades out only if something is visible, and reports completion at once. It then
	/// keeps hideCoroutine set for one more second, during which Hide returns false and Show treats
	/// the header as still hiding.
	/// </summary>
	private IEnumerator HideRoutine()
	{
		yield return new WaitForSeconds(0.1f);
		this.showCoroutine = null;
		if (this.alphaAnimation != null && this.canvasGroup != null && this.canvasGroup.alpha > 0f)
		{
			this.alphaAnimation.SetDirection(true);
			this.alphaAnimation.PlayAnimation(false);
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderHideComplete, 0f);
		yield return new WaitForSeconds(1f);
		if (this.gamePassParent != null)
		{
			EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
		}
		this.hideCoroutine = null;
		yield break;
	}

	/// <summary>
	/// Runs after RefreshGamePassDisplay has drawn the counters at value minus delta. After 0.5 s
	/// it animates each text up to the current value and lights a positive or negative marker for
	/// every nonzero delta. For example, Choices 5 with ChoicesDelta 2 is shown as 3 and then rises
	/// to 5 with the positive marker.
	/// </summary>
	private IEnumerator GamePassChangeEffectRoutine()
	{
		yield return new WaitForSeconds(0.5f);
		PassProductInfo passProperty = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (this.gamePassParent != null && passProperty != null && passProperty.HasDeltaChange())
		{
			this.gamePassChoicesText.GetComponent<AnimationTextIncrement>().Set(passProperty.Choices, 0f, 0f);
			this.gamePassDiscountText.GetComponent<AnimationTextIncrement>().Set(passProperty.Discount, 0f, 0f);
			this.gamePassUndoText.GetComponent<AnimationTextIncrement>().Set(passProperty.Undos, 0f, 0f);
			if (passProperty.ChoicesDelta != 0)
			{
				if (passProperty.ChoicesDelta > 0)
				{
					this.gamePassChoicesVisualChangePos.SetActive(true);
				}
				else
				{
					this.gamePassChoicesVisualChangeNeg.SetActive(true);
				}
			}
			if (passProperty.DiscountDelta != 0)
			{
				if (passProperty.DiscountDelta > 0)
				{
					this.gamePassDiscountVisualChangePos.SetActive(true);
				}
				else
				{
					this.gamePassDiscountVisualChangeNeg.SetActive(true);
				}
			}
			if (passProperty.UndosDelta != 0)
			{
				if (passProperty.UndosDelta > 0)
				{
					this.gamePassUndoVisualChangePos.SetActive(true);
				}
				else
				{
					this.gamePassUndoVisualChangeNeg.SetActive(true);
				}
			}
			yield return new WaitForSeconds(1f);
			this.gamePassChoicesVisualChangePos.SetActive(false);
			this.gamePassChoicesVisualChangeNeg.SetActive(false);
			this.gamePassDiscountVisualChangePos.SetActive(false);
			this.gamePassDiscountVisualChangeNeg.SetActive(false);
			this.gamePassUndoVisualChangePos.SetActive(false);
			this.gamePassUndoVisualChangeNeg.SetActive(false);
			// Clearing the deltas makes the next refresh start from the current values, so the
			// same change is not animated twice.
			passProperty.ResetChangeDeltas();
		}
		this.gamePassEffectCoroutine = null;
	}

	/// <summary>
	/// Redraws the whole pass row from the entry returned by the fallback lookup, which may be
	/// expired. The premium or gold badge is picked by GetPassKindTwo, with 0 meaning premium, in
	/// both its active and inactive forms. The same refresh sends the expiry event and starts the
	/// change animation.
	/// </summary>
	private void RefreshGamePassDisplay()
	{
		try
		{
			this.SetupGamePassLayout();
			PassProductInfo gamePass = EntryRegistry.GetEntryByKeyWithFallback(PassCategory.gamePass);
			if (this.gamePassParent != null && gamePass != null)
			{
				// All four badges are turned off first, so exactly one of them is on afterwards.
				this.premGamePassActive.SetActive(false);
				this.goldGamePassActive.SetActive(false);
				this.premGamePassInactive.SetActive(false);
				this.goldGamePassInactive.SetActive(false);
				if (gamePass.HasAnyTimeLeft())
				{
					if (gamePass.GetPassKindTwo() == 0)
					{
						this.premGamePassActive.SetActive(true);
					}
					else
					{
						this.goldGamePassActive.SetActive(true);
					}
					// When the refill timer has run out but the pass is still active for more than
					// a second, and neither AssetsManager nor App42Manager is busy, it forces a
					// subscription refresh and a basic sync. A successful sync comes back through
					// OnApplicationFocusBasicSyncSuccess, which refreshes this display again.
					if (!AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && gamePass.GetRefillTimerSeconds() <= 0.001f && gamePass.GetActiveTimerSeconds() > 1f)
					{
						BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions();
						CommonUserInterface.Instance.ShowConnectingAnimationTopWithHint(LocalizationManager2.Instance.GetLocalizedText("serversync"), 128);
						BackendOperationsManager.Instance2.RequestBasicSync("OnApplicationFocusBasicSyncSuccess", "OnApplicationFocusBasicSyncEcxeption", false);
					}
					this.gamePassWasActive = true;
				}
				else
				{
					if (gamePass.GetPassKindTwo() == 0)
					{
						this.premGamePassInactive.SetActive(true);
					}
					else
					{
						this.goldGamePassInactive.SetActive(true);
					}
					// An expired pass drops its pending deltas, so the change animation below
					// never starts for it.
					gamePass.ResetAllDeltas();
					if (this.gamePassWasActive)
					{
						EventDispatcher.Instance.Dispatch(onGamePassExpire, 0f);
					}
					this.gamePassWasActive = false;
				}
				// The counters start at the value before the change. GamePassChangeEffectRoutine
				// then animates them to the current value, or they simply show the current value
				// when the delta is 0.
				this.gamePassChoicesText.GetComponent<AnimationTextIncrement>().Set(gamePass.Choices - gamePass.ChoicesDelta, -1f, 0f);
				this.gamePassDiscountText.GetComponent<AnimationTextIncrement>().Set(gamePass.Discount - gamePass.DiscountDelta, -1f, 0f);
				this.gamePassUndoText.GetComponent<AnimationTextIncrement>().Set(gamePass.Undos - gamePass.UndosDelta, -1f, 0f);
				if (gamePass.HasAnyTimeLeft() && this.interfaceUndoButton != null)
				{
					this.interfaceUndoButton.SetText(gamePass.Undos, gamePass.HasAnyTimeLeft());
				}
				else if (this.interfaceUndoButton != null)
				{
					this.interfaceUndoButton.SetText(0, gamePass.HasAnyTimeLeft());
				}
				// The event icon is bright when any of the free-diamonds, free-story or
				// free-avatar live events is active, and dimmed to 0.25 otherwise.
				if (LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeDiamonds, -1, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeStory, StoryInterfaceHeaderManager.storyIndex, -1) || LiveEventsManager.Instance.LiveEventActive(LiveEventRewardKind.liveEventFreeAvatar, -1, -1))
				{
					this.gamePassEvent.GetComponent<CanvasGroup>().alpha = 1f;
				}
				else
				{
					this.gamePassEvent.GetComponent<CanvasGroup>().alpha = 0.25f;
				}
				this.gamePassChoiceState.gameObject.SetActive(false);
				// Only one of choices and discount is meant to be bright. With choices left,
				// choices is lit and discount dimmed. With no choices, discount is lit unless it
				// is also 0, and then both are dim. If Account.Instance2.RankPoints is 1 and a
				// discount exists, discount takes precedence. For example, Choices 3 and Discount
				// 10 gives choices 1 and discount 0.25, or the reverse when RankPoints is 1.
				if (gamePass.Choices == 0)
				{
					this.gamePassChoices.GetComponent<CanvasGroup>().alpha = 0.25f;
					this.gamePassDiscount.GetComponent<CanvasGroup>().alpha = 1f;
					this.gamePassUndo.GetComponent<CanvasGroup>().alpha = 1f;
				}
				else
				{
					this.gamePassChoices.GetComponent<CanvasGroup>().alpha = 1f;
					this.gamePassDiscount.GetComponent<CanvasGroup>().alpha = 0.25f;
				}
				if (gamePass.Undos == 0)
				{
					this.gamePassUndo.GetComponent<CanvasGroup>().alpha = 0.25f;
				}
				else
				{
					this.gamePassUndo.GetComponent<CanvasGroup>().alpha = 1f;
				}
				if (gamePass.Discount == 0)
				{
					this.gamePassDiscount.GetComponent<CanvasGroup>().alpha = 0.25f;
				}
				if (Account.Instance2.RankPoints == 1 && gamePass.Discount > 0)
				{
					this.gamePassChoices.GetComponent<CanvasGroup>().alpha = 0.25f;
					this.gamePassDiscount.GetComponent<CanvasGroup>().alpha = 1f;
				}
				// Any nonzero delta restarts the animation from scratch, replacing one that is
				// still running.
				if (gamePass.ChoicesDelta != 0 || gamePass.DiscountDelta != 0 || gamePass.UndosDelta != 0)
				{
					if (this.gamePassEffectCoroutine != null)
					{
						base.StopCoroutine(this.gamePassEffectCoroutine);
					}
					try
					{
						this.gamePassEffectCoroutine = base.StartCoroutine(this.GamePassChangeEffectRoutine());
					}
					catch (Exception ex)
					{
						GameUtils.LogException3(ex);
					}
				}
			}
		}
		catch (Exception ex2)
		{
			GameUtils.LogException3(ex2);
		}
	}

	/// <summary>
	/// Syncs the option toggles with the account and the pass, then redraws whichever parts the
	/// flags ask for. It always schedules a layout rebuild. The first call that finds optionsParent
	/// also caches optionsCanvasGroup, which turns on the fade gate in the options click handlers.
	/// </summary>
	public void UpdateGamePassOptions(bool updateStates, bool updateButtons, bool updatePanels)
	{
		if (this.prefabVersion == 1)
		{
			return;
		}
		if (updateStates)
		{
			// The saved toggles are stored as account values compared with 1. Fast-forward and
			// auto-read are made exclusive here too, with fast-forward winning. The love-interest
			// panel is also on whenever ForceLoveInterestsSection was called.
			this.fastForwardEnabled = (Account.Instance2.SentGiftCount == 1);
			this.autoReadEnabled = (Account.Instance2.ExperiencePoints == 1);
			if (this.fastForwardEnabled)
			{
				this.autoReadEnabled = false;
			}
			this.loveInterestsEnabled = (this.loveInterestsForced || Account.Instance2.MessageCount == 1);
			this.statsEnabled = (Account.Instance2.ReceivedGiftCount == 1);
		}
		// With no active pass, fast-forward and auto-read are forced off whatever was saved or
		// toggled, so they end once the pass lapses.
		PassProductInfo gamePass = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
		if (gamePass == null)
		{
			this.fastForwardEnabled = false;
			this.autoReadEnabled = false;
		}
		if (updateButtons)
		{
			this.settingsButton.SetState(SelectionState.idle);
			if (this.fastForwardEnabled)
			{
				this.fastForwardButton.SetState(SelectionState.selected);
			}
			else
			{
				this.fastForwardButton.SetState(SelectionState.idle);
			}
			if (this.loveInterestsEnabled)
			{
				this.loveInterestsButton.SetState(SelectionState.selected);
			}
			else
			{
				this.loveInterestsButton.SetState(SelectionState.idle);
			}
			if (this.statsEnabled)
			{
				this.statsButton.SetState(SelectionState.selected);
			}
			else
			{
				this.statsButton.SetState(SelectionState.idle);
			}
			this.rewindButton.SetState(SelectionState.idle);
			if (this.autoReadEnabled)
			{
				this.autoReadButton.SetState(SelectionState.selected);
			}
			else
			{
				this.autoReadButton.SetState(SelectionState.idle);
			}
			LoungeGroup lounge = null;
			if (AssetsManager.Instance2 != null && AssetsManager.Instance2.lobbyDataAsset != null)
			{
				lounge = AssetsManager.Instance2.lobbyDataAsset.GetLoveInterestsLoungesHub().GetCategoryById(StoryInterfaceHeaderManager.anthologyIndex);
			}
			if (lounge != null && !GameBalance.Instance.IsLngfeEnabled())
			{
				lounge = null;
			}
			// The wardrobe button is available only under the same condition that lets the
			// wardrobe click open the lounge. In that case the new-looks disc also shows the
			// pending reward count.
			if (lounge != null && lounge.PPHDJEGHOPI && SceneStoryManager.AnyLoungeCharacterInActiveWardrobe())
			{
				this.wardrobeButton.SetState(SelectionState.idle);
				this.UpdateWardrobeNewLooksDisc(true);
			}
			else
			{
				this.wardrobeButton.SetState(SelectionState.unavailable);
				this.UpdateWardrobeNewLooksDisc(false);
			}
		}
		// Redraws both panels and sends the current fast-forward and auto-read events again, even
		// if they did not change.
		if (updatePanels)
		{
			this.UpdateStats();
			this.UpdateLoveInterests();
			this.DispatchFastForwardState();
			this.DispatchAutoReadState();
		}
		if (this.optionsParent != null)
		{
			if (this.optionsCanvasGroup == null)
			{
				this.optionsCanvasGroup = this.optionsParent.GetComponent<CanvasGroup>();
			}
			base.StartCoroutine(this.RebuildLayoutNextFrame(this.optionsParent.transform.parent.GetComponent<RectTransform>()));
		}
		else
		{
			// Without an options container, the layout rebuild falls back to the parent of
			// whichever love-interest panel exists.
			GameObject gameObject = this.loveInterestsParent;
			if (gameObject == null)
			{
				gameObject = this.loveInterestsParent2;
			}
			if (gameObject != null)
			{
				base.StartCoroutine(this.RebuildLayoutNextFrame(gameObject.transform.parent.GetComponent<RectTransform>()));
			}
		}
	}

	/// <summary>
	/// Waits until the end of the frame so that panels switched on this frame have their sizes
	/// before the layout is rebuilt.
	/// </summary>
	private IEnumerator RebuildLayoutNextFrame(RectTransform rectTransform)
	{
		yield return new WaitForEndOfFrame();
		LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
		yield break;
	}

	private void ShowTutorialOnce(int bitIndex)
	{
		base.StartCoroutine(this.ShowTutorialDelayed(bitIndex));
	}

	/// <summary>
	/// After a 1 s delay it shows the hint once per account. The flag is checked with
	/// IsStoryFlagSet and set with AddToBucket before the popup opens. Flags 53, 54, 55 and 72 map
	/// to the fast-forward, love-interest, stats and auto-read texts, and any other flag gets an
	/// empty text.
	/// </summary>
	private IEnumerator ShowTutorialDelayed(int bitIndex)
	{
		yield return new WaitForSeconds(1f);
		if (!Account.Instance2.IsStoryFlagSet(bitIndex))
		{
			// Extends the header's time so it does not fade out under the hint.
			this.ResetVisibleTimer();
			Account.Instance2.AddToBucket(bitIndex);
			string text = "";
			if (bitIndex == 53)
			{
				text = LocalizationManager2.Instance.GetLocalizedText("gpfastforwardtutorial");
			}
			else if (bitIndex == 54)
			{
				text = LocalizationManager2.Instance.GetLocalizedText("gptompatchestutorial");
			}
			else if (bitIndex == 55)
			{
				text = LocalizationManager2.Instance.GetLocalizedText("gpstatstutorial");
			}
			else if (bitIndex == 72)
			{
				text = LocalizationManager2.Instance.GetLocalizedText("gpautoreadtutorial");
			}
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), text, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupStoryLoadError, 0f, 28);
		}
	}

	/// <summary>
	/// Every call gives the header a full 6 s again from that moment, including calls made during
	/// ShowRoutine.
	/// </summary>
	private void ResetVisibleTimer()
	{
		this.visibleTimeLeft = 6f;
	}

	/// <summary>
	/// Logs the upsell reason stored before the popup opened, then opens the pass offers.
	/// </summary>
	private void OnSubscribeYes()
	{
		SubscriptionUpsellTracker.LogPendingUpsell();
		this.OpenGamePasses();
	}

	private void OnSubscribeNo()
	{
	}

	private void OpenGamePasses()
	{
		CommonUserInterface.Instance.ShowGamePasses();
	}

	/// <summary>
	/// A null filter lets every sprite through. When a filter is set, a null sprite name never
	/// matches, and the others are compared with Equals against each filter entry.
	/// </summary>
	private bool IsSpriteInLoungeFilter(string spriteName)
	{
		if (this.loungeLoveInterestSpriteFilter == null)
		{
			return true;
		}
		if (spriteName == null)
		{
			return false;
		}
		for (int i = 0; i < this.loungeLoveInterestSpriteFilter.Count; i++)
		{
			if (this.loungeLoveInterestSpriteFilter[i].Equals(spriteName))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the count at the first index where the name matches, or 0 when either list is null,
	/// the name is null or nothing matches.
	/// </summary>
	private int GetLoungeLooksCount(string spriteName)
	{
		if (this.loungeLoveInterestSpriteFilter == null || this.loungeLoveInterestSpriteFilterCounts == null || spriteName == null)
		{
			return 0;
		}
		for (int i = 0; i < this.loungeLoveInterestSpriteFilter.Count && i < this.loungeLoveInterestSpriteFilterCounts.Count; i++)
		{
			if (this.loungeLoveInterestSpriteFilter[i].Equals(spriteName))
			{
				return this.loungeLoveInterestSpriteFilterCounts[i];
			}
		}
		return 0;
	}

	/// <summary>
	/// Hides both panels, then picks and fills one. Active entries, those with relevance equal to
	/// 1, are counted in activeLoveInterestCount, and num counts the ones that pass the lounge
	/// filter. The panel stays hidden when the feature is off, or when a filter is set and no
	/// active entry passes it.
	/// </summary>
	private void UpdateLoveInterests()
	{
		if (this.prefabVersion == 1)
		{
			return;
		}
		if (this.loveInterestsParent != null)
		{
			this.loveInterestsParent.gameObject.SetActive(false);
		}
		if (this.loveInterestsParent2 != null)
		{
			this.loveInterestsParent2.gameObject.SetActive(false);
		}
		GameObject gameObject = this.loveInterestsParent;
		List<StoryInterfaceLoveInterestManager> list = this.loveInterests;
		this.activeLoveInterestCount = 0;
		int num = 0;
		if (this.currentStorySave != null)
		{
			for (int i = 0; i < this.currentStorySave.Body.Effects.Count; i++)
			{
				if (this.currentStorySave.Body.Effects[i].relevance == 1)
				{
					this.activeLoveInterestCount++;
					if (this.IsSpriteInLoungeFilter(this.currentStorySave.Body.Effects[i].Tail))
					{
						num++;
					}
				}
			}
		}
		// At most four active entries and no filter selects the compact panel. Five or more, or
		// any filter, keeps the full panel.
		if (this.activeLoveInterestCount <= 4 && this.loungeLoveInterestSpriteFilter == null)
		{
			gameObject = this.loveInterestsParent2;
			list = this.loveInterests2;
		}
		if (gameObject != null)
		{
			try
			{
				if (this.loveInterestsEnabled)
				{
					if (this.loungeLoveInterestSpriteFilter == null || num > 0)
					{
						gameObject.SetActive(true);
						if (this.currentStorySave != null)
						{
							int num2 = 0;
							// Walks every save entry, but row j exists only while j is below
							// list.Count, so extra entries are skipped. num2 counts only the rows
							// actually shown, which keeps the order numbers consecutive when
							// entries are hidden.
							for (int j = 0; j < this.currentStorySave.Body.Effects.Count; j++)
							{
								if (j < list.Count)
								{
									list[j].orderNumberText.text = (num2 + 1).ToString();
									list[j].percentText.text = this.currentStorySave.Body.Effects[j].progression.ToString() + "%";
									// The thumbnail is loaded once per row and kept while the slot
									// already has a sprite.
									if (list[j].thumbnailImage.sprite == null && AssetsManager.Instance2.profileDataAsset != null)
									{
										list[j].thumbnailImage.sprite = AssetsManager.Instance2.profileDataAsset.FindCharSpriteD(this.currentStorySave.Body.Effects[j].Tail, true);
									}
									if (this.currentStorySave.Body.Effects[j].clickable == 0)
									{
										list[j].lockedHeart.SetActive(true);
									}
									else
									{
										list[j].lockedHeart.SetActive(false);
									}
									if (this.currentStorySave.Body.Effects[j].clickable == 1)
									{
										list[j].unlockedHeart.SetActive(true);
									}
									else
									{
										list[j].unlockedHeart.SetActive(false);
									}
									// In lounge mode the up and down arrows are always hidden,
									// whatever the value of improvement.
									bool flag = this.loungeLoveInterestSpriteFilter != null;
									if (this.currentStorySave.Body.Effects[j].improvement < 0 && !flag)
									{
										list[j].arrowDown.SetActive(true);
									}
									else
									{
										list[j].arrowDown.SetActive(false);
									}
									if (this.currentStorySave.Body.Effects[j].improvement > 0 && !flag)
									{
										list[j].arrowUp.SetActive(true);
									}
									else
									{
										list[j].arrowUp.SetActive(false);
									}
									// A row is hidden when its entry is inactive, or when the
									// filter hides others and the sprite is not in the filter.
									// With a filter that does not hide others, a non-matching
									// active row stays visible without its hearts and numbers.
									if (this.currentStorySave.Body.Effects[j].relevance == 0 || (this.loungeLoveInterestSpriteFilter != null && this.loungeLoveInterestSpriteFilterHidesOthers && !this.IsSpriteInLoungeFilter(this.currentStorySave.Body.Effects[j].Tail)))
									{
										list[j].gameObject.SetActive(false);
									}
									else
									{
										list[j].gameObject.SetActive(true);
										if (this.loungeLoveInterestSpriteFilter != null)
										{
											if (list[j].lockedHeart != null)
											{
												list[j].lockedHeart.SetActive(false);
											}
											if (list[j].unlockedHeart != null)
											{
												list[j].unlockedHeart.SetActive(false);
											}
											if (list[j].orderNumberText != null)
											{
												list[j].orderNumberText.gameObject.SetActive(false);
											}
											// The percent text's parent is hidden only when it is
											// a separate object. If that parent were the row
											// itself, hiding it would hide the whole row.
											if (list[j].percentText != null && list[j].percentText.transform.parent != null && list[j].percentText.transform.parent.gameObject != list[j].gameObject)
											{
												list[j].percentText.transform.parent.gameObject.SetActive(false);
											}
											if (list[j].loungeLooksCountParent != null)
											{
												int num3 = this.GetLoungeLooksCount(this.currentStorySave.Body.Effects[j].Tail);
												if (num3 > 0)
												{
													list[j].loungeLooksCountParent.SetActive(true);
													if (list[j].loungeLooksCountText != null)
													{
														list[j].loungeLooksCountText.text = num3.ToString();
													}
												}
												else
												{
													list[j].loungeLooksCountParent.SetActive(false);
												}
											}
										}
										num2++;
									}
								}
							}
							return;
						}
						return;
					}
				}
				// Reached when the feature is off or the filter matched nothing, and it leaves the
				// chosen panel hidden.
				gameObject.SetActive(false);
			}
			catch (Exception ex)
			{
				gameObject.SetActive(false);
				GameUtils.LogException3(ex);
			}
		}
	}

	private void DispatchFastForwardState()
	{
		if (this.prefabVersion == 1)
		{
			return;
		}
		if (this.fastForwardEnabled)
		{
			EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderFastForwardEnable, 0f);
			return;
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderFastForwardDisable, 0f);
	}

	private void DispatchAutoReadState()
	{
		if (this.prefabVersion == 1)
		{
			return;
		}
		if (this.autoReadEnabled)
		{
			EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderAutoReadEnable, 0f);
			return;
		}
		EventDispatcher.Instance.Dispatch(onStoryInterfaceHeaderAutoReadDisable, 0f);
	}

	/// <summary>
	/// Does nothing unless both stat rows exist. Stats are split over two rows at a point set by
	/// the count: 5 stats split at 3, more than 5 at 4, and fewer than 5 use only the first row.
	/// For example, 7 stats put 0 to 3 in row one and 4 to 6 in statsIcons2 slots 0 to 2.
	/// </summary>
	private void UpdateStats()
	{
		if (this.prefabVersion == 1)
		{
			return;
		}
		if (this.statsParent != null && this.statsParent2 != null)
		{
			try
			{
				if (this.statsEnabled)
				{
					if (this.statsValues != null && this.statsSprites != null)
					{
						int num = -1;
						if (this.statsValues.Length == 5)
						{
							num = 3;
						}
						else if (this.statsValues.Length > 5)
						{
							num = 4;
						}
						this.statsParent.SetActive(true);
						for (int i = 0; i < this.statsValues.Length; i++)
						{
							// Each stat must fit every slot list. With no split, i - num becomes i
							// + 1, so a first-row stat also needs statsIcons2 and statsTexts2 to
							// hold more than i entries. Stats that fail the check are skipped
							// without any error.
							if (i < this.statsIcons.Count && i < this.statsTexts.Count && i < this.statsSprites.Count && i - num < this.statsIcons2.Count && i - num < this.statsTexts2.Count)
							{
								// The second row is switched on only when the stat at the split
								// index passes the check.
								if (i == num)
								{
									this.statsParent2.SetActive(true);
								}
								if (num < 0 || i < num)
								{
									this.statsIcons[i].gameObject.SetActive(true);
									this.statsIcons[i].sprite = this.statsSprites[i];
									this.statsIcons[i].SetNativeSize();
									this.statsIcons[i].preserveAspect = true;
									this.statsTexts[i].gameObject.SetActive(true);
									// Values are formatted compactly, with a different style when
									// the selected language is Russian.
									this.statsTexts[i].text = GameUtils.FormatCompactNumber(this.statsValues[i].Value(), LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
									this.statsTexts[i].SetText(GameUtils.FormatCompactNumber(this.statsValues[i].Value(), LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru), true);
								}
								else
								{
									this.statsIcons2[i - num].gameObject.SetActive(true);
									this.statsIcons2[i - num].sprite = this.statsSprites[i];
									this.statsIcons2[i - num].SetNativeSize();
									this.statsIcons2[i - num].preserveAspect = true;
									this.statsTexts2[i - num].gameObject.SetActive(true);
									this.statsTexts2[i - num].text = GameUtils.FormatCompactNumber(this.statsValues[i].Value(), LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru);
									this.statsTexts2[i - num].SetText(GameUtils.FormatCompactNumber(this.statsValues[i].Value(), LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru), true);
								}
							}
						}
					}
				}
				else
				{
					this.statsParent.SetActive(false);
					this.statsParent2.SetActive(false);
				}
			}
			catch (Exception ex)
			{
				this.statsParent.SetActive(false);
				this.statsParent2.SetActive(false);
				GameUtils.LogException3(ex);
			}
		}
	}

	/// <summary>
	/// Runs every frame. The header's alpha is snapped to 0 or 1 for the undo button's
	/// OffsetVertical, and the button moves only while its action is active and the screen's
	/// height-over-width ratio is above 1.4444444. The blur gradient offset is set only while the
	/// header is showing or visible.
	/// </summary>
	private void Update()
	{
		if (this.canvasGroup != null)
		{
			float alpha = this.canvasGroup.alpha;
			if (alpha <= 0.01f)
			{
				alpha = 0f;
			}
			else
			{
				alpha = 1f;
			}
			if (this.prefabVersion == 1)
			{
				if (this.interfaceUndoButton != null && this.interfaceUndoButton.buttonAction.activeSelf && DisplayTuning.AspectRatioHeightOverWidthI() > 1.4444444f)
				{
					if (this.gamePassLayoutApplied)
					{
						this.interfaceUndoButton.OffsetVertical(alpha, -230f);
					}
					else
					{
						this.interfaceUndoButton.OffsetVertical(alpha, -141f);
					}
				}
				if (this.showCoroutine != null || this.canvasGroup.alpha > 0.01f)
				{
					UnityStandardAssets.ImageEffects.BlurOptimized.verticalOffsetForRenderTargetMorphGradient = 0.5f;
				}
			}
			else
			{
				// The offset is built up from -210 with fixed steps for each open section. For
				// example, pass row, first stats row and full love-interest panel with 7 active
				// gives -210 - 89 - 74 - 121 - 121 = -615. With more than 5 active, one extra 121
				// step is added for every whole 5, using integer division, so 10 active adds 242.
				this.undoButtonOffset = -210;
				if (this.gamePassLayoutApplied)
				{
					this.undoButtonOffset -= 89;
				}
				if (this.statsParent != null && this.statsParent.activeSelf)
				{
					this.undoButtonOffset -= 74;
				}
				if (this.statsParent2 != null && this.statsParent2.activeSelf)
				{
					this.undoButtonOffset -= 74;
				}
				if ((this.loveInterestsParent != null && this.loveInterestsParent.activeSelf) || (this.loveInterestsParent2 != null && this.loveInterestsParent2.activeSelf))
				{
					this.undoButtonOffset -= 121;
					if (this.activeLoveInterestCount > 5)
					{
						this.undoButtonOffset -= this.activeLoveInterestCount / 5 * 121;
					}
				}
				if (this.interfaceUndoButton != null && this.interfaceUndoButton.buttonAction.activeSelf && DisplayTuning.AspectRatioHeightOverWidthI() > 1.4444444f)
				{
					this.interfaceUndoButton.OffsetVertical(alpha, (float)this.undoButtonOffset);
				}
				// The blur offset is the offset's size as a fraction of 1366, clamped to 0..1,
				// plus 0.2. For example, -615 gives about 0.45 + 0.2, which is 0.65.
				this.blurOffset = Mathf.Clamp01(Mathf.Abs((float)this.undoButtonOffset) / 1366f) + 0.2f;
				if (this.showCoroutine != null || this.canvasGroup.alpha > 0.01f)
				{
					UnityStandardAssets.ImageEffects.BlurOptimized.verticalOffsetForRenderTargetMorphGradient = this.blurOffset;
				}
			}
		}
		if (this.prefabVersion > 1)
		{
			if (this.optionsCanvasGroup != null)
			{
				// While the options or the whole header is below 0.9 alpha, the open panels are
				// made non-interactable and Update returns. They become interactable again on the
				// first frame both are at or above 0.9.
				if (this.optionsCanvasGroup.alpha < 0.9f || this.canvasGroup.alpha < 0.9f)
				{
					if (this.loveInterestsParentCanvasGroup != null && this.loveInterestsParent != null && this.loveInterestsParent.activeSelf)
					{
						this.loveInterestsParentCanvasGroup.interactable = false;
					}
					if (this.loveInterestsParentCanvasGroup2 != null && this.loveInterestsParent2 != null && this.loveInterestsParent2.activeSelf)
					{
						this.loveInterestsParentCanvasGroup2.interactable = false;
					}
					if (this.statsParentCanvasGroup != null && this.statsParent != null && this.statsParent.activeSelf)
					{
						this.statsParentCanvasGroup.interactable = false;
					}
					if (this.statsParentCanvasGroup2 != null && this.statsParent2 != null && this.statsParent2.activeSelf)
					{
						this.statsParentCanvasGroup2.interactable = false;
						return;
					}
					return;
				}
			}
			if (this.loveInterestsParentCanvasGroup != null && this.loveInterestsParent != null && this.loveInterestsParent.activeSelf)
			{
				this.loveInterestsParentCanvasGroup.interactable = true;
			}
			if (this.loveInterestsParentCanvasGroup2 != null && this.loveInterestsParent2 != null && this.loveInterestsParent2.activeSelf)
			{
				this.loveInterestsParentCanvasGroup2.interactable = true;
			}
			if (this.statsParentCanvasGroup != null && this.statsParent != null && this.statsParent.activeSelf)
			{
				this.statsParentCanvasGroup.interactable = true;
			}
			if (this.statsParentCanvasGroup2 != null && this.statsParent2 != null && this.statsParent2.activeSelf)
			{
				this.statsParentCanvasGroup2.interactable = true;
			}
		}
	}

	/// <summary>
	/// Only stores the references. They appear on the next UpdateStats, which runs from the stats
	/// toggle or UpdateGamePassOptions with updatePanels set.
	/// </summary>
	public void UpdateStatsData(SafeCounter[] data, List<Sprite> sprites)
	{
		this.statsValues = data;
		this.statsSprites = sprites;
	}

	/// <summary>
	/// Shows the disc only when the wardrobe is available and the pending reward count for this
	/// anthology and the current story is above 0. The label is capped at 99, and an exception
	/// counts as 0, which hides the disc.
	/// </summary>
	public void UpdateWardrobeNewLooksDisc(bool available)
	{
		if (this.wardrobeNewLooksDisc == null)
		{
			return;
		}
		int num = 0;
		try
		{
			if (available)
			{
				num = StoryProgress.GetPendingRewardCount(StoryInterfaceHeaderManager.anthologyIndex, Account.Instance2.ResolveCurrentStory());
			}
			if (num > 0 && this.wardrobeNewLooksText != null)
			{
				this.wardrobeNewLooksText.SetText(Mathf.Min(num, 99).ToString(), true);
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			num = 0;
		}
		this.wardrobeNewLooksDisc.SetActive(num > 0);
	}

	/// <summary>
	/// Love-interest rows read this save on the next UpdateLoveInterests. With no save set, the
	/// panel can open with no rows filled.
	/// </summary>
	public void SetCurrentStorySave(StorySaveData ssave)
	{
		this.currentStorySave = ssave;
	}
}
