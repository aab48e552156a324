/// <summary>
/// Answers social-login, sharing, leaderboard, payment and ad queries with fixed results and
/// accepts action calls that do nothing. Each boolean query returns a constant. Every string getter
/// returns userId, which no code in this class assigns, so each one returns null. One component
/// lives in the scene, and Awake keeps its GameObject across scene loads. The static instance is
/// found lazily by the Instance property or one of the GetInstanceFor accessors, and OnDestroy
/// clears the cached reference so that a later lookup searches again.
/// </summary>
public class FacebookManager : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Event-name constants; nothing in this class refers to them.
	/// </summary>
	public const string onFacebookLoginSuccess = "OnFacebookLoginSuccess";
	public const string onFacebookLoginCanceled = "OnFacebookLoginCanceled";
	public const string onFacebookLoginFailed = "OnFacebookLoginFailed";

    // static instance of Facebook Manager
    //
    private static FacebookManager instance;
    /// <summary>
    /// Private and never assigned here, so it keeps its default null.
    /// </summary>
    private string userId;

    // destroy the instance of Facebook Manager, if there is any
    //
    private void OnDestroy()
    {
        // Only the cached instance clears the static, so destroying a second component leaves the
        // live reference intact.
        if (instance == this)
        {
            instance = null;
        }
    }

    public void ResetSession()
    {
    }

    public bool IsFacebookManagerInitialized()
    {
        return true;
    }

    public bool IsSdkReady()
    {
        return true;
    }

    public bool IsNetworkAvailable()
    {
        return true;
    }

    /// <summary>
    /// Returns userId and therefore null, as do the other string getters such as GetUserName and
    /// GetEmail.
    /// </summary>
    public string GetAccessToken()
    {
        return userId;
    }

    /// <summary>
    /// Does nothing, so IsLoggedIn stays false afterwards while IsSessionValid keeps reporting
    /// true.
    /// </summary>
    public void LogIn()
    {
    }

    public bool IsLoginSupported()
    {
        return true;
    }

    public bool IsShareSupported()
    {
        return true;
    }

    public void HandleLoginRequest()
    {
    
    }

    public void HandleLogoutRequest()
    {
    }

    public void ShowLoginDialog()
    {
    }

    public string GetAppId()
    {
        return userId;
    }

    public static FacebookManager Instance
    {
        get
        {
            // UnityEngine.Object's bool conversion is false for both null and destroyed objects,
            // so a destroyed cached component triggers a fresh search; when no active component
            // exists, null is stored, the message is logged and the next call searches again.
            if (!instance)
            {
                instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

                if (!instance)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active FacebookManager script on a GameObject in your scene.");
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Reports false even though capability checks such as IsLoginSupported report true.
    /// </summary>
    public bool FeatureAvailable()
    {
        return false;
    }

    /// <summary>
    /// Returns null when no FacebookManager is active, so callers must check the result.
    /// </summary>
    public static FacebookManager GetInstanceChecked()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

            if (!instance)
            {
                GameUtils.LogDebugTextIfEnabled("p");
            }
        }

        return instance;
    }

    public bool CanShowLeaderboard()
    {
        return true;
    }

    public string GetUserName()
    {
        return userId;
    }

    public void ShowInviteDialog()
    {
    }

    public bool IsLoggingEnabled()
    {
        return false;
    }

    public void FetchFriends()
    {
    }

    public static FacebookManager GetInstanceForCdn()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

            if (!instance)
            {
                GameUtils.LogDebugMessageIfEnabled("OnGetCdnDataBeforeOnDemandSuccess");
            }
        }

        return instance;
    }

    public void PostToFeed()
    {
    }

    public bool CanPostToFeed()
    {
        return true;
    }

    public bool CanInvite()
    {
        return true;
    }
    
    public void InitializeFacebookManager()
    {
    }

    public void SDKInit()
    {
        InitializeFacebookManager();
    }

    /// <summary>
    /// Always false, so callers never see queued requests; CheckPendingRequests does nothing
    /// either.
    /// </summary>
    public bool HasPendingRequests()
    {
        return false;
    }

    public bool IsPaymentAvailable()
    {
        return true;
    }

    public void CheckPendingRequests()
    {
    }

    public void ClearCachedData()
    {

    }

    public bool IsLeaderboardAvailable()
    {
        return true;
    }

    /// <summary>
    /// Ads report disabled while IsAdReady returns true, and callers get these two fixed answers
    /// independently.
    /// </summary>
    public bool IsAdsEnabled()
    {
        return false;
    }

    public bool IsAdReady()
    {
        return true;
    }

    public string GetDisplayName()
    {
        return userId;
    }

    /// <summary>
    /// Empty, so no setup happens on start; InitializeFacebookManager is empty too, and
    /// IsFacebookManagerInitialized returns true regardless.
    /// </summary>
    private void Start()
    {
    }

    public void HandleLoginResult()
    {
    }

    public bool IsRewardedAdShowing()
    {
        return false;
    }

    /// <summary>
    /// Can also return null; the first successful call of any accessor fills the shared cache that
    /// all the others use.
    /// </summary>
    public static FacebookManager GetInstanceForVelocity()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

            if (!instance)
            {
                GameUtils.LogDebugLineIfEnabled("_ACBeatVelocity");
            }
        }

        return instance;
    }

    public string GetProfileUrl()
    {
        return userId;
    }

    public bool IsAnalyticsEnabled()
    {
        return true;
    }

    public bool IsPushEnabled()
    {
        return true;
    }

    public bool IsRestricted()
    {
        return false;
    }

    public string GetAvatarUrl()
    {
        return userId;
    }

    public bool IsProfileLoaded()
    {
        return true;
    }

    public static FacebookManager GetInstanceForLog()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

            if (!instance)
            {
                GameUtils.LogDebugLineIfEnabled("lg");
            }
        }

        return instance;
    }

    public void SubmitScore()
    {

    }

    public bool IsFriendListLoaded()
    {
        return true;
    }

    public void ReportAchievement()
    {
    }

    public void ShowLeaderboard()
    {

    }

    public bool IsScoreSubmitted()
    {
        return false;
    }

    /// <summary>
    /// Purchase queries are fixed: none is pending and IsPaymentAvailable is true, while
    /// PurchaseItem, ConsumePurchase and RestorePurchases do nothing.
    /// </summary>
    public bool IsPurchasePending()
    {
        return false;
    }

    public void ShowFriendPicker()
    {
    }

    public bool IsTokenExpired()
    {
        return false;
    }

    public void LogOut()
    {
    }

    public string GetSessionKey()
    {
        return userId;
    }

    public bool IsSharePending()
    {
        return false;
    }

    public bool HasPermission()
    {
        return false;
    }

    public void ClearPendingNotifications()
    {
    }

    public bool WasLoginCanceled()
    {
        return false;
    }

    public bool WasLoginFailed()
    {
        return false;
    }

    private void Awake()
    {
        // Keeps this GameObject alive across scene loads but does not set the static instance,
        // which the accessors find lazily.
        DontDestroyOnLoad(gameObject);
    }

    public bool IsSessionValid()
    {
        return true;
    }

    public bool IsCdnReady()
    {
        return true;
    }

    public static FacebookManager GetInstanceForTitle()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

            if (!instance)
            {
                GameUtils.LogDebugTextIfEnabled("");
            }
        }

        return instance;
    }

    public void HandlePaymentResult()
    {
    }

    public string GetLocale()
    {
        return userId;
    }

    public bool IsGameSharingEnabled()
    {
        return true;
    }

    /// <summary>
    /// Shares the cached static with Instance, so whichever accessor runs first decides when the
    /// scene search happens.
    /// </summary>
    public static FacebookManager GetInstanceForLeaderboard()
    {
        if (!instance)
        {
            instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

            if (!instance)
            {
                GameUtils.LogDebugLineIfEnabled("importanttitle");
            }
        }

        return instance;
    }

    public bool IsFriendInviteAllowed()
    {
        return true;
    }

    public void LoadPaymentItems()
    {
    }    

    public string GetEmail()
    {
        return userId;
    }

    public void PurchaseItem()
    {
    }

    public void ConsumePurchase()
    {
    }

    public bool IsDeepLinkPending()
    {
        return false;
    }

    public void RestorePurchases()
    {
    }

    public void HideAdBanner()
    {
    }

    public string GetRefreshToken()
    {
        return userId;
    }

    public bool IsAvatarLoaded()
    {
        return true;
    }

    public bool IsMaintenanceMode()
    {
        return false;
    }

    public bool IsNotificationEnabled()
    {
        return true;
    }

    public string GetUserId()
    {
        return userId;
    }

    public void InviteFriends()
    {
    }

    public void ShareLink()
    {
    }

    /// <summary>
    /// Always false, even though IsSessionValid returns true and LogIn does nothing to change it.
    /// </summary>
    public bool IsLoggedIn()
    {
        return false;
    }
}
