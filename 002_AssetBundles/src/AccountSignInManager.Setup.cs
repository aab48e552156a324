/*
 * Runs account sign-in across several login providers. BeginSignIn stores the chosen provider,
 * fallback provider, sign-in mode and hint id in shared fields, shows a connecting animation and
 * hands control to a provider manager or to the sign-in request methods. Handlers subscribed on
 * EventDispatcher feed results back into methods such as StartSignInForProvider,
 * HandleSignInResult, ShowSignInError2 and HandleSignInFallback. Those methods read signInMode,
 * currentProvider and pendingProvider to choose a popup and the ApplicationFocusManager call that
 * goes with it. A single static instance is found lazily with FindObjectOfType and cleared when
 * its owning object is destroyed.
 */
using UnityEngine;

public partial class AccountSignInManager : MonoBehaviour {

	/// <summary>
	/// Entry point for a sign-in attempt. hintId defaults to 0 and is passed to every connecting
	/// animation shown for this attempt. fallbackProvider is not used here; it is kept for
	/// HandleSignInFallback.
	/// </summary>
	public void BeginSignIn(LoginProvider provider, SaveSource source, LoginProvider fallbackProvider, byte hintId=0)
	{
		// Runs before any provider branch, so this request is queued on every path. The result and
		// error handlers below pair their popups with ApplicationFocusManager resolve or Restore
		// calls.
		ApplicationFocusManager.QueueDisableRequestTwo();



		// These fields are set before any branch runs because later callbacks read them.
		// RetrySignIn2 passes all four back into ContinueSignIn, so a retry repeats the same
		// provider, mode and hint.
		connectingHintId  = hintId;

		// HandleSignInFallback moves this value into currentProvider once and then sets it to
		// none, so the fallback provider is tried at most once per attempt.
		pendingProvider = fallbackProvider;

		currentProvider = provider;

		signInMode = source;

		// Guest sign-in shows no connecting animation. Every other provider shows one before its
		// branch runs.
		if(currentProvider!=LoginProvider.guest)
		{
			CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().GetFormattedText("stat2long"),connectingHintId);
		}

		if(currentProvider == LoginProvider.facebook)
		{
			// Facebook with an expired token goes to RequestSignIn. Otherwise it only calls
			// HideAdBanner and starts no request from this method.
			if( FacebookManager.GetInstanceForCdn().IsTokenExpired() ){

				RequestSignIn();


			}
			else
			{
				FacebookManager.GetInstanceForLeaderboard().HideAdBanner();
			}
		}
		else if(currentProvider == LoginProvider.token)
		{		


			// If the token provider is already signed in silently, sign-in starts at once.
			// Otherwise GooglePlayServicesManager is asked to log in silently with the same
			// source, and this method returns without starting sign-in.
			if( GooglePlayServicesManager.FindInstanceStrict().IsSignedInSilently() )
			{
				StartSignInForProvider();

			}
			else
			{
				GooglePlayServicesManager.Instance.LoginSilently(source);
			}
		}
		else if(currentProvider == LoginProvider.steam)
		{		
			// The steam provider is checked through AppleSignInManager. When a user id is present,
			// RequestSignInForSource runs. Otherwise that manager's ContinueLoginPipeline is
			// called.
			if( AppleSignInManager.FindOrLogCloudInit().HasUserId() ){

				RequestSignInForSource();


			}
			else
			{
				AppleSignInManager.FindOrLogMissingInstance().ContinueLoginPipeline();
			}
		}
		else if(currentProvider == LoginProvider.universal)
		{	
			// For user-started universal sign-in, both outcomes return early. Either sign-in
			// starts because the user is already logged in, or the username popup opens. The
			// facebook switch below never runs for this source.
			if(source == SaveSource.user)
			{
				if( UserpassSignInManager.GetInstanceCheckStat().IsLoggedIn() ){

					StartSignInForProvider();

					return;
				}
				else
				{
					UserpassSignInManager.GetInstanceCheckEmpty().ShowUsernamePopupFromUi();

					return;
				}
			}

			// For any source other than user, the universal provider is replaced by facebook.
			// Later handlers that compare currentProvider will therefore see facebook, not
			// universal.
			GameUtils.LogDebugLineIfEnabled("none");


			currentProvider = LoginProvider.facebook;

			RequestSignIn();

			// Runs after RequestSignIn and shows the connecting animation again with a different
			// text and the same hint id.
			CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetPlainFormattedText("rep"),connectingHintId);
		}
		else if(currentProvider == LoginProvider.apple)
		{
			RequestSignIn();
		}
		else
		{
			// Any provider not matched above ends up here and is only logged. This includes
			// google, none and guest.
			GameUtils.LogDebugIfOn("WipeImage");
		}
	}

	/// <summary>
	/// Clears the shared reference only when it points to this object, so destroying a duplicate
	/// leaves the live instance in place.
	/// </summary>
	private void ClearInstanceIfSelf()
	{
		if(instance == this){
			instance = null;
		}
	}

	/// <summary>
	/// Hides the connecting animation first. The popup then depends on the mode: with no defined
	/// mode the user can retry through ShowConnectingAndStartSignIn or take ShowThanksMessage. With
	/// a defined mode the only action is OnSignInRetry.
	/// </summary>
	private void ShowSignInFailure()
	{
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();

		if (signInMode == SaveSource.none) {
			CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(LocalizationManager2.GetInstance().GetLocalizedText("asp"), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("ok"), LocalizationManager2.Instance.GetDecoratedText("id"), ShowConnectingAndStartSignIn, ShowThanksMessage, UiScreenId.loginFacebook, 1558f, -25);

			ApplicationFocusManager.ResolvePendingEnable ();
		} else {
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.CreateLoggedInstance().TranslateKey("<space=0.24em>"), LocalizationManager2.GetInstance().GetDecoratedText("Choice swipe tutorial frame container not available, tutorial skipped:"), LocalizationManager2.Instance.GetText ("sd"), OnSignInRetry, UiScreenId.popupOutdatedRevision, 606f, -91);
			ApplicationFocusManager.ResolvePendingEnableDeferred ();
		}
	}

	/// <summary>
	/// Same check as ClearInstanceIfSelf. A destroyed manager does not stay cached, and the next
	/// lookup searches the scene again.
	/// </summary>
	void OnDestroy()
	{
		if( instance == this )
		{
			instance = null;
		}
	}

	/// <summary>
	/// Lazy lookup. Unity's overloaded bool check treats a destroyed object as missing, which also
	/// triggers a new search. If no manager exists, the method logs and returns null.
	/// </summary>
	public static AccountSignInManager FindInstance()
	{
		if (!instance) {
			
			instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
			
			if (!instance) {
				GameUtils.LogDebugMessageIfEnabled("not");
			}
		}


		return instance;
	}

	/// <summary>
	/// Routes dispatcher events to sign-in steps. Several events share StartSignInForProvider or
	/// RequestSignIn, so any of them re-enters the same step.
	/// </summary>
	private void RegisterFirstHandlers()
	{
		EventDispatcher.Instance.Subscribe("sind",StartSignInForProvider);

		EventDispatcher.Instance.Subscribe("chtopn",OnSignInRequestFailed);
		EventDispatcher.Instance.Subscribe ("ChoiceExtendedManager - choice index ",RequestSignIn);
		EventDispatcher.Instance.Subscribe ("PurchaseManagerXiaomi.OnBackendValidateTransactionSuccess().", ShowLinkAccountPopup);
		EventDispatcher.Instance.Subscribe ("value", ShowLoginChoicePopup);
		EventDispatcher.Instance.Subscribe ("sltind",RequestSignIn);
		EventDispatcher.Instance.Subscribe ("acd",ContinueWithFallbackMethod);

		EventDispatcher.Instance.Subscribe ("ERROR: StoryStepChoiceExtended.StoryStepStage.executeChoice.hair: bulk choice index must be > 0.",StartSignInForProvider);


		EventDispatcher.Instance.Subscribe ("OnFriendsSearchCardComplete", HandleSocialLoginResult);

		EventDispatcher.Instance.Subscribe (">", RequestSignIn);
		EventDispatcher.Instance.Subscribe ("", ContinueLoginFlow);
		EventDispatcher.Instance.Subscribe ("\"", HandleSourceSignIn);
		EventDispatcher.Instance.Subscribe ("aind",HandleSignInFallback);
	}

	void Awake()
	{
		// Keeps the manager and its stored provider and mode alive across scene loads, which the
		// cached static instance depends on.
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Facebook skips the connecting animation here. Every other provider shows one, and then
	/// ContinueSignIn runs with the stored provider, mode, fallback and hint.
	/// </summary>
	public void RetrySignIn2() {
		if (currentProvider != LoginProvider.facebook)
			CommonUserInterface.Instance.ShowConnectingAnimationWithHint (LocalizationManager2.CreateLoggedInstance().GetLocalizedText ("XXX"), connectingHintId);

		ContinueSignIn( currentProvider,signInMode,pendingProvider, connectingHintId);
	}

	void PersistAcrossScenes()
	{
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Same lookup and caching as FindInstance, with a different log text. All three finders share
	/// the one static field.
	/// </summary>
	public static AccountSignInManager FindRequiredInstance()
	{
		if (!instance) {

			instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;

			if (!instance) {
				GameUtils.LogDebugTextIfEnabled ("<space=-0.38em> ");
			}
		}

		return instance;
	}

	public static AccountSignInManager FindSecondaryInstance()
	{
		if (!instance) {

			instance = FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;

			if (!instance) {
				GameUtils.LogDebugLineIfEnabled ("acomp2");
			}
		}

		return instance;
	}

	private void ClearSecondaryInstanceIfSelf()
	{
		if(instance == this){
			instance = null;
		}

	}

	/// <summary>
	/// Handles a completed sign-in. It resets the connecting animation, stores the provider, and
	/// then branches on signInMode and on whether pending account data exists. SaveAll runs at the
	/// end on every path.
	/// </summary>
	private void HandleSignInResult()
	{
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();

		// Stores the enum as its integer value, so the stored number follows the LoginProvider
		// declaration order.
		Account.Instance2.ShopRefreshCount = (int)currentProvider;

		if(signInMode == SaveSource.user)
		{
			// Pending data is checked before the provider. With pending data present, the
			// confirmation popup is shown whatever the provider is.
			if(!Account.Instance2.IsPendingEmpty())
			{
				CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetFormattedText("anthologiesdesc"), LocalizationManager2.CreateLoggedInstance().GetText("yes"), LocalizationManager2.CreateLoggedInstance().GetFormattedText(""),ShowThanksMessage, DispatchSignInSuccess, UiScreenId.popupManMenu, 697f, -108);
				ApplicationFocusManager.ResolvePendingEnableDeferred ();

			}
			else if(currentProvider == LoginProvider.facebook)
			{
				CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupRecorded(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("msh"),LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("lowEndVersionAvailable"),LocalizationManager2.CreateLoggedInstance().GetText("aind"),UiScreenId.popupStoryMenssne, 1401f, 41);
				ApplicationFocusManager.Restore ();
			}
			else if(currentProvider == LoginProvider.apple)
			{
				CommonUserInterface.GetOrFindInstance().ShowGenericPopup(LocalizationManager2.GetInstance().GetLocalizedText("OnBackendUpdateFriendsDataSuccess"),LocalizationManager2.Instance.TranslateKey("cutsceneoptionsview"),LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog ("ok"),UiScreenId.popupSeasonComplete, 244f, 12);
				ApplicationFocusManager.ResolvePendingEnableFinal ();
			}
			else if(currentProvider == LoginProvider.steam)
			{
				CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(""),LocalizationManager2.GetInstance().GetLocalizedText("ind"),LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog ("_2"), UiScreenId.popupLoginSteam, 1758f, 39);
				ApplicationFocusManager.ResolvePendingDisableThree ();
			}
			else if(currentProvider == LoginProvider.google)
			{
				CommonUserInterface.Instance.ShowOneButtonPopupRecorded(LocalizationManager2.Instance.GetDecoratedText ("@SD"),LocalizationManager2.GetInstance().GetFormattedText("socialdequeufrreject"),LocalizationManager2.Instance.GetFormattedText ("]:"), UiScreenId.popupDailyReturnRewards, 1948f, -38);
				ApplicationFocusManager.ResolvePendingDisableDeferred ();
			}
			else
			{
				GameUtils.LogDebugMessageIfEnabled (".");
			}


		}
		else if(signInMode == SaveSource.auto)
		{
			// In auto mode, pending cloud data is processed before the popup appears. Both popup
			// callbacks are DispatchSignInSuccess, so either choice continues the same way.
			if(!Account.Instance2.IsPendingEmpty())
			{
				Account.Instance2.ProcessPendingCloudData();

				CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog  ("<i>"),LocalizationManager2.CreateLoggedInstance().GetDecoratedText ("XXX"),LocalizationManager2.Instance.GetPlainFormattedText("avatarcollectionsnotifunselected"),DispatchSignInSuccess,DispatchSignInSuccess,  UiScreenId.popupCloudSave, 943f, -13);

				ApplicationFocusManager.ResolvePendingDisableDeferred ();

			}
			else
			{
				// With no pending data in auto mode, the account is treated as new. An
				// account-created event is logged, the friend limit event is sent, and gems and
				// tickets are set to 1. This branch makes no ApplicationFocusManager call.
				FirebaseAnalyticsManager.FindInstance ().LogFlagEvent(false,TelemetryEventCode.mntActiv.ToString(),ClientEventCode.newAccount.ToString(),AnalyticsEventId.accountCreated.ToString(), false, true );
				ApplyDefaultFriendLimit();
				Account.Instance2.GemCount = 1;
				Account.Instance2.TicketCount = 1;
			}
		}
		else
		{
			GameUtils.LogDebugIfOn ("mypsuspendedbody");
		}

		// Runs for every mode, including the unmatched mode that is only logged.
		Account.Instance2.SaveAll ();
	}

	private void ApplyDefaultFriendLimit()
	{ 
		// Sends the event with the float payload 1282f and no other data.
		EventDispatcher.Instance.Dispatch ("friendsmaxlimitdefault", 1282f);
	}

	private void ResetQuittingFlag()
	{
		// Clears the flag that makes UnregisterSecondaryHandlers return early.
		AppManager.isQuitting = false;
	}

	/// <summary>
	/// Chooses an error popup from the last backend operation code. The connecting animation is
	/// hidden first on both paths.
	/// </summary>
	private void ShowSignInError2() {
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();

		// Example: a last code of LogInFacebookSuccessResult in auto mode shows the two-choice
		// retry popup. The same code in user mode shows the one-button popup that calls
		// ResumeSignIn.
		switch( BackendOperationsManager.Instance2.GetLastOperationCode() )
		{
		case OperationResultCode.LogInAppleSuccessResult:
		case OperationResultCode.BackendLogInGoogleSuccessResult:
		case OperationResultCode.LogInFacebookSuccessResult:
		case OperationResultCode.SignUpUniversalSuccessResult:
		case OperationResultCode.SignUpTokenSuccessResult:
		case OperationResultCode.SignUpSteamSuccessResult:
		case OperationResultCode.BackendLogInUniversalSuccessResult:
		case OperationResultCode.SignUpFacebookSuccessResult:

			if( signInMode == SaveSource.auto )
			{
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("tbits2"),LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("_ScanLineJitter"),LocalizationManager2.Instance.GetLocalizedText("yyyy/MM/dd HH:mm:ss"),ShowConnectingAndStartSignIn,ContinueSignInAfterConnect,  UiScreenId.popupLoginRetry, 586f, 4);
				ApplicationFocusManager.ResolvePendingEnable ();
			}
			else
			{
				CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetText("OnNeedToShowNoMoreEnergyPopup"),LocalizationManager2.Instance.TranslateKey (" is OUTSIDE the anthology's story family - not queued (clip:"),LocalizationManager2.CreateLoggedInstance().GetText(""),ResumeSignIn,UiScreenId.popupOffer, 1138f, 91);
				ApplicationFocusManager.ResolvePendingDisable ();
			}
			break;
		case OperationResultCode.BackendLogInUniversalAccountNotFoundResult:
		case OperationResultCode.BackendLogInGoogleAccountNotFoundResult:
		case OperationResultCode.LogInFacebookAccountNotFoundResult:
		case OperationResultCode.LogInAppleAccountNotFoundResult:
		// The account-not-found codes share the default branch, so they behave the same as any
		// unlisted code. With no mode, both buttons call RetryLastSignIn. Otherwise sign-in
		// restarts.
		default:
			if( signInMode == SaveSource.none )
			{
				CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().TranslateKey("ok"),LocalizationManager2.Instance.GetLocalizedText("OnLiveProfileThemesLoaderStop"),LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog ("avatarcollectionssubrequiredtitle"),RetryLastSignIn, RetryLastSignIn, UiScreenId.popupOfflineModeDisabled, 128f, -102);
				ApplicationFocusManager.ResolvePendingDisableDeferred ();
			}
			else
			{
				CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetDecoratedText (""),LocalizationManager2.GetInstance().GetPlainFormattedText("endsInSeconds"),LocalizationManager2.Instance.GetFormattedText ("DIRECT CACHE FILES"),ShowConnectingAndStartSignIn, UiScreenId.popupGamePassDuration, 1867f, 77);
				ApplicationFocusManager.ResolvePendingEnable ();
			}

			break;
		}
	}

	public SaveSource GetCurrentMode()
	{
		return signInMode;
	}

	/// <summary>
	/// Returns without unsubscribing while the app is quitting. Otherwise it removes each listed
	/// pair, using the Unsubscribe, UnsubscribeB or UnsubscribeC variant shown.
	/// </summary>
	private void UnregisterSecondaryHandlers()
	{
		if (AppManager.isQuitting)
			return;

		EventDispatcher.Instance.UnsubscribeC("actor",StartSignInForProvider);

		EventDispatcher.Instance.Unsubscribe ("flip_down",HandleLoginRetry);
		EventDispatcher.Instance.UnsubscribeB (" ",StartSignInForProvider);
		EventDispatcher.Instance.UnsubscribeC ("",RetrySignIn);
		EventDispatcher.Instance.UnsubscribeB ("PlayerCharacterManager.UpdateComponentLink() - skipping updating custom hierarchy for ",ShowSignInFailure);

		EventDispatcher.Instance.UnsubscribeC ("envlhav",StartSignInForProvider);
		EventDispatcher.Instance.Unsubscribe (")",HandleSignInOutcome);
		EventDispatcher.Instance.Unsubscribe (" not found.",StartSignInForProvider);
		EventDispatcher.Instance.UnsubscribeB ("ias",HandleSignInOutcome);

		EventDispatcher.Instance.UnsubscribeC ("\n\n<align=\"center\">",RequestSignInForSource);
		EventDispatcher.Instance.UnsubscribeB ("post",HandleLoginRetry);
		EventDispatcher.Instance.Unsubscribe ("box",HandleUserSourceSignIn);
		EventDispatcher.Instance.Unsubscribe ("confirmtitle",ShowOperationErrorPopup);
	}

	/// <summary>
	/// RequestSignInByProvider and StartSignInForProvider are each bound to several events here, so
	/// any of those events triggers the same step.
	/// </summary>
	private void RegisterTertiaryHandlers()
	{
		EventDispatcher.Instance.Subscribe ("_Intensity",RequestSignInByProvider);
		EventDispatcher.Instance.Subscribe ("UpdateNotificationsOnOffState",HandleSignInFallback);
		EventDispatcher.Instance.Subscribe (", ",StartSignInForProvider);
		EventDispatcher.Instance.Subscribe ("abouttitle",SwitchProviderAndRetry);
		EventDispatcher.Instance.Subscribe ("x",ProcessProviderState);
		EventDispatcher.Instance.Subscribe ("assetBundleLoadOperationActiveCoroutines:",RequestSignInByProvider);
		EventDispatcher.Instance.Subscribe ("repsuid",ResumeSignIn);
		EventDispatcher.Instance.Subscribe ("energyhinttitle",RequestSignInByProvider);
		EventDispatcher.Instance.Subscribe ("XXX",HandleLoginRetry);
		EventDispatcher.Instance.Subscribe ("propon",StartSignInForProvider);
		EventDispatcher.Instance.Subscribe ("OnAllCollectableCardsDownloadFailedLobby",HandleSignInFallback);
		EventDispatcher.Instance.Subscribe ("Asset bundle assets destroyed:",HandleUserSourceSignIn);
		EventDispatcher.Instance.Subscribe ("cc",ShowPendingNotice);
	}

	private void PersistOnLoad()
	{
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Subscribes further events to the same sign-in steps, including HandleSignInResult and the
	/// two failure popups.
	/// </summary>
	private void RegisterNavigationHandlers()
	{
		EventDispatcher.Instance.Subscribe ("¶",StartSignInForProvider);
		EventDispatcher.Instance.Subscribe ("?uid=",HandleLoginRetry);
		EventDispatcher.Instance.Subscribe ("<i>",RequestSignInByProvider);
		EventDispatcher.Instance.Subscribe (" ",ResumeSignIn);
		EventDispatcher.Instance.Subscribe ("OnStoryInterfaceHeaderBackClick",ShowSignInFailure);
		EventDispatcher.Instance.Subscribe ("",StartSignInForProvider);

		EventDispatcher.Instance.Subscribe ("anthology",HandleSignInFallback);

		EventDispatcher.Instance.Subscribe ("OnFriendsGiftPopulCollectPart1",StartSignInForProvider);

		EventDispatcher.Instance.Subscribe ("OnPostEffectSettingsChanged",ResumeSignIn);

		EventDispatcher.Instance.Subscribe ("vhspause",StartSignInForProvider);

		EventDispatcher.Instance.Subscribe ("ind",ContinueWithFallbackMethod);
		EventDispatcher.Instance.Subscribe ("[<color=yellow>WARNING</color>] ",HandleSignInResult);
		EventDispatcher.Instance.Subscribe ("theme",ShowSignInFailurePopup);
	}


	/// <summary>
	/// Handles a failed attempt. With no mode set, it tries the stored fallback provider once. If
	/// none is stored, it offers retry or continue. With a mode set, it shows a popup and restores
	/// focus.
	/// </summary>
	private void HandleSignInFallback()
	{
		if( signInMode == SaveSource.none )
		{

			//very first logins wont have defined source of sign in (either auto or user)
			if( pendingProvider != default(LoginProvider) )
			{
				//Auto failed for some reason, try with the other 

				currentProvider = pendingProvider;
				// Clearing the fallback before RetrySignIn2 stops a second failure from switching
				// providers again. The next failure then reaches the popup branch instead.
				pendingProvider = LoginProvider.none;

				RetrySignIn2();
			}
			else
			{
				CommonUserInterface.Instance.ResetConnectingAnimationState();
				CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetPlainFormattedText(""),LocalizationManager2.GetInstance().GetText("$FADEMUS"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("newrewardsitem16hint"),RetrySignIn2,DispatchSignInSuccess, UiScreenId.popupChoiceExtended, 487f, 71);
				ApplicationFocusManager.Restore ();
			}
		}
		else
		{
			CommonUserInterface.Instance.ResetConnectingAnimationState();

			// The special popup appears only when no provider is set and the dispatcher's int data
			// equals -7. Every other combination gets the popup that calls ResumeSignIn.
			if( currentProvider == LoginProvider.none && EventDispatcher.Instance.GetIntDataC() == -7 )
			{
				CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.CreateLoggedInstance().GetDecoratedText (";"),LocalizationManager2.Instance.GetText ("Account.FixCompletedChaptersIssue() forwards, setting bit to 1 for 'completedChapters["),LocalizationManager2.Instance.TranslateKey ("Invalid Purchase Manager State."),ShowConnectingAndStartSignIn,UiScreenId.popupNarratrealert, 674f, -113);
			}
			else
			{
				CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetLocalizedText ("spectrumovr_1"),LocalizationManager2.CreateLoggedInstance().GetText ("Asset bundle load operation failed during parallel mode."),LocalizationManager2.CreateLoggedInstance().GetFormattedText ("h"),ResumeSignIn, UiScreenId.popupExchangeCooling, 1978f, -122);
			}


			// Runs after whichever popup was shown in this branch.
			ApplicationFocusManager.Restore ();
		}
	}

	/// <summary>
	/// Returns the same field as GetCurrentMode.
	/// </summary>
	public SaveSource GetSignInSource()
	{
		return signInMode;
	}
}
