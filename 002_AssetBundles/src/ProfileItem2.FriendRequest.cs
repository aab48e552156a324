/*
 * Drives parts of the profile screen: it fills the achievements strip from a story's shop items,
 * sends or prepares friend requests and gifts from the text typed into the profile ID popup, runs
 * one-time tutorial popups before trade and badge actions, and rewrites the selected/total
 * counters in each content page header. The popup's flag picks the path: 0 and 1 take a user ID, 2
 * and above a nickname, and even values ask the backend for a friend while odd ones hand the
 * target to the current carousel card for a premium gift. Account.Instance2.IsPendingCommit is
 * raised before each backend request, and the back button checks it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public partial class ProfileItem2 : MonoBehaviour
{
	/////////////////////
	#region Privates //
	/////////////////////

	private void ShowAchievements (LobbyStoryData charsLooks)
	{
		// Every slot is hidden first, so slots left over from a previous profile never stay
		// visible when the new list is shorter.
		foreach (Transform achievementTransform in achievements.transform) {
			achievementTransform.gameObject.SetActive (false);
		}

		// With no items, the title and container are hidden too and no slot is filled.
		if (charsLooks.GetShopItems ().Count == 0) {
			achievementsTitle.SetActive (false);
			achievements.SetActive (false);
			return;
		}

		achievementsTitle.SetActive (true);
		achievements.SetActive (true);

		List<ThresholdLookup> achievementsList = charsLooks.GetShopItems ();

		for (int achievementCounter = 0; achievementCounter < achievementsList.Count; achievementCounter++) {
			// The slot count caps what can be shown: with 5 items and 3 child slots, items 3 and 4
			// are skipped and never displayed.
			if (achievementCounter >= achievements.transform.childCount) {
				continue;
			}

			// A new handler per slot binds that slot's item, so each button reports its own
			// achievement when clicked.
			AchievementClickHandler clickHandler = new AchievementClickHandler ();
			clickHandler.owner = this;

			Transform achievementsChildTransform = achievements.transform.GetChild (achievementCounter);
			achievementsChildTransform.gameObject.SetActive (true);
			clickHandler.profileAchievement = achievementsList [achievementCounter];

			achievementsChildTransform.GetComponent<ContentAchievementItem> ().SetContent (clickHandler.profileAchievement);

			achievementsChildTransform.GetComponent<Button> ().onClick.RemoveAllListeners ();
			achievementsChildTransform.GetComponent<Button> ().onClick.AddListener (clickHandler.OnAchievementClicked);
		}
	}

	private void ShowProfileContent ()
	{
		// With no profile loaded, nothing is reapplied and the screen keeps what it shows.
		if (Account.Instance2.Profile == null) {
			return;
		}

		ReapplyStoredPublicProfileTheme (Account.Instance2.Profile);
	}

	#endregion

	/////////////////////
	#region Public //
	/////////////////////

	private void OnFocusItemDeactivated (int benign400)
	{
		// Only the request stored in activeThemeRequestId is handled, and -7 in that field turns
		// every call away; a call with any other id returns before the page state is touched.
		if (-7 == activeThemeRequestId || activeThemeRequestId != benign400)
		{
			return;
		}

		ResetPageState ();
		CommonUserInterface.GetOrFindInstance ().ShowOneButtonPopupRecorded (
			LocalizationManager2.CreateLoggedInstance ().GetLocalizedTextFromCatalog ("off"),
			LocalizationManager2.GetInstance ()
				.GetFormattedText ("OnNeedToDeactivateFocusItemCloseButton"),
			LocalizationManager2.CreateLoggedInstance ().GetLocalizedTextFromCatalog ("Starting non-parallel download:"),
			UiScreenId.welcome,
			1108f, -55
		);
		// The current user's data is reloaded only when the page is not showing a random or friend
		// profile.
		if (!IsRandomOrFriendProfile ())
		{
			RefreshFromCurrentUser ();
		}
	}
	
	public void OnFriendsPageBackButtonClick ()
	{
		// While a friend request is still awaiting its backend reply, or no profile exists, the
		// back button goes through OnProfileClick instead of redrawing My Profile from possibly
		// stale data.
		if (Account.Instance2.IsPendingCommit || Account.Instance2.Profile == null) {
			OnProfileClick ();
			return;
		}

		UpdateContent (Account.Instance2.Profile, ProfilePageKind.MyProfile);
		FadeOut (contentFriendsPage.gameObject);
	}

	private void SubmitFriendRequest ()
	{
		// The typed text is passed through GameUtils.FilterGameGlyphs before any length or
		// equality check, so every check below sees the filtered string.
		string cpf = GameUtils.FilterGameGlyphs (EventDispatcher.Instance.GetStringData ());
		bool malformed = false;

		if (cpf != null && cpf.Length > 0) {
			// Flags 0 and 1 expect a user ID: anything shorter than 24 characters is marked
			// malformed, and longer input is cut to its first 24 characters, so a 30-character
			// paste keeps only characters 0 to 23.
			if (CommonUserInterface.Instance.GetPopupProfileUIDInput ().GetFlag () < 2) {
				if (cpf.Length >= 24) {
					cpf = cpf.Substring (0, 24);

					if (CommonUserInterface.Instance.GetPopupProfileUIDInput ().GetFlag () == 0) {
						// Entering the player's own DeviceId shows a warning and sends nothing.
						if (cpf.Equals (Account.Instance2.DeviceId)) {
							CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialrequestwarnyou"), LocalizationManager2.Instance.GetLocalizedText ("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
						} else {
							CommonUserInterface.Instance.ShowConnectingAnimation (96);

							JSONObject publicStats = null;

							// A locally modified profile rides along with the request, and
							// IsModified is cleared right away so the same changes are not sent a
							// second time.
							if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified) {
								publicStats = Account.Instance2.Profile.ToJson ();
								GameUtils.LogDebugIfEnabledFlag ("SocialStatsUserPublicProfile.IsModified = false, OnPopupProfileUIDInputEndEdit()");
								Account.Instance2.Profile.IsModified = false;
							}

							JSONObject commonData = GetDefaultOperationsJsonObject (0, true);
							commonData.Add ("fruid", cpf);

							// Two analytics events go out per request: a generic friend-request
							// event and one that records the lookup kind (UID here, nickname in
							// the flag 2 path).
							FirebaseAnalyticsManager.Instance.LogEvent (false, TelemetryEventCode.socFriend.ToString (), ClientEventCode.frRequest.ToString (), "", false, false);
							FirebaseAnalyticsManager.Instance.LogEvent (false, TelemetryEventCode.socFriend.ToString (), ClientEventCode.frRequestUID.ToString (), "", false, false);

							// Set before the request starts, so OnFriendsPageBackButtonClick
							// avoids redrawing My Profile until the backend answers.
							Account.Instance2.IsPendingCommit = true;

							BackendOperationsManager.Instance2.RequestGetUserPublicProfile (false, publicStats, commonData, onBackendAddFriendByUIDSuccess, onBackendAddFriendByUIDException, false);
						}
					} else {
						if (cpf.Equals (Account.Instance2.DeviceId)) {
							CommonUserInterface.Instance.ShowGenericPopupTwoOverride (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialrequestwarnyou2"), LocalizationManager2.Instance.GetLocalizedText ("ok"), delegate {
								OnStateReset ();
							}, delegate {
								OnStateReset ();
							}, UiScreenId.popupEnergyHint, 0.25f, 28);
						} else {
							// Flag 1 sends nothing to the backend: the ID is stored on the current
							// carousel card with an empty docId, and the premium gift prompt takes
							// over.
							CardCarousel.Instance.GetCurrentCard ().adventureName = cpf;
							CardCarousel.Instance.GetCurrentCard ().docId = "";
							PromptSendPremiumGift ();
						}
					}
				} else {
					malformed = true;
				}
			} else if (CommonUserInterface.Instance.GetPopupProfileUIDInput ().GetFlag () == 2) {
				// Nicknames have no length rule; only a match with the player's own nickname is
				// refused.
				if (Account.Instance2.Profile != null && cpf.Equals (Account.Instance2.Profile.Nickname)) {
					CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialrequestwarnyou"), LocalizationManager2.Instance.GetLocalizedText ("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
				} else {
					CommonUserInterface.Instance.ShowConnectingAnimation (96);

					JSONObject publicStats = null;

					if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified) {
						publicStats = Account.Instance2.Profile.ToJson ();
						GameUtils.LogDebugIfEnabledFlag ("SocialStatsUserPublicProfile.IsModified = false, OnPopupProfileUIDInputEndEdit()");
						Account.Instance2.Profile.IsModified = false;
					}

					JSONObject commonData = GetDefaultOperationsJsonObject (0, true);
					// The nickname is lowercased, then sent as Base64 of its UTF-8 bytes, so "Ana"
					// becomes "ana" and is sent as "YW5h".
					commonData.Add ("frnick", Convert.ToBase64String (Encoding.UTF8.GetBytes (cpf.ToLowerInvariant ())));

					FirebaseAnalyticsManager.Instance.LogEvent (false, TelemetryEventCode.socFriend.ToString (), ClientEventCode.frRequest.ToString (), "", false, false);
					FirebaseAnalyticsManager.Instance.LogEvent (false, TelemetryEventCode.socFriend.ToString (), ClientEventCode.frRequestNick.ToString (), "", false, false);

					Account.Instance2.IsPendingCommit = true;

					BackendOperationsManager.Instance2.RequestGetUserPublicProfile (false, publicStats, commonData, onBackendAddFriendByUIDSuccess, onBackendAddFriendByUIDException, false);
				}
			} else {
				if (cpf.Equals (Account.Instance2.Profile.Nickname)) {
					CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialrequestwarnyou2"), LocalizationManager2.Instance.GetLocalizedText ("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
				} else {
					// For flags above 2, the nickname goes on the card as the name, and its
					// lowercased Base64 form goes in docId, where the ID gift path leaves docId
					// empty.
					CardCarousel.Instance.GetCurrentCard ().adventureName = cpf;
					CardCarousel.Instance.GetCurrentCard ().docId = Convert.ToBase64String (Encoding.UTF8.GetBytes (cpf.ToLowerInvariant ()));
					PromptSendPremiumGift ();
				}
			}
		} else {
			malformed = true;
		}

		// The error popup matches the input mode: flags 0 and 1 get the user-ID message, others
		// the nickname message, and odd flags use the two-callback popup that closes the flow
		// through CloseWithoutProjectApproved.
		if (malformed) {
			if (CommonUserInterface.Instance.GetPopupProfileUIDInput ().GetFlag () == 0) {
				CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialenteruseridmalformed"), LocalizationManager2.Instance.GetLocalizedText ("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
			} else if (CommonUserInterface.Instance.GetPopupProfileUIDInput ().GetFlag () == 1) {
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialenteruseridmalformed"), LocalizationManager2.Instance.GetLocalizedText ("ok"), delegate {
					OnStateReset ();
				}, delegate {
					OnStateReset ();
				}, UiScreenId.popupEnergyHint, 0.25f, 28);
			} else if (CommonUserInterface.Instance.GetPopupProfileUIDInput ().GetFlag () == 2) {
				CommonUserInterface.Instance.ShowGenericPopup (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialenteruseridmalformed2"), LocalizationManager2.Instance.GetLocalizedText ("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);
			} else {
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride (LocalizationManager2.Instance.GetLocalizedText ("errortitle"), LocalizationManager2.Instance.GetLocalizedText ("socialenteruseridmalformed2"), LocalizationManager2.Instance.GetLocalizedText ("ok"), delegate {
					OnStateReset ();
				}, delegate {
					OnStateReset ();
				}, UiScreenId.popupEnergyHint, 0.25f, 28);
			}
		}
	}

	private void ShowFriendsTutorial ()
	{
		// Story flag 35 is set before the popup appears, so the tutorial shows only once;
		// ShowTradeCardConfirm then runs from the popup's continue button, or at once on later
		// calls.
		if (!Account.Instance2.IsStoryFlagSet (35)) {
			Account.Instance2.AddToBucket (35);
			CommonUserInterface.Instance.ShowGenericPopupOneOverride (LocalizationManager2.Instance.GetLocalizedText ("energyhinttitle"),
				LocalizationManager2.Instance.GetLocalizedText ("newtutorialaddtorading"),
				LocalizationManager2.Instance.GetLocalizedText ("continue"),
				ShowTradeCardConfirm, UiScreenId.popupTools, 0.15f, 28);
		} else {
			ShowTradeCardConfirm ();
		}
	}

	public void OnBadgeClick (string badgeInitStatus)
	{
		// The key is stored before any popup because OnBadgeClick2 may run later from the tutorial
		// callback and needs it.
		pendingActionKey = badgeInitStatus;

		// Story flag 27 gates the badge tutorial the same way: it is marked first, then shown once
		// before OnBadgeClick2.
		if (!Account.Instance2.IsStoryFlagSet (27)) {
			Account.Instance2.AddToBucket (27);
			CommonUserInterface.Instance.ShowGenericPopupOneOverride (
				LocalizationManager2.Instance.GetLocalizedText ("energyhinttitle"),
				LocalizationManager2.Instance.GetLocalizedText ("newtutorialbadges"),
				LocalizationManager2.Instance.GetLocalizedText ("continue"),
				OnBadgeClick2, UiScreenId.popupTools, 0f, 28);
		} else {
			OnBadgeClick2 ();
		}
	}

	public void UpdateHeaderStatus (ContentCategory profilePage)
	{
		if (profilePage == ContentCategory.Avatar) {
			int availableAvatars = 1;
			// The total counts avatars and avatar frames together, while the available count is
			// fixed at 1.
			int totalAvailableAvatars = contentAvatarPage.contentGridAvatarTransform.childCount + contentAvatarPage.contentGridAvatarFramesTransform.childCount;

			string profileStatusDownloadStatus = LocalizationManager2.Instance.GetLocalizedText ("mypnotif0");
			// The localized template holds XXX for the selected count and YYY for the total; with
			// 3 of 12 characters selected the text reads with 3 and 12 in those places.
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("XXX", availableAvatars.ToString ());
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("YYY", totalAvailableAvatars.ToString ());

			contentAvatarHeaderStatus.SetText (profileStatusDownloadStatus);
			contentAvatarHeaderStatus.text = profileStatusDownloadStatus;

			StartCoroutine (AnimateHeaderStatus (contentAvatarHeaderStatus.transform));
		}

		if (profilePage == ContentCategory.Char) {
			int availableCharacters = 0;

			// Only grid items marked isSelected count toward the first number, and every child,
			// selected or not, counts toward the total.
			foreach (Transform child in contentCharactersTransform) {
				if (child.GetComponent<ContentGridItem> ().isSelected) {
					availableCharacters += 1;
				}
			}

			int totalAvailableCharacters = contentCharactersTransform.childCount;

			string profileStatusDownloadStatus = LocalizationManager2.Instance.GetLocalizedText ("mypnotif0");
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("XXX", availableCharacters.ToString ());
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("YYY", totalAvailableCharacters.ToString ());

			contentCharactersHeaderStatus.SetText (profileStatusDownloadStatus);
			contentCharactersHeaderStatus.text = profileStatusDownloadStatus;

			StartCoroutine (AnimateHeaderStatus (contentCharactersHeaderStatus.transform));
		}

		if (profilePage == ContentCategory.Story) {
			int availableStories = 0;

			foreach (Transform child in contentStoriesTransform) {
				if (child.GetComponent<ContentGridItem> ().isSelected) {
					availableStories += 1;
				}
			}

			int totalAvailableStories = contentStoriesTransform.childCount;

			string profileStatusDownloadStatus = LocalizationManager2.Instance.GetLocalizedText ("mypnotif0");
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("XXX", availableStories.ToString ());
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("YYY", totalAvailableStories.ToString ());

			contentStoriesHeaderStatus.SetText (profileStatusDownloadStatus);
			contentStoriesHeaderStatus.text = profileStatusDownloadStatus;

			StartCoroutine (AnimateHeaderStatus (contentStoriesHeaderStatus.transform));
		}

		if (profilePage == ContentCategory.Card) {
			// The first card number comes from the viewed profile's candidate ids, not from the
			// carousel.
			int availableCards = viewedProfile.GetCandidateIds().Count;
			var totalAvailableCards = AssetsManager.Instance2.profileDataAsset2.publicProfileCards.Count;
			// The total is capped at the carousel's card count, so 60 profile cards with 45 in the
			// carousel shows 45.
			if (totalAvailableCards > CardCarousel.Instance.GetAllCardCount())
			{
				totalAvailableCards = CardCarousel.Instance.GetAllCardCount();
			}

			string profileStatusDownloadStatus = LocalizationManager2.Instance.GetLocalizedText ("mypnotif0");
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("XXX", availableCards.ToString ());
			profileStatusDownloadStatus = profileStatusDownloadStatus.Replace ("YYY", totalAvailableCards.ToString ());

			contentWishedCardsHeaderStatus.SetText (profileStatusDownloadStatus);
			contentWishedCardsHeaderStatus.text = profileStatusDownloadStatus;
			// Unlike the other headers, this one gets no animation; ForceMeshUpdate rebuilds the
			// TextMeshPro mesh immediately so the new text is measurable in the same frame.
			contentWishedCardsHeaderStatus.ForceMeshUpdate ();
		}
	}

	#endregion
}
