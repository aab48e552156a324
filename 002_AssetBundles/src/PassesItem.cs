/*
 * Opens and closes the passes screen in two ways: by switching its GameObject on or off, or by
 * having the AnimatedPopupManager show it animated, show it instantly, or hide it. Most public
 * entry points first write the static reopenOnPurchasingScreenLeft flag and then show or hide, so
 * the flag holds the choice made by whichever path ran last. When enabled, the screen listens for
 * a close event. If a game pass entry exists, has no time left, and the App42 manager is not busy,
 * it also refreshes expired subscriptions and starts a basic sync behind a connecting overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PassesItem : MonoBehaviour
{
	public AnimatedPopupManager animatedPopupManager;
	public PassThumbnail premiumGamePass;
	public PassThumbnail goldGamePass;
	public ScrollRect scrollRect;

	/// <summary>
	/// Static, so every PassesItem shares one value and it outlives this instance being disabled.
	/// Entry points that only toggle the GameObject, such as ActivatePanel or InstantClose, keep
	/// whatever value was last written.
	/// </summary>
	public static bool reopenOnPurchasingScreenLeft;


	
	/// <summary>
	/// The same event name is used to subscribe in OnEnable and to unsubscribe in OnDisable, so
	/// dispatching it elsewhere closes this screen.
	/// </summary>
	public const string onPassesItemClose = "OnPassesItemClose";


void OnEnable()
{
	// Subscribing before the early return keeps every enable paired with the unsubscribe in
	// OnDisable, whatever the pass state is.
	EventDispatcher.Instance.Subscribe (onPassesItemClose, OnPassesItemClose);

	PassProductInfo gamePassInfo = EntryRegistry.GetEntryByKeyWithFallback (PassCategory.gamePass);
	// No sync starts when the entry is missing, when it still has time left, or when the backend
	// reports busy. For example, a pass with time remaining returns here right after subscribing.
	if (gamePassInfo == null || gamePassInfo.HasAnyTimeLeft () || App42Manager.Instance.IsBusy ()) {
		return;
	}

	// Reached only for a present but expired pass. Expired subscriptions are refreshed first, then
	// the overlay is shown and the sync is requested, with its success and exception handlers
	// passed by name as strings.
	BackendOperationsManager.Instance2.ForceRefreshExpiredSubscriptions ();

	CommonUserInterface.Instance.ShowConnectingAnimationTopWithHint (LocalizationManager2.Instance.GetLocalizedText ("serversync"), 128);

	BackendOperationsManager.Instance2.RequestBasicSync (
		"OnApplicationFocusBasicSyncSuccess", 
		"OnApplicationFocusBasicSyncEcxeption", 
		ABTestActions: false);
}



void OnDisable()
{
	EventDispatcher.Instance.UnsubscribeC (onPassesItemClose, OnPassesItemClose);
}



public void OnPassesItemClose()
{
	// Routed through OnCloseClick, so a close triggered by the event also clears the reopen flag
	// before the popup manager hides the screen.
	OnCloseClick ();
}



public void Show()
{
	// The flag is cleared before activation, because activating runs OnEnable and its possible
	// sync.
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (true);
}



public void InstantClose()
{
	gameObject.SetActive (false);
}



public void OpenPassesPopup()
{
	OpenPopupAndClearReopen ();
}



public void ShowPopupNoReopenFour()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowAnimated ();
}



public void OnCloseClick()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.Hide();
}



public void ShowPopupNoReopen()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowAnimated ();
}



public void ShowAlternatePopup()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowInstant ();
}



/// <summary>
/// The show and hide variants differ only in the flag value they write and in whether the popup
/// manager animates, shows instantly or hides.
/// </summary>
public void OpenPopupWithReopen()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.ShowAnimated ();
}



public void ShowPopupWithReopenTwo()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.ShowAnimated ();
}



public void OpenPopupAndClearReopen()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowAnimated ();
}



public void ShowPopupWithReopenThree()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.ShowInstant ();
}



public void HidePopupNoReopen()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.Hide();
}




public void ShowPopupWithReopen()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.ShowInstant ();
}



public void ClosePopupNoReopenTwo()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.Hide();
}



/// <summary>
/// Forwards to ShowPopupWithReopen, so the flag becomes true and the popup appears instantly.
/// </summary>
public void ForwardToPopupPath()
{
	ShowPopupWithReopen ();
}



public void ShowPopupWithReopenFive()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.ShowInstant ();
}



public void ShowPopupNoReopenFive()
{
	ShowPopupNoReopenFour ();
}



public void ShowPopupNoReopenTwo()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowInstant ();
}



public void ForwardToPopupShow()
{
	ShowPopupNoReopenFour ();
}



public void HidePopupDefault()
{
	// Through HidePopupWithReopen this sets the flag to true before hiding.
	HidePopupWithReopen ();
}



public void ClosePopupNoReopenThree()
{
	ClosePopupNoReopenTwo ();
}



public void ShowPopupFromHint()
{
	ShowPopupNoReopen ();
}



public void ShowAlternatePopupTwo()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowInstant ();
}



public void DeactivateNoReopen()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (false);
}



public void DeactivateNoReopenTwo()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (false);
}



public void ShowPopupAfterSocial()
{
	ShowPopupNoReopenTwo ();
}



public void ShowPopupAgain()
{
	ShowPopupNoReopen ();
}



public void ShowLobbyPopup()
{
	ShowAlternatePopup ();
}



public void ShowAlternateLobbyPopup()
{
	ShowAlternatePopup ();
}



public void ShowPopupNoReopenThree()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.ShowInstant ();
}



/// <summary>
/// Deactivating after setting the flag fires OnDisable, which drops the close-event subscription.
/// </summary>
public void DeactivateAndSetReopen()
{
	reopenOnPurchasingScreenLeft = true;
	gameObject.SetActive (false);
}



public void ActivatePanelWithReopen()
{
	reopenOnPurchasingScreenLeft = true;
	gameObject.SetActive (true);
}



public void RunAnimationPackSync()
{
	ShowPopupNoReopenFour ();
}



public void HidePopupWithReopen()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.Hide();
}



public void CloseAndClearReopen()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (false);
}



public void DeactivatePanelNoReopen()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (false);
}



public void DeactivateWithReopen()
{
	reopenOnPurchasingScreenLeft = true;
	gameObject.SetActive (false);
}



public void ActivatePanelThree()
{
	// The flag is left untouched, so the previously written value persists.
	gameObject.SetActive (true);
}



public void ActivatePanelReopenSix()
{
	reopenOnPurchasingScreenLeft = true;
	gameObject.SetActive (true);
}



public void ActivatePanelReopenFive()
{
	reopenOnPurchasingScreenLeft = true;
	gameObject.SetActive (true);
}



public void ShowPopupWithReopenFour()
{
	reopenOnPurchasingScreenLeft = true;
	animatedPopupManager.ShowAnimated ();
}



public void DeactivateClearReopen()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (false);
}



public void ActivatePanel()
{
	gameObject.SetActive (true);
}



public void ActivatePanelClearReopen()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (true);
}



public void ActivatePanelAgain()
{
	gameObject.SetActive (true);
}



public void ActivatePanelFour()
{
	gameObject.SetActive (true);
}



public void DeactivatePanelTwo()
{
	gameObject.SetActive (false);
}



public void ActivatePanelNoReopen()
{
	reopenOnPurchasingScreenLeft = false;
	gameObject.SetActive (true);
}



public void DeactivatePanel()
{
	gameObject.SetActive (false);
}



public void DeactivatePanelSimple()
{
	gameObject.SetActive (false);
}



public void ClosePopupNoReopen()
{
	reopenOnPurchasingScreenLeft = false;
	animatedPopupManager.Hide();
}


void Start ()
{
		// Set once at startup, replacing the ScrollRect's configured scroll-wheel speed.
		scrollRect.scrollSensitivity = 100;
}



}
