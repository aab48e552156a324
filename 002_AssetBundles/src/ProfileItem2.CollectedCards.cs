/*
 * Builds and maintains a player profile view. RefreshCards fills the collected-card list up to
 * maxShownItems and replaces the rest with an expandable note, while
 * PopulateAnthologyAchievements4 fills the achievement grid. RequestPublicProfileTheme applies a
 * cached theme at once, or starts one download tracked by currentThemeId and
 * themeDownloadCoroutine; a negative number clears both. FriendsLetterRoutine loops while letters
 * are pending, showing one at a time and waiting for isAchievementsLoaded to be cleared elsewhere.
 * Crafting waits for a busy App42Manager before sending its backend request, and OnDestroy stops
 * the shared coroutines and releases sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public partial class ProfileItem2 : MonoBehaviour {

	/// <summary>
	/// Serializable so its images and lists can be assigned in the Unity inspector; the lists start
	/// empty, so an unassigned group is an empty list rather than null.
	/// </summary>
	[Serializable]
	public class PublicProfileThemeTargets {

		public List<Image> backgrounds = new List<Image>();
		public List<Image> smallHeaders = new List<Image>();
		public Image hallOfFameHeader;
		public Image chatHeader;
		public Image closeButton;
		public List<Image> avatarBorders = new List<Image>();
		public List<TextMeshProUGUI> headerTexts = new List<TextMeshProUGUI>();

	}

	/// <summary>
	/// The viewport margins are computed once and shared by every item. Each listener captures the
	/// foreach variable sprite, which C# creates fresh per iteration, so each button reports its
	/// own sprite name.
	/// </summary>
	void PopulateAnthologyAchievements4(LobbyStoryData profile) {
		Vector2 viewportUpDownMargins = CalculateViewportUpDownMargins(anthologyAchievementsScrollView);

		foreach (Sprite sprite in AssetLookup.GetAchievementSprites(AssetsManager.Instance2.profileDataAsset.LoadAchievementNamesF(), true)) {
			GameObject gridItemGameObject = Instantiate(anthologyAchievementGridItem, contentAnthologyAchievementsTransform);
			gridItemGameObject.GetComponent<ContentAnthologyAchievementGridItem>().SetContent(profile, sprite, viewportUpDownMargins);
			gridItemGameObject.GetComponent<ContentAnthologyAchievementGridItem>().gridButton.onClick.AddListener(delegate {
				OnAnthologyAchievementClick(sprite.name);
			});
		}

		// Runs once after the loop, not per item.
		RefreshAchievementsHeader();
	}

	public void RefreshIncomingGifts() {
		// The account is flagged as having uncommitted changes before the friends page reloads the
		// gifts of viewedProfile.
		Account.Instance2.IsPendingCommit = true;
		contentFriendsPage.UpdateIncommingGifts(viewedProfile);
	}

	void InitializeSafely() {
		// Both steps share one try, so an exception from RevertPreviewedTheme skips HideProfileThemesPage;
		// it is logged and never reaches the caller.
		try {
			RevertPreviewedTheme();
			HideProfileThemesPage();
		} catch (Exception exception) {
			GameUtils.LogException3(exception);
		}
	}

	void OnEmptyEvent() {
	}

	/// <summary>
	/// Clears sprite references and destroys generatedThemeSprite, which this component owns. Each
	/// of the three coroutines is stopped only if running, but its field is always set to null.
	/// </summary>
	void OnDestroy() {
		avatarHeader.avatarImageThumb.sprite = null;
		for (int i = 0; i < blurredPreviews.Count; i++) {
			blurredPreviews[i].sprite = null;
		}
		if (null != generatedThemeSprite) {
			Destroy(generatedThemeSprite);
			generatedThemeSprite = null;
		}
		if (friendsCoroutine != null) {
			StopCoroutine(friendsCoroutine);
		}
		friendsCoroutine = null;
		if (cardOptionsCoroutine != null) {
			StopCoroutine(cardOptionsCoroutine);
		}
		cardOptionsCoroutine = null;
		if (achievementsCoroutine != null) {
			StopCoroutine(achievementsCoroutine);
		}
		achievementsCoroutine = null;
	}

	void ShowCardRangePopup() {
		// Both balance bounds must be positive, or the unavailable popup is shown instead. With
		// bounds 3 and 10, the {from} and {to} placeholders of text 1397 become 3 and 10.
		if (GameBalance.Instance.GetExcvf() <= 0 || GameBalance.Instance.GetExcvt() <= 0) {
			ShowCraftCardUnavailablePopup();
			return;
		}
		string content = LocalizationManager2.Instance.GetLocalizedTextById(1397).Replace("{from}", GameBalance.Instance.GetExcvf().ToString()).Replace("{to}", GameBalance.Instance.GetExcvt().ToString());
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), content, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupCraftCardVolume, 0f, 28);
	}

	void UpdateEditButtons() {
		// editRCPlayButton shows only on another player's profile; editCredoButton is hidden in
		// every case.
		if (viewedProfile.IsOwnProfile == false) {
			editRCPlayButton.SetActive(true);
			editCredoButton.SetActive(false);
			return;
		}
		editRCPlayButton.SetActive(false);
		editCredoButton.SetActive(false);
	}

	void ShowCardOwnedPopup() {
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedTextById(1398), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupCraftCardOwned, 0f, 28);
	}

	IEnumerator CardOptionsReopenRoutine() {
		// Give the envelope popup time to lose focus, as with the card reopen
		yield return new WaitForSeconds(0.5f);
		OnPopupCardOptionsReopen();

		// The commit flag is set only after the delay and the reopen have run.
		Account.Instance2.IsPendingCommit = true;
	}

	IEnumerator FriendsLetterRoutine() {
		// Each pass waits half a second, then until no generic popup, letter popup or connection
		// animation is active, then shows the letter from TakeReadyFrontB.
		while (Account.Instance2.Profile.Favorites.ReadyCount() > 0) {
			yield return new WaitForSeconds(0.5f);

			// Wait for manual dialogs to finish as well as for a letter that may show up after data checks are done
			while (CommonUserInterface.Instance.AnyGenericPopupIsActive() || LobbyUserInterface.Instance.FriendsLetterPopupActive() || CommonUserInterface.Instance.ConnectionAnimationEnabled()) {
				yield return new WaitForSeconds(0.2f);
			}

			// Show a letter waiting in the list, the user is expected to open it manually
			cardsData = Account.Instance2.Profile.Favorites.TakeReadyFrontB();
			// A null letter or one with an empty ChanceTitle is not shown and does not set the
			// wait flag, so after the short delays the loop checks the count again.
			if (cardsData != null && cardsData.ChanceTitle != null && cardsData.ChanceTitle.Length > 0) {
				isAchievementsLoaded = true;
				LobbyUserInterface.Instance.ShowLetterReceivedAnimation(true, cardsData.ChanceTitle, LocalizationManager2.Instance.GetLocalizedText("continue"), Account.Instance2.Profile, cardsData, onFriendsMessageConsume);
			}

			// Wait for manual dialogs to finish
			yield return new WaitForSeconds(0.2f);
			// Nothing in this method clears the flag, so the loop only moves on once other code
			// sets isAchievementsLoaded to false.
			while (isAchievementsLoaded) {
				yield return new WaitForSeconds(0.2f);
			}
			yield return new WaitForSeconds(0.2f);
		}

		// Resets the shared fields so a later run starts clean and OnDestroy finds no routine to
		// stop.
		achievementsCoroutine = null;
		isAchievementsLoaded = false;
		cardsData = null;

		OnNeedToCheckForEmptyFriendsPage();
	}

	/// <summary>
	/// Returns true when the theme was cleared, applied from a cached asset or its download
	/// started. It returns false when the balance disables themes, another download is in flight,
	/// or the window is inactive.
	/// </summary>
	public bool RequestPublicProfileTheme(int themeNumber) {
		// A negative theme clears the overlay and starts no download
		if (themeNumber < 0) {
			if (currentThemeId >= 0) {
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.RequestPublicProfileTheme(): the open request for theme " + currentThemeId + " is dropped by the clear");
				// The page state is reset only when the active request is the one being dropped.
				if (activeThemeRequestId == currentThemeId) {
					ResetPageState();
				}
				// Only a running download is stopped; the connecting animation is then hidden and
				// onLiveProfileThemesLoaderStart is dispatched with 0f.
				if (themeDownloadCoroutine != null) {
					StopCoroutine(themeDownloadCoroutine);
					themeDownloadCoroutine = null;
					CommonUserInterface.Instance.HideConnectingAnimation();
					EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
				}
				currentThemeId = -1;
			}
			ClearPublicProfileTheme();
			return true;
		}

		// The balance can switch the feature off
		if (GameBalance.Instance != null && GameBalance.Instance.IsFdpptSet()) {
			GameUtils.LogDebugIfEnabled("ProfileItem2.RequestPublicProfileTheme(): public profile themes are disabled by the balance (fdppt), theme " + themeNumber + " skipped");
			return false;
		}

		AssetPublicProfileTheme background = AssetLookup.FindPublicProfileTheme(themeNumber);
		if (null != background) {
			ApplyPublicProfileTheme(background);
			return true;
		}

		CheckThemeLoadingState();

		// A non-negative id means a download is in flight. For example, a request for theme 7
		// while theme 4 loads returns false.
		if (currentThemeId >= 0) {
			GameUtils.LogDebugIfEnabled("ProfileItem2.RequestPublicProfileTheme(): theme " + currentThemeId + " is still loading (waiting for the pipeline or downloading), the request for " + themeNumber + " is ignored");
			return false;
		}

		// The profile window is closed already, no download is started
		if (gameObject.activeInHierarchy == false) {
			GameUtils.LogDebugIfOn("ProfileItem2.RequestPublicProfileTheme(): the profile window is closed, theme " + themeNumber + " cannot be downloaded");
			return false;
		}

		// Set before starting the download, so a repeated request sees the busy state.
		currentThemeId = themeNumber;
		themeDownloadCoroutine = StartCoroutine(DownloadPublicProfileTheme(themeNumber));
		return true;
	}

	void OnDisableProfileThemesPage() {
		if (avatarHeader != null) {
			avatarHeader.SetProfileThemesButtonSuppressed(false);
		}
		if (hasPreviewSession) {
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnDisableProfileThemesPage(): the window closed with the picker open, the preview is forgotten");
			// The previewed index is read before ResetPreviewState runs and is then passed to
			// ForwardThemeUpdate along with the applied index.
			int previewedThemeIndex = currentThemeIndex;
			ResetPreviewState();
			if (AssetsManager.Instance2 != null) {
				ForwardThemeUpdate(GetAppliedPublicProfileThemeIndex(), previewedThemeIndex);
			}
		}
		CloseProfileThemesPage();
		if (currentThemeId < 0) {
			ResetPageState();
		}
		// A negative downloadingPreviewPart means no preview download is pending. Otherwise the
		// animation is hidden and the preview fields are reset to null, -1 and false.
		if (downloadingPreviewPart < 0) {
			return;
		}
		if (CommonUserInterface.Instance != null) {
			CommonUserInterface.Instance.HideConnectingAnimation();
		}
		previewCoroutine = null;
		downloadingPreviewPart = -1;
		isFavoritesLoaded = false;
	}

	void RefreshCards(LobbyStoryData _profile) {
		cardsHidden.SetActive(false);

		Transform cardsTransform = cards.transform;	// < This represents the parent for each card item // 

		// Removal is immediate because Destroy waits until the frame ends; childCount would never
		// drop and this loop would not end.
		while (cardsTransform.childCount > 0) {
			DestroyImmediate(cardsTransform.GetChild(0).gameObject);
		}
		cardsHiddenTextDropDown.color = new Color(1f, 1f, 1f, 1f);

		Vector2 viewportUpDownMargins = CalculateViewportUpDownMargins(mainScrollView);

		List<int> cardIntArray = _profile.GetChapterIds();
		if (cardIntArray.Count > 0) {

			titleCards.SetActive(true);
			cards.SetActive(true);

			for (int i = 0; i < cardIntArray.Count; i++) {

				// Some cards should be initially hidden, just show a note for the user instead 
				if (i == maxShownItems && expandCollectedCardsByDefault == false) {
					cardsHidden.SetActive(true);
					string content = GetCollectedCardsNoteText();
					cardsHiddenText.SetText(content, true);
					cardsHiddenText.text = content;
					cardsExpandButton.GetComponent<AnimationPress>().enabled = true;
					cardsExpandButton.GetComponent<Button>().enabled = true;
					cardsExpandButton.onClick.RemoveAllListeners();
					cardsExpandButton.onClick.AddListener(delegate {
						PopulateCards(_profile);
					});
					break;
				}


				// cardId is a fresh local each iteration, so each click handler keeps its own id.
				int cardId = cardIntArray[i];
				GameObject cardItemGameObject = Instantiate(cardItem, cardsTransform);
				cardItemGameObject.GetComponent<ContentCardItem>().SetContent(cardId, _profile.IsOwnProfile, viewportUpDownMargins, false, false);
				cardItemGameObject.GetComponent<ContentCardItem>().onCardPressButton.onClick.AddListener(delegate {
					OnCardClickFromMyProfile(cardId);
				});
			}

			// When expanded by default, the note still appears but the button is disabled and the
			// arrow dimmed to 25% alpha. The full-alpha reset at the start of each refresh undoes
			// this.
			if (cardIntArray.Count > maxShownItems && expandCollectedCardsByDefault == true) {
				cardsHidden.SetActive(true);
				string content = GetCollectedCardsNoteText();
				cardsHiddenText.SetText(content, true);
				cardsHiddenText.text = content;
				cardsExpandButton.onClick.RemoveAllListeners();
				cardsExpandButton.GetComponent<AnimationPress>().enabled = false;
				cardsExpandButton.GetComponent<Button>().enabled = false;
				cardsHiddenTextDropDown.color = new Color(1f, 1f, 1f, 0.25f);
			}
		} else {
			titleCards.SetActive(false);
			cards.SetActive(false);
		}

		// The inner container is rebuilt first, so the outer content size includes the new cards
		// in the same frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(cardsTransform.GetComponent<RectTransform>());
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentMainTransform.GetComponent<RectTransform>());
	}

	void ClearCardOptionsMessage() {
		// The message is cleared, and the empty text pushed to the card options popup, only when
		// the input popup's flag equals 1.
		if (CommonUserInterface.Instance.GetPopupProfileMessageInput().GetFlag() == 1) {
			cardOptionsMessage = "";
			LobbyUserInterface.Instance.GetPopupCardOptions().UpdateMessage(cardOptionsMessage);
		}
	}

	void RestartFriendsLetterCheck() {
		StartCoroutine(FriendsLetterRoutine());
	}

	void TrySendGiftCard2() {
		// An empty carousel shows an error popup and stops. Otherwise gifting needs
		// cachedProfileData with at least one Hobbies entry.
		if (CardCarousel.GetInstance().GetCardTotal() == 0) {
			CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.CreateLoggedInstance().GetPlainFormattedText("[LoadingEnv] "), LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(";"), LocalizationManager2.Instance.TranslateKey("chtmet"), UiScreenId.popupError, 1577f, 0);
			return;
		}

		if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0) {
			cardViewMode = GiftCardAction.sendGiftCardByUserId;
			if (CardCarousel.GetInstance().GetFilterModeAlt2() != CardsFilter.cardsFilterNone) {
				// Gifting a card is decided from the whole collection — an active sorting would show the sender a changed filtered one
				CardCarousel.GetInstance().LoadCardsFromDb(CardsFilter.cardsFilterNone, -1, -1);
			}
			ShowCardOptionsOrDownload();
		}
	}

	void ResetAfterBackendError2() {
		// After the error popup, the cached profile and pending gift are dropped so a retry starts
		// fresh, and the item is marked modified.
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
		cachedProfileData = null;
		pendingGiftItem = null;
		MarkAsModified();
	}

	IEnumerator HeaderLayoutRoutine(Transform headerStatusTransform) {
		// The HorizontalLayoutGroup on the given transform is enabled only after the current frame
		// ends.
		yield return new WaitForEndOfFrame();
		headerStatusTransform.GetComponent<HorizontalLayoutGroup>().enabled = true;
	}

	IEnumerator CardActionRoutine(int _cardId, int _mode) {
		float elapsedTime = 0f;
		// Polls every 0.25 s until elapsedTime reaches 5, which is at most 20 checks.
		while (App42Manager.Instance.IsBusy() && elapsedTime < 5f) {
			yield return new WaitForSeconds(0.25f);
			elapsedTime += 0.25f;
		}

		// If still busy, the craft is abandoned: the in-progress flag is cleared, currentPageIndex
		// is set to -1 and the unavailable popup is shown. Otherwise the request goes out with its
		// success and exception callbacks.
		if (App42Manager.Instance.IsBusy()) {
			CommonUserInterface.Instance.HideConnectingAnimation();
			isCraftInProgress = false;
			currentPageIndex = -1;
			ShowCraftCardUnavailablePopup();
			yield break;
		}

		BackendOperationsManager.Instance2.RequestCraftCard(_cardId, _mode, onBackendCraftCardSuccess, onBackendCraftCardException);
	}
}
