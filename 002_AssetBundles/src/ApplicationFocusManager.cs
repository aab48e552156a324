/*
 * Keeps a single focus-sync component alive across scene loads, and when the app regains focus
 * after more than 15 seconds away it runs a coroutine that shows a sync hint and asks
 * BackendOperationsManager for a basic sync. The coroutine passes two event names to the backend
 * call, and OnEnable subscribes this object's handlers to those same names on EventDispatcher. The
 * success handler compares the account's hard currency and energy and either shows a reward popup
 * or dispatches a currency-update event. Static isActive gates only the focus-triggered sync, and
 * static savedState lets callers store that flag and restore it later.
 */
using UnityEngine;
using System.Collections;

public class ApplicationFocusManager : MonoBehaviour
{
	/// <summary>
	/// These strings serve as EventDispatcher keys. The success and exception names are both
	/// subscribed in OnEnable and handed to the backend request, so renaming one side alone breaks
	/// the callback.
	/// </summary>
	public const string onApplicationFocusBasicSyncStart = "OnApplicationFocusBasicSyncStart";
	public const string onApplicationFocusBasicSyncSuccess = "OnApplicationFocusBasicSyncSuccess";
	public const string onApplicationFocusBasicSyncEcxeption = "OnApplicationFocusBasicSyncEcxeption";
	public const string onApplicationFocusNeedToUpdateCurrency = "OnApplicationFocusNeedToUpdateCurrency";
	
	/// <summary>
	/// Cached lazily by the Instance and ResolveInstance lookups, and cleared in OnDestroy.
	/// </summary>
	static ApplicationFocusManager _instance;
	
	/// <summary>
	/// Checked only by OnApplicationFocus; the public Request and Force methods start a sync
	/// without looking at it.
	/// </summary>
	static bool isActive = false;
	/// <summary>
	/// For Deactivate and Restore, -1 means nothing saved, 0 means isActive was false and 1 means
	/// it was true.
	/// </summary>
	static int savedState = -1;
	/// <summary>
	/// Static and updated on every focus callback, losing or gaining, so the difference measured on
	/// regain is the time spent away.
	/// </summary>
	static float lastFocusTime = 0f;
	
	/// <summary>
	/// Looks the component up once with FindObjectOfType and caches it; returns null and logs when
	/// none is in the scene.
	/// </summary>
	public static ApplicationFocusManager Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
				if (!_instance)
					GameUtils.LogDebugIfOn ("There needs to be one active ApplicationFocusManager script on a GameObject in your scene.");
			}
			
			return _instance;	
		}
	}
	
	/// <summary>
	/// Same lookup and cache as Instance, differing only in the text logged when nothing is found.
	/// </summary>
	public static ApplicationFocusManager ResolveInstanceNone() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugLineIfEnabled ("none");
		}
		
		return _instance;
	}
	
	public static ApplicationFocusManager ResolveInstanceOverlay() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugLineIfEnabled ("OnAvatarCollectionEdit");
		}
		
		return _instance;
	}
	
	public static ApplicationFocusManager ResolveInstanceSfx() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugMessageIfEnabled ("PlaySfx() file not found:");
		}
		
		return _instance;
	}
	
	public static ApplicationFocusManager ResolveInstanceNo() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugLineIfEnabled ("no");
		}
		
		return _instance;
	}
	
	public static ApplicationFocusManager ResolveInstanceHint() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugMessageIfEnabled (" rows, the rest is ignored");
		}
		
		return _instance;
	}
	
	public static ApplicationFocusManager ResolveInstanceHeart() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugIfOn ("❤\uFE0F ");
		}
		
		return _instance;
	}
	
	public static ApplicationFocusManager ResolveInstanceUndo() {
		if (!_instance) {
			_instance = FindObjectOfType (typeof(ApplicationFocusManager)) as ApplicationFocusManager;
			if (!_instance)
				GameUtils.LogDebugIfOn ("OnBackendUndoPremiumChoiceSuccess");
		}
		
		return _instance;
	}
	
	void Awake()
	{
		// The object survives scene loads, so its subscriptions and the cached instance stay valid
		// between scenes.
		DontDestroyOnLoad(this.gameObject);
	}
	
	void Start()
	{
		// Seeds the timer so the first focus change measures from startup rather than from zero.
		lastFocusTime = Time.realtimeSinceStartup;
	}
	
	void OnEnable()
	{
		// Handlers are registered only while enabled and removed in OnDisable, so a disabled or
		// destroyed object gets no sync callbacks.
		EventDispatcher.Instance.Subscribe(onApplicationFocusBasicSyncSuccess, OnBasicSyncSuccess);
		EventDispatcher.Instance.Subscribe(onApplicationFocusBasicSyncEcxeption, OnBasicSyncException);
	}
	
	void OnDisable()
	{
		EventDispatcher.Instance.UnsubscribeC(onApplicationFocusBasicSyncSuccess, OnBasicSyncSuccess);
		EventDispatcher.Instance.UnsubscribeC(onApplicationFocusBasicSyncEcxeption, OnBasicSyncException);
	}
	
	void OnDestroy () {
		// Clears the cache only if it points at this object, so destroying a stray copy keeps the
		// live instance.
		if (_instance == this) {
			_instance = null;
		}
	}
	
	void OnApplicationFocus(bool focusStatus) 
	{
		// Example: focus lost at 100 s and regained at 120 s gives 20, so a sync runs; regained at
		// 110 s gives 10, so it is skipped.
		float difference = Time.realtimeSinceStartup - lastFocusTime;
		
		if (focusStatus && isActive && difference > 15.0f && !AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncAndSaveRoutine());
		}
		
		// Updated even when no sync starts, so the next check measures from this callback.
		lastFocusTime = Time.realtimeSinceStartup;
	}
	
	public void RequestBasicSyncWhenIdle()
	{
		// Runs only when the asset loader, App42Manager and the connection animation are all idle;
		// there is no isActive or time check.
		if (!AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.GetOrFindInstance().ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncRoutine());
		}
	}
	
	public void RequestBasicSyncAndSave()
	{
		if (!AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.GetOrFindInstance().ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncAndSaveRoutine());
		}
	}
	
	/// <summary>
	/// Saves the current flag only if nothing is saved yet, then enables. Example: isActive false,
	/// savedState -1 gives savedState 0 and isActive true; Restore then sets it back to false.
	/// </summary>
	public static void QueueRestoreRequest() {
		if (savedState < 0) {
			if (!isActive) {
				savedState = 0;
			}
			else {
				savedState = 1;	
			}
		}
		
		isActive = true;
	}
	
	public void RequestBasicSyncOnFocus() 
	{
		if (!AssetsManager.Instance2.IsBusyOrDownloading() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncRoutine());
		}
	}
	
	public static void Activate()
	{
		// Discarding the saved value makes a later Restore leave isActive unchanged.
		savedState = -1;
		isActive = true;
	}
	
	public static void Deactivate()
	{
		// Only the first save is kept, so nested calls keep the outermost state. Example: active,
		// Deactivate twice, Restore gives active again.
		if (savedState < 0) {
			if (!isActive) {
				savedState = 0;
			}
			else {
				savedState = 1;
			}
		}
		
		isActive = false;
	}
	
	public static void Restore()
	{
		// With savedState -1, isActive stays as it is; either way the saved value is cleared.
		if (savedState == 0) {
			isActive = false;
		}
		else if (savedState == 1) {		
			isActive = true;
		}
		
		savedState = -1;
	}
	
	public void RequestBasicSyncAfterIdle() 
	{
		if (!AssetsManager.Instance2.IsBusyOrDownloading() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncRoutine());
		}
	}
	
	public void RequestBasicSyncOnResume()
	{
		if (!AssetsManager.Instance2.IsBusyOrDownloading() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.GetOrFindInstance().ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncRoutine());
		}
	}
	
	public void RequestBasicSyncOnDemand()
	{
		if (!AssetsManager.Instance2.IsBusyOrDownloading() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncRoutine());
		}
	}
	
	public void RequestBasicSync()
	{
		if (!AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.GetOrFindInstance().ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncWithoutHintRoutine());
		}
	}
	
	public void ForceBasicSync()
	{
		if (!AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncRoutine());
		}
	}
	
	public void RequestBasicSyncNow()
	{
		if (!AssetsManager.Instance2.IsBusy() && !App42Manager.Instance.IsBusy() && !CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
			StartCoroutine (BasicSyncWithoutHintRoutine());
		}
	}
	
	IEnumerator BasicSyncAndSaveRoutine()
	{
		// The hint is shown before the one-second wait, and the start event and backend request
		// follow after it.
		CommonUserInterface.Instance.ShowConnectingAnimationTopWithHint (LocalizationManager2.Instance.GetLocalizedText("serversync"), 128);
		yield return new WaitForSeconds(1.0f);
		
		EventDispatcher.Instance.Dispatch(onApplicationFocusBasicSyncStart, 0.0f);
		
		// Whether the lobby is active is passed along with the two event names the result reports
		// on.
		BackendOperationsManager.Instance2.RequestBasicSyncAndSaveSync(onApplicationFocusBasicSyncSuccess, onApplicationFocusBasicSyncEcxeption, SceneLobbyManager2.lobbyIsActive);
	}
	
	IEnumerator BasicSyncRoutine()
	{
		CommonUserInterface.Instance.ShowConnectingAnimationTopWithHint (LocalizationManager2.Instance.GetLocalizedText("serversync"), 128);
		yield return new WaitForSeconds(1.0f);
		
		EventDispatcher.Instance.Dispatch(onApplicationFocusBasicSyncStart, 0.0f);
		
		BackendOperationsManager.Instance2.RequestBasicSync(onApplicationFocusBasicSyncSuccess, onApplicationFocusBasicSyncEcxeption, SceneLobbyManager2.lobbyIsActive);
	}
	
	IEnumerator BasicSyncWithoutHintRoutine()
	{
		// There is no hint and no wait, so the start event and the request go out in the frame the
		// coroutine starts.
		EventDispatcher.Instance.Dispatch(onApplicationFocusBasicSyncStart, 0.0f);
		
		BackendOperationsManager.Instance2.RequestBasicSync(onApplicationFocusBasicSyncSuccess, onApplicationFocusBasicSyncEcxeption, SceneLobbyManager2.lobbyIsActive);
		yield break;
	}
	
	/// <summary>
	/// Each ResetTo method sets isActive directly and drops any saved value.
	/// </summary>
	public static void ResetToEnabled() {
		savedState = -1;
		isActive = true;
	}
	
	public static void ResetToEnabledDeferred() {
		savedState = -1;
		isActive = true;
	}
	
	public static void ResetToDisabled() {
		savedState = -1;
		isActive = false;
	}
	
	public static void ResetToEnabledA() {
		savedState = -1;
		isActive = true;
	}
	
	public static void ResetToEnabledB() {
		savedState = -1;
		isActive = true;
	}
	
	public static void ResetToDisabledA() {
		savedState = -1;
		isActive = false;
	}
	
	public static void ResetToEnabledD() {
		savedState = -1;
		isActive = true;
	}
	
	public static void ResetToEnabledC() {
		savedState = -1;
		isActive = true;
	}
	
	public static void ResetToDisabledB() {
		savedState = -1;
		isActive = false;
	}
	
	public static void QueueDisableFromCooldown() {
		// Stores 1 whenever savedState is -1 or 0, whatever the current flag, so a later Restore
		// enables the sync.
		if (savedState < 1) {
			if (!isActive) {
				savedState = 1;
			}
			else {
				savedState = 1;	
			}
		}
		
		isActive = false;
	}
	
	public static void QueueEnableFromCooldown() {
		// Stores 1 only when nothing is saved, then enables.
		if (savedState < 0) {
			if (!isActive) {
				savedState = 1;
			}
			else {
				savedState = 1;	
			}
		}
		
		isActive = true;
	}
	
	public static void QueueEnableRequest() {
		// Stores 0 when savedState is -1 or 0, so a later Restore disables the sync even though
		// this call enables it.
		if (savedState < 1) {
			if (!isActive) {
				savedState = 0;
			}
			else {
				savedState = 0;	
			}
		}
		
		isActive = true;
	}
	
	public static void QueueEnableRequestDeferred() {
		if (savedState < 1) {
			if (!isActive) {
				savedState = 0;
			}
			else {
				savedState = 0;	
			}
		}
		
		isActive = true;
	}
	
	public static void QueueDisableRequest() {
		// Like Deactivate, but it also overwrites a saved 0 with the current state.
		if (savedState < 1) {
			if (!isActive) {
				savedState = 0;
			}
			else {
				savedState = 1;	
			}
		}
		
		isActive = false;
	}
	
	public static void QueueDisableRequestTwo() {
		// Stores 0 when savedState is below 1, then disables.
		if (savedState < 1) {
			if (!isActive) {
				savedState = 0;
			}
			else {
				savedState = 0;	
			}
		}
		
		isActive = false;
	}
	
	public static void QueueDisableRequestForced() {
		// Stores 1 only when nothing is saved, then disables.
		if (savedState < 0) {
			if (!isActive) {
				savedState = 1;
			}
			else {
				savedState = 1;	
			}
		}
		
		isActive = false;
	}
	
	public static void ResolvePendingEnable() {
		// Enables only when the saved value is 0; otherwise isActive stays as it is; the saved
		// value is always cleared.
		if (savedState == 0) {
			isActive = true;
		}
		else if (savedState == 0) {		
			isActive = true;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingEnableDeferred() {
		if (savedState == 0) {
			isActive = true;
		}
		else if (savedState == 0) {		
			isActive = true;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingEnableFinal() {
		if (savedState == 0) {
			isActive = true;
		}
		else if (savedState == 0) {		
			isActive = true;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingDisable() {
		// A saved 0 enables and a saved 1 disables, the reverse of Restore.
		if (savedState == 0) {
			isActive = true;
		}
		else if (savedState == 1) {		
			isActive = false;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingDisableDeferred() {
		// Enables when the saved value is 0 and otherwise keeps the current flag before clearing.
		if (savedState == 0) {
			isActive = true;
		}
		else if (savedState == 0) {		
			isActive = false;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingRestore() {
		// Same mapping as Restore: 0 disables and 1 enables.
		if (savedState == 0) {
			isActive = false;
		}
		else if (savedState == 1) {		
			isActive = true;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingDisableFinal() {
		// Disables for a saved 0 or 1 and leaves the flag unchanged for -1.
		if (savedState == 0) {
			isActive = false;
		}
		else if (savedState == 1) {		
			isActive = false;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingDisableThree() {
		if (savedState == 0) {
			isActive = false;
		}
		else if (savedState == 1) {		
			isActive = false;
		}
		
		savedState = -1;
	}
	
	public static void ResolvePendingDisableTwo() {
		// Enables only for a saved 0, then clears the saved value.
		if (savedState == 0) {
			isActive = true;
		}
		else if (savedState == 0) {		
			isActive = false;
		}
		
		savedState = -1;
	}
	
	void OnBasicSyncException() {
		// On failure the hint shown by the sync routine is hidden, and no popup or currency event
		// follows.
		CommonUserInterface.Instance.HideConnectingAnimation();
	}
	
	void RequestCurrencyUpdate() {
		// Used as both popup callbacks, so closing the popup either way asks for a currency
		// refresh.
		EventDispatcher.Instance.Dispatch(onApplicationFocusNeedToUpdateCurrency, 0.0f);
	}
	
	void OnBasicSyncSuccess() {
		// The hint is hidden before any popup, so the two never overlap.
		CommonUserInterface.Instance.HideConnectingAnimation();
		
		// Only positive differences lead to a popup or event. Example: diamonds 5 and energy 0
		// shows ShowDiamonds(5); diamonds 0 and energy -2 does nothing.
		int diamonds = Account.Instance2.GetScoreDifference(CurrencyType2.hardCurrency);
		int energy = Account.Instance2.GetScoreDifference(CurrencyType2.energy);
		
		// A popup is shown only when no generic popup is open and the full-screen block is hidden.
		if (!CommonUserInterface.Instance.AnyGenericPopupIsActive() && !CommonUserInterface.Instance.delayedFullScreenBlock.activeSelf) {
			if (diamonds > 0 || energy > 0) {
				if (diamonds > 0 && energy > 0) {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride (LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("youreceived"), LocalizationManager2.Instance.GetLocalizedText("ok"), RequestCurrencyUpdate, RequestCurrencyUpdate, UiScreenId.popupPurchaseSuccess, 0, 28).ShowDiamondsAndEnergy(diamonds, energy);
				}
				else if (diamonds > 0) {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride (LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("youreceived"), LocalizationManager2.Instance.GetLocalizedText("ok"), RequestCurrencyUpdate, RequestCurrencyUpdate, UiScreenId.popupPurchaseSuccess, 0, 28).ShowDiamonds(diamonds);
				}
				else if (energy > 0) {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride (LocalizationManager2.Instance.GetLocalizedText("congratstitle"), LocalizationManager2.Instance.GetLocalizedText("youreceived"), LocalizationManager2.Instance.GetLocalizedText("ok"), RequestCurrencyUpdate, RequestCurrencyUpdate, UiScreenId.popupPurchaseSuccess, 0, 28).ShowEnergy(energy);
				}
			}
		}
		else if (diamonds > 0 || energy > 0) {
			// When a popup or block is already showing, the refresh is still requested through the
			// event, just without the reward popup.
			EventDispatcher.Instance.Dispatch(onApplicationFocusNeedToUpdateCurrency, 0.0f);
		}
	}
}
