/*
 * Signs the player in through the Steam client from one persistent scene object. Every sign-in
 * entry (LogIn, RequestToken, ResumeSignIn) needs a running Steam client (SteamManager); without
 * one the attempt fails at once: no user id is stored and OnSteamLoginFailed is dispatched, so the
 * player is reported as not signed in. The user id, session ticket and access token are static
 * and shared by every lookup.
 */
using UnityEngine;

public class SteamSignInManager : MonoBehaviour
{
	public const string onSteamLoginSuccess = "OnSteamLoginSuccess";
	public const string onSteamLoginFailed = "OnSteamLoginFailed";

	private static SteamSignInManager instance;
	/// <summary>
	/// Steam id of the signed-in user; null while nobody is signed in.
	/// </summary>
	private static string currentUserId;
	private static string sessionTicket;
	private static string accessToken;

	/// <summary>
	/// Looks up the scene object on first use and caches it; if none exists, it logs and returns
	/// null, and the next call searches again.
	/// </summary>
	public static SteamSignInManager Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType(typeof(SteamSignInManager)) as SteamSignInManager;
				if(instance == null) {
					GameUtils.LogDebugIfOn("There needs to be one active SteamSignInManager script on a GameObject in your scene.");
				}
			}
			return instance;
		}
	}

	public static SteamSignInManager GetInstance() { return Instance; }
	public static SteamSignInManager FindInstance() { return Instance; }
	public static SteamSignInManager FindSecondaryInstance() { return Instance; }
	public static SteamSignInManager GetManager() { return Instance; }
	public static SteamSignInManager GetOrFindInstance() { return Instance; }

	private void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// True when the Steam client runs, so Steam sign-in can be offered.
	/// </summary>
	public static bool FeatureAvailable() {
		return SteamManager.IsSteamAvailable;
	}

	/// <summary>
	/// True when the Steam client runs and a Steam user is signed in.
	/// </summary>
	public static bool IsUserSignedIn() {
		return SteamManager.IsSteamAvailable && currentUserId != null && currentUserId.Length > 0;
	}

	/// <summary>
	/// True when a Steam user id is held, i.e. the account is linked to Steam in this run.
	/// </summary>
	public static bool IsUserLinked() {
		return currentUserId != null && currentUserId.Length > 0;
	}

	public void LogIn() {
		CompleteSignIn();
	}

	public void RequestToken() {
		CompleteSignIn();
	}

	public void ResumeSignIn() {
		CompleteSignIn();
	}

	/// <summary>
	/// Ends an attempt: with no Steam client there is no user to take, so the ids are cleared and
	/// the failure event is sent.
	/// </summary>
	private void CompleteSignIn() {
		if(!SteamManager.IsSteamAvailable) {
			LogOut();
			EventDispatcher.Instance.Dispatch(onSteamLoginFailed, 0f);
			return;
		}
		EventDispatcher.Instance.Dispatch(currentUserId != null && currentUserId.Length > 0 ? onSteamLoginSuccess : onSteamLoginFailed, 0f);
	}

	public void LogOut() {
		currentUserId = null;
		sessionTicket = null;
		accessToken = null;
	}

	public bool IsLoggedIn() {
		return currentUserId != null && currentUserId.Length > 0;
	}

	public bool IsSignedIn() {
		return currentUserId != null && currentUserId.Length > 0;
	}

	/// <summary>
	/// False for an empty or one-character id; null gives true.
	/// </summary>
	public bool HasSafeUserId() {
		return currentUserId == null || currentUserId.Length > 1;
	}

	public string GetUserId() {
		return currentUserId;
	}

	public string GetSessionTicket() {
		return sessionTicket;
	}

	public string GetAccessToken() {
		return accessToken;
	}
}
