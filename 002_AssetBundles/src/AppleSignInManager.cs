/*
 * Runs a native sign-in flow from one persistent scene object. Public entry methods set a static
 * in-progress flag and call a native hook. A static callback, invoked from native code, clears
 * that flag, stores the user id on success or clears it on failure, and dispatches a success or
 * failure event name through EventDispatcher. The flag and user id are static, so every instance
 * and lookup shares them, while the remaining checks and getters only read the stored id.
 */
using System.Runtime.InteropServices;
using AOT;
using UnityEngine;

public class AppleSignInManager : MonoBehaviour
{
	/// <summary>
	/// Event names that OnNativeLoginCompleted dispatches, always with 0f as the payload.
	/// </summary>
	public const string onAppleLoginSuccess = "OnAppleLoginSuccess";
	public const string onAppleLoginFailed = "OnAppleLoginFailed";

	public delegate void LoginCompletedHandler(LoginResult result);

	/// <summary>
	/// Signature native code must use when it calls back into OnNativeLoginCompleted.
	/// </summary>
	private delegate void NativeLoginCallback(int status, global::LoginResult info);

	public struct LoginResult
	{
		public AuthorizationState details;
		public global::LoginResult authData;
		public string errorMessage;
	}

	/// <summary>
	/// Set by the entry methods and turned back to false only when OnNativeLoginCompleted runs;
	/// until then, every guarded entry method returns at once.
	/// </summary>
	private static bool waitingForAppleSignIn;

	private static AppleSignInManager instance;
	/// <summary>
	/// Holds the DeviceId from the last successful callback; it is null after a failure or any of
	/// the clearing methods.
	/// </summary>
	private static string currentUserId;

	/// <summary>
	/// Looks up the scene object on first use and caches it; if none exists, it logs and returns
	/// null, and the next call searches again.
	/// </summary>
	public static AppleSignInManager Instance {
		get {
			if(instance == null) {
				instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
				if(instance == null) {
					GameUtils.LogDebugIfOn("There needs to be one active AppleSignInManager script on a GameObject in your scene.");
				}
			}

			return instance;
		}
	}

	private void Awake() {
		// Keeps the object across scene loads so the cached instance stays usable.
		DontDestroyOnLoad(gameObject);
	}

	private void NativeBeginAuthentication()
	{
	}

	private void NativeLogIn()
	{
	}

	private void NativeStartSignIn()
	{
	}

	private void NativeContinueLogin()
	{
	}

	private void NativeResumeSignIn()
	{
	}

	/// <summary>
	/// Lets Mono AOT expose this static method to native code as a callback; it has no instance, so
	/// it works only on static state.
	/// </summary>
	[MonoPInvokeCallback(typeof(NativeLoginCallback))]
	private static void OnNativeLoginCompleted(int status, [MarshalAs(UnmanagedType.Struct)] global::LoginResult info) {
		LoginResult result = default(LoginResult);

		// A nonzero status means success; for example, status 1 stores info.DeviceId and raises
		// the success event, while status 0 clears the id and raises the failure event.
		if(status != 0) {
			result.authData = new global::LoginResult() {
				Signature = info.Signature,
				Certificate = info.Certificate,
				Hash = info.Hash,
				DeviceId = info.DeviceId,
				Verdict = info.Verdict
			};

			currentUserId = info.DeviceId;
			EventDispatcher.Instance.Dispatch(onAppleLoginSuccess, 0f);
		} else {
			currentUserId = null;
			// On failure, the error text is read from the Nonce field.
			result.errorMessage = info.Nonce;
			EventDispatcher.Instance.Dispatch(onAppleLoginFailed, 0f);
		}

		// Cleared on both branches so the next entry call can start a new attempt.
		waitingForAppleSignIn = false;
	}

	public void LogIn() {
		// Calls made while an attempt is running are dropped, not queued.
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = true;
		NativeLogIn();
	}

	public void StartSignIn() {
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = true;
		NativeStartSignIn();
	}

	/// <summary>
	/// Calls the same native hook as StartSignIn.
	/// </summary>
	public void BeginSignInFlow() {
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = true;
		NativeStartSignIn();
	}

	public void BeginAuthentication() {
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = true;
		NativeBeginAuthentication();
	}

	public void ContinueLoginPipeline() {
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = true;
		NativeContinueLogin();
	}

	/// <summary>
	/// Does nothing while an attempt is running; otherwise the flag stays false, so later entry
	/// calls are not blocked.
	/// </summary>
	public void ResetLoginPipeline() {
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = false;
		NativeContinueLogin();
	}

	public void ResumeSignIn() {
		if(waitingForAppleSignIn) return;
		waitingForAppleSignIn = false;
		NativeResumeSignIn();
	}

	/// <summary>
	/// These checks return fixed values that do not depend on any state.
	/// </summary>
	public static bool IsAppleAuthEnabled() {
		return false;
	}

	public static bool IsNativeSignInReady() {
		return true;
	}

	public static bool IsDebugBypassEnabled() {
		return false;
	}

	public static bool IsPlatformSupported() {
		return true;
	}

	public static bool IsAuthFlowAllowed() {
		return true;
	}

	public static bool IsOfflineMode() {
		return false;
	}

	public static bool IsAppleIdAvailable() {
		return true;
	}

	public static bool FeatureAvailable() {
		return false;
	}

	/// <summary>
	/// Same lazy lookup as Instance; the lookups differ only in the message they log and the
	/// logging method they use.
	/// </summary>
	public static AppleSignInManager FindOrLogMissingInstance() {
		if(instance == null) {
			instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
			if(instance == null) {
				GameUtils.LogDebugMessageIfEnabled("Asset bundle assets destroyed:");
			}
		}

		return instance;
	}

	public static AppleSignInManager FindOrLogCloudInit() {
		if(instance == null) {
			instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
			if(instance == null) {
				GameUtils.LogDebugIfOn("InitTopMatchDataCloud()");
			}
		}

		return instance;
	}

	public static AppleSignInManager FindOrLogDefault() {
		if(instance == null) {
			instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
			if(instance == null) {
				GameUtils.LogDebugIfOn("D");
			}
		}

		return instance;
	}

	public static AppleSignInManager FindOrLogDraft() {
		if(instance == null) {
			instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
			if(instance == null) {
				GameUtils.LogDebugLineIfEnabled("drft");
			}
		}

		return instance;
	}

	public static AppleSignInManager FindOrLogDeleteProfile() {
		if(instance == null) {
			instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
			if(instance == null) {
				GameUtils.LogDebugTextIfEnabled("deleteprofilebtn");
			}
		}

		return instance;
	}

	public static AppleSignInManager FindOrLogAppError() {
		if(instance == null) {
			instance = FindObjectOfType(typeof(AppleSignInManager)) as AppleSignInManager;
			if(instance == null) {
				GameUtils.LogDebugMessageIfEnabled("app42error");
			}
		}

		return instance;
	}

	public bool IsLoggedIn()
	{
		// An empty string counts as not signed in, the same as null.
		return currentUserId != null && currentUserId.Length > 0;
	}

	public bool HasUserId()
	{
		return currentUserId != null && currentUserId.Length > 0;
	}

	public bool IsSessionValid()
	{
		return currentUserId != null && currentUserId.Length > 0;
	}

	public bool HasActiveSession()
	{
		return currentUserId != null && currentUserId.Length > 0;
	}

	/// <summary>
	/// Needs at least two characters: "a" gives false and "ab" gives true.
	/// </summary>
	public bool HasLongUserId()
	{
		return currentUserId != null && currentUserId.Length > 1;
	}

	/// <summary>
	/// False only for an empty string; null gives true.
	/// </summary>
	public bool IsUserIdEmptyOrValid()
	{
		return currentUserId == null || currentUserId.Length > 0;
	}

	/// <summary>
	/// False for an empty or one-character id; null gives true.
	/// </summary>
	public bool HasSafeUserId()
	{
		return currentUserId == null || currentUserId.Length > 1;
	}

	/// <summary>
	/// May return null before any success or after the id is cleared.
	/// </summary>
	public string GetUserId() {
		return currentUserId;
	}

	public string GetSessionUserId() {
		return currentUserId;
	}

	public string GetUserIdentifier() {
		return currentUserId;
	}

	public string GetStoredUserId() {
		return currentUserId;
	}

	public string GetLastUserId() {
		return currentUserId;
	}

	public string GetAccountId() {
		return currentUserId;
	}

	public string GetCurrentUserId() {
		return currentUserId;
	}

	/// <summary>
	/// Clears only the stored id; it makes no native call and leaves the in-progress flag
	/// unchanged.
	/// </summary>
	public void LogOut()
	{
		currentUserId = null;
	}

	public void ClearUserId()
	{
		currentUserId = null;
	}

	public void ResetUserId()
	{
		currentUserId = null;
	}

	public void DropUserId()
	{
		currentUserId = null;
	}

}
