/*
 * Drives account sign-in on a component found and cached as a single static instance.
 * StartSignInLogic stores the requested provider, a fallback provider, the save source and a hint
 * value in fields, then either asks the matching platform manager to log in or goes straight to
 * StartSignInForProvider. Handlers registered with EventDispatcher read those same fields to pick
 * a popup, switch to the fallback provider, or replay the attempt, and then make an
 * ApplicationFocusManager call. StartSignInLogic must therefore set the fields before any handler
 * runs. RegisterSignInEvents adds subscriptions, and UnsubscribeFromEvents removes its own list
 * unless the app is quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Linq.Expressions;

// AccountSignInManager - This singleton handles the account sign in process

public partial class AccountSignInManager : MonoBehaviour {
	
	/// <summary>
	/// Branches first on signInMode, then on whether the account reports no pending data, then on
	/// currentProvider. Each branch shows one popup or logs. Every branch, the log-only ones
	/// included, falls through to the single SaveAll at the end, so field changes made here are
	/// written once.
	/// </summary>
	private void HandleSourceSignIn() {
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		// The provider's numeric enum value is stored on the account before any branching, so
		// SaveAll persists it even on the log-only paths.
		Account.Instance2.ShopRefreshCount = (int)currentProvider;

		if (signInMode == SaveSource.user) {

			if (Account.Instance2.IsPendingEmpty()) {

				if (currentProvider == LoginProvider.facebook) {

					CommonUserInterface.GetOrFindInstance().ShowGenericPopup(
						LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("[LoadingTheme] asset bundle pipeline still busy after "),
						LocalizationManager2.Instance.TranslateKey("Snapshots/"),
						LocalizationManager2.Instance.TranslateKey("CCC"),
						UiScreenId.popupIncentAd2Success,
						742f,
						121
					);
					ApplicationFocusManager.ResolvePendingRestore();

				} else if (currentProvider == LoginProvider.token) {
					
					CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(
						LocalizationManager2.CreateLoggedInstance().TranslateKey("EnvironmentMorphManager - capture blit unavailable after pre-delay, falling back to fade."),
						LocalizationManager2.CreateLoggedInstance().GetLocalizedText("loungetitles"),
						LocalizationManager2.CreateLoggedInstance().GetLocalizedText("WideScreenScaler.CalculateNewScaleUtil(): returned a "),
						UiScreenId.popupIncentAd2Optin,
						1044f,
						-53
					);
					ApplicationFocusManager.ResolvePendingDisableDeferred();

				} else if (currentProvider == LoginProvider.steam) {
					
					CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(
						LocalizationManager2.CreateLoggedInstance().GetLocalizedText("High/low version preview 2 assets scheme will be re-loaded: recommended setup changed."),
						LocalizationManager2.Instance.TranslateKey("OnChoiceExtendedEnvironmentChangeOnInit"),
						LocalizationManager2.Instance.GetLocalizedText(""),
						UiScreenId.popupIncentAd2Failed,
						389f,
						-29
					);
					ApplicationFocusManager.ResolvePendingDisableFinal();
				
				} else { // should not reach this
					// A provider other than facebook, token or steam only logs here: no popup and
					// no ApplicationFocusManager call, though SaveAll still runs below.
					GameUtils.LogDebugMessageIfEnabled("language");
				}
				
			} else {
				
				// In user mode with pending account data, ShowThanksMessage and
				// ApplyDefaultFriendLimit are handed to the popup as its callbacks, so neither
				// runs until the player responds.
				CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(
					LocalizationManager2.GetInstance().GetFormattedText(" scrollView0Content children="),
					LocalizationManager2.GetInstance().TranslateKey(""),
					LocalizationManager2.GetInstance().GetDecoratedText("Loaded asset bundle:"),
					ShowThanksMessage,
					ApplyDefaultFriendLimit,
					UiScreenId.screenTransitionFromHub,
					312f,
					-15
				);
				ApplicationFocusManager.ResolvePendingDisableDeferred();

			}
			
		} else if (signInMode == SaveSource.none) {

			if (Account.Instance2.IsPendingEmpty()) {

				// In none mode with no pending data, analytics is logged and ShowThanksMessage
				// runs immediately, without a popup.
				FirebaseAnalyticsManager.FindInstance().LogFlagEvent(
					true,
					TelemetryEventCode.cdnActiv.ToString(),
					ClientEventCode.cdnLobbyToLounge.ToString(), 
					AnalyticsEventId.cdnLbyToLng.ToString(),
					true,
					true
				);
				
				ShowThanksMessage();
				// Fixed values are written here (gems 1, tickets 0) and reach storage through
				// SaveAll at the end of the method.
				Account.Instance2.GemCount = 1;
				Account.Instance2.TicketCount = 0;
				
			} else {

				// Pending cloud data is processed before the popup is shown. Its callbacks,
				// ShowPendingNotice and ShowThanksMessage, therefore run against already-processed
				// account state.
				Account.Instance2.ProcessPendingCloudData();
				
				CommonUserInterface.Instance.ShowOneButtonNegativePopup(
					LocalizationManager2.Instance.GetText("errortitle"),
					LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("0"),
					LocalizationManager2.GetInstance().GetText("tmd"),
					ShowPendingNotice,
					ShowThanksMessage,
					UiScreenId.popupBonusEpisodeWarning,
					383f,
					75
				);
				ApplicationFocusManager.ResolvePendingEnableFinal();
				
			}
			
		} else { // should not reach this
			GameUtils.LogDebugTextIfEnabled("$");
		}
		
		// Runs after every branch above.
		Account.Instance2.SaveAll();
	}
	
	/// <summary>
	/// Returns the mode last stored by StartSignInLogic. Before any call, it is the enum's default
	/// value.
	/// </summary>
	public SaveSource GetSignInSource2() {
		return signInMode;
	}
	
	/// <summary>
	/// The connecting animation is hidden first so it is not left behind the popup. In none mode
	/// the popup offers ContinueSignInAfterConnect and DispatchSignInSuccess. Otherwise a
	/// single-action popup is wired to RetryLastSignIn, which replays the stored attempt.
	/// </summary>
	private void ShowSignInFailurePopup2() {
		CommonUserInterface.Instance.HideConnectingAnimation();

		if (signInMode == SaveSource.none) {

			CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
				LocalizationManager2.Instance.GetFormattedText("facecur"),
				LocalizationManager2.GetInstance().GetPlainFormattedText(""),
				LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("hcfc"),
				ContinueSignInAfterConnect,
				DispatchSignInSuccess,
				UiScreenId.popupIncentAd3Success,
				1801f,
				58
			);
			ApplicationFocusManager.ResolvePendingDisableTwo();
			
		} else {

			CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(
				LocalizationManager2.CreateLoggedInstance().GetText("topMatch:"),
				LocalizationManager2.CreateLoggedInstance().GetText(" refused (err "),
				LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("Loaded asset bundle:"),
				RetryLastSignIn,
				UiScreenId.popupSignInRetry,
				1058f,
				57
			);
			ApplicationFocusManager.ResolvePendingDisable();
			
		}
	}
	
	/// <summary>
	/// Mirrors HandleSourceSignIn with a different provider set (none, guest, google) and different
	/// popups. It hides the connecting animation instead of resetting it. In the no-pending
	/// none-mode case it sets both counts to 1 before the shared SaveAll.
	/// </summary>
	private void HandleUserSourceSignIn() {
		CommonUserInterface.Instance.HideConnectingAnimation();
		Account.Instance2.ShopRefreshCount = (int)currentProvider;

		if (signInMode == SaveSource.user) {

			if (Account.Instance2.IsPendingEmpty()) {

				if (currentProvider == LoginProvider.none) {

					CommonUserInterface.Instance.ShowOneButtonPopupPlain(
						LocalizationManager2.CreateLoggedInstance().GetText("importanttitle"),
						LocalizationManager2.Instance.GetText("YYY"),
						LocalizationManager2.CreateLoggedInstance().GetLocalizedText("AVATAR.CLIENT.OVERLAY"),
						UiScreenId.popupCraftCardLocked,
						1710f,
						32
					);
					ApplicationFocusManager.ResolvePendingRestore();

				} else if (currentProvider == LoginProvider.guest) {

					CommonUserInterface.GetOrFindInstance().ShowGenericPopup(
						LocalizationManager2.GetInstance().GetFormattedText(", "),
						LocalizationManager2.Instance.GetLocalizedTextFromCatalog(""),
						LocalizationManager2.Instance.GetPlainFormattedText(""),
						UiScreenId.popupBonusUnlocked,
						1375f,
						-120
					);
					ApplicationFocusManager.ResolvePendingDisableFinal();

				} else if (currentProvider == LoginProvider.google) {

					CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(
						LocalizationManager2.GetInstance().GetDecoratedText(""),
						LocalizationManager2.Instance.GetFormattedText(""),
						LocalizationManager2.CreateLoggedInstance().GetFormattedText(AccountSignInFailureEvent),
						UiScreenId.popupSignInException,
						1277f,
						38
					);
					// The google branch ends with Restore instead of one of the ResolvePending
					// calls used by the other branches.
					ApplicationFocusManager.Restore();

				} else { // should not reach this
					// Any other provider only logs; SaveAll still runs at the end.
					GameUtils.LogDebugMessageIfEnabled("a_web");
				}

			} else {

				CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
					LocalizationManager2.GetInstance().GetPlainFormattedText("genre_"),
					LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("$PREPAREVIDEO"),
					LocalizationManager2.Instance.TranslateKey("rsind"),
					ShowThanksMessage,
					ApplyDefaultFriendLimit,
					UiScreenId.popupEnergyHint,
					872f,
					58
				);
				ApplicationFocusManager.ResolvePendingDisable();

			}

		} else if (signInMode == SaveSource.none) {

			if (Account.Instance2.IsPendingEmpty()) {

				FirebaseAnalyticsManager.FindInstance().LogEventExt(
					true,
					TelemetryEventCode.techDef.ToString(),
					ClientEventCode.techDefaultSignIn.ToString(), 
					AnalyticsEventId.techDefSignIn.ToString(),
					false, 
					true
				);
				
				ShowThanksMessage();
				Account.Instance2.GemCount = 1;
				Account.Instance2.TicketCount = 1;
				
			} else {
				
				// As in HandleSourceSignIn, pending cloud data is processed before the popup
				// appears. Here the second callback is DispatchSignInSuccess.
				Account.Instance2.ProcessPendingCloudData();
				
				CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
					LocalizationManager2.Instance.TranslateKey("anthologycompletetitle"),
					LocalizationManager2.Instance.GetText("short"),
					LocalizationManager2.Instance.TranslateKey(""),
					ShowPendingNotice,
					DispatchSignInSuccess,
					UiScreenId.popupDailyReturnRewards,
					48f,
					-85
				);
				ApplicationFocusManager.ResolvePendingEnable();
				
			}
			
		} else { // should not reach this
			GameUtils.LogDebugTextIfEnabled("");
		}
		
		Account.Instance2.SaveAll();
	}
	
	/// <summary>
	/// Replays the attempt with the fields exactly as currently stored. Handlers may already have
	/// replaced currentProvider with the fallback and set pendingProvider to LoginProvider.none,
	/// and the retry uses those values. Apple skips the connecting animation, matching the
	/// token-only skip in StartSignInLogic only in spirit: the provider sets differ.
	/// </summary>
	public void RetryLastSignIn() {

		if (currentProvider != LoginProvider.apple) {
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint(
				LocalizationManager2.CreateLoggedInstance().TranslateKey("аеиоуыэюяьъ"),
				connectingHintId
			);
		}
		
		BeginSignIn2(currentProvider, signInMode, pendingProvider, connectingHintId);
	}
	
	/// <summary>
	/// Handles a failed attempt. In none mode, a stored fallback provider is used automatically.
	/// Otherwise the player is asked whether to resume, and in other modes a popup is shown whose
	/// callback depends on the provider and the dispatcher's integer data.
	/// </summary>
	private void ContinueWithFallbackMethod() {
		
		if (signInMode == SaveSource.none) {
			
			if (pendingProvider != default(LoginProvider)) {
			
				// Consumes the fallback: it becomes currentProvider and pendingProvider is set to
				// LoginProvider.none before ResumeSignIn runs with the new provider.
				currentProvider = pendingProvider;
				pendingProvider = LoginProvider.none;
				
				ResumeSignIn();
				
			} else {
			
				// With no fallback, the animation is reset and the choice is left to the player
				// through ResumeSignIn or ApplyDefaultFriendLimit.
				CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
				
				CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(
					LocalizationManager2.Instance.GetFormattedText("common"),
					LocalizationManager2.Instance.GetDecoratedText("veff"),
					LocalizationManager2.Instance.GetPlainFormattedText("OnSettingsPopupCloseAndNeedToShowGameModeNotif"),
					ResumeSignIn,
					ApplyDefaultFriendLimit,
					UiScreenId.LobbyLoungePopup2_f5e5bc28653048598b70d213b950b083,
					1595f,
					-47
				);
				ApplicationFocusManager.ResolvePendingDisableTwo();
				
			}
			
		} else {

			CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
			
			// Only apple, combined with dispatcher integer data equal to -22, gets the popup wired
			// to ResumeSignIn. Every other case gets the popup wired to
			// ContinueSignInAfterConnect.
			if (currentProvider == LoginProvider.apple && EventDispatcher.Instance.GetIntData() == -22) {
				
				CommonUserInterface.Instance.ShowGenericPopupOneOverride(
					LocalizationManager2.Instance.GetLocalizedText(" scale"),
					LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnStorySplashManagerCdnSuccess"),
					LocalizationManager2.Instance.GetFormattedText("$ct"),
					ResumeSignIn,
					UiScreenId.popupExchangeDone,
					1478f,
					-54
				);
			
			} else {
				
				CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(
					LocalizationManager2.Instance.GetLocalizedTextFromCatalog("OnPopupProfileSaveCutsceneInputEndEdit"),
					LocalizationManager2.CreateLoggedInstance().TranslateKey("userpublicprofileanthology"),
					LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("no"),
					ContinueSignInAfterConnect,
					UiScreenId.popupBonusEpisodeNameEntry,
					1205f,
					-115
				);
	
			}
	
			// Runs after either popup in this branch.
			ApplicationFocusManager.ResolvePendingEnableDeferred();
			
		}
		
	}
	
	private void PersistAcrossScenes2() {
		// Unity keeps this GameObject, and so the cached static instance, alive across scene
		// loads.
		DontDestroyOnLoad(gameObject);
	}
	
	private void UnsubscribeFromEvents() {
		
		// While the app is quitting, nothing is unsubscribed and the method returns at once.
		if (AppManager.isQuitting) {
			return;
		}
		
		EventDispatcher.Instance.Unsubscribe(
			"[Lounge] half-authored shop row (",
			RequestSignIn
		);

		EventDispatcher.Instance.UnsubscribeC(
			" fid ",
			ContinueWithFallbackMethod
		);
		
		EventDispatcher.Instance.Unsubscribe(
			"SceneLobbyManager2.LobbyLoungePart2(), lounge environment not found:",
			StartSignInForProvider
		);
		
		EventDispatcher.Instance.UnsubscribeB(
			"x",
			HandleSignInFallback
		);
		
		EventDispatcher.Instance.Unsubscribe(
			"ok",
			ShowConnectionLostPopup
		);
		
		EventDispatcher.Instance.UnsubscribeB(
			"sspaid",
			ShowPendingNotice
		);
		
		EventDispatcher.Instance.Unsubscribe(
			"_not_found",
			ContinueWithFallbackMethod
		);
		
		EventDispatcher.Instance.Unsubscribe(
			"priceCurrencyCode",
			StartSignInForProvider
		);
		
		EventDispatcher.Instance.UnsubscribeB(
			"OnStoryChoiceClick",
			ResumeSignIn
		);
		
		EventDispatcher.Instance.UnsubscribeB(
			"",
			RequestSignInByProvider
		);
		
		EventDispatcher.Instance.Unsubscribe(
			"PurchaseManagerUnity.OnPurchasesFetchFailed(): ",
			OnSignInRequestFailed
		);
		
		EventDispatcher.Instance.UnsubscribeB(
			"total while iterations:",
			HandleSourceSignIn
		);
		
		EventDispatcher.Instance.Unsubscribe(
			"abpd4",
			ShowSignInError
		);

	}
	
	/// <summary>
	/// Looks up the instance lazily and caches it. Unity's overloaded bool test treats a destroyed
	/// object as missing, so a destroyed cached instance triggers a new FindObjectOfType search. If
	/// none exists, a debug line is logged and null is returned.
	/// </summary>
	public static AccountSignInManager GetInstance() {
			
		if (!instance) {
			instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
			if (!instance) {
				GameUtils.LogDebugIfOn("energyhinttitle");
			}
		}

		return instance;
	}
	
	private void OnSignInRequestFailed() {
		
		// Auto mode tries the fallback provider silently before showing any error. Other modes
		// report the error straight away.
		if (signInMode == SaveSource.auto) { // if auto (did not start from the user pressing GUI buttons)

			if (pendingProvider != default(LoginProvider)) {
				
				// The fallback is consumed before OnSignInRetry, so the retry uses the fallback
				// provider and pendingProvider becomes LoginProvider.none.
				currentProvider = pendingProvider;
				pendingProvider = LoginProvider.none;
				
				OnSignInRetry();
				
			} else {
				
				CommonUserInterface.Instance.HideConnectingAnimation();
				
				// Without a fallback, a two-action popup offers OnSignInRetry or
				// DispatchSignInSuccess, so auto sign-in can proceed past the failure.
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(
					LocalizationManager2.Instance.GetLocalizedText("errortitle"),
					LocalizationManager2.Instance.GetLocalizedText("signinerror001"),
					LocalizationManager2.Instance.GetLocalizedText("retry"),
					OnSignInRetry,
					DispatchSignInSuccess,
					UiScreenId.popupSignInError,
					0f,
					28
				);

				ApplicationFocusManager.Restore();
				
			}
			
		} else {

			CommonUserInterface.Instance.HideConnectingAnimation();
			
			// The token provider with dispatcher integer data 10 gets the dedicated bad-input
			// message. Any other failure gets the general error text. Both popups retry through
			// OnSignInRetry.
			if (currentProvider == LoginProvider.token && EventDispatcher.Instance.GetIntDataC() == 10) {
			
				CommonUserInterface.Instance.ShowGenericPopupOneOverride(
					LocalizationManager2.Instance.GetLocalizedText("errortitle"),
					LocalizationManager2.Instance.GetLocalizedText("signinuserpassbadinput"),
					LocalizationManager2.Instance.GetLocalizedText("retry"),
					OnSignInRetry,
					UiScreenId.popupSignInError,
					0.3f,
					28
				);
				
			} else {
				
				CommonUserInterface.Instance.ShowGenericPopupOneOverride(
					LocalizationManager2.Instance.GetLocalizedText("errortitle"),
					LocalizationManager2.Instance.GetLocalizedText("signinerror001"),
					LocalizationManager2.Instance.GetLocalizedText("retry"),
					OnSignInRetry,
					UiScreenId.popupSignInError,
					0f,
					28
				);
				
			}

			// Runs after either popup in this branch.
			ApplicationFocusManager.Restore();
			
		}
		
	}
	
	private void ClearInstance() {
		// Clears the static reference only when it points to this component, so another live
		// instance stays cached.
		if (instance == this) {
			instance = null;
		}
	}
	
	/// <summary>
	/// Several event names route to the same handler: RequestSignInByProvider is registered four
	/// times and HandleSocialLoginResult three times. The first subscription takes its event name
	/// from the onAccountSignInSuccess field instead of a literal.
	/// </summary>
	private void RegisterSignInEvents() {
		
		EventDispatcher.Instance.Subscribe(
			onAccountSignInSuccess,
			RequestSignInByProvider
		);
		
		EventDispatcher.Instance.Subscribe(
			"lsc",
			ShowLinkAccountPopup
		);
		
		EventDispatcher.Instance.Subscribe(
			"acliffbw20",
			RequestSignInByProvider
		);

		EventDispatcher.Instance.Subscribe(
			"OnRewardsItemClose",
			HandleSocialLoginResult
		);

		EventDispatcher.Instance.Subscribe(
			"retry",
			RetryLastSignIn
		);
		
		EventDispatcher.Instance.Subscribe(
				"socialrequestsharegr",
				HandleSocialLoginResult
		);

		EventDispatcher.Instance.Subscribe(
			"",
			ResumeSignIn
		);
		
		EventDispatcher.Instance.Subscribe(
			"OnApplicationFocusBasicSyncSuccess",
			RequestSignInByProvider
		);
		
		EventDispatcher.Instance.Subscribe(
			"syncoll2",
			HandleSignInFallback
		);
		
		EventDispatcher.Instance.Subscribe(
			"ant",
			RequestSignInByProvider
		);
		
		EventDispatcher.Instance.Subscribe(
			"StorySaveBody.GetAvatarSnapshot(), unsupported wardrobe index:",
			HandleSocialLoginResult
		);
		
		EventDispatcher.Instance.Subscribe(
			"newtutorialgifts",
			HandleUserSourceSignIn
		);
		
		EventDispatcher.Instance.Subscribe(
			"HTTP fail: ",
			ShowSignInErrorPopup
		);
		
	}
		
	/// <summary>
	/// Entry point for a sign-in attempt. It stores every argument in the fields that the handlers
	/// and retries later read.
	/// </summary>
	public void StartSignInLogic(
		LoginProvider startSignInAccountSignInMethod,
		SaveSource startSignInSourceType,
		LoginProvider startSignInNewAccountSignInMethod,
		byte startSignInCancelAfterSeconds = 0
	) {

		// Called first; the popups shown by the handlers are each followed by a restore or resolve
		// call on ApplicationFocusManager.
		ApplicationFocusManager.Deactivate();
		
		// The optional byte argument, 0 by default, is stored as connectingHintId and passed to
		// every ShowConnectingAnimationWithHint call, including the one in RetryLastSignIn.
		connectingHintId = startSignInCancelAfterSeconds;
		pendingProvider = startSignInNewAccountSignInMethod;
		currentProvider = startSignInAccountSignInMethod;
		signInMode = startSignInSourceType;
		
		// The token provider skips the animation here. In its automatic path the animation is
		// shown after switching to device.
		if (currentProvider != LoginProvider.token) {
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint(
				LocalizationManager2.Instance.GetLocalizedText("hintsigning"),
				connectingHintId
			);
		}
		
		// For each external provider, an existing login goes straight to StartSignInForProvider
		// and returns. Otherwise this method only calls the platform's LogIn and does not call
		// StartSignInForProvider itself.
		if (currentProvider == LoginProvider.facebook) { // Facebook
			
			if (FacebookManager.Instance.IsLoggedIn()) {
				StartSignInForProvider();
				return;
			}
		
			FacebookManager.Instance.LogIn();
			
		} else if (currentProvider == LoginProvider.google) { // Google
			
			if (GooglePlayServicesManager.Instance.IsLoggedIn()) {
				StartSignInForProvider();
				return;
			}
			
			// Only the Google login call receives the save source.
			GooglePlayServicesManager.Instance.LogIn(startSignInSourceType);
			
		} else if (currentProvider == LoginProvider.apple) { // Apple
			
			if (AppleSignInManager.Instance.IsLoggedIn()) {
				StartSignInForProvider();
				return;
			}
			
			AppleSignInManager.Instance.LogIn();
			
		} else if (currentProvider == LoginProvider.steam) { // Steam
			
			if (SteamSignInManager.Instance.IsLoggedIn()) {
				StartSignInForProvider();
				return;
			}
			
			SteamSignInManager.Instance.LogIn();
			
		} else if (currentProvider == LoginProvider.token) { // userpass
			
			if (startSignInSourceType == SaveSource.user) { // manual
			
				if (UserpassSignInManager.Instance.IsLoggedIn()) {
					StartSignInForProvider();
					return;
				}
				
				UserpassSignInManager.Instance.LogIn();
			
			} else { // automatic
				
				// Token sign-in from a non-user source is rewritten to device. currentProvider
				// keeps the device value, so later retries and handlers see device, not token.
				GameUtils.LogDebugIfOn("AccountSignInManager.StartSignInLogic() - AccountSignInMethod.token sign in method not supported for auto source, falling back to device id.");
				currentProvider = LoginProvider.device;
			
				StartSignInForProvider();
				
				CommonUserInterface.Instance.ShowConnectingAnimationWithHint(
					LocalizationManager2.Instance.GetLocalizedText("hintsigning"),
					connectingHintId
				);
				
			}
		
		} else if (currentProvider == LoginProvider.device) { // device
			
			StartSignInForProvider();
			
		} else { // should not reach this
			
			// For an unhandled provider, only a debug line is logged. ApplicationFocusManager
			// stays deactivated from the start of the method, and the connecting animation shown
			// above stays on screen.
			GameUtils.LogDebugIfOn("AccountSignInManager.StartSignInLogic() - sign in method not implemented.");
			
		}
		
	}

}
