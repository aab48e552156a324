/*
 * Gives the scene one access point for the lobby's friend popups. The single instance is found
 * lazily and cached, and it hands each request to one of four popup components assigned in the
 * Inspector. Awake hides all four, so every popup stays closed until a Show method opens it. Most
 * Show methods build a localized title and message, sometimes swapping a placeholder for the
 * friend's featured-card value plus an emoji, and pass the current player's profile from
 * Account.Instance2 along with the friend and a callback name. OnDestroy clears the cached
 * instance, so the next lookup searches the scene again.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using DG.Tweening;
using System;
using UnityEngine.UI;
using Random = System.Random;

public class LobbyUserInterface : MonoBehaviour
{

	/// <summary>
	/// Cached scene instance shared by all static lookups; it is null until a lookup finds the
	/// component, and null again after that object is destroyed.
	/// </summary>
	private static   LobbyUserInterface instance;

	/// <summary>
	/// Popup components wired in the Inspector; Reset dereferences all four, so each must be
	/// assigned before Awake runs.
	/// </summary>
	public FriendsLetterPopupManager friendsLetterPopup;
	public FriendsPopupManager friendsPopup;
	public FriendsMessagePopupManager friendsMessagePopup;
	public PopupCardOptions popupCardOptions;

	public LobbyUserInterface ()
	{

	}

	/// <summary>
	/// Starts from a generic localized message so a null friend still gets a popup; only with a
	/// friend is it replaced by a text whose placeholder becomes the friend's featured-card value
	/// followed by an emoji.
	/// </summary>
	public void ShowDownloadStatus (LobbyStoryData friend) {

		string message = LocalizationManager2.CreateLoggedInstance().GetDecoratedText("OnApplicationFocusNeedToUpdateCurrency");

		if (friend!=null)
		{
			message = LocalizationManager2.GetInstance().TranslateKey("achievunlocked").Replace("country", friend.FeaturedCard.ThirdValue.ToString() + AppConfig.Asset2EmojiIndex108);
		}

		friendsMessagePopup.ShowCurrencyReceived(LocalizationManager2.GetInstance().GetPlainFormattedText("Starting non-parallel download:"), message ,Account.Instance2.Profile , friend,"\\f");
	}

	public static LobbyUserInterface FindInstance () {
		// The bool cast uses Unity's object truth test, so a destroyed but not yet nulled
		// reference also triggers a fresh scene search.
		if (!(bool)LobbyUserInterface.instance){
			// FindObjectOfType yields null when no active instance exists; a found instance is
			// cached so later calls skip the search.
			LobbyUserInterface.instance = (UnityEngine.Object.FindObjectOfType(typeof(LobbyUserInterface)) as LobbyUserInterface);
			if (!(bool)LobbyUserInterface.instance) {
				GameUtils.LogDebugIfOn("XXX");
			}
		}
		return LobbyUserInterface.instance;
	}

	/// <summary>
	/// Same lazy lookup as FindInstance with a different log text; callers still get null when the
	/// scene lacks the component.
	/// </summary>
	public static LobbyUserInterface Instance {
		get {
			if (!(bool)LobbyUserInterface.instance){
				LobbyUserInterface.instance = (UnityEngine.Object.FindObjectOfType(typeof(LobbyUserInterface)) as LobbyUserInterface);
				if (!(bool)LobbyUserInterface.instance) {
					GameUtils.LogDebugIfOn("There needs to be one active LobbyUserInterface script on a GameObject in your scene.");
				}
			}
			return LobbyUserInterface.instance;
		}
	}

	public PopupCardOptions FetchPopupCardOptions () {
		return (popupCardOptions);
	}

	/// <summary>
	/// Passes the current player's profile, the friend and the nine flags unchanged to the friends
	/// popup, as ShowFriendsPopup and ShowFriendsPopupDefault do.
	/// </summary>
	public void ForwardFriendsPopup (LobbyStoryData friend, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, bool option7, bool option8, bool option9) {

		friendsPopup.Show(Account.Instance2.Profile, friend, option1 ,option2, option3, option4, option5, option6, option7, option8, option9);
	}

	public void ShowFriendsPopup (LobbyStoryData friend, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, bool option7, bool option8, bool option9) {

		friendsPopup.Show(Account.Instance2.Profile, friend, option1 ,option2, option3, option4, option5, option6, option7, option8, option9);
	}

	/// <summary>
	/// ShowPopupCard, ShowPopupCardOptions and OpenPopupCard all reach the same Show call with the
	/// current player's profile inserted second; ShowPopupCardWithCallback uses the detailed
	/// variant instead.
	/// </summary>
	public void ShowPopupCard (IncrementSettings settings, LobbyStoryData target, GiftCardAction action, string callbackName, OfferRecord offer) {

		popupCardOptions.Show(settings, Account.Instance2.Profile, target, action, callbackName, offer);
	}

	public void ShowFriendsMessageReceivedPopup (LobbyStoryData friend, string message, string details, string callbackName) {

		friendsMessagePopup.ShowMessageReceived(LocalizationManager2.Instance.GetLocalizedText("socialsimplegiftmessagetitle"), message, details, Account.Instance2.Profile, friend, callbackName);
	}

	/// <summary>
	/// Checks only the cached field and never searches the scene, so it reports false until one of
	/// the lookups has found the instance.
	/// </summary>
	public static bool IsInitialized () {
		if (!(bool)LobbyUserInterface.instance)
		{
			return false;
		}
		return true;
	}

	void Start ()
	{
	}

	/// <summary>
	/// Reads activeSelf, so it reports the popup's own flag even when a parent object is inactive.
	/// </summary>
	public bool FriendsCurrencyPopupActive () {
		return (friendsMessagePopup.gameObject.activeSelf);
	}

	public void HideLetterPopup (string callbackName) {
		friendsLetterPopup.ShowLetterDisappearAnimation();
	}

	public void ShowPopupCardOptions (IncrementSettings settings, LobbyStoryData target, GiftCardAction action, string callbackName, OfferRecord offer) {

		popupCardOptions.Show(settings, Account.Instance2.Profile, target, action, callbackName, offer);
	}

	public void ShowFriendsOkMessage (LobbyStoryData friend, string message, string details, string callbackName) {

		friendsMessagePopup.ShowMessageReceived(LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("ok"), message, details, Account.Instance2.Profile, friend, callbackName);
	}

	void OnDestroy () {
		// Clearing only when the cached reference is this object keeps a stray second instance
		// from wiping a live cache entry, and stops the static field from pointing at a destroyed
		// object.
		if (LobbyUserInterface.instance == this){
			LobbyUserInterface.instance = null;
		}
	}

	public void ShowFriendsCurrencyReceivedPopup (LobbyStoryData friend) {

		string message = LocalizationManager2.Instance.GetLocalizedText("collect");

		if (friend!=null)
		{
			// For example, with a featured-card value of 5 the XXX placeholder becomes "5"
			// followed by the emoji string from AppConfig.
			message = LocalizationManager2.Instance.GetLocalizedText("socialsimplegiftcollect").Replace("XXX", friend.FeaturedCard.ThirdValue.ToString() + AppConfig.Asset2EmojiIndex108);
		}

		friendsMessagePopup.ShowCurrencyReceived(LocalizationManager2.Instance.GetLocalizedText("socialsimplegiftcollecttitle"), message, Account.Instance2.Profile, friend, "OnFriendsCurrencyPopupCollect");
	}

	void Awake ()
	{
		// Hiding the popups in Awake closes them before any Start runs and before any Show call
		// can open one.
		Reset();
	}

	public void ShowRewardMessage (LobbyStoryData friend) {

		string message = LocalizationManager2.CreateLoggedInstance().GetLocalizedText("%");

		if (friend!=null)
		{
			// Same pattern as ShowFriendsCurrencyReceivedPopup, except that
			// HandleCommandClass.FHCGEDOLIAP supplies the placeholder text instead of an inline
			// literal.
			message = LocalizationManager2.Instance.GetLocalizedText("rewardtitle").Replace(HandleCommandClass.FHCGEDOLIAP("FlrSainRpD64Ix0IMckX7A=="), friend.FeaturedCard.ThirdValue.ToString() + AppConfig.Asset2EmojiIndex108);
		}

		friendsMessagePopup.ShowCurrencyReceived(LocalizationManager2.Instance.GetLocalizedText(">"), message ,Account.Instance2.Profile , friend,"<");
	}

	public void ShowPopupCardWithCallback (IncrementSettings settings, LobbyStoryData target, GiftCardAction action, string callbackName, OfferRecord offer) {

		popupCardOptions.Show(settings, Account.Instance2.Profile, target, action, callbackName, offer);
	}

	/// <summary>
	/// Forwards every argument unchanged; unlike the other Show methods it takes the sender
	/// explicitly instead of the current player's profile.
	/// </summary>
	public void ShowLetterReceivedAnimation (bool animate, string details, string message, LobbyStoryData sender, LobbyStoryData target, string callbackName) {

		friendsLetterPopup.ShowLetterReceivedAnimation(animate, details, message, sender, target, callbackName);
	}

	public void OpenPopupCard (IncrementSettings settings, LobbyStoryData target, GiftCardAction action, string callbackName, OfferRecord offer) {

		popupCardOptions.Show(settings, Account.Instance2.Profile, target, action, callbackName, offer);
	}

	public bool FriendsLetterPopupActive () {
		return (friendsLetterPopup.gameObject.activeSelf);
	}

	/// <summary>
	/// Deactivates the four popup objects directly, so calling it later closes every popup at once
	/// with no disappear animation.
	/// </summary>
	public void Reset ()
	{
		friendsPopup.gameObject.SetActive(false);
		friendsMessagePopup.gameObject.SetActive(false);
		friendsLetterPopup.gameObject.SetActive(false);
		popupCardOptions.gameObject.SetActive(false);
	}

	public void ShowRepeatRunMessage (LobbyStoryData friend) {

		// This message is never personalised, so the friend is passed only for the popup's own
		// use.
		string message = LocalizationManager2.Instance.GetPlainFormattedText("TryRepeatRunCustomCode():");

		friendsMessagePopup.ShowGiftReceived(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog("/"), message ,Account.Instance2.Profile , friend,"OnPassesItemClose");
	}

	/// <summary>
	/// Uses the same fallback-then-replace pattern as ShowDownloadStatus but opens the gift-players
	/// popup variant.
	/// </summary>
	public void ShowConvertOfferwallError (LobbyStoryData friend) {

		string message = LocalizationManager2.CreateLoggedInstance().GetDecoratedText("OnVideoLayerAutoHide");

		if (friend!=null)
		{
			message = LocalizationManager2.GetInstance().GetPlainFormattedText("<space=-0.1em><voffset=0.035em>").Replace("OnSketchViewLeft", friend.FeaturedCard.ThirdValue.ToString() + AppConfig.Asset2EmojiIndex108);
		}

		friendsMessagePopup.ShowGiftReceived(LocalizationManager2.Instance.GetDecoratedText("abip"), message ,Account.Instance2.Profile , friend,"OnBackendConvertOfferwallPointsPassException");
	}

	/// <summary>
	/// Returns the same Inspector-assigned component as FetchPopupCardOptions, PopupOptions and
	/// CardOptions.
	/// </summary>
	public PopupCardOptions GetPopupCardOptions () {
		return (popupCardOptions);
	}

	public static bool IsInstanceMissing () {
		return (!(bool)LobbyUserInterface.instance);
	}

	public void ShowFriendsPopupDefault (LobbyStoryData friend, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6, bool option7, bool option8, bool option9) {

		friendsPopup.Show(Account.Instance2.Profile, friend, option1, option2, option3, option4, option5, option6, option7, option8, option9);
	}

	public void ShowLetterAppearAnimation (bool animate, string callbackName) {

		friendsLetterPopup.ShowLetterAppearAnimation(animate, callbackName);
	}

	public PopupCardOptions PopupOptions () {
		return (popupCardOptions);
	}

	public PopupCardOptions CardOptions () {
		return (popupCardOptions);
	}

	/// <summary>
	/// Never throws: when no instance exists it logs and returns null, just like FindInstance.
	/// </summary>
	public static LobbyUserInterface FindInstanceOrFail () {
		if (!(bool)LobbyUserInterface.instance){
			LobbyUserInterface.instance = (UnityEngine.Object.FindObjectOfType(typeof(LobbyUserInterface)) as LobbyUserInterface);
			if (!(bool)LobbyUserInterface.instance) {
				GameUtils.LogDebugMessageIfEnabled("vhspauseovr_1");
			}
		}
		return LobbyUserInterface.instance;
	}

	public void ShowFriendsGiftReceivedPopup (
		LobbyStoryData friend) {
		// The message has no placeholder, so it is identical for every friend, including null.
		string message = LocalizationManager2.Instance.GetLocalizedText("socialpremgiftcollect");
		friendsMessagePopup.ShowGiftReceived(LocalizationManager2.Instance.GetLocalizedText("socialpremgiftcollecttitle"), message, Account.Instance2.Profile, friend, "OnFriendsGiftPopulCollectPart1");
	}

	/// <summary>
	/// Plays the letter popup's disappear animation, the same call HideLetterPopup makes.
	/// </summary>
	public void ShowLetterDisappearAnimation (string callbackName) {

		friendsLetterPopup.ShowLetterDisappearAnimation();
	}
}
