/*
 * Drives the try-out of public profile themes and a set of social profile actions for this
 * component. CommitPreviewedProfileTheme judges the try-out index in lastLoadedPage against the
 * downloading id in currentThemeId, the applied index and the lobby color theme, and then stores,
 * parks or reverts it. A parked choice is kept in activeThemeRequestId and isThemeRequestActive
 * and is completed in OnPublicProfileThemeChanged when that theme arrives.
 * OnPublicProfileThemeDownloadFailed clears currentThemeId unless a newer download coroutine is
 * waiting. The remaining methods refresh the friends, gift card, favorite cutscene and top match
 * sections of viewedProfile, and queue friend requests through BackendOperationsManager with
 * success and exception callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UnityEngine.Purchasing;
using SimpleJSON;
using TMPro;
using System.Linq;

//This is the main script for profile and each instance means an user social profile
//Each instance is a profile
//It can represent the local user or another user from friends list or searched user
public partial class ProfileItem2 : MonoBehaviour
{
/// <summary>
/// Saves the graphic's color only on its first override, so graphicColorOverrides keeps the color
/// from before any recoloring even after repeated calls; a null graphic is ignored.
/// </summary>
private void SetTextColor(Graphic graphic, Color color)
	{
		if (null == graphic)
		{
			return;
		}
		if (!graphicColorOverrides.ContainsKey(graphic))
		{
			graphicColorOverrides.Add(graphic, graphic.color);
		}
		graphic.color = color;
	}
	private void PopulateFriendCards()
	{
		this.contentFriendsPage.PopulateCardsOnFriends(this.viewedProfile, this);
		this.RefreshCards(this.viewedProfile);
	}
	private void ShowProfileIdInputPopup()
	{
		CommonUserInterface.Instance.ShowPopupProfileUIDInput(3);
	}
	/// <summary>
	/// Checks the try-out in a fixed order. With no session it does nothing. A theme still
	/// downloading is parked. A theme that is not applied, or does not match the lobby color theme,
	/// is reverted. Anything else is stored on the profile. Example: try-out 5 with currentThemeId
	/// 5 parks 5; try-out 5 with applied index 3 reverts.
	/// </summary>
	private void CommitPreviewedProfileTheme(bool freeChange)
	{
		if (!this.hasPreviewSession)
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.CommitPreviewedPublicProfileTheme(): no try-out session (the window closed under the popup), nothing committed");
			return;
		}
		// The try-out index is read here because ResetPreviewState later sets lastLoadedPage back
		// to -1.
		int publicProfileThemesIndexTryout = this.lastLoadedPage;
		// A matching non-negative currentThemeId means the try-out theme has not finished
		// downloading; a negative id skips this branch.
		if (this.currentThemeId >= 0 && this.currentThemeId == publicProfileThemesIndexTryout)
		{
			this.activeThemeRequestId = publicProfileThemesIndexTryout;
			// The free-change flag is kept with the parked request, so the quota is charged in
			// OnPublicProfileThemeChanged only when the theme is finally stored.
			this.isThemeRequestActive = freeChange;
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.CommitPreviewedPublicProfileTheme(): theme " + publicProfileThemesIndexTryout.ToString() + " is still downloading, stored on arrival (free change then: " + freeChange.ToString() + ")");
			// ResetPreviewState leaves activeThemeRequestId and isThemeRequestActive untouched, so
			// the parked request outlives the end of the session.
			this.ResetPreviewState();
			// The slot selection falls back to the applied theme, because the try-out has not
			// arrived yet.
			this.HandleSlotSelected(this.GetAppliedPublicProfileThemeIndex());
			return;
		}
		if (publicProfileThemesIndexTryout != this.GetAppliedPublicProfileThemeIndex())
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.CommitPreviewedPublicProfileTheme(): theme " + publicProfileThemesIndexTryout.ToString() + " never made it onto the window (applied " + this.GetAppliedPublicProfileThemeIndex().ToString() + "), back to the stored theme");
			this.RevertPreviewedTheme();
			return;
		}
		// A non-negative index needs a loaded theme asset whose colorTheme equals the account
		// theme; a null asset counts as a mismatch here. A negative index skips the check.
		if (publicProfileThemesIndexTryout >= 0 && (null == this.publicProfileTheme || this.publicProfileTheme.colorTheme != Account.Instance2.Theme))
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.CommitPreviewedPublicProfileTheme(): theme " + publicProfileThemesIndexTryout.ToString() + " is not a " + Account.Instance2.Theme.ToString() + " theme, back to the stored theme");
			this.RevertPreviewedTheme();
			return;
		}
		if (Account.Instance2.Profile != null)
		{
			Account.Instance2.Profile.SetPublicTheme(Account.Instance2.Theme, publicProfileThemesIndexTryout);
			// The free change is recorded only after the theme is stored; when there is no
			// profile, nothing is spent.
			if (freeChange)
			{
				PublicProfileThemeQuota.RecordFreeChangeSpent();
			}
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.CommitPreviewedPublicProfileTheme(): theme " + publicProfileThemesIndexTryout.ToString() + " kept (was " + this.currentThemeIndex.ToString() + "), free change spent: " + freeChange.ToString());
		}
		else
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.CommitPreviewedPublicProfileTheme(): no public profile object, theme " + publicProfileThemesIndexTryout.ToString() + " stays applied but is not stored (nothing spent)");
		}
		// Both the stored and the unstored outcome end the session and reselect the applied slot.
		this.ResetPreviewState();
		this.HandleSlotSelected(this.GetAppliedPublicProfileThemeIndex());
	}
	public void OnPopupCardOptionsNextClick()
	{
		this.cardOptionsNote = "";
		LobbyUserInterface.Instance.GetPopupCardOptions().FlipVerticalAnimatedPopupManagerAnimationsScale();
		this.ShowCardOptionsOrDownload();
	}
	private void ClearFriendsFlag()
	{
		this.isCollectingGift2 = false;
	}
	/// <summary>
	/// Clears the custom message, note, text and cached profile, and sets the mode back to sending
	/// by user id. Cards are reloaded without a filter only when a filter is active, and then the
	/// options are shown again.
	/// </summary>
	private void ResetCardOptionsState2()
	{
		LobbyUserInterface.Instance.GetPopupCardOptions().ResetCustomMessageToFriend();
		this.cardOptionsNote = "";
		this.cardOptionsMessage = "";
		this.cachedProfileData = null;
		this.cardViewMode = GiftCardAction.sendGiftCardByUserId;
		if (CardCarousel.Instance.GetFilterModeRef() != CardsFilter.cardsFilterNone)
		{
			CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		}
		this.ShowCardOptionsOrDownload();
	}
	/// <summary>
	/// Checks in order: an account where HasNoParts is true, then an IsOff profile, each shows a
	/// popup and stops. While story flag 29 is unset, AddToBucket(29) is called and a popup whose
	/// continue action is CheckFriendSlots is shown. Otherwise CheckFriendSlots runs at once.
	/// </summary>
	public void OnAddFriendByUID()
	{
		if (Account.Instance2.HasNoParts())
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprivatenofriendsadd"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (Account.Instance2.Profile.IsOff)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("socialprofilesuspcantuse"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		if (!Account.Instance2.IsStoryFlagSet(29))
		{
			Account.Instance2.AddToBucket(29);
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), LocalizationManager2.Instance.GetLocalizedText("newtutorialfriends"), LocalizationManager2.Instance.GetLocalizedText("continue"), new UnityAction(this.CheckFriendSlots), UiScreenId.popupTools, 0f, 28);
			return;
		}
		this.CheckFriendSlots();
	}
	public void OnSuspendedHeaderClick()
	{
		// The popup text key differs for the own profile and for another user's profile.
		if (this.viewedProfile.IsOwnProfile)
		{
			CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("mypsuspendedbody2"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
			return;
		}
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("mypsuspendedbody"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
	}
	/// <summary>
	/// The selected id is copied to lastCardId first. The carousel drops its filter only when one
	/// is active, and that card is reselected by id before the gift is sent.
	/// </summary>
	private void SendGiftToSelectedUser()
	{
		this.lastCardId = this.selectedCardId;
		if (CardCarousel.Instance.GetFilterModeRef() != CardsFilter.cardsFilterNone)
		{
			CardCarousel.Instance.LoadCards(CardsFilter.cardsFilterNone, -1, -1);
		}
		CardCarousel.Instance.SelectCardByIdBis(this.lastCardId);
		this.OnSendGiftByProfileId();
	}
	private void ShowCraftCardUnavailablePopup()
	{
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedTextById(1203), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupCraftCardUnavailable, 0f, 28);
	}
	public AssetPublicProfileTheme GetAppliedPublicProfileTheme()
	{
		return this.publicProfileTheme;
	}
	public void OnPublicProfileLoveEdit()
	{
		CommonUserInterface.Instance.ShowPopupProfileLoveInput();
	}

	private void ShowProfileErrorPopup()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupBackendError, 0f, 28);
	}
	/// <summary>
	/// Callback for a theme change. An applied theme moves the slot selection only outside a
	/// try-out session. A parked request (activeThemeRequestId other than -2) that matches
	/// themeIndex is completed here.
	/// </summary>
	private void OnPublicProfileThemeChanged(int themeIndex, bool applied)
	{
		// Any exception is logged and not passed on, so the callback never throws to its caller.
		try
		{
			if (applied && !this.hasPreviewSession)
			{
				this.HandleSlotSelected(themeIndex);
			}
			if (-2 != this.activeThemeRequestId && this.activeThemeRequestId == themeIndex)
			{
                // The free-change flag is copied into a local before ResetPageState runs.
                var freeChange = isThemeRequestActive;
				this.ResetPageState();
				bool flag = true;
				// flag starts true and is cleared only for a non-negative index whose loaded asset
				// has another color theme. A null asset still counts as storable here, unlike in
				// CommitPreviewedProfileTheme.
				if (themeIndex >= 0 && null != this.publicProfileTheme && this.publicProfileTheme.colorTheme != Account.Instance2.Theme)
				{
					flag = false;
				}
				if (!flag)
				{
                    GameUtils.LogDebugIfEnabled("ProfileItem2.OnPublicProfileThemeChanged(): theme " + themeIndex.ToString() + " is a " + publicProfileTheme.colorTheme.ToString() + " theme applied on the " + Account.Instance2.Theme.ToString() + " lobby, not stored");
				}
				else if (Account.Instance2.Profile != null)
				{
					Account.Instance2.Profile.SetPublicTheme(Account.Instance2.Theme, themeIndex);
					if (freeChange)
					{
						PublicProfileThemeQuota.RecordFreeChangeSpent();
					}
				}
				else
				{
					GameUtils.LogDebugIfEnabled("ProfileItem2.OnPublicProfileThemeChanged(): no public profile object, theme " + themeIndex.ToString() + " is applied but not stored");
				}
			}
			// Runs on every call, whatever the branches above did, but only while the themes page
			// exists and is active in the hierarchy.
			if (null != this.contentProfileThemesPage && this.contentProfileThemesPage.gameObject.activeInHierarchy)
			{
				this.contentProfileThemesPage.RefreshAppliedState(themeIndex);
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	/// <summary>
	/// Hides every child slot first, then fills one slot per unlock id. Ids past the child count
	/// are skipped. The sprite key is the title at the same index, or "lititle" when titles run
	/// out. Example: with 3 ids, 2 titles and 5 children, slots 0 to 2 are filled, and slot 2 uses
	/// the fallback key.
	/// </summary>
	private void RefreshFavoriteCutscenes(LobbyStoryData profileData)
	{
  foreach (Transform transform in this.favoriteCutscenes.transform)
  {
    transform.gameObject.SetActive(value: false);
  }
  if (profileData.GetCutsceneTitles().Count != 0)
  {
    this.titleFavoriteCutscenes.SetActive(value: true);
    this.favoriteCutscenes.SetActive(value: true);
    this.noFavoriteCutscenes.SetActive(value: false);
    List<string> list = profileData.GetSkinShopUnlockIds();
    List<string> list2 = profileData.GetCutsceneTitles();
    for (int i = 0; i < list.Count; i++)
    {
      if (i >= this.favoriteCutscenes.transform.childCount)
      {
        continue;
      }
      //Set up the cutscene
      CutsceneClickHandler handler = new CutsceneClickHandler();
      handler.dg = this;
      handler.uniqueId = list[i];
      string spriteKey = "lititle";
      if (i < list2.Count)
      {
        spriteKey = list2[i];
      }
      handler.sprite = AssetsManager.Instance2.profileDataAsset.FindCutsceneSpriteG(spriteKey);
      Transform child = this.favoriteCutscenes.transform.GetChild(i);
      child.gameObject.SetActive(value: true);
      child.GetComponent<ContentFavoriteItem>().imageThumb.sprite = handler.sprite;
      handler.cutscene = this.viewedProfile.GetEntries().Find(handler.MatchesUniqueId);
      child.GetComponent<Button>();
      // Old listeners are removed first, so repeated refreshes do not stack handlers on the same
      // button.
      child.GetComponent<Button>().onClick.RemoveAllListeners();
      // Another user's profile opens the cutscene through OnCutsceneSelected, while the own
      // profile gets OnSpriteClicked.
      if (!this.viewedProfile.IsOwnProfile)
      {
        child.GetComponent<Button>().onClick.AddListener(handler.OnCutsceneSelected);
      }
      else
      {
        child.GetComponent<Button>().onClick.AddListener(handler.OnSpriteClicked);
      }
    }
    // Rebuilds the slot grid and then the main content right away, so their sizes match the slots
    // toggled in this same frame.
    LayoutRebuilder.ForceRebuildLayoutImmediate(this.favoriteCutscenes.GetComponent<RectTransform>());
    LayoutRebuilder.ForceRebuildLayoutImmediate(this.contentMainTransform.GetComponent<RectTransform>());
  }
  else if (profileData.IsOwnProfile)
  {
    // With no titles, the own profile hides the whole section. Another user's profile keeps the
    // container active, with all its slots hidden.
    this.titleFavoriteCutscenes.SetActive(value: false);
    this.noFavoriteCutscenes.SetActive(value: false);
    this.favoriteCutscenes.SetActive(value: false);
  }
  else
  {
    this.titleFavoriteCutscenes.SetActive(value: false);
    this.noFavoriteCutscenes.SetActive(value: false);
    this.favoriteCutscenes.SetActive(value: true);
  }
}
	private void ShowBackendErrorRetryPopup()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		// The retry button calls RequestHallOfFame again; MarkAsModified runs right after the
		// popup is shown.
		CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("app42error"), LocalizationManager2.Instance.GetLocalizedText("retry"), new UnityAction(this.RequestHallOfFame), UiScreenId.popupBackendError, 0f, 28);
		this.MarkAsModified();
	}
	/// <summary>
	/// Removes cachedProfileData from the pending favorites, marks the profile modified and
	/// refreshes the friends page with pendingGiftItem. Both references are cleared before the
	/// empty-page check.
	/// </summary>
	private void OnFriendRequestRejected()
	{
		CommonUserInterface.Instance.HideConnectingAnimation();
		this.viewedProfile.Favorites.RemovePendingEntryB(this.cachedProfileData);
		this.viewedProfile.IsModified = true;
		this.contentFriendsPage.RefreshContentFriendsOnRejectFriend(this.pendingGiftItem);
		this.cachedProfileData = null;
		this.pendingGiftItem = null;
		this.OnNeedToCheckForEmptyFriendsPage();
	}
	/// <summary>
	/// While themeDownloadCoroutine is non-null, a newer request is waiting, so nothing is reset.
	/// Otherwise the loader start event is dispatched and currentThemeId ends at -1; a negative id
	/// beforehand means the request was already dropped.
	/// </summary>
	private void OnPublicProfileThemeDownloadFailed()
	{
		if (null != this.themeDownloadCoroutine)
		{
			GameUtils.LogDebugIfEnabledFlag("ProfileItem2.OnPublicProfileThemeDownloadFailed(): a dropped download failed while the request for theme " + this.currentThemeId.ToString() + " waits for the pipeline, left to it");
			return;
		}
		// The id is saved because currentThemeId is overwritten with -1 below.
		int failedThemeId = this.currentThemeId;
		if (this.currentThemeId < 0)
		{
			GameUtils.LogDebugIfEnabled("ProfileItem2.OnPublicProfileThemeDownloadFailed(): a download failed after its request was dropped, keeping the default art");
		}
		else
		{
			GameUtils.LogDebugIfOn("ProfileItem2.OnPublicProfileThemeDownloadFailed(): theme " + this.currentThemeId.ToString() + " download failed, keeping the default art");
			this.NotePublicProfileThemeMiss(this.currentThemeId);
		}
		this.currentThemeId = -1;
		CommonUserInterface.Instance.HideConnectingAnimation();
		EventDispatcher.Instance.Dispatch(onLiveProfileThemesLoaderStart, 0f);
		this.NotePublicProfileThemeMiss(failedThemeId);
	}
	private void ResetConnectingState()
	{
		CommonUserInterface.GetOrFindInstance().ResetConnectingAnimationState();
		this.cardsData = null;
		this.isAchievementsLoaded = true;
	}
	/// <summary>
	/// With a pending commit or no profile, this falls back to OnProfileClick; otherwise it shows
	/// the own profile content and fades the hall of fame page. The scroll value is set in both
	/// cases.
	/// </summary>
	public void OnHallOfFameClick2()
	{
		if (Account.Instance2.IsPendingCommit || Account.Instance2.Profile == null)
		{
			this.OnProfileClick();
		}
		else
		{
			this.UpdateContent(Account.Instance2.Profile, ProfilePageKind.MyProfile);
			this.FadeOut(this.contentHallOfFamePage.gameObject);
		}
		this.contentHallOfFamePage.verticalNormalizedPositionHallOfFameScroll = 298f;
	}
	public void OnApplicationFocusBasicSyncSuccess()
	{
		// Runs only for another user's profile; the own profile is left as it is after a focus
		// sync.
		if (!this.viewedProfile.IsOwnProfile)
		{
			this.RefreshFriendsCards();
			this.OnNeedToUpdatedBadgesSection();
			base.StartCoroutine(this.ProfileRoutine());
		}
	}
	/// <summary>
	/// The payloads are reset first with the same flag. ongoing then picks the ongoing or the
	/// regular top match section. Each branch deactivates the Random placeholder on the own
	/// profile, or the plain one otherwise, sets the grid bottom padding to 15 and rebuilds the
	/// rows.
	/// </summary>
	public void UnhideAllTopMatchItems(bool ongoing = false)
	{
		this.viewedProfile.ResetPayloadsRefresh(ongoing);
		if (ongoing)
		{
			if (this.viewedProfile.IsOwnProfile)
			{
				this.topMatchOngoingHiddenRandom.SetActive(false);
			}
			else
			{
				this.topMatchOngoingHidden.SetActive(false);
			}
			this.topMatchOngoingItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
			this.RebuildTopMatchRows(this.viewedProfile, this.titleTopMatchOngoing, this.topMatchOngoingItemsParent, ongoing, true);
		}
		else
		{
			if (this.viewedProfile.IsOwnProfile)
			{
				this.topMatchHiddenRandom.SetActive(false);
			}
			else
			{
				this.topMatchHidden.SetActive(false);
			}
			this.topMatchItemsParent.GetComponent<GridLayoutGroup>().padding.bottom = 15;
			this.RebuildTopMatchRows(this.viewedProfile, this.titleTopMatch, this.topMatchItemsParent, ongoing, true);
		}
	}
	private void SendFriendRequest()
	{
		// Sends only when a profile is cached and has at least one hobby.
		if (this.cachedProfileData != null && this.cachedProfileData.Hobbies.Length > 0)
		{
			CommonUserInterface.Instance.ShowConnectingAnimation(96);
			JSONObject jsonobject = null;
			// The own profile JSON is attached only when modified, and IsModified is cleared as
			// soon as it is built, before the request's result is known; otherwise null is sent.
			if (Account.Instance2.Profile != null && Account.Instance2.Profile.IsModified)
			{
				jsonobject = Account.Instance2.Profile.ToJson();
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, FriendsPopupSocialButtonClick()");
				Account.Instance2.Profile.IsModified = false;
			}
			JSONObject defaultOperationsJsonObject = GetDefaultOperationsJsonObject(0, true);
			defaultOperationsJsonObject.Add("frsendh", this.cachedProfileData.Hobbies);
			FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frSendGems.ToString(), "", false, false);
			// The pending commit is set and a basic sync queued before the request goes out with
			// the hobbies under "frsendh".
			Account.Instance2.IsPendingCommit = true;
			BackendOperationsManager.Instance2.QueueBasicSync();
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(false, jsonobject, defaultOperationsJsonObject, onBackendRequestShareHardSuccess, onBackendRequestShareHardException, false);
		}
	}
	/// <summary>
	/// Ends a try-out session: the index fields go back to -1 and cachedRankIndex goes back to -2.
	/// </summary>
	private void ResetPreviewState()
	{
		this.hasPreviewSession = false;
		this.currentThemeIndex = -1;
		this.lastLoadedPage = -1;
		this.isCutscenesLoaded = false;
		this.cachedRankIndex = -2;
	}
	private void FadeInStoriesPage()
	{
		this.FadeIn(this.contentStoriesPage);
	}
	private void RequestEmptyFriendsCheck()
	{
		this.OnNeedToCheckForEmptyFriendsPage();
	}
	/// <summary>
	/// Adds selectedCardId as a wished card and marks the account pending commit before refreshing
	/// the trading cards and moving the content.
	/// </summary>
	private void ApplyCutsceneChange()
	{
		int index = this.selectedCardId;
		Account.Instance2.AddWishedCard(index);
		Account.Instance2.IsPendingCommit = true;
		this.RefreshTradingCards();
		this.AnimateContentMoveY();
	}
}
