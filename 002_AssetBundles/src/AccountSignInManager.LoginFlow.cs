/*
 * Handles the sign-in flow of AccountSignInManager, a Unity component: it starts a login for a
 * chosen provider, reacts to failure and retry callbacks, and manages the static instance and
 * event unsubscription. BeginSignIn2 and ContinueSignIn first store the provider, the backup
 * provider, the mode and the hint id in fields, then either continue at once or hand off to the
 * provider's own manager. Later failure handlers read those same fields. If a nonzero backup
 * provider is stored, a handler promotes it to current, clears it and retries; otherwise it shows
 * a popup whose buttons lead back into the retry methods.
 */
using UnityEngine;

public partial class AccountSignInManager : MonoBehaviour
{
  /// <summary>
  /// Hides the connecting animation, then picks one of three popup layouts based on the last
  /// backend result code and the stored signInMode. Each branch ends with its own
  /// ApplicationFocusManager call.
  /// </summary>
  private void ShowSignInErrorPopup()
  {
    CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
    OperationResultCode resultCode = BackendOperationsManager.Instance2.GetLastOperationCode();
    // The cast bounds are inclusive, so the six codes 0 to 5 take this branch. For example, code 5
    // enters it and code 6 falls through to the signInMode checks below.
    if((int)resultCode >= 0 && (int)resultCode <= 5)
    {
      // Within the low-code range, only auto mode gets the two-listener negative popup; every
      // other mode gets the positive popup whose button calls RetrySignIn2.
      if(signInMode == SaveSource.auto)
      {
        CommonUserInterface.Instance.ShowOneButtonNegativePopup(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("$"), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("[Lounge] $REMOVESUPERMAPPING with an empty id() - ignored"), LocalizationManager2.Instance.GetFormattedText("), cost hidden"), ContinueSignInAfterConnect, ContinueSignInAfterConnect, UiScreenId.popupDailyReturnRewardsCollected, 1080f, -43);
        ApplicationFocusManager.ResolvePendingDisableDeferred();
      }
      else
      {
        CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetText("deleteprofilebody"), LocalizationManager2.GetInstance().GetFormattedText("OnRewardsItemClose"), LocalizationManager2.GetInstance().GetLocalizedText("*"), RetrySignIn2, UiScreenId.popupAccountSuspended, 1718f, -76);
        ApplicationFocusManager.ResolvePendingDisableFinal();
      }
    }
    else if(signInMode == SaveSource.none)
    {
      // Reached only for codes outside 0 to 5; none mode offers OnSignInRetry and
      // ContinueSignInAfterConnect as its two listeners.
      CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetPlainFormattedText("</i><align=\"left\"><alpha=#FF>\n\n"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("achiev"), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("{skin}"), OnSignInRetry, ContinueSignInAfterConnect, UiScreenId.popupSignInRetry, 1513f, -43);
      ApplicationFocusManager.Restore();
    }
    else
    {
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("passundochoicetitle"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("socialdequeusp1get"), LocalizationManager2.GetInstance().GetText("nsngoodsfromadatlebel5"), ContinueSignInAfterConnect, UiScreenId.popupOfferwallPointsShort, 1250f, 59);
      ApplicationFocusManager.ResolvePendingEnable();
    }
  }

  /// <summary>
  /// Clears the static reference only when it points at this component, so tearing down a duplicate
  /// leaves the live instance registered. ClearInstanceReference below has the same body.
  /// </summary>
  private void ReleaseInstance()
  {
    if(instance == this)
    {
      instance = null;
    }
  }

  /// <summary>
  /// Retry handler with the shared pattern: in none mode it tries the backup provider once before
  /// showing a popup. In any other mode it resets the animation and shows a failure popup.
  /// </summary>
  private void HandleLoginRetry()
  {
    if(signInMode == SaveSource.none)
    {
      if(pendingProvider != 0)
      {
        currentProvider = pendingProvider;
        // Clearing the backup right after promoting it means the backup is tried only once. A
        // second failure in the same mode finds pendingProvider zero and shows the popup instead.
        pendingProvider = LoginProvider.none;
        RetrySignIn2();
        return;
      }

      CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
      CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("trialmode"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("pov"), LocalizationManager2.GetInstance().GetFormattedText("id"), RetrySignIn2, ShowPendingNotice, UiScreenId.popupCraftCardInfo, 1292f, 72);
      ApplicationFocusManager.Restore();
      return;
    }

    CommonUserInterface.Instance.ResetConnectingAnimationState();
    // The region-style popup needs both a none provider and the dispatcher's current int payload
    // equal to -68; any other combination shows the generic failure popup.
    if(currentProvider == LoginProvider.none && EventDispatcher.Instance.GetIntData() == -68)
    {
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetFormattedText("Asset bundle load operation failed during parallel mode."), LocalizationManager2.GetInstance().GetFormattedText("errortitle"), LocalizationManager2.GetInstance().GetText(""), ShowConnectingAndStartSignIn, UiScreenId.popupRegionRestricted, 1181f, -34);
    }
    else
    {
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetDecoratedText("ext"), LocalizationManager2.GetInstance().TranslateKey("xx"), LocalizationManager2.Instance.GetPlainFormattedText("lite game mode on"), OnSignInRetry, UiScreenId.popupSignInFailed, 794f, 9);
    }

    // Runs after either popup in the non-none branch, so focus handling is the same whichever
    // popup was chosen.
    ApplicationFocusManager.ResolvePendingDisableDeferred();
  }

  /// <summary>
  /// Lazily finds the scene's AccountSignInManager and caches it in the static field. It returns
  /// null, after logging, when the scene has none.
  /// </summary>
  public static AccountSignInManager GetInstance3()
  {
    // Unity's overloaded bool conversion treats a destroyed object as false, so a cached but
    // destroyed instance also triggers a fresh FindObjectOfType search.
    if(!instance)
    {
      instance = Object.FindObjectOfType(typeof(AccountSignInManager)) as AccountSignInManager;
      if(!instance)
      {
        GameUtils.LogDebugMessageIfEnabled("congratstitle");
      }
    }

    return instance;
  }

  /// <summary>
  /// Same backup-then-popup pattern as HandleLoginRetry, but keyed on auto mode and retrying
  /// through RetryLastSignIn. The popup's second listener is DispatchSignInSuccess.
  /// </summary>
  private void ContinueLoginFlow()
  {
    if(signInMode == SaveSource.auto)
    {
      if(pendingProvider != 0)
      {
        currentProvider = pendingProvider;
        pendingProvider = LoginProvider.none;
        RetryLastSignIn();
        return;
      }

      CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
      CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.GetInstance().GetFormattedText("place"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("sponsortitle"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("Starting non-parallel download:"), ShowConnectingAndStartSignIn, DispatchSignInSuccess, UiScreenId.popupNotEnoughEnergy, 231f, -108);
      ApplicationFocusManager.ResolvePendingEnableDeferred();
      return;
    }

    CommonUserInterface.Instance.HideConnectingAnimation();
    // The special popup is chosen only for the token provider with GetIntDataB equal to 46.
    // Everything else gets the generic popup whose button calls RetrySignIn2.
    if(currentProvider == LoginProvider.token && EventDispatcher.Instance.GetIntDataB() == 46)
    {
      CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.GetInstance().GetPlainFormattedText("ok"), LocalizationManager2.GetInstance().GetPlainFormattedText("eventsoon"), LocalizationManager2.GetInstance().GetText("OnAvatarCollectionDelete"), OnSignInRetry, UiScreenId.popupCraftCardLocked, 236f, -12);
    }
    else
    {
      CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetFormattedText("Cdn host asset {0} is a {1} host. It must reference a {2} one."), LocalizationManager2.CreateLoggedInstance().GetFormattedText(" could not be loaded"), LocalizationManager2.GetInstance().TranslateKey("socialcardvolinfonotev2"), RetrySignIn2, UiScreenId.popupOfferwallRewards, 689f, -79);
    }

    ApplicationFocusManager.ResolvePendingRestore();
  }

  /// <summary>
  /// DontDestroyOnLoad keeps this GameObject, and so this manager and its cached instance, alive
  /// when a new scene loads. Unity applies it only to root GameObjects.
  /// </summary>
  private void KeepAliveAcrossScenes()
  {
    DontDestroyOnLoad(gameObject);
  }

  /// <summary>
  /// Hides the animation and shows either a two-listener popup in auto mode, whose buttons call
  /// RetryLastSignIn and ShowPendingNotice, or a one-button popup that restarts sign-in.
  /// </summary>
  private void ShowLoginChoicePopup()
  {
    CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
    if(signInMode == SaveSource.auto)
    {
      CommonUserInterface.Instance.ShowOneButtonPopupWithNegativeListener(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("anthologiestitle"), LocalizationManager2.Instance.GetLocalizedText("highstakes"), LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("assli"), RetryLastSignIn, ShowPendingNotice, UiScreenId.popupLoginChoice, 1850f, -68);
      ApplicationFocusManager.ResolvePendingEnableDeferred();
    }
    else
    {
      CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetLocalizedText("opnerr"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("spld"), LocalizationManager2.CreateLoggedInstance().GetText("notlive"), ShowConnectingAndStartSignIn, UiScreenId.popupRemoveAds, 1344f, -34);
      ApplicationFocusManager.ResolvePendingRestore();
    }
  }

  /// <summary>
  /// Removes the handlers registered under the many named events. RequestSignInForSource,
  /// StartSignInForProvider and HandleSocialLoginResult each appear under several names and with
  /// different Unsubscribe variants.
  /// </summary>
  private void UnsubscribeFromLoginEvents()
  {
    // Skips all dispatcher calls while the application is quitting, so EventDispatcher.Instance is
    // not touched during shutdown.
    if(AppManager.isQuitting)
    {
      return;
    }
    EventDispatcher.Instance.UnsubscribeC("avtssnap", RequestSignInForSource);
    EventDispatcher.Instance.UnsubscribeB("dr", ContinueLoginFlow);
    EventDispatcher.Instance.Unsubscribe("SocialStatsUserPublicProfile.modified = false, OnFriendsPopupManagerAcceptClick()", RequestSignInForSource);
    EventDispatcher.Instance.UnsubscribeB("tutUnlockextra", HandleSocialLoginResult);
    EventDispatcher.Instance.Unsubscribe("(target)-4574", ShowSignInFailurePopup2);
    EventDispatcher.Instance.UnsubscribeB("ds", RequestSignInForSource);
    EventDispatcher.Instance.UnsubscribeC("PurchaseManagerUnity.FetchPurchases(): Not initialized.", OnSignInRequestFailed);
    EventDispatcher.Instance.UnsubscribeC("> <i>", StartSignInForProvider);
    EventDispatcher.Instance.UnsubscribeC("continue", HandleSocialLoginResult);
    EventDispatcher.Instance.UnsubscribeB("GeneralBalance.SearchKeyArray() - tempArray is null/length0 for key:", StartSignInForProvider);
    EventDispatcher.Instance.Unsubscribe("sfxtimeoutwarning", HandleLoginRetry);
    EventDispatcher.Instance.UnsubscribeC(", index:", HandleUserSourceSignIn);
    EventDispatcher.Instance.UnsubscribeC("needtorestartgeneric", ShowSignInError);
  }

  /// <summary>
  /// Unity calls this when the component is disabled. Each provider's success event is unsubscribed
  /// from StartSignInForProvider, and each failure event from OnSignInRequestFailed; the provider
  /// manager callbacks reenter the flow through these handlers.
  /// </summary>
  private void OnDisable()
  {
    if(AppManager.isQuitting)
    {
      return;
    }
    EventDispatcher.Instance.UnsubscribeC("OnGooglePlayServicesLoginSuccess", StartSignInForProvider);
    EventDispatcher.Instance.UnsubscribeC("OnGooglePlayServicesLoginFailed", OnSignInRequestFailed);
    EventDispatcher.Instance.UnsubscribeC("OnFacebookLoginSuccess", StartSignInForProvider);
    EventDispatcher.Instance.UnsubscribeC("OnFacebookLoginFailed", OnSignInRequestFailed);
    EventDispatcher.Instance.UnsubscribeC("OnFacebookLoginCanceled", HandleSignInCancelled);
    EventDispatcher.Instance.UnsubscribeC("OnAppleLoginSuccess", StartSignInForProvider);
    EventDispatcher.Instance.UnsubscribeC("OnAppleLoginFailed", OnSignInRequestFailed);
    EventDispatcher.Instance.UnsubscribeC("OnSteamLoginSuccess", StartSignInForProvider);
    EventDispatcher.Instance.UnsubscribeC("OnSteamLoginFailed", OnSignInRequestFailed);
    EventDispatcher.Instance.UnsubscribeC("OnUserpassLoginSuccess", StartSignInForProvider);
    EventDispatcher.Instance.UnsubscribeC("OnUserpassLoginFailed", OnSignInRequestFailed);
    // The two account-level events use the class's own event-name members rather than literals, so
    // their names are defined elsewhere in the class.
    EventDispatcher.Instance.UnsubscribeC(AccountSignInSuccessEvent, HandleSignInRequestSuccess);
    EventDispatcher.Instance.UnsubscribeC(AccountSignInFailureEvent, ShowSignInError);
  }

  /// <summary>
  /// Raises, or queues if it cannot be raised now, a single dispatcher event with a float argument.
  /// HandleSocialLoginResult uses it as its popup's second listener.
  /// </summary>
  private void ShowThanksMessage()
  {
    EventDispatcher.Instance.TriggerOrQueueD("incentadthanks", 1613f);
  }

  private void ClearInstanceReference()
  {
    if(instance == this)
    {
      instance = null;
    }
  }

  /// <summary>
  /// Same backup-then-popup pattern keyed on auto mode; the backup is retried through
  /// ContinueSignInAfterConnect. Other modes choose between a provider-specific popup and a generic
  /// error popup.
  /// </summary>
  private void HandleSocialLoginResult()
  {
    if(signInMode == SaveSource.auto)
    {
      if(pendingProvider != 0)
      {
        currentProvider = pendingProvider;
        pendingProvider = LoginProvider.none;
        ContinueSignInAfterConnect();
        return;
      }

      CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
      CommonUserInterface.Instance.ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().GetPlainFormattedText("da"), LocalizationManager2.GetInstance().GetPlainFormattedText("0"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("learningtut"), ContinueSignInAfterConnect, ShowThanksMessage, UiScreenId.popupSocialLoginFailed, 1474f, -22);
      ApplicationFocusManager.Restore();
      return;
    }

    CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
    // The provider-specific popup is chosen only when the current provider is steam and
    // GetIntDataC returns -64.
    if(currentProvider == LoginProvider.steam && EventDispatcher.Instance.GetIntDataC() == -64)
    {
      CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.CreateLoggedInstance().GetText("highvalue"), LocalizationManager2.Instance.GetLocalizedTextFromCatalog("</i>"), LocalizationManager2.CreateLoggedInstance().TranslateKey("c"), RetryLastSignIn, UiScreenId.popupSteamSignInError, 930f, -75);
    }
    else
    {
      CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetFormattedText("socdnd"), LocalizationManager2.Instance.GetLocalizedText(" "), LocalizationManager2.Instance.GetPlainFormattedText("p"), RetrySignIn2, UiScreenId.popupSignInError, 1685f, 113);
    }

    ApplicationFocusManager.ResolvePendingDisableDeferred();
  }

  /// <summary>
  /// Starts a sign-in attempt. action becomes currentProvider, actionBackup becomes the one-shot
  /// fallback used by the retry handlers, actionOrigin becomes signInMode, and preconnect is the
  /// hint id for the connecting animation, defaulting to 0.
  /// </summary>
  public void BeginSignIn2(LoginProvider action, SaveSource actionOrigin, LoginProvider actionBackup, byte preconnect = 0)
  {
    ApplicationFocusManager.QueueRestoreRequest();
    // The fields must be written before any branch runs, because StartSignInForProvider and the
    // later failure handlers read them rather than the parameters.
    connectingHintId = preconnect;
    pendingProvider = actionBackup;
    currentProvider = action;
    signInMode = actionOrigin;
    // The token provider starts without the connecting animation; every other value shows it
    // before the provider branch runs.
    if(currentProvider != LoginProvider.token)
    {
      CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().TranslateKey("<b>"), connectingHintId);
    }

    // Each provider branch first asks its manager whether it can continue now and, if so, calls
    // StartSignInForProvider directly. Otherwise it starts the manager's own step and returns,
    // leaving completion to the subscribed events.
    if(currentProvider == LoginProvider.none)
    {
      if(FacebookManager.GetInstanceForTitle().CanPostToFeed())
      {
        StartSignInForProvider();
        return;
      }

      FacebookManager.GetInstanceChecked().InviteFriends();
    }
    else if(currentProvider == LoginProvider.google)
    {
      if(GooglePlayServicesManager.GetOrFindInstance().IsLoggedIn())
      {
        StartSignInForProvider();
        return;
      }

      // Passes actionOrigin through, so the provider manager receives the same mode that was
      // stored in signInMode.
      GooglePlayServicesManager.FindInstanceStrict().RequestLoginWithCallback(actionOrigin);
    }
    else if(currentProvider == LoginProvider.token)
    {
      if(SteamSignInManager.GetInstance().HasSafeUserId())
      {
        StartSignInForProvider();
        return;
      }

      SteamSignInManager.FindInstance().ResumeSignIn();
    }
    else if(currentProvider == LoginProvider.steam)
    {
      // Steam needs no precheck here and always proceeds straight to StartSignInForProvider.
      StartSignInForProvider();
    }
    else
    {
      // A provider value with no branch only logs, so the animation shown above stays up until
      // something else resets it.
      GameUtils.LogDebugIfOn("");
    }
  }

  /// <summary>
  /// Replays the stored attempt. It shows the animation unless the provider is none, then passes
  /// the current fields back into ContinueSignIn, which writes the same values into them again.
  /// </summary>
  public void ResumeSignIn()
  {
    if(currentProvider != LoginProvider.none)
    {
      CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.CreateLoggedInstance().GetText("Starting non-parallel download:"), connectingHintId);
    }

    ContinueSignIn(currentProvider, signInMode, pendingProvider, connectingHintId);
  }

  /// <summary>
  /// Retry pattern keyed on none mode, retrying the backup through RetrySignIn2. Other modes pick
  /// the google popup only when GetIntDataB returns -58.
  /// </summary>
  private void ShowLinkAccountPopup()
  {
    if(signInMode == SaveSource.none)
    {
      if(pendingProvider != 0)
      {
        currentProvider = pendingProvider;
        pendingProvider = LoginProvider.none;
        RetrySignIn2();
        return;
      }

      CommonUserInterface.Instance.ResetConnectingAnimationState();
      CommonUserInterface.GetOrFindInstance().ShowOneButtonNegativePopup(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("sta"), LocalizationManager2.GetInstance().GetPlainFormattedText("backendinitalert12"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("OnPopupStoryRestartManagerRestartStory4"), RetrySignIn2, ShowPendingNotice, UiScreenId.popupLinkAccount, 1942f, -33);
      ApplicationFocusManager.ResolvePendingRestore();
      return;
    }

    CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
    if(currentProvider == LoginProvider.google && EventDispatcher.Instance.GetIntDataB() == -58)
    {
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetDecoratedText(" "), LocalizationManager2.Instance.TranslateKey("uid"), LocalizationManager2.CreateLoggedInstance().TranslateKey("',PurchaseFailureReason: "), RetrySignIn2, UiScreenId.screenLoadingStory, 131f, -7);
    }
    else
    {
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedTextFromCatalog("_Speed"), LocalizationManager2.Instance.GetPlainFormattedText("coll2"), LocalizationManager2.GetInstance().GetDecoratedText("profilenamelevel"), ShowConnectingAndStartSignIn, UiScreenId.popupLinkAccountFailed, 1285f, -109);
    }

    ApplicationFocusManager.ResolvePendingEnable();
  }

  /// <summary>
  /// Backup-then-popup pattern keyed on none mode. After a backup is promoted, ResumeSignIn reruns
  /// ContinueSignIn with the promoted provider and a cleared backup.
  /// </summary>
  private void ShowAccountRecoveryPopup()
  {
    if(signInMode == SaveSource.none)
    {
      if(pendingProvider != 0)
      {
        currentProvider = pendingProvider;
        pendingProvider = LoginProvider.none;
        // Because pendingProvider is already cleared, a failure during this resumed attempt cannot
        // promote again and ends at a popup.
        ResumeSignIn();
        return;
      }

      CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
      CommonUserInterface.GetOrFindInstance().ShowGenericPopupTwoOverride(LocalizationManager2.GetInstance().TranslateKey("networkprob"), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("$IMPORTVARS"), LocalizationManager2.GetInstance().TranslateKey("bundlecollvolnotev3"), ResumeSignIn, DispatchSignInSuccess, UiScreenId.popupPurchaseError, 1689f, 18);
      ApplicationFocusManager.Restore();
      return;
    }

    CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
    if(currentProvider == LoginProvider.google && EventDispatcher.Instance.GetIntData() == 111)
    {
      CommonUserInterface.GetOrFindInstance().ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.Instance.GetDecoratedText("newspgoodsheader"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText("BackendOperationsManager.RequestForgetAccount, exception while initializing RSACryptoServiceProvider:"), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("OnPopupCardOptionsUnlockWithSpSuccessContinueLobby"), OnSignInRetry, UiScreenId.popupAccountRecoveryError, 555f, 76);
    }
    else
    {
      CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.TranslateKey("owpt"), LocalizationManager2.GetInstance().GetDecoratedText("OnAvatarScreenAssetsDownloadFailed"), LocalizationManager2.GetInstance().GetText("loop"), ContinueSignInAfterConnect, UiScreenId.popupStoryLoadError, 1931f, 89);
    }

    // The recovery branch finishes with ResolvePendingDisableThree, unlike the other handlers.
    ApplicationFocusManager.ResolvePendingDisableThree();
  }

  /// <summary>
  /// Exposes the mode stored by the last BeginSignIn2 or ContinueSignIn call.
  /// </summary>
  public SaveSource GetSignInMode()
  {
    return signInMode;
  }

  /// <summary>
  /// Counterpart to BeginSignIn2 with a different focus call and provider table. It stores the same
  /// four fields first, then dispatches on currentProvider.
  /// </summary>
  public void ContinueSignIn(LoginProvider action, SaveSource actionOrigin, LoginProvider actionBackup, byte preconnect = 0)
  {
    ApplicationFocusManager.QueueEnableFromCooldown();
    connectingHintId = preconnect;
    pendingProvider = actionBackup;
    currentProvider = action;
    signInMode = actionOrigin;
    // Here the facebook provider skips the animation; in BeginSignIn2 it was token.
    if(currentProvider != LoginProvider.facebook)
    {
      CommonUserInterface.Instance.ShowConnectingAnimationWithHint(LocalizationManager2.Instance.GetPlainFormattedText("PassThumbnail.PurchaseProductWeb(): duration variant rows unavailable, falling back to the base product."), connectingHintId);
    }

    if(currentProvider == LoginProvider.facebook)
    {
      if(FacebookManager.GetInstanceForLeaderboard().IsPurchasePending())
      {
        StartSignInForProvider();
        return;
      }

      FacebookManager.Instance.InviteFriends();
    }
    else if(currentProvider == LoginProvider.device)
    {
      // The device and google branches continue through RequestSignInByProvider, while facebook,
      // steam and account use StartSignInForProvider.
      if(GooglePlayServicesManager.Instance.CanShowUI())
      {
        RequestSignInByProvider();
        return;
      }

      GooglePlayServicesManager.FindInstanceStrict().LoginSilently(actionOrigin);
    }
    else if(currentProvider == LoginProvider.google)
    {
      if(AppleSignInManager.FindOrLogDefault().IsUserIdEmptyOrValid())
      {
        RequestSignInByProvider();
        return;
      }

      AppleSignInManager.FindOrLogDefault().LogIn();
    }
    else if(currentProvider == LoginProvider.steam)
    {
      if(SteamSignInManager.Instance.IsLoggedIn())
      {
        StartSignInForProvider();
        return;
      }

      SteamSignInManager.FindSecondaryInstance().LogIn();
    }
    else if(currentProvider == LoginProvider.token)
    {
      // For token, only none mode goes through the user-pass manager. Other modes convert the
      // attempt to the account provider and start it at once.
      if(actionOrigin == SaveSource.none)
      {
        if(UserpassSignInManager.GetInstanceCheckStat().IsIncompleteSession())
        {
          RequestSignIn();
          return;
        }

        UserpassSignInManager.GetInstanceCheckEmpty().LogIn();
      }
      else
      {
        GameUtils.LogDebugLineIfEnabled("");
        // currentProvider is rewritten to account before StartSignInForProvider runs, so that call
        // and any later handler see account, not token.
        currentProvider = LoginProvider.account;
        StartSignInForProvider();
        // The animation is shown after the start call, so it is visible even though token skipped
        // it at the top of this method.
        CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationWithHint(LocalizationManager2.GetInstance().GetText(" "), connectingHintId);
      }
    }
    else if(currentProvider == LoginProvider.account)
    {
      StartSignInForProvider();
    }
    else
    {
      // Any unlisted provider only logs, leaving the animation from the top of this method
      // showing.
      GameUtils.LogDebugTextIfEnabled("HHH");
    }
  }
}
