/*
 * Runs the store screen: it shows the store's product rows, starts purchases, restores and checks
 * of pending receipts, and answers the purchase manager's results with popups. Show and
 * ShowAndPurchaseProduct prepare the view and, after a one-second delay, pass a request kind and
 * product id to HandlePurchaseIntent. That method reads the purchase manager's validation state
 * and starts a purchase, a restore or a validation coroutine, or warns that another operation is
 * still running. Results come back as dispatcher events subscribed in OnEnable.
 * OnValidatePendingProcessed shows the success popup, sends attribution events, purges profile
 * entries and saves the account. The kind and product of the last request are kept so a retry
 * popup can repeat it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subscribes to its events only while enabled, so the GameObject must be active for purchase
/// results to reach it. Leaving deactivates the object, which removes the subscriptions again.
/// </summary>
public partial class PurchasingViewManager : MonoBehaviour
{
	// Here the constants reside

	#region constants
	public const string onPurchasingViewLeave = "OnPurchasingViewLeave";
	#endregion

	// Here the attributes are being declared.


	#region attributes
	public UnityEngine.UI.Image lobbyBackround;
	/// <summary>
	/// Slots for regular products whose Energy is zero and Hearts is positive. SetupBalanceRows
	/// fills them in ranking order, and products beyond the slot count are not shown.
	/// </summary>
	public System.Collections.Generic.List<ProductThumbnailManager> regularProductThumbnailsHard;
	/// <summary>
	/// Slots for regular products with a positive Energy value. A product with both Energy and
	/// Hearts goes here, never into the hard list.
	/// </summary>
	public System.Collections.Generic.List<ProductThumbnailManager> regularProductThumbnailsEnergy;
	/// <summary>
	/// Slots for products whose Stars value is not 0. A product is placed here only if the account
	/// has a profile entry for its id.
	/// </summary>
	public System.Collections.Generic.List<ProductThumbnailManager> offerProductThumbnails;
	/// <summary>
	/// Looked up by product id in GetProductThumbnailGraphics. A product with no matching entry
	/// gets no slot.
	/// </summary>
	public System.Collections.Generic.List<ProducThumbnailGraphics> productThumbnailsGraphics;
	/// <summary>
	/// Objects shown only when currencyFilterType is non-zero and hidden when it is 0. energyFilter
	/// follows the opposite rule.
	/// </summary>
	public System.Collections.Generic.List<GameObject> hardCurrencyFilter;
	public System.Collections.Generic.List<GameObject> energyFilter;
	public GameObject hardCurrencyTrigger;
	public GameObject energyTrigger;
	public TMPro.TextMeshProUGUI diamondsText;
	public TMPro.TextMeshProUGUI teaText;
	public GameObject restorePurchasesButton;
	public ParticleSystem logoBackgroundSnowParticles;
	/// <summary>
	/// Static fields, so every instance shares them. Both start at -1.
	/// </summary>
	public static int activeAnthology = -1;
	public static int activeStory = -1;

	/// <summary>
	/// Copied from the Show or ShowAndPurchaseProduct argument. When true, closing a purchase
	/// success popup leaves the view. When false, it only rebuilds the rows.
	/// </summary>
	private bool automatedCheck;
	/// <summary>
	/// 0 selects the energy filter, and any other value selects the hard currency filter.
	/// OnTumblerClick switches it between 0 and 1, while SetResourcesFilter may store any enum
	/// value.
	/// </summary>
	private int currencyFilterType;
	/// <summary>
	/// Fetched on first use in SetupAndShow. If the object has no CanvasGroup, the alpha reset is
	/// skipped.
	/// </summary>
	private CanvasGroup thisCanvasGroup;
	/// <summary>
	/// Request kind and product id of the last HandlePurchaseIntent call. OnPurchasingViewRetry
	/// replays them. SetupAndShow resets them to AutomatedCheck and an empty id.
	/// </summary>
	private StoreRequestKind currentIntent = StoreRequestKind.AutomatedCheck;
	private string productIdLandingContext = "";
	#endregion

	#region MonoBehaviour methods
	/// <summary>
	/// Opens a mail draft to the configured support address with an empty body. The subject carries
	/// the app version, the environment, the device id and three display or platform tags, so
	/// support can identify the device.
	/// </summary>
	private void ContactCustomerService()
	{
		UrlLauncher.OpenMailtoLink(AppConfig.SupportEmail, "Romance Club (Windows " + AppManager.Instance.environmentSettings.appVersion + " " + AppManager.Instance.environmentSettings.appEnvironment.ToString() + ") - Payment Issue Inquiry (" + Account.Instance2.DeviceId + ", " + DisplayTuning.GetResolutionTierLabel() + "-" + DisplayTuning.GetTextureFormatTag() + "-" + PlatformChecks.GetCurrentTier().ToString() + ")", "");
	}

	/// <summary>
	/// Each Subscribe here must have a matching UnsubscribeC in OnDisable. Otherwise the handlers
	/// keep firing while the view is hidden, or run twice after it is enabled again.
	/// </summary>
	private void OnEnable()
	{
		EventDispatcher.Instance.Subscribe("OnNeedToShowConnectingAnimation", OnNeedToShowConnectingAnimation);
		EventDispatcher.Instance.Subscribe("OnRestorePurchasesFailedUnknown", OnRestorePurchasesFailedUnknown);
		EventDispatcher.Instance.Subscribe("OnRestorePurchasesFailedInvalidPlatform", OnRestorePurchasesFailedInvalidPlatform);
		EventDispatcher.Instance.Subscribe("OnPurchasingNotInitialized", OnPurchasingNotInitialized);
		EventDispatcher.Instance.Subscribe("OnPurchaseSuccess", OnPurchaseSuccess);
		EventDispatcher.Instance.Subscribe("OnPurchaseFailed", OnPurchaseFailed);
		EventDispatcher.Instance.Subscribe("OnValidatePendingProcessed", OnValidatePendingProcessed);
		EventDispatcher.Instance.Subscribe("OnRestorePurchasesZeroResult", OnRestorePurchasesZeroResult);
		EventDispatcher.Instance.Subscribe("OnGenericPopupManagerHide", OnGenericPopupManagerHide);
		EventDispatcher.Instance.Subscribe("OnApplicationFocusNeedToUpdateCurrency", OnApplicationFocusNeedToUpdateCurrency);
		EventDispatcher.Instance.Subscribe("OnApplicationRestart", OnApplicationRestart);
		// Hidden every time the view is enabled. Nothing in this class turns it back on.
		restorePurchasesButton.SetActive(false);
	}
	#endregion


	#region public methods
	/// <summary>
	/// Opens the store and, if the product id is not empty, buys that product after a one-second
	/// delay. With an empty id the delayed step becomes an automated check. If IAP is not
	/// initialized, an error popup replaces the purchase, and both of its buttons leave the view
	/// through OnPurchasingViewLeaveError.
	/// </summary>
	public void ShowAndPurchaseProduct(string _productId, bool showAndAddC)
	{
		automatedCheck = showAndAddC;
		SetupAndShow();
		UpdateBalanceTexts();

		if (!PurchaseManagerBridge.Instance.GetPurchaseManager().IsInitialized())
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror011"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPurchasingViewLeaveError, OnPurchasingViewLeaveError, UiScreenId.popupPurchasingNotInitialized, 0f, 28);
			// Paired with the Deactivate calls made before store operations. Every result or error
			// path below calls Restore again.
			ApplicationFocusManager.Restore();
		}
		else
		{
			// The delay lets the fade and screen setup run before the purchase state is read.
			StartCoroutine(PurchaseIntentStartDelayed(_productId));
		}
	}

	/// <summary>
	/// Follow-up for failed payments. It is wired to both buttons of almost every error popup and
	/// runs after leaving with an error. For Russian with the GameBalance switch on, it opens the
	/// web link of the product thumbnail accessed last. Otherwise it shows a popup whose button
	/// calls ContactCustomerService.
	/// </summary>
	private void SendStatsNoValidPayment()
	{
		if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru && GameBalance.Instance.IsAlwaysEnabled())
		{
			CommonUserInterface.Instance.ShowPopupOnlineResources(ProductThumbnailManager.lastAccessedProductWebLink, -1);
			return;
		}
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("paymenterrresolution"), LocalizationManager2.Instance.GetLocalizedText("contactcustservice"), ContactCustomerService, UiScreenId.popupTools, 0.1f, 28);
	}

	/// <summary>
	/// Restore failed for an unlisted reason: hide the spinner, show an error, and restore focus
	/// handling.
	/// </summary>
	private void OnRestorePurchasesFailedUnknown()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror007"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
		ApplicationFocusManager.Restore();
	}

	/// <summary>
	/// Used when IAP is not initialized. The rows are rebuilt (all hidden, because IAP is down),
	/// then the fade leads to LeaveWithError.
	/// </summary>
	public void OnPurchasingViewLeaveError()
	{
		SetupBalanceRows();
		CommonUserInterface.Instance.GetFader().FadeIn(LeaveWithError);
	}

	/// <summary>
	/// Shows the spinner, waits 0.5 s, then starts Facebook initialization. It waits up to six more
	/// 0.5 s steps, 3 s at most. Once initialization reports done, the remaining iterations pass
	/// without waiting. Settings open afterwards whether or not initialization succeeded.
	/// </summary>
	private System.Collections.IEnumerator TryInitializeFacebookManager()
	{
		CommonUserInterface.Instance.ShowConnectingAnimation(96);
		yield return new WaitForSeconds(0.5f);
		FacebookManager.Instance.InitializeFacebookManager();
		for (int i = 0; i < 6; i++)
		{
			if (!FacebookManager.Instance.IsFacebookManagerInitialized())
			{
				yield return new WaitForSeconds(0.5f);
			}
		}
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowSettings(true, false, true);
	}

	/// <summary>
	/// Picks the popup text from the failure reason reported by the purchase manager. Every case
	/// hides the spinner first, routes both buttons to SendStatsNoValidPayment and restores focus
	/// handling. Reasons not listed fall to the default text.
	/// </summary>
	private void OnPurchaseFailed()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();

		switch (PurchaseManagerBridge.Instance.GetPurchaseManager().GetPurchaseFailedReason())
		{
			case UnityEngine.Purchasing.PurchaseFailureReason.ExistingPurchasePending:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror001"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.PaymentDeclined:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmtdeclined"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.ProductUnavailable:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror002"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.UserCancelled:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmtusercancelled"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror003"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.SignatureInvalid:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror004"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.DuplicateTransaction:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror010"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			// The cases below are matched by their raw numeric enum values rather than by named
			// members.
			case (UnityEngine.Purchasing.PurchaseFailureReason)9:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror012"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case (UnityEngine.Purchasing.PurchaseFailureReason)8:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror013"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			case UnityEngine.Purchasing.PurchaseFailureReason.Unknown:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror014"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
			default:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror005"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				ApplicationFocusManager.Restore();
				break;
		}
	}

	/// <summary>
	/// Shows the purchase hint spinner for one second, then deactivates focus handling and starts
	/// the store purchase. The result arrives later as OnPurchaseSuccess or OnPurchaseFailed.
	/// </summary>
	private System.Collections.IEnumerator StartPurchaseDelayed(string _productId)
	{
		CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintpurchase"), 128);
		yield return new WaitForSeconds(1f);
		ApplicationFocusManager.Deactivate();
		PurchaseManagerBridge.Instance.GetPurchaseManager().StartPurchase(_productId);
	}

	/// <summary>
	/// Same as OnPurchasingViewLeave, but it uses GetOrFindInstance to reach the shared UI.
	/// </summary>
	public void ExitPurchasingView()
	{
		SetupBalanceRows();
		CommonUserInterface.GetOrFindInstance().GetFader().FadeIn(LeaveView);
	}

	/// <summary>
	/// Runs one second after the view opens. An empty id means no product was requested, so only
	/// pending receipts are checked. Example: Show passes "" and gives AutomatedCheck, while
	/// ShowAndPurchaseProduct("p1") gives PurchaseIntent with "p1".
	/// </summary>
	private System.Collections.IEnumerator PurchaseIntentStartDelayed(string _productId)
	{
		yield return new WaitForSeconds(1f);

		// A null id would throw here. Callers in this class pass "" when there is no product.
		if (_productId.Length == 0)
		{
			HandlePurchaseIntent(StoreRequestKind.AutomatedCheck, "");
		}
		else
		{
			HandlePurchaseIntent(StoreRequestKind.PurchaseIntent, _productId);
		}
	}

	/// <summary>
	/// Rebuilds the rows before the fade, then LeaveView pops the screen, deactivates the object
	/// and dispatches the leave event.
	/// </summary>
	public void OnPurchasingViewLeave()
	{
		SetupBalanceRows();
		CommonUserInterface.Instance.GetFader().FadeIn(LeaveView);
	}

	/// <summary>
	/// Turns on the trigger and filter objects of one currency and turns off the other set. It runs
	/// only at the end of SetupBalanceRows and from OnTumblerClick. When IAP is not initialized,
	/// SetupBalanceRows returns early, so both triggers stay off as SetupAndShow left them.
	/// </summary>
	private void SetupCurrencyFilters()
	{
		if (currencyFilterType == 0)
		{
			energyTrigger.SetActive(true);
			hardCurrencyTrigger.SetActive(false);

			for (int i = 0; i < hardCurrencyFilter.Count; i++)
			{
				hardCurrencyFilter[i].SetActive(false);
			}
			for (int i = 0; i < energyFilter.Count; i++)
			{
				energyFilter[i].SetActive(true);
			}
		}
		else
		{
			energyTrigger.SetActive(false);
			hardCurrencyTrigger.SetActive(true);

			for (int i = 0; i < hardCurrencyFilter.Count; i++)
			{
				hardCurrencyFilter[i].SetActive(true);
			}
			for (int i = 0; i < energyFilter.Count; i++)
			{
				energyFilter[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Event-driven spinner with the validating hint. The matching hide happens in
	/// OnValidatePendingProcessed.
	/// </summary>
	private void OnNeedToShowConnectingAnimation()
	{
		CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintvalidating"), 128);
	}

	/// <summary>
	/// Called when the app regains focus and the currency may have changed. The texts jump to the
	/// new value instead of counting up.
	/// </summary>
	private void OnApplicationFocusNeedToUpdateCurrency()
	{
		UpdateBalanceTextsInstant();
	}

	/// <summary>
	/// Reported by the purchase manager when it was not ready for a request. Both buttons lead to
	/// the payment-help follow-up.
	/// </summary>
	private void OnPurchasingNotInitialized()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror006"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
		ApplicationFocusManager.Restore();
	}
	#endregion


	#region private methods

	/// <summary>
	/// True for every state except PurchaseFailed, ValidateSuccess and Idle. Example:
	/// ValidatePending and PurchaseInProgress give true, and Idle gives false. These are the same
	/// three states in which HandlePurchaseIntent may start a new purchase or restore.
	/// </summary>
	public static bool PurchaseProcessingRequired(PurchaseValidationState _state)
	{
		if (_state != PurchaseValidationState.PurchaseFailed && _state != PurchaseValidationState.ValidateSuccess && _state != PurchaseValidationState.Idle)
		{
			return true;
		}
		return false;
	}
	private void RestorePurchasesIntent()
	{
		HandlePurchaseIntent(StoreRequestKind.RestorePurchases, "");
	}

	/// <summary>
	/// Detaches the view from scene unloading. Call it on a root object, because Unity only applies
	/// DontDestroyOnLoad to root GameObjects.
	/// </summary>
	public void DontDestroyOnLoad()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// Stores the enum as an int. The filter is applied on the next SetupBalanceRows or
	/// OnTumblerClick, not right away.
	/// </summary>
	public void SetResourcesFilter(CurrencyType2 filterType)
	{
		currencyFilterType = (int)filterType;
	}

	private void OnRestorePurchasesFailedInvalidPlatform()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror008"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
		ApplicationFocusManager.Restore();
	}

	/// <summary>
	/// With false as the second argument, the local position, rotation and scale are kept rather
	/// than the world transform. A null parent moves the view to the scene root.
	/// </summary>
	public void SetParent(GameObject _Parent)
	{
		if (null != _Parent)
		{
			base.gameObject.transform.SetParent(_Parent.transform, false);
		}
		else
		{
			base.gameObject.transform.SetParent(null, false);
		}
	}

	/// <summary>
	/// Leaves the view, then shows the payment-help follow-up, so the help popup appears on the
	/// screen beneath the store.
	/// </summary>
	private void LeaveWithError()
	{
		LeaveLogic();
		EventDispatcher.Instance.Dispatch(onPurchasingViewLeave, 0f);
		SendStatsNoValidPayment();
	}

	private void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC("OnNeedToShowConnectingAnimation", OnNeedToShowConnectingAnimation);
		EventDispatcher.Instance.UnsubscribeC("OnRestorePurchasesFailedUnknown", OnRestorePurchasesFailedUnknown);
		EventDispatcher.Instance.UnsubscribeC("OnRestorePurchasesFailedInvalidPlatform", OnRestorePurchasesFailedInvalidPlatform);
		EventDispatcher.Instance.UnsubscribeC("OnPurchasingNotInitialized", OnPurchasingNotInitialized);
		EventDispatcher.Instance.UnsubscribeC("OnPurchaseSuccess", OnPurchaseSuccess);
		EventDispatcher.Instance.UnsubscribeC("OnPurchaseFailed", OnPurchaseFailed);
		EventDispatcher.Instance.UnsubscribeC("OnValidatePendingProcessed", OnValidatePendingProcessed);
		EventDispatcher.Instance.UnsubscribeC("OnRestorePurchasesZeroResult", OnRestorePurchasesZeroResult);
		EventDispatcher.Instance.UnsubscribeC("OnGenericPopupManagerHide", OnGenericPopupManagerHide);
		EventDispatcher.Instance.UnsubscribeC("OnApplicationFocusNeedToUpdateCurrency", OnApplicationFocusNeedToUpdateCurrency);
		EventDispatcher.Instance.UnsubscribeC("OnApplicationRestart", OnApplicationRestart);
	}

	/// <summary>
	/// Records the request for retries, then acts on the purchase manager's state. Pending or
	/// failed validations always run first, even for a purchase request, so the new purchase is
	/// dropped. In Idle, PurchaseFailed or ValidateSuccess, a purchase needs a non-empty id. An
	/// AutomatedCheck does nothing there. While a purchase or validation is running, user requests
	/// get a retry popup and automated checks are ignored silently. States not listed do nothing.
	/// </summary>
	private void HandlePurchaseIntent(StoreRequestKind _intent, string _payload)
	{
		currentIntent = _intent;
		productIdLandingContext = _payload;
		PurchaseValidationState state = PurchaseManagerBridge.Instance.GetPurchaseManager().GetState();
		switch (state)
		{
			case PurchaseValidationState.Idle:
			case PurchaseValidationState.PurchaseFailed:
			case PurchaseValidationState.ValidateSuccess:
				if (currentIntent == StoreRequestKind.PurchaseIntent && _payload.Length > 0)
				{
					StartCoroutine(StartPurchaseDelayed(_payload));
					return;
				}
				if (currentIntent == StoreRequestKind.RestorePurchases)
				{
					StartCoroutine(RestorePurchasesIntentStartDelayed());
					return;
				}
				break;

			case PurchaseValidationState.ValidateException:
			case PurchaseValidationState.ValidateFailed:
			case PurchaseValidationState.ValidatePending:
				StartCoroutine(ValidatePendingPurchasesIntentStartDelayed());
				return;

			case PurchaseValidationState.PurchaseInProgress:
			case PurchaseValidationState.ValidateInProgress:
				if (currentIntent != StoreRequestKind.AutomatedCheck)
				{
					// Retry calls HandlePurchaseIntent again with the stored kind and id, so it
					// succeeds once the running operation has finished.
					CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror009"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnPurchasingViewRetry, UiScreenId.popupPurchaseError, 0f, 28);
					GameUtils.LogDebugIfOn("Invalid Purchase Manager State.");
					ApplicationFocusManager.Restore();
				}
				break;
		}
	}

	/// <summary>
	/// Normal exit path reached after the fade-in. LeaveLogic runs before the event so that
	/// listeners see the screen already popped.
	/// </summary>
	private void LeaveView()
	{
		LeaveLogic();
		EventDispatcher.Instance.Dispatch(onPurchasingViewLeave, 0f);
	}

	/// <summary>
	/// Replays the last request. After SetupAndShow, that is AutomatedCheck with an empty id.
	/// </summary>
	public void OnPurchasingViewRetry()
	{
		HandlePurchaseIntent(currentIntent, productIdLandingContext);
	}

	/// <summary>
	/// Spinner for one second, then the purchase manager's validation coroutine is started on this
	/// MonoBehaviour. Disabling the view stops that coroutine. The outcome arrives as
	/// OnValidatePendingProcessed.
	/// </summary>
	private System.Collections.IEnumerator ValidatePendingPurchasesIntentStartDelayed()
	{
		CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintvalidating"), 128);
		yield return new WaitForSeconds(1f);
		ApplicationFocusManager.Deactivate();
		StartCoroutine(PurchaseManagerBridge.Instance.GetPurchaseManager().ValidatePendingPurchases());
		yield break;
	}

	/// <summary>
	/// Entry point for product thumbnails. It skips the one-second delay used when the view opens.
	/// </summary>
	public void PurchaseProduct(string _productId)
	{
		HandlePurchaseIntent(StoreRequestKind.PurchaseIntent, _productId);
	}

	/// <summary>
	/// Popups closing over other screens are ignored. Only when the store is on top are the balance
	/// texts animated to the current account values.
	/// </summary>
	private void OnGenericPopupManagerHide()
	{
		if (ScreenStack.PeekScreen() != UiScreenId.screenPurchasing)
		{
			return;
		}
		UpdateBalanceTexts();
	}

	/// <summary>
	/// Shared opening steps: make the view visible, start the particles, hide both filter triggers
	/// until SetupBalanceRows decides, push the screen, fade in, and forget any earlier request. It
	/// also sets IsPendingCommit on the account.
	/// </summary>
	private void SetupAndShow()
	{
		if (null == thisCanvasGroup)
		{
			thisCanvasGroup = GetComponent<CanvasGroup>();
		}
		if (null != thisCanvasGroup)
		{
			thisCanvasGroup.alpha = 1f;
		}
		gameObject.SetActive(true);
		logoBackgroundSnowParticles.Play();
		hardCurrencyTrigger.SetActive(false);
		energyTrigger.SetActive(false);
		ScreenStack.PushScreen(UiScreenId.screenPurchasing);
		CommonUserInterface.Instance.GetFader().FadeOut(null);
		productIdLandingContext = "";
		currentIntent = StoreRequestKind.AutomatedCheck;
		SetupBalanceRows();
		Account.Instance2.IsPendingCommit = true;
	}

	/// <summary>
	/// Linear search that returns the first entry whose id matches exactly, using case-sensitive
	/// ordinal string comparison, or null when none matches.
	/// </summary>
	public ProducThumbnailGraphics GetProductThumbnailGraphics(string productId)
	{
		for (int i = 0; i < productThumbnailsGraphics.Count; i++)
		{
			if (productThumbnailsGraphics[i].id.Equals(productId))
			{
				return productThumbnailsGraphics[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Russian users get the Russian link from the lobby data asset, and every other language gets
	/// the English one.
	/// </summary>
	public void OnOnlineResourcesClick()
	{
		if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
		{
			CommonUserInterface.Instance.ShowPopupOnlineResources(AssetsManager.Instance2.lobbyDataAsset.onlineResourcesLink, -1);
			return;
		}
		CommonUserInterface.Instance.ShowPopupOnlineResources(AssetsManager.Instance2.lobbyDataAsset.onlineResourcesLinkEn, -1);
	}

	/// <summary>
	/// Spinner with the processing hint for one second, then focus handling is deactivated and the
	/// store restore begins. Results come back as the restore events or OnValidatePendingProcessed.
	/// </summary>
	private System.Collections.IEnumerator RestorePurchasesIntentStartDelayed()
	{
		CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetLocalizedText("hintprocessing"), 128);
		yield return new WaitForSeconds(1f);
		ApplicationFocusManager.Deactivate();
		PurchaseManagerBridge.Instance.GetPurchaseManager().RestorePurchases();
		yield break;
	}

	/// <summary>
	/// Restore finished without finding any purchases, and it is reported as an error.
	/// </summary>
	private void OnRestorePurchasesZeroResult()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmtrestorezero"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
		ApplicationFocusManager.Restore();
	}

	/// <summary>
	/// Pops the screen only if it is on top, hides the object and fades out the fader. Deactivating
	/// the object also fires OnDisable, which removes all event subscriptions.
	/// </summary>
	private void LeaveLogic()
	{
		ScreenStack.PopIfTopOnly(UiScreenId.screenPurchasing);
		gameObject.SetActive(false);
		CommonUserInterface.Instance.GetFader().FadeOut(null);
	}

	private void RefreshBalanceRows()
	{
		SetupBalanceRows();
	}

	/// <summary>
	/// Handles the end of receipt validation. The spinner is hidden first in every case. Restore
	/// and SaveAll run after any state, so the account is saved even on failure.
	/// </summary>
	private void OnValidatePendingProcessed()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		PurchaseValidationState state = PurchaseManagerBridge.Instance.GetPurchaseManager().GetState();
		switch (state)
		{
			case PurchaseValidationState.ValidateSuccess:
				// A restore only confirms and purges the profile entry of every validated product.
				// It sends no attribution events.
				if (currentIntent == StoreRequestKind.RestorePurchases)
				{
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtrestored"), LocalizationManager2.Instance.GetLocalizedText("ok"), RefreshBalanceRows, RefreshBalanceRows, UiScreenId.popupPurchaseRestoreSuccess, 0f, 28);
					List<PurchaseInfoProvider> validatedPurchases = PurchaseManagerBridge.Instance.GetPurchaseManager().GetValidatedPurchases();
					for (int i = 0; i < validatedPurchases.Count; i++)
					{
						Account.Instance2.PurgeEntriesByKey(GameUtils.ReturnTextVerbatim(validatedPurchases[i].GetProductIdOrEmpty()));
					}
				}
				else
				{
					List<PurchaseInfoProvider> validatedPurchases2 = PurchaseManagerBridge.Instance.GetPurchaseManager().GetValidatedPurchases();

					// The reward shown in the popup comes only from the first validated purchase.
					// Later ones are reported to analytics and purged, but not shown.
					ProductInfo dataFromPurchaseId = EntryRanking.Instance.FindEntryByNameAlpha(GameUtils.ReturnTextVerbatim(validatedPurchases2[0].GetProductIdOrEmpty()));
					// Automated checks close the store when the popup is dismissed, while a
					// purchase made in the view stays and rebuilds its rows. In both branches a
					// missing product, or zero Hearts and Energy, gives a plain popup. Both values
					// give a combined popup, and otherwise only the non-zero one is shown.
					// Example: Hearts 0 and Energy 50 leads to ShowEnergy(50).
					if (automatedCheck)
					{
						if (dataFromPurchaseId == null || (dataFromPurchaseId.Hearts.Value() == 0 && dataFromPurchaseId.Energy.Value() == 0))
						{
							CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPurchasingViewLeave, OnPurchasingViewLeave, UiScreenId.popupPurchaseSuccess, 0f, 28);
						}
						else if (dataFromPurchaseId.Hearts.Value() != 0 && dataFromPurchaseId.Energy.Value() != 0)
						{
							CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPurchasingViewLeave, OnPurchasingViewLeave, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowDiamondsAndEnergy(dataFromPurchaseId.Hearts.Value(), dataFromPurchaseId.Energy.Value());
						}
						else if (dataFromPurchaseId.Hearts.Value() != 0)
						{
							CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPurchasingViewLeave, OnPurchasingViewLeave, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowDiamonds(dataFromPurchaseId.Hearts.Value());
						}
						else
						{
							CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPurchasingViewLeave, OnPurchasingViewLeave, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowEnergy(dataFromPurchaseId.Energy.Value());
						}
					}
					else if (dataFromPurchaseId == null || (dataFromPurchaseId.Hearts.Value() == 0 && dataFromPurchaseId.Energy.Value() == 0))
					{
						CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), RefreshBalanceRows, RefreshBalanceRows, UiScreenId.popupPurchaseSuccess, 0f, 28);
					}
					else if (dataFromPurchaseId.Hearts.Value() != 0 && dataFromPurchaseId.Energy.Value() != 0)
					{
						CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), RefreshBalanceRows, RefreshBalanceRows, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowDiamondsAndEnergy(dataFromPurchaseId.Hearts.Value(), dataFromPurchaseId.Energy.Value());
					}
					else if (dataFromPurchaseId.Hearts.Value() != 0)
					{
						CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), RefreshBalanceRows, RefreshBalanceRows, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowDiamonds(dataFromPurchaseId.Hearts.Value());
					}
					else
					{
						CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("pmtsuccess"), LocalizationManager2.Instance.GetLocalizedText("ok"), RefreshBalanceRows, RefreshBalanceRows, UiScreenId.popupPurchaseSuccess, 0f, 28).ShowEnergy(dataFromPurchaseId.Energy.Value());
					}
					// Runs for every validated purchase, including the first. The profile entry is
					// purged even if analytics throws, because the try block covers only the event
					// sending.
					for (int i = 0; i < validatedPurchases2.Count; i++)
					{
						ProductInfo dataFromPurchaseId2 = EntryRanking.Instance.FindEntryByNameAlpha(GameUtils.ReturnTextVerbatim(validatedPurchases2[i].GetProductIdOrEmpty()));
						if (dataFromPurchaseId2 == null)
						{
							GameUtils.LogDebugIfEnabled("PurchasingViewManager.OnValidatePendingProcessed(): no balance row for validated product " + validatedPurchases2[i].GetProductIdOrEmpty());
						}
						try
						{
							Dictionary<string, object> dictionary = new Dictionary<string, object>();
							dictionary.Add("af_revenue", validatedPurchases2[i].GetLocalizedPriceOrEmpty());
							dictionary.Add("af_currency", validatedPurchases2[i].GetCurrencyOrDefault());
							dictionary.Add("af_quantity", "1");
							dictionary.Add("af_content_id", validatedPurchases2[i].GetProductIdOrEmpty());
							dictionary.Add("af_order_id", validatedPurchases2[i].GetJsonOrderOrTransactionId());
							AppsFlyerManagerBridge.Instance.SendEvent("af_purchase", dictionary);
							// A subscription event is sent only when the product is found in the
							// ranking data. A product that is not found still gets the purchase
							// event.
							if (dataFromPurchaseId2 != null && dataFromPurchaseId2.ProductType == UnityEngine.Purchasing.ProductType.Subscription)
							{
								Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
								dictionary2.Add("af_content_id", validatedPurchases2[i].GetProductIdOrEmpty());
								dictionary2.Add("af_order_id", validatedPurchases2[i].GetJsonOrderOrTransactionId());
								// Always false here, because this path handles the first
								// validation of a purchase.
								dictionary2.Add("renewal", false);
								AppsFlyerManagerBridge.Instance.SendEvent("af_subscribe", dictionary2);
							}
						}
						catch (System.Exception ex)
						{
							GameUtils.LogException3(ex);
						}
						Account.Instance2.PurgeEntriesByKey(GameUtils.ReturnTextVerbatim(validatedPurchases2[i].GetProductIdOrEmpty()));
					}
				}
				break;

			case PurchaseValidationState.ValidateFailed:
				CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmtfailed"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment).SetOnClickListenerButtonPositive(SendStatsNoValidPayment);
				break;

			case PurchaseValidationState.ValidateException:
				// Both branches show the same retry popup. Closing it opens the payment-help
				// follow-up.
				int resultCode = (int)BackendOperationsManager.Instance2.GetLastOperationCode();
				if (resultCode >= 1 && resultCode <= 3)
				{
					CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror100"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnPurchasingViewRetry, UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment);
				}
				else
				{
					CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror100"), LocalizationManager2.Instance.GetLocalizedText("retry"), OnPurchasingViewRetry, UiScreenId.popupPurchaseError, 0f, 28).SetOnClickListenerButtonClose(SendStatsNoValidPayment);
				}
				break;
		}
		ApplicationFocusManager.Restore();
		Account.Instance2.SaveAll();
	}

	/// <summary>
	/// Validation starts only if the manager moved to ValidatePending. Any other state is only
	/// logged, and the spinner stays until another event hides it.
	/// </summary>
	private void OnPurchaseSuccess()
	{
		if (PurchaseManagerBridge.Instance.GetPurchaseManager().GetState() == PurchaseValidationState.ValidatePending)
		{
			ApplicationFocusManager.Deactivate();
			StartCoroutine(PurchaseManagerBridge.Instance.GetPurchaseManager().ValidatePendingPurchases());
		}
		else
		{
			GameUtils.LogDebugIfOn("OnPurchaseSuccess - invalid state.");
		}
	}

	public void RestorePurchases()
	{
	}

	/// <summary>
	/// Closes the view without fading or dispatching the leave event.
	/// </summary>
	private void OnApplicationRestart()
	{
		Hide();
	}

	/// <summary>
	/// Opens settings at once if Facebook is ready. Otherwise it first tries to initialize Facebook
	/// with the spinner shown.
	/// </summary>
	public void OnSettingsClick()
	{
		if (FacebookManager.Instance.IsFacebookManagerInitialized())
		{
			CommonUserInterface.Instance.ShowSettings(true, false, true);
			return;
		}
		StartCoroutine(TryInitializeFacebookManager());
	}
	#endregion


	#region implementation

	/// <summary>
	/// Opens the store without a product. When IAP is ready, it starts an automated check after one
	/// second and asks the manager to fetch purchases right away, so the fetch begins before the
	/// check reads the state.
	/// </summary>
	public void Show(bool _showAndAddCurrency)
	{
		automatedCheck = _showAndAddCurrency;
		SetupAndShow();
		UpdateBalanceTexts();
		if (!PurchaseManagerBridge.Instance.GetPurchaseManager().IsInitialized())
		{
			CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("pmterror011"), LocalizationManager2.Instance.GetLocalizedText("ok"), OnPurchasingViewLeaveError, OnPurchasingViewLeaveError, UiScreenId.popupPurchasingNotInitialized, 0f, 28);
			ApplicationFocusManager.Restore();
		}
		else
		{
			StartCoroutine(PurchaseIntentStartDelayed(""));
			PurchaseManagerBridge.Instance.GetPurchaseManager().FetchPurchases();
		}
	}

	/// <summary>
	/// Rebuilds every slot from scratch: all slots are hidden first, and nothing is shown when IAP
	/// is not initialized. The first pass sets flag when an eligible special offer (Stars 1) is in
	/// the account profile. The second pass keeps products with Tickets 1, positive Energy or
	/// Hearts, and Keys 1, or Keys 0 only while flag is false. Products the store does not know are
	/// skipped.
	/// </summary>
	private void SetupBalanceRows()
	{
		for (int i = 0; i < regularProductThumbnailsEnergy.Count; i++)
		{
			regularProductThumbnailsEnergy[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < regularProductThumbnailsHard.Count; i++)
		{
			regularProductThumbnailsHard[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < offerProductThumbnails.Count; i++)
		{
			offerProductThumbnails[i].gameObject.SetActive(false);
		}
		if (!PurchaseManagerBridge.Instance.GetPurchaseManager().IsInitialized())
		{
			return;
		}
		List<ProductInfo> productList = EntryRanking.Instance.GetRankedEntriesAlpha();
		bool flag = false;
		for (int j = 0; j < productList.Count; j++)
		{
			// Example: a product with Tickets 1, Energy 100, Stars 1, known to the store and
			// present in the profile sets flag, so every Keys 0 product below is hidden.
			if (productList[j].Tickets.Value() == 1 && (productList[j].Energy.Value() > 0 || productList[j].Hearts.Value() > 0) && PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(productList[j].ProductId) != null && productList[j].Stars.Value() == 1 && Account.Instance2.HasProfileEntry(productList[j].ProductId))
			{
				flag = true;
				break;
			}
		}
		int i2 = 0;
		int i3 = 0;
		int k = 0;
		for (int l = 0; l < productList.Count; l++)
		{
			if (productList[l].Tickets.Value() == 1 && (productList[l].Keys.Value() == 1 || (productList[l].Keys.Value() == 0 && !flag)) && (productList[l].Energy.Value() > 0 || productList[l].Hearts.Value() > 0))
			{
				ProducThumbnailGraphics productThumbnailGraphics = GetProductThumbnailGraphics(productList[l].ProductId);
				LocalizedTextResolver productData = PurchaseManagerBridge.Instance.GetPurchaseManager().GetProductData(productList[l].ProductId);
				if (productData != null)
				{
					// Stars 0 marks a regular pack, and any other value makes it an offer. Each
					// slot counter only advances when a slot was filled, so skipped products leave
					// no gaps.
					if (productList[l].Stars.Value() == 0)
					{
						if (productList[l].Energy.Value() > 0)
						{
							if (i2 < regularProductThumbnailsEnergy.Count && productThumbnailGraphics != null)
							{
								regularProductThumbnailsEnergy[i2].gameObject.SetActive(true);
								regularProductThumbnailsEnergy[i2].Initialize(this, productList[l], productData, productThumbnailGraphics);
								i2++;
							}
						}
						else if (productList[l].Hearts.Value() > 0 && i3 < regularProductThumbnailsHard.Count && productThumbnailGraphics != null)
						{
							regularProductThumbnailsHard[i3].gameObject.SetActive(true);
							regularProductThumbnailsHard[i3].Initialize(this, productList[l], productData, productThumbnailGraphics);
							i3++;
						}
					}
					else if (k < offerProductThumbnails.Count && productThumbnailGraphics != null && Account.Instance2.HasProfileEntry(productList[l].ProductId))
					{
						offerProductThumbnails[k].gameObject.SetActive(true);
						offerProductThumbnails[k].Initialize(this, productList[l], productData, productThumbnailGraphics);
						k++;
					}
				}
			}
		}
		// Runs after the slots are filled so the filter objects reflect currencyFilterType.
		SetupCurrencyFilters();
	}

	/// <summary>
	/// teaText shows CurrentScore and diamondsText shows BestScore. The 1f argument makes the
	/// counters change over time.
	/// </summary>
	private void UpdateBalanceTexts()
	{
		teaText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.CurrentScore.Value(), 1f, 0f);
		diamondsText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.BestScore.Value(), 1f, 0f);
	}

	/// <summary>
	/// Same values as UpdateBalanceTexts, but with -1f in place of 1f.
	/// </summary>
	private void UpdateBalanceTextsInstant()
	{
		teaText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.CurrentScore.Value(), -1f, 0f);
		diamondsText.GetComponent<AnimationTextIncrement>().Set(Account.Instance2.BestScore.Value(), -1f, 0f);
	}

	/// <summary>
	/// Switches the filter between 0 and 1. A stored value above 1 becomes 0. Example: 0 becomes 1
	/// (hard currency), and 1 becomes 2, which wraps to 0 (energy).
	/// </summary>
	public void OnTumblerClick()
	{
		currencyFilterType = currencyFilterType + 1;
		if (currencyFilterType > 1)
		{
			currencyFilterType = 0;
		}
		SetupCurrencyFilters();
	}

	/// <summary>
	/// Hides the view without fading or dispatching the leave event. The screen is popped only if
	/// it is on top, and the particles stop before the object is deactivated.
	/// </summary>
	public void Hide()
	{
		ScreenStack.PopIfTopOnly(UiScreenId.screenPurchasing);
		logoBackgroundSnowParticles.Stop();
		gameObject.SetActive(false);
	}
	#endregion

}
