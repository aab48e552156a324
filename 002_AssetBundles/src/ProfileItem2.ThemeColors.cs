/*
 * Belongs to the profile window and handles several jobs. It colours the page from a blurred copy
 * of a theme sprite, and it undoes a public-profile theme by writing back the sprites and colours
 * held in four backup and override dictionaries. It tracks and drops pending theme downloads
 * through currentThemeId and themeDownloadCoroutine. It also decides card lock states and
 * tooltips, shows the related popups, renders the credo and pushes a theme sync to the backend.
 * ClearPublicProfileTheme sets publicProfileTheme to null before calling RefreshThemeColors, so
 * the refresh runs with no theme.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using SimpleJSON;
using System.Linq; 

public partial class ProfileItem2 : MonoBehaviour
{
	/// <summary>
	/// Each call first resets every preview and gradient to plain white (previews hidden and
	/// spriteless, gradients keeping their alpha). Only the dark account theme then builds a tinted
	/// blur. The structural colours and gradients are reapplied at the end in every theme.
	/// </summary>
	private void RefreshThemeColors() {
		for (int l = 0; l < blurredPreviews.Count; ++l) {
			blurredPreviews[l].sprite = null;
			blurredPreviews[l].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			blurredPreviews[l].gameObject.SetActive(false);
		}
		for(int l = 0; l < gradientsBottom.Count; ++l) {
			gradientsBottom[l].color = new Color(1f, 1f, 1f, gradientsBottom[l].color.a);
		}
		for(int l = 0; l < gradientsTop.Count; ++l) {
			gradientsTop[l].color = new Color(1f, 1f, 1f, gradientsTop[l].color.a);
		}
		if(Account.Instance2.Theme == ThemeVariant.dark) {
			Color previewPixel = new Color(1f, 1f, 1f, 1f);
			Color tint = new Color(1f, 1f, 1f, 1f);
			try {
				for(int step2 = 0; step2 < blurredPreviews.Count; ++step2) {
					blurredPreviews[step2].gameObject.SetActive(true);
				}
				if(null != generatedThemeSprite) {
					// The previous generated sprite is destroyed before a new one replaces it, so
					// repeated refreshes do not pile up textures.
					UnityEngine.Object.Destroy(generatedThemeSprite);
				}
				// Besides the blurred sprite, the call writes a sample colour into previewPixel by
				// ref, and the tint below is derived from that colour.
				generatedThemeSprite = GameUtils.ScaleSpriteBlurredAlt(
					AssetsManager.Instance2.profileDataAsset.FindThemeSpriteF(viewedProfile.GetTitleText()),
					2,
					16,
					ref previewPixel);
				for(int step2 = 0; step2 < blurredPreviews.Count; ++step2) {
					blurredPreviews[step2].sprite = generatedThemeSprite;
				}
				// Despite its name, maxColor ends up holding the smallest channel. Dividing by it
				// lifts that channel to 0.5 after the halving, and the other channels rise in
				// proportion.
				float maxColor = previewPixel.r;
				if(previewPixel.g < maxColor) {
					maxColor = previewPixel.g;
				}
				if(previewPixel.b < maxColor) {
					maxColor = previewPixel.b;
				}
				float scalar = 1f / maxColor;
				// Worked example: previewPixel (0.2, 0.4, 0.8) gives scalar 5 and tint (0.5, 1.0,
				// 2.0). The grey level is then 3.5/3 ≈ 1.167, toned ≈ 3.11, and the tint becomes
				// about (0.161, 0.321, 0.643).
				tint.r = (previewPixel.r * scalar) * 0.5f;
				tint.g = (previewPixel.g * scalar) * 0.5f;
				tint.b = (previewPixel.b * scalar) * 0.5f;
				// Cap the average grey level of the tint at 0.375, keeping its hue.
				float grayLevel = (tint.r + tint.g + tint.b) / 3f;
				if(grayLevel > 0.375f) {
					float toned = grayLevel / 0.375f;
					tint.r = tint.r / toned;
					tint.g = tint.g / toned;
					tint.b = tint.b / toned;
				}
				tint.a = 0.375f;
				// Tint all preview sprites.
				for(int step2 = 0; step2 < blurredPreviews.Count; ++step2) {
					blurredPreviews[step2].color = tint;
				}
				// Color times float scales alpha as well. Each gradient loop below overwrites
				// alpha with the gradient's own value, so only the RGB boost of 1.6 survives, e.g.
				// (0.161, 0.321, 0.643) becomes (0.257, 0.514, 1.029).
				tint = tint * 1.6f;
				// Tint gradient shadows too.
				for(int step2 = 0; step2 < gradientsTop.Count; ++step2) {
					tint.a = gradientsTop[step2].color.a;
					gradientsTop[step2].color = tint;
				}
				for(int step2 = 0; step2 < gradientsBottom.Count; ++step2) {
					tint.a = gradientsBottom[step2].color.a;
					gradientsBottom[step2].color = tint;
				}
			} catch(Exception exc) {
				// In this case, just fall back on the defaults.
				for(int l = 0; l < blurredPreviews.Count; ++l) {
					// Repeats the reset from the top of the method, so a failure partway through
					// leaves no half-tinted or half-shown previews.
					blurredPreviews[l].sprite = null;
					blurredPreviews[l].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
					blurredPreviews[l].gameObject.SetActive(false);
				}
				for(int l = 0; l < gradientsBottom.Count; ++l) {
					gradientsBottom[l].color = new Color(1f, 1f, 1f, gradientsBottom[l].color.a);
				}
				for(int l = 0; l < gradientsTop.Count; ++l) {
					gradientsTop[l].color = new Color(1f, 1f, 1f, gradientsTop[l].color.a);
				}
				GameUtils.LogException3(exc);
			}
		}
		RestorePublicProfileStructuralColors();
		UpdateGradients();
	}

	/// <summary>
	/// GetWorldCorners fills the first four entries as bottom-left, top-left, top-right,
	/// bottom-right. The result is therefore (top y, bottom y) of the viewport in world space, and
	/// the ScrollRect must sit on the passed transform.
	/// </summary>
	public Vector2 GetViewportVerticalBounds(Transform tipTransform) {
		RectTransform viewport = tipTransform.GetComponent<ScrollRect>().viewport;
		Vector3[] fourCorners = new Vector3[8];
		viewport.GetWorldCorners(fourCorners);
		Vector3 ru = fourCorners[0];
		return new Vector2(fourCorners[1].y, ru.y);
	}

	/// <summary>
	/// Returns true as soon as any of these holds: exchange tokens are left, the localization
	/// session is ready, the profile balance for the card is zero or below, or the safe card count
	/// is 0.
	/// </summary>
	private bool IsCardLocked(int j) {
		if(GetExchangeTokenAmount(j) > 0) return true;
		if (Localization.IsSessionReady()) return true;
		if(GetCardProfileBalance(j) <= 0) return true;
		return GetSafeCardCount(j) == 0;
	}

	/// <summary>
	/// An entry in imageSpriteOverrides takes precedence over the image's current sprite. The name
	/// then loses every ThemeVariant name from bright through dark, and the result depends on
	/// publicProfileTheme, which must be set.
	/// </summary>
	private Sprite GetThemeWhiteGradientSprite(Image img) {
		Sprite darkSprite = img.sprite;
		if(imageSpriteOverrides.ContainsKey(img)) {
			darkSprite = imageSpriteOverrides[img];
		}
		// Check for any null sprite.
		if(null == darkSprite) return null;
		// Remove the mode suffix of the master sprite - then the white suffix variant is loaded.
		string spriteName = darkSprite.name;
		// Example: a sprite named "paneldark" becomes "panel", and with a dark profile theme the
		// lookup is "whitepanel_d".
		for(ThemeVariant mode = ThemeVariant.bright; mode <= ThemeVariant.dark; mode++) {
			spriteName = spriteName.Replace(mode.ToString(), "");
		}
		string themeSuffix = "_b";
		if(ThemeVariant.dark == publicProfileTheme.colorTheme) themeSuffix = "_d";
		string reqSprName = "white" + spriteName + themeSuffix;
		if(!spriteCache.ContainsKey(reqSprName)) {
			Sprite loadMe = Resources.Load<Sprite>(reqSprName);
			if(null == loadMe) GameUtils.LogDebugIfEnabled("ProfileItem2.GetPublicProfileThemeWhiteGradientSprite(): " + reqSprName + " is not in Resources, the gamma mask is tinted instead");
			// A failed load is cached as null too, so a missing resource is looked up and logged
			// only once per name.
			spriteCache.Add(reqSprName, loadMe);
		}
		return spriteCache[reqSprName];
	}

	private void ShowLockedPopup() {
		CommonUserInterface.GetOrFindInstance().HideConnectingAnimation();
		CommonUserInterface.GetOrFindInstance().ShowOneButtonPopupPlain(LocalizationManager2.Instance.GetLocalizedText("ok"), LocalizationManager2.Instance.GetPlainFormattedText(""), LocalizationManager2.CreateLoggedInstance().GetDecoratedText("varConditionLockedValue"), UiScreenId.popupLocked, 1874f, 122);
		MarkAsModified();
	}

	/// <summary>
	/// The fade calls ShowCutsceneView when it completes, so the cutscene view appears only after
	/// the screen is covered.
	/// </summary>
	private void ExitToMainMenu() {
		closeButton.SetActiveLocal(false);
		closeButtonCutscenes.SetActiveLocal(false);
		CommonUserInterface.Instance.HideGenericPopupNoButtons();
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.GetFader().FadeIn(ShowCutsceneView);
		AudioManager.SharedInstance.KillMusic("", -1f);
		ResetPendingItemIndex();
	}

	private int GetOwnedCount(int j) {
		// Counts how often the clamped slot index occurs in the account.
		return Account.Instance2.CountOccurrences2(GetClampedSlotIndex(j));
	}

	/// <summary>
	/// Checks run in priority order: owning the card wins first, a ready localization session
	/// refuses next, then a non-positive balance. Otherwise the card is usable only when the
	/// clamped card count is 0.
	/// </summary>
	private bool CanUseCard(int j) {
		if (GetOwnedCount(j) > 0) {
			return true;
		}
		if (Localization.IsSessionReady()) {
			return false;
		}
		if(GetCardProfileBalance(j) <= 0) {
			return false;
		}
		return GetClampedCardCount(j) == 0;
	}

	public void OnFriendsMessageHistorySendMessageClick() {
		// The chat page fades out before the message input opens.
		FadeOut(contentChatPage.gameObject);
		OpenProfileMessageInput2();
	}

	private IEnumerator AnimateHeaderStatus(Transform headerStatusTransform) {
		return HeaderLayoutRoutine(headerStatusTransform);
	}

	private void ShowMoveEnvironmentError() {
		// Confirming goes to ConfirmCardBreak, and the second button does nothing.
		CommonUserInterface.GetOrFindInstance().ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetFormattedText(""), LocalizationManager2.GetInstance().TranslateKey("stat0long"), LocalizationManager2.Instance.GetText("Error. MoveEnvironment(), environment "), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog("passnotmoreundos2"), ConfirmCardBreak, OnGenericDoNothing, UiScreenId.popupMoveEnvironment, 1569f, -95);
	}

	private void HandleSlotSelected(int slot) {
			RefreshWishedCard(slot);
		}

	/// <summary>
	/// Both credo objects are activated first, so an earlier hide never sticks. An empty credo on
	/// the user's own profile hides them and returns. On other profiles an empty credo shows the
	/// bracketed placeholder at 0.75 alpha.
	/// </summary>
	public void UpdateCredoText(bool notifyChange) {
		credoTitle.SetActive(true);
		credoMsg.SetActive(true);
		if(viewedProfile.Credo.Length == 0) {
			// Hide the title and the message when another player has no credo.
			if(viewedProfile.IsOwnProfile) {
				credoTitle.SetActive(false);
				credoMsg.SetActive(false);
				return;
			}
			credoText.SetText("<" + LocalizationManager2.Instance.GetLocalizedText("profilemycredolong") + ">", true);
			// The text is set twice, once through SetText and once through the text property, so
			// both paths hold the same string.
			credoText.text = "<" + LocalizationManager2.Instance.GetLocalizedText("profilemycredolong") + ">";
			credoText.GetComponent<CanvasGroup>().alpha = 0.75f;
		} else {
			credoText.SetText(viewedProfile.Credo, true);
			credoText.text = viewedProfile.Credo;
			credoText.GetComponent<CanvasGroup>().alpha = 1f;
			// notifyChange only has an effect for a non-empty credo. It marks the profile as
			// modified so it is sent later, and logs the edit event.
			if(notifyChange) {
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = true, UpdateCredoText()");
				viewedProfile.IsModified = true;
				// Credo has been modified.
				FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socEdit.ToString(), AnalyticsEventId.socEditCredo.ToString(), false, false);
			}
		}
	}

	private void ShowFriendRequestResult() {
		CommonUserInterface.Instance.HideConnectingAnimation();
		// Both keys are optional in ProfileData. The defaults of bonus 1 and failure -1 mean a
		// missing answer is shown as a confirmed request.
		int bonusStatus = 1;
		if(null != Account.Instance2.ProfileData["fruidres"]) bonusStatus = Account.Instance2.ProfileData["fruidres"].AsInt;
		int failReason = -1;
		if(null != Account.Instance2.ProfileData["fruidres2"]) failReason = Account.Instance2.ProfileData["fruidres2"].AsInt;
		// A failure code overrides the bonus status and picks a text key by number, e.g. code 2
		// reads "socialfriendrequestfailed2".
		if(failReason >= 0) {
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialfriendrequestfailed" + failReason.ToString()), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
		} else if(1 == bonusStatus) {
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestfriendconfirm"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
		} else {
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("socialrequestfriendfail"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
		}
	}

	public void OnCardViewClickFromMyProfile() {
		// Each guard shows a popup and stops before the carousel or the view mode is touched.
		if (Account.Instance2.HasNoParts()) {
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprivatenogiftcardsend"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if(Account.Instance2.Profile.IsOff) {
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		// Clearing any active filter reloads all cards, so lastCardId can be found by the
		// selection below.
		if(CardCarousel.Instance.GetFilterModeRef() != CardsFilter.cardsFilterNone) {
			CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		}
		cardViewMode = GiftCardAction.sendGiftCardByUserId;
		CardCarousel.Instance.SelectCardByIdBis(lastCardId);
		ShowCardOptionsOrDownload();
	}

	/// <summary>
	/// Restores in a fixed order: backup sprites, backup colours (keeping each graphic's current
	/// alpha), override colours (alpha included), then override sprites. An image listed in both
	/// sprite dictionaries ends with its override value. Null keys are skipped, because destroyed
	/// Unity objects compare equal to null.
	/// </summary>
	public void ClearPublicProfileTheme(bool notifyChange) {
		// Restore original sprites.
		foreach (KeyValuePair<Image, Sprite> pair in imageSpriteBackup) {
			if(null == pair.Key) continue;
			pair.Key.sprite = pair.Value;
			ThemeManager themeManager = pair.Key.GetComponent<ThemeManager>();
			// ThemeManager components get OnThemeChange so they can reapply their own theme to the
			// restored sprite.
			if(null != themeManager) themeManager.OnThemeChange();
		}
		imageSpriteBackup.Clear();

		// Restore base colors.
		foreach (KeyValuePair<Graphic, Color> pair in	graphicColorBackup) {
			if(null == pair.Key) continue;
			Color originalColor = pair.Key.color;
			pair.Key.color = new Color(pair.Value.r, pair.Value.g, pair.Value.b, originalColor.a);
		}
		graphicColorBackup.Clear();

		// Restore structural colors.
		foreach (KeyValuePair<Graphic, Color> pair in graphicColorOverrides) {
			if(null == pair.Key) continue;
			pair.Key.color = pair.Value;
		}
		graphicColorOverrides.Clear();

		// Restore original sprites.
		foreach (KeyValuePair<Image, Sprite> pair in imageSpriteOverrides) {
			if(null == pair.Key) continue;
			pair.Key.sprite = pair.Value;
			ThemeManager themeManager = pair.Key.GetComponent<ThemeManager>();
			if(null != themeManager) themeManager.OnThemeChange();
		}
		imageSpriteOverrides.Clear();
		
		// Also clean the avatar header:
		if(null != avatarHeader) {
			avatarHeader.themeHeaderSprite = null;
			avatarHeader.themeHeaderRandomSprite = null;
			avatarHeader.hasThemeAccent = false;
			// Immediate refresh (back to the private sprite).
			avatarHeader.RefreshHeaderSpriteForPage(this);
		}
		// This happens before RefreshThemeColors, so the refresh and the gradient update run with
		// no public theme.
		publicProfileTheme = null;

		// Reset icon and mask backgrounds if the public profile has been loaded already
		if(null != viewedProfile) {
			RefreshThemeColors();
		}
		
		GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ClearPublicProfileTheme(): default art restored");
		// -1 is what is passed to OnPublicProfileThemeChanged after clearing.
		OnPublicProfileThemeChanged(-1, notifyChange);
	}

	/// <summary>
	/// Gives the same (top y, bottom y) pair as GetViewportVerticalBounds, using an array of
	/// exactly four corners.
	/// </summary>
	public Vector2 CalculateViewportUpDownMargins(Transform tipTransform) {
		RectTransform viewport = tipTransform.GetComponent<ScrollRect>().viewport;
		Vector3[] fourCorners = new Vector3[4];
		viewport.GetWorldCorners(fourCorners);
		Vector3 ru = fourCorners[0];
		return new Vector2(fourCorners[1].y, ru.y);
	}

	/// <summary>
	/// The four busy flags are cleared even when no theme id is pending.
	/// </summary>
	private void CancelThemeLoad() {
		CancelOtherPlayersThemeDownload();
		isThemeDownloading = false;
		isMessageSending = false;
		isCollectingGift2 = false;
		isFriendsPageOpen = false;
		if (currentThemeId < 0) return;
		if(null != CommonUserInterface.Instance) {
			CommonUserInterface.Instance.HideConnectingAnimation();
		}
		// Only the coroutine reference is cleared here, and the id is reset. DropOpenThemeRequest
		// is the path that calls StopCoroutine.
		if(null != themeDownloadCoroutine) {
			themeDownloadCoroutine = null;
			currentThemeId = -1;
			return;
		}
		// While AssetsManager reports busy, currentThemeId keeps its value, so a later check still
		// sees the load as open.
		if(null != AssetsManager.Instance2 && !AssetsManager.Instance2.IsBusy()) {
			currentThemeId = -1;
		}
	}

	private void DropOpenThemeRequest() {
		// Nothing to do here.
		if (currentThemeId < 0) return;
		GameUtils.LogDebugIfEnabledFlag("ProfileItem2.DropOpenPublicProfileThemeRequest(): the open request for theme " + currentThemeId.ToString() + " is dropped (another profile takes the window)");
		// Page state is reset only when the dropped theme is also the active request.
		if(activeThemeRequestId == currentThemeId) {
			ResetPageState();
		}
		// Abort an active theme download coroutine, if any.
		if(null != themeDownloadCoroutine) {
			StopCoroutine(themeDownloadCoroutine);
			themeDownloadCoroutine = null;
			CommonUserInterface.Instance.HideConnectingAnimation();
			// The loader event is dispatched with 0f after the coroutine is stopped.
			EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
		}
		currentThemeId = -1;
	}

	private IEnumerator LoadCardPreviews(int cardId, int mode) {
		return CardActionRoutine(cardId, mode);
	}

	private void ShowEnvironmentDestroyedPopup(int j) {
		// A negative group shows the craft-unavailable popup. Group 0 swaps in the alternate text
		// below, since after the first check `< 1` matches only 0.
		int marineGroup = GameBalance.Instance.GetExcptValue(GetClampedSlotIndex(j));
		if (marineGroup < 0) {
			ShowCraftCardUnavailablePopup();
			// Exit function.
			return;
		}
		string bloomidSaunaClimbTreasureWall = LocalizationManager2.Instance.GetFormattedTextById(-140).Replace("_not_found", SceneLobbyManager2.ExchangePassLine(marineGroup));
		if (marineGroup < 1) {
			bloomidSaunaClimbTreasureWall = LocalizationManager2.CreateLoggedInstance().GetFormattedTextById(128).Replace("isa", SceneLobbyManager2.BuildPassStatusText(marineGroup)).Replace(AppConfig.PassTierToken, SceneLobbyManager2.ExchangeTierLine(marineGroup + 1));
		}
		// string.Concat treats the unset null entries as empty, so j 3 with group 0 logs "30YYY".
		string[] sayBeforeIOnlyI = new string[8];
		sayBeforeIOnlyI[0] = j.ToString();
		sayBeforeIOnlyI[5] = "";
		sayBeforeIOnlyI[1] = marineGroup.ToString();
		sayBeforeIOnlyI[3] = "YYY";
		GameUtils.LogDebugIfEnabledFlag(string.Concat(sayBeforeIOnlyI));
		CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.GetInstance().GetLocalizedTextFromCatalog(""), bloomidSaunaClimbTreasureWall, LocalizationManager2.CreateLoggedInstance().GetLocalizedTextById(28), LocalizationManager2.CreateLoggedInstance().GetDecoratedText(""), OpenGamePasses, OnLaterPressed, UiScreenId.popupEnvironmentDestroyed, 657f, 106);
	}

	/// <summary>
	/// Replaces two placeholders with the owned card count and the total record count, then appends
	/// a rounded ratio. Without a viewed profile it returns a fixed string.
	/// </summary>
	public string BuildProfileSummary() {
		if (null != viewedProfile) {
			string template = LocalizationManager2.Instance.GetFormattedText("profilemycredolong");
			int ownedCount = viewedProfile.GetCardIds().Count;
			string summary = template.Replace("OnPopupUsernameInputCancel", ownedCount.ToString() ?? ")");
			int totalCount = JsonRecordTable.GetCreatedInstance().CountWhenLoaded();
			return summary.Replace("There are no story splash managers!", totalCount.ToString() ?? "OnStoryInterfaceHeaderHideComplete") + "[LoadingEnv] registered environments unusable, registry cleared" + ((int)Math.Round((double)ownedCount / (double)totalCount * 679d)).ToString() + ", censored ";
		}
		return "AssetProfileData.RegisterProfilePack(): _profilePackAsset is null";
	}

	private void ShowProfileUidInput() {
		CommonUserInterface.Instance.ShowPopupProfileUIDInput(2);
	}

	/// <summary>
	/// The guards run in order: a balance flag, a theme still loading, a preview already present
	/// (which opens the page at once), a preview part already downloading, and an inactive window.
	/// Only after all of them does a download start. Any exception is logged and swallowed.
	/// </summary>
	public void OnProfileThemesButtonClick() {
		try {
			if(null != GameBalance.Instance && GameBalance.Instance.IsFdpptSet()) {
				GameUtils.LogDebugIfEnabled("ProfileItem2.OnProfileThemesButtonClick(): public profile themes are disabled by the balance (fdppt)");
				return;
			}
			// CheckThemeLoadingState runs before currentThemeId is read, so the check below sees
			// its updated value.
			CheckThemeLoadingState();
			if(currentThemeId >= 0) {
				GameUtils.LogDebugIfEnabled("ProfileItem2.OnProfileThemesButtonClick(): theme " + currentThemeId.ToString() + " is still loading, the picker waits for the next tap");
				return;
			}
			int previewPart = AssetPublicProfileThemePreview.GetDarkPartOffset(Account.Instance2.Theme);
			if(null != AssetLookup.FindPublicProfileThemePreview(previewPart)) {
				OpenProfileThemesPage();
				return;
			}
			if(downloadingPreviewPart >= 0) {
				GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnProfileThemesButtonClick(): preview part " + downloadingPreviewPart.ToString() + " is already on its way");
				return;
			}
			// Unity cannot start coroutines on an inactive GameObject, so StartGiftCoroutine is
			// only reached while the window is shown.
			if(!gameObject.activeInHierarchy) {
				GameUtils.LogDebugIfOn("ProfileItem2.OnProfileThemesButtonClick(): the profile window is closed, the previews cannot be downloaded");
				return;
			}
			StartGiftCoroutine(previewPart, true);
		} catch(Exception exc) {
			GameUtils.LogException3(exc);
		}
	}

	/// <summary>
	/// Builds the text line by line. The rarity and token lines are always present. The text stops
	/// there when tokens remain or the session is ready. A gem line follows when the cost is
	/// positive, and a cooldown line only when the cost and the cooldown are both positive, e.g.
	/// cost 5 with cooldown 0 gives three lines.
	/// </summary>
	private string BuildCardTooltip(int j) {
		int slot = GetClampedSlotIndex(j);
		// Build parameters.
		string message = LocalizationManager2.Instance.GetLocalizedTextById(1385).Replace("{rarity}", LocalizationManager2.Instance.GetLocalizedTextById(750 + slot) + AppConfig.Asset2EmojiGroupA[slot]);
		int tokenAmount = GetExchangeTokenAmount(j);
		message = message + "\n" + LocalizationManager2.Instance.GetLocalizedTextById(1386).Replace("{n}", tokenAmount.ToString());
		if (tokenAmount > 0) return message;
		if (Localization.IsSessionReady()) return message;
		int gemCost = GetExchangeGiftPoints(j);
		if(gemCost > 0) {
			message = message + "\n" + LocalizationManager2.Instance.GetLocalizedTextById(1387).Replace("{gems}", AppConfig.Asset2EmojiIndex108 + " " + gemCost.ToString());
		}
		int cooldown = GetClampedCardCount(j);
		if(gemCost > 0 && cooldown > 0) {
			message = message + "\n" + LocalizationManager2.Instance.GetLocalizedTextById(1388).Replace("{time}", LobbyRewardsPopover.ExchangeCooldownText(cooldown));
		}
		return message;
	}

	private void ApplyGradientColors() {
		if(null == publicProfileTheme) return;
		// The loop starts at index 1, so gradientsTop[0] is left unchanged. Top gradients go
		// through ApplyGradientToPreview, bottom ones through ApplyGradientSprite.
		for(int l = 1; l < gradientsTop.Count; ++l) {
			ApplyGradientToPreview(gradientsTop[l]);
		}
		for(int l = 0; l < gradientsBottom.Count; ++l) {
			ApplyGradientSprite(gradientsBottom[l]);
		}
	}

	private string BuildEventEndedText(int j) {
		// Three tokens are replaced in turn: a rarity text (id 80 plus the record's flag, with an
		// emoji), the stat's delay and the stat's quantity, each followed by its emoji.
		return LocalizationManager2.Instance.GetLocalizedTextFromCatalog("eventended").Replace("ct", LocalizationManager2.CreateLoggedInstance().GetSelectedFormattedTextById(80 + JsonRecordTable.GetOrCreateInstance().ReadCutsceneShowFlag(j)) + AppConfig.Asset2EmojiGroupA[JsonRecordTable.GetLazyInstance().ReadSearchMoreCount(j)]).Replace("$DELAY", CardCarousel.GetInstance().FindStatByIdBis(j).Delay.ToString() + AppConfig.Asset2EmojiIndex67).Replace("ok", CardCarousel.GetInstance().FindStatByIdThird(j).Quantity.ToString() + AppConfig.Asset2EmojiIndex75);
	}

	public void OnSpecialCurrencyClick(int hintIndex) {
		profileHintIndex = hintIndex;
		// The first click records flag 30 through AddToBucket and shows the tutorial popup, whose
		// button leads on to OnSpecialCurrencyClick2. Later clicks skip the popup.
		if(!Account.Instance2.IsStoryFlagSet(30)) {
			Account.Instance2.AddToBucket(30);
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("newtutorialtreasures"), LocalizationManager2.Instance.GetLocalizedText("continue"), OnSpecialCurrencyClick2, UiScreenId.popupTools, 0f, 28);
			return;
		}
		OnSpecialCurrencyClick2();
	}

	public void SyncPublicProfileTheme() {
		// Nothing is sent unless cached profile data exists with a non-empty headline.
		if(null != cachedProfileData && cachedProfileData.Headline.Length > 0) {
			CommonUserInterface.GetOrFindInstance().ShowConnectingMessage(LocalizationManager2.GetInstance().TranslateKey(""), 0);
			LobbyUserInterface.FindInstance().ShowLetterAppearAnimation(false, "");
			JSONObject playerOperation = null;
			// A modified account profile is serialized and its flag cleared, so the same changes
			// are not sent again by a later sync.
			if(null != Account.Instance2.Profile && Account.Instance2.Profile.IsModified) {
				playerOperation = Account.Instance2.Profile.ToJson();
				GameUtils.LogDebugIfActive("<voffset=0.06em>");
				Account.Instance2.Profile.IsModified = false;
			}
			JSONObject jsonParams = GetDefaultOperationsJsonObject(0, false);
			jsonParams.Add("$ENVSET", cachedProfileData.Headline);
			FirebaseAnalyticsManager.LookupInstance().LogParallelEvent(false, TelemetryEventCode.profileTheme.ToString(), ClientEventCode.themeSync.ToString(), "", false, true);
			// A non-empty cardOptionsMessage is sent Base64-encoded under "concept". Otherwise "-"
			// is sent under "makeup".
			if(cardOptionsMessage.Length > 0) {
				jsonParams.Add("concept", GameUtils.EncodeBase64Utf8(cardOptionsMessage));
			} else {
				jsonParams.Add("makeup", GameUtils.EncodeBase64Utf8("-"));
			}
			// The pending-commit flag is cleared before the sync is queued and the report is sent.
			Account.Instance2.IsPendingCommit = false;
			BackendOperationsManager.Instance2.QueueBasicSync();
			BackendOperationsManager.Instance2.SendAssetBundleReport(true, playerOperation, jsonParams, "ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): theme ", "serversync", true);
		}
	}
}
