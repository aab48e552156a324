/*
 * A Unity component that outlives scene loads and answers a games-service sign-in interface
 * without ever connecting. Every login, connection, server-access and pending-request check
 * returns false, the sign-in, leaderboard and achievement methods do nothing, and the id getters
 * return a device id from GameUtils. IsSupported and CanShowUI still return true. Instance,
 * FindInstanceStrict and GetOrFindInstance share one static cache: the first access searches the
 * scene, a log line is written when nothing is found, and OnDestroy empties the cache so the next
 * access searches again.
 */
using UnityEngine;

public class GooglePlayServicesManager : MonoBehaviour
{
    public const string onGooglePlayServicesLoginSuccess = "OnGooglePlayServicesLoginSuccess";
    public const string onGooglePlayServicesLoginFailed = "OnGooglePlayServicesLoginFailed";

    /// <summary>
    /// Unity's overloaded bool test treats a destroyed object as missing, so a stale reference here
    /// also triggers a fresh search in the accessors.
    /// </summary>
    private static GooglePlayServicesManager _gooleInstance;
    public bool IsSupported()
    {
        return true;
    }
    public static GooglePlayServicesManager FindInstanceStrict()
    {

        if (!_gooleInstance)
        {
            // When no active instance exists, the cache stays null and each later call repeats the
            // search.
            _gooleInstance = FindObjectOfType(typeof(GooglePlayServicesManager)) as GooglePlayServicesManager;

            if (!_gooleInstance)
            {
                GameUtils.LogDebugLineIfEnabled("p");
            }
        }

        return _gooleInstance;
    }

    // Use this for initialization
    void Awake()
    {
        // Keeps this object, and with it the cached instance, alive when scenes change.
        DontDestroyOnLoad(gameObject);
    }

    public bool CanShowUI()
    {
        return true;
    }

    private void OnDestroy()
    {
        // Only the cached object clears the cache, so destroying a second copy leaves the live
        // instance reachable.
        if (_gooleInstance == this)
            _gooleInstance = null;
    }


    public void RequestServerLogin(SaveSource callback)
    {

    }

    public string GetAccountId()
    {
        // GetAccountId, GetUserId and GetPlayerId all return this same device-based id, so callers
        // see one stable player id.
        return GameUtils.GetDeviceIdOrFallback();
    }

    public void Connect()
    {
    }

    public void ShowLeaderboards()
    {
    }

    public string GetServerAuthCode()
    {
        // The same device-based id the id getters return.
        return GameUtils.GetDeviceIdOrFallback();
    }

    public void LogIn(SaveSource callback)
    {
    }

    public void RequestLoginWithCallback(SaveSource callback)
    {
    }

    public void LogOut()
    {

    }

    public bool FeatureAvailable()
    {
        // This returns false while IsSupported and CanShowUI return true, so callers may offer the
        // feature but never find a live session.
        return false;
    }

    public bool IsLoggedIn()
    {
        return false;
    }

    public string GetUserId()
    {
        return GameUtils.GetDeviceIdOrFallback();
    }

    public void ShowAchievements()
    {
    }

    public bool IsConnecting()
    {
        return false;
    }

    public bool HasServerAccess()
    {
        return false;
    }

    private void Start()
    {

    }
    public void LoginSilently(SaveSource callback)
    {
    }

    public bool HasPendingRequest()
    {
        return false;
    }
    public static GooglePlayServicesManager GetOrFindInstance()
    {
        if (!_gooleInstance)
        {
            _gooleInstance = FindObjectOfType(typeof(GooglePlayServicesManager)) as GooglePlayServicesManager;

            if (!_gooleInstance)
            {
                GameUtils.LogDebugIfOn("…");
            }
        }

        return _gooleInstance;
    }

    public bool IsSignedInSilently() { return false; }

    public string GetPlayerId() { return GameUtils.GetDeviceIdOrFallback(); }

    public static GooglePlayServicesManager Instance
    {
        get
        {
            if (!_gooleInstance)
            {
                _gooleInstance = FindObjectOfType(typeof(GooglePlayServicesManager)) as GooglePlayServicesManager;

                if (!_gooleInstance)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active GooglePlayServicesManager script on a GameObject in your scene.");
                }
            }

            return _gooleInstance;
        }
    }
    public void Disconnect()
    {
    }

    public bool IsConnected()
    {
        return false;
    }

    public void Reconnect()
    {

    }
}
