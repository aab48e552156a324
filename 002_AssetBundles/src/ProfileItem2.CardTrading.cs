/*
 * Handles one part of the profile screen: backend requests, trade, gift and craft popups, and
 * profile theme state. Every backend request follows the same steps. It shows a connecting spinner
 * and attaches the local profile JSON only when IsModified is set, clearing that flag. It then
 * builds the default operations object, adds a target id, logs analytics and sets
 * Account.IsPendingCommit before handing off to BackendOperationsManager. CompleteProfileRequest
 * later clears that flag. The gift flow stores its target in cachedProfileData, which
 * ConfirmSendPremiumGift reads, while theme reconciliation shares currentThemeId,
 * activeThemeRequestId and publicProfileTheme.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Profile page that manages buttons clicks and friends loading
/// </summary>
public partial class ProfileItem2 : MonoBehaviour
{
    /// <summary>
    /// Sends the premium gift to cachedProfileData, so PromptSendPremiumGift or
    /// SetGiftTargetToViewedProfile must set that field first; a null target or an empty Hobbies id
    /// sends nothing and shows no spinner.
    /// </summary>
    void ConfirmSendPremiumGift()
    {
        if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0)
        {
            CommonUserInterface.GetOrFindInstance().ShowConnectingAnimationShadowHint(162);
            SimpleJSON.JSONObject unverifiedData = null;

            // Pending local profile edits are sent with this request and the flag is cleared, so
            // the same changes are not attached again to the next request; otherwise
            // unverifiedData stays null.
            if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsModified))
            {
                unverifiedData = Account.Instance2.Profile.ToJson();
                GameUtils.LogDebugIfEnabledFlag("");
                Account.Instance2.Profile.IsModified = false;
            }

            // The target id goes under the "p" key of the default operations object built with
            // arguments 0 and false.
            SimpleJSON.JSONObject jsonRequestData = GetDefaultOperationsJsonObject(0, false);
            jsonRequestData.Add("p", cachedProfileData.Hobbies);
            FirebaseAnalyticsManager.GetManager().LogLayerEvent(true, TelemetryEventCode.ptsConv.ToString(), ClientEventCode.reqCback2.ToString(), "ssid", false, true);
            // Set before sending; it stays true until CompleteProfileRequest resets it.
            Account.Instance2.IsPendingCommit = true;
			BackendOperationsManager.Instance2.SendAssetBundleReport(true, unverifiedData, jsonRequestData, "passtitletype", " • ", false);
        }
	}
	
	// Tries to update the data related to a profile page from backend
    public void RequestCustomProfile(LobbyStoryData profile)
    {
        // A null profile or an empty Hobbies id makes this a no-op, so no spinner is left showing.
        if (profile != null && profile.Hobbies.Length > 0)
        {
            CommonUserInterface.Instance.ShowConnectingAnimation(96);
            SimpleJSON.JSONObject unverifiedData = null;

            if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsModified))
            {
                unverifiedData = Account.Instance2.Profile.ToJson();
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.IsModified = false, RequestCustomProfile()");
                Account.Instance2.Profile.IsModified = false;
            }

            // Unlike the gift request, the defaults here are built with true, and the id travels
            // under "cuspid".
            SimpleJSON.JSONObject jsonRequestData = GetDefaultOperationsJsonObject(0, true);
            jsonRequestData.Add("cuspid", profile.Hobbies);
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socFriend.ToString(), ClientEventCode.frView.ToString(), "", false, false);
            Account.Instance2.IsPendingCommit = true;
			// The outcome arrives through onBackendRequestCustomProfileSuccess or
			// onBackendRequestCustomProfileException, not through a return value.
			BackendOperationsManager.Instance2.RequestGetUserPublicProfile(true, unverifiedData, jsonRequestData, onBackendRequestCustomProfileSuccess, onBackendRequestCustomProfileException, false);
        }
    }

    /// <summary>
    /// Returns a CardOptionsReopenRoutine that starts in state 0, with owner set to this component;
    /// it only runs when passed to StartCoroutine.
    /// </summary>
    IEnumerator ProfileRoutine()
    {
        return CardOptionsReopenRoutine();
    }

    public void OnNeedToCheckForEmptyFriendsPage()
    {
        // The friends page counts as empty only when all five collections are empty: friend ids,
        // request ids, incoming, outgoing and chapter ids. One pending request keeps the page
        // open.
        if (viewedProfile.Favorites.Active.Count == 0 && viewedProfile.Favorites.Pending.Count == 0
			&& viewedProfile.Favorites.QueuedCount() == 0 && viewedProfile.Favorites.CompletedCount() == 0 
			&& viewedProfile.GetChapterIds().Count == 0)
        {
            activePageType = ProfilePageKind.MyProfile;

            // Content is rebuilt as MyProfile only while the friends page is visible, but the
            // fade-out runs either way.
            if (contentFriendsPage.gameObject.activeSelf)
            {
                UpdateContent(viewedProfile, ProfilePageKind.MyProfile);
            }

            FadeOut(contentFriendsPage.gameObject);
        }
    }

    void PromptSendPremiumGift()
    {
        // The gift target always comes from the card now shown in the carousel and overwrites any
        // earlier cachedProfileData, which ConfirmSendPremiumGift later reads.
        cachedProfileData = CardCarousel.Instance.GetCurrentCard().OwnerProfile;

        // The confirm popup appears when the cached profile has a Hobbies id or the card has an
        // owner id; otherwise the quit confirm popup is shown.
        if (cachedProfileData != null && cachedProfileData.Hobbies.Length > 0
			|| CardCarousel.Instance.GetCurrentCard().OwnerId.Length > 0)
        {
            string srcText = LocalizationManager2.Instance.GetLocalizedText("socialsendgiftprembody");

            if (cachedProfileData != null)
            {
                string playerName = "";

                // An empty nickname becomes the short localized name title wrapped in angle
                // brackets.
                if(cachedProfileData.Nickname.Length == 0)
                {
                    playerName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
                }
                else
                {
                    playerName = cachedProfileData.Nickname;
                }

                // "YYY" in the localized body is replaced by the italic player name.
                srcText = srcText.Replace("YYY", "<i>" + playerName + "</i>");
            }
            else if(CardCarousel.Instance.GetCurrentCard().OwnerName.Length > 0)
            {
                srcText = srcText.Replace("YYY", "<i>" + CardCarousel.Instance.GetCurrentCard().OwnerId + "</i>");
            }
            else
            {
                // With no cached profile and no owner name, the owner id is shown through
                // Account.MaskIdentifier.
                srcText = srcText.Replace("YYY", "<i>" + Account.Instance2.MaskIdentifier(CardCarousel.Instance.GetCurrentCard().OwnerId) + "</i>");
            }

            // "XXX" is replaced by the italic localized card title. Choosing "yes" leads to
            // OnContinueToSendPremGiftPositive.
            srcText = srcText.Replace("XXX", "<i>" + JsonRecordTable.Instance.LocalizedCardsTitle(CardCarousel.Instance.GetCurrentCard().CardId) + "</i>");
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), srcText
            , LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), OnContinueToSendPremGiftPositive, OnContinueToSendPremGiftNegative
            , UiScreenId.popupQuitConfirm, 0.25f, 28);
        }
        else
        {
            ShowQuitConfirmPopup();
        }
    }

    public void OnTradingCardClickFromMyProfile(int cardId)
	{
        // Stored so the handlers wired to the popup buttons below can act on this card.
        selectedCardId = cardId;
        string cardInfo = "";
        // Builds a centred, dimmed header from the localized note. "XXX" becomes the sequence
        // label (null turns into an empty string), "YYY" the character name and "ZZZ" the
        // anthology title picked by the card's PreviewIndex. Alignment and alpha are then restored
        // for the body.
        cardInfo = "<align=\"center\"><alpha=#88>" +
			LocalizationManager2.Instance.GetLocalizedText("socialcardvolinfonotev2").Replace("XXX", JsonRecordTable.Instance.FormatSequenceLabel(cardId)  ?? "").Replace("YYY", "<i>" + AssetLookup.LookupLocalizedText(cardId, "cardschar", LanguageManager.Instance.GetSelectedLanguage()) + "</i>")
			.Replace("ZZZ", "<i>" + AssetLookup.LookupLocalizedText("anthology" + CardCarousel.Instance.FindStatByIdBis(cardId).PreviewIndex.ToString(), "anthologiestitle", LanguageManager.Instance.GetSelectedLanguage()) + "</i>")
			+ "<alpha=#FF><align=\"left\">";             
		// This branch runs when the viewed profile has IsOwnProfile set but its Hobbies id differs
		// from the account profile's id.
		if (viewedProfile.IsOwnProfile && !viewedProfile.Hobbies.Equals(Account.Instance2.Profile.Hobbies))
		{
            string shortDescription = JsonRecordTable.Instance.LocalizedCardsTitle(cardId);
            string playerName = "";
            if (viewedProfile.Nickname.Length == 0)
            {
                playerName = "<" + LocalizationManager2.Instance.GetLocalizedText("profilenametitleshort") + ">";
            }
            else
            {
                playerName = viewedProfile.Nickname;
            }
            
            // Two checks pick one of four popups. Tradability for the viewed profile picks the
            // body, either "ontradingcardclickbodymatch" or "ontradingcardclickbody". Friend
            // status picks the button: friends get option2, which leads to
            // SetGiftTargetToViewedProfile, and others get option0, which leads to
            // OnFriendRequestClick.
            if (Account.Instance2.GetTradableIds(viewedProfile).Contains(cardId))
            {
                if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(viewedProfile))
                {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(shortDescription
                        , cardInfo + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("ontradingcardclickbodymatch").Replace("XXX", "<i>" + playerName + "</i>")
                        , LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption2"), SetGiftTargetToViewedProfile, NoOpHandler
                        , UiScreenId.popupEnergyHint, 0f, 28);
					
                }
                else
                {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(shortDescription
                        , cardInfo + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("ontradingcardclickbodymatch").Replace("XXX", "<i>" + playerName + "</i>")
                        , LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption0"), OnFriendRequestClick, NoOpHandler
                        , UiScreenId.popupEnergyHint, 0f, 28);
                }
            }
            else
            {
                if (Account.Instance2.Profile.Favorites.ContainsActiveEntry(viewedProfile))
                {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(shortDescription
                        , cardInfo + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("ontradingcardclickbody").Replace("XXX", "<i>" + playerName + "</i>")
                        , LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption2"), SetGiftTargetToViewedProfile, NoOpHandler
                        , UiScreenId.popupEnergyHint, 0f, 28);

                }
                else
                {
					CommonUserInterface.Instance.ShowGenericPopupTwoOverride(shortDescription
                        , cardInfo + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("ontradingcardclickbody").Replace("XXX", "<i>" + playerName + "</i>")
                        , LocalizationManager2.Instance.GetLocalizedText("tradewishcardoption0"), OnFriendRequestClick, NoOpHandler
                        , UiScreenId.popupEnergyHint, 0f, 28);
                }
            }
        }
        else
        {
            string shortDescription = JsonRecordTable.Instance.LocalizedCardsTitle(cardId);
            // Without IsOwnProfile, the popup offers removal from tradables through
            // ShowUntradeConfirmPopup; with it, only an OK button is shown.
            if (!viewedProfile.IsOwnProfile)
            {
				CommonUserInterface.Instance.ShowGenericPopupTwoOverride(shortDescription
                    , cardInfo + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("ontradingcardclickbodyplayer"), LocalizationManager2.Instance.GetLocalizedText("socialremovetradeable")
                    , ShowUntradeConfirmPopup, OnGenericDoNothing, UiScreenId.popupEnergyHint, 0f, 28);
            }
            else
            {
				CommonUserInterface.Instance.ShowGenericPopup(shortDescription
                    , cardInfo + "\n\n" + LocalizationManager2.Instance.GetLocalizedText("ontradingcardclickbodyplayer"), LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0f, 28);
	
			}
        }
	}

    /// <summary>
    /// Counts failures and retries the download at once until the count reaches AppConfig.PageSize.
    /// For example, with a value of 3 the first two failures retry silently and the third hides the
    /// spinner, logs the failure and shows the retry popup.
    /// </summary>
    void HandleDownloadFailure()
	{
		downloadRetryCount++;
		if(downloadRetryCount >= AppConfig.PageSize)
		{
			CommonUserInterface.Instance.HideConnectingAnimation();
            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.cdnActiv.ToString(), ClientEventCode.dldFail.ToString(), AnalyticsEventId.cdnPrfToCut.ToString(), false, false);
            // Reset before the popup, so a retry from its button starts a fresh count.
            downloadRetryCount = 0;   
			CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.Instance.GetLocalizedText("errortitle"), LocalizationManager2.Instance.GetLocalizedText("cdnerror"), LocalizationManager2.Instance.GetLocalizedText("retry")
				, DownloadAssetBundleFolder, UiScreenId.popupCdnDownloadFailed, 0f, 28);
		}
		else
		{
			DownloadAssetBundleFolder();
		}
	}
	
	/// <summary>
	/// Compares the viewed profile's slot for the account theme with the index applied on the
	/// screen. It then reapplies, clears or requests the public profile theme. Any exception is
	/// logged and not rethrown.
	/// </summary>
	void RefreshProfileTheme(LobbyStoryData profile)
	{
		try
		{
			int serverThemeAppliedIndex = GetAppliedPublicProfileThemeIndex();
		
			// When GameBalance reports IsBlankFoldedZero, an applied theme (index 0 or above) is
			// cleared and nothing new is requested.
			if ((GameBalance.GetInstance() != null) && GameBalance.Instance.IsBlankFoldedZero())
			{
				if(serverThemeAppliedIndex >= 0)
				{
					ClearPublicProfileTheme();
				}
			}
			else
			{
				// Other players' theme downloads are cancelled before this profile's theme is
				// handled.
				CancelOtherPlayersThemeDownload();
				int userThemeIndex = profile.GetSlotCount(Account.Instance2.Theme);
				// For the same index the slot is only reselected, and even that is skipped while
				// hasPreviewSession is set.
				if(userThemeIndex == serverThemeAppliedIndex)
				{
					if (!hasPreviewSession)
					{
                        HandleSlotSelected(serverThemeAppliedIndex);
					}
				}
				else
				{
					// Returns early when the index (1 or above) equals currentThemeId, which
					// ReconcilePublicProfileThemeOnEnable treats as the outstanding theme request.
					if((userThemeIndex >= 1) && userThemeIndex == currentThemeId)
					{
						return;
					}

					string s = userThemeIndex.ToString() + serverThemeAppliedIndex.ToString() + "lightmodeintrobody";
                    GameUtils.LogDebugIfEnabledFlag(s);


                    // When both indices are 1 or above and the wanted theme is not loaded, the
                    // applied theme is cleared before the new request.
                    if ((serverThemeAppliedIndex >= 1) && (userThemeIndex >= 1) && (null == AssetLookup.FindPublicProfileTheme(userThemeIndex)))
                    {
                        ClearPublicProfileTheme();
                    }

                    // Stops without requesting when the theme is missing locally and
                    // PublicProfileThemeGaveUp reports that it was given up on.
                    if ((userThemeIndex >= 1) && (null == AssetLookup.FindPublicProfileTheme(userThemeIndex)))
                    {
                        // Theme data has not been preloaded
                        if(PublicProfileThemeGaveUp(userThemeIndex))
                        {
                            GameUtils.LogDebugIfEnabled("?" + userThemeIndex.ToString() + "OnDialogReadInputEndEdit");
                            return;
                        }
                    }

                    // Any index that passes the checks above reaches this request, including
                    // values below 1.
                    RequestPublicProfileTheme(userThemeIndex);
               }
           }
		}
		catch(System.Exception e)
		{
			// Exceptions are swallowed after logging, so a theme failure never reaches the caller.
			GameUtils.LogException3(e);
		}
	}

    public void CompleteProfileRequest()
    {
        // Closes the request cycle opened by the request methods before the friend cards are
        // rebuilt.
        Account.Instance2.IsPendingCommit = false;
        PopulateFriendCards();
    }

    /// <summary>
    /// Event triggered when user clicks back on the card options popup
    /// </summary>
    public void OnPopupCardOptionsBackClick()
    {
        // The note is cleared before the popup animates and the options or download are shown
        // again.
        cardOptionsNote = "";
        LobbyUserInterface.Instance.GetPopupCardOptions().FlipVerticalAnimatedPopupManagerAnimationsScale();
        ShowCardOptionsOrDownload();
    }

    void TryCraftCard()
    {
        // The card id is read from currentPageIndex, where -1 means no card is selected.
        int selectedCardId = currentPageIndex;

        // isCraftInProgress blocks repeated taps until a running craft request finishes.
        if ((selectedCardId < 0) || isCraftInProgress)
        {
            // Already in progress or something wrong happened
            return;
        }

        if (false == IsSocialDataReady())
        {
            return;
        }

        if (Account.Instance2.IsStoryBlocked(selectedCardId))
        {
            ShowCardOwnedPopup();
            return;
        }

        // Cards with exchange tokens are treated as locked. If craftMode 1 disagrees with that,
        // the card goes to the wished card handler instead. For example, craftMode 1 with 0
        // tokens, or another mode with 2 tokens, both reset currentPageIndex.
        bool checkIsLocked = (GetExchangeTokenAmount(selectedCardId) > 0);
        if ((1 == craftMode) != checkIsLocked)
        {
            currentPageIndex = -1;
            OnWishedCardClickFromMyProfile(selectedCardId);
            return;
        }

        // Without tokens, checks run in order and the first match ends the method. They are:
        // session ready gives the blueprint popup, a cost of 0 or less returns silently, then
        // locked, cooling (count above 0), and BestScore amount below the cost.
        if (GetExchangeTokenAmount(selectedCardId) <= 0)
        {
            if (Localization.IsSessionReady())
            {
                currentPageIndex = -1;
                ShowCraftNeedsBlueprintPopup(selectedCardId);
                return;
            }
            else if (GetExchangeGiftPoints(selectedCardId) <= 0)
            {
                return;
            }
            else if (IsCardLocked(selectedCardId))
            {
                ShowCraftLockedPopup(selectedCardId);
                return;
            }
            else if (GetClampedCardCount(selectedCardId) > 0)
            {
                ShowCraftCoolingPopup(selectedCardId);
                return;
            }
            else if (Account.Instance2.BestScore.Value() < GetExchangeGiftPoints(selectedCardId))
            {
                ShowNoMoreDiamondsPopup();
                return;
            }
        }
        // Set before the coroutine starts so the guard above rejects new taps. The result fields
        // are reset to -1, -1 and 0 before the request.
        isCraftInProgress = true;
        craftCardResult = -1;
        craftCardResultId = -1;
        craftCardResultMode = 0;

        CommonUserInterface.Instance.ShowConnectingAnimation(96);
        GameUtils.LogDebugIfEnabledFlag("ProfileItem2: craft request for card " + selectedCardId.ToString() + " (mode " + craftMode.ToString() + ")");
        StartCoroutine(CardActionRoutine(selectedCardId, craftMode));
    }

    /// <summary>
    /// Hides the spinner and falls back to PreviousStory when no profile is loaded. It then shows
    /// one of two popups depending on autoSignInSource and finally marks the data modified.
    /// </summary>
    public void OnProfileDataLoaded()
    {
        CommonUserInterface.Instance.HideConnectingAnimation();
        if (Account.Instance2.Profile == null && Account.Instance2.PreviousStory != null)
        {
            Account.Instance2.Profile = Account.Instance2.PreviousStory;
            GameUtils.LogDebugMessageIfEnabled("XXX");
        }

        if (autoSignInSource)
        {
            CommonUserInterface.Instance.ShowOneButtonPositivePopupWithoutBlock(LocalizationManager2.CreateLoggedInstance().GetLocalizedText("AccountSignInManager.StartSignInLogic() - AccountSignInMethod.token sign in method not supported for auto source, falling back to device id."), LocalizationManager2.CreateLoggedInstance().GetLocalizedTextFromCatalog(""), LocalizationManager2.CreateLoggedInstance().GetFormattedText("OnBackendPremiumChoiceSuccess")
                , OnShuffleClick, UiScreenId.popupUnlockShuffleFavorites, 1872.0f, -76);
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupOneOverride(LocalizationManager2.GetInstance().GetFormattedText("clearfavbody"), LocalizationManager2.CreateLoggedInstance().GetLocalizedText(""), LocalizationManager2.GetInstance().GetPlainFormattedText("collect")
                , ShowRandomProfile, UiScreenId.popupInfoClearFavorites, 1625.0f, 110);
        }
        MarkAsModified();
    }

    void SetGiftTargetToViewedProfile()
    {
        // The viewed profile becomes the gift target before the message input opens, so a later
        // ConfirmSendPremiumGift sends to it.
        cachedProfileData = viewedProfile;

        OpenProfileMessageInput2();
    }
	
	/// <summary>
	/// Follows the shared request steps. The defaults are built with 1 and true, the friend uid is
	/// added, and two analytics events are logged before sending.
	/// </summary>
	public void UpdateSocialSetting(string friendUid)
	{
		CommonUserInterface.GetOrFindInstance().ShowConnectingAnimation(208);
		SimpleJSON.JSONObject unverifiedData = null;
		if ((Account.Instance2.Profile != null) && (Account.Instance2.Profile.IsModified))
		{
			unverifiedData = Account.Instance2.Profile.ToJson();
			GameUtils.LogDebugIfActive("");
			Account.Instance2.Profile.IsModified = false;
		}

		SimpleJSON.JSONObject doRequestData = GetDefaultOperationsJsonObject(1, true);
		doRequestData.Add("OnFriendsPopupRemovFromFavClick", friendUid);
        FirebaseAnalyticsManager.ResolveInstance().LogPromoEvent(false, TelemetryEventCode.socFeatrs.ToString(), ClientEventCode.frRequestNick.ToString(), "UpdateSocialOnOffState", true, false);
        FirebaseAnalyticsManager.ResolveInstance().LogEvent(false, TelemetryEventCode.socFrReq.ToString(), ClientEventCode.frRequestPID.ToString(), "abpd3", false, true);
        Account.Instance2.IsPendingCommit = true;
		BackendOperationsManager.Instance2.SendAssetBundleReport(true, unverifiedData, doRequestData, "+", "StoryNotificationsManager.PostponeNotification(): ", true);
	}

	// Marks the viewed profile as reported
	public void OnReportProfilePositive()
	{
		// The report button is swapped for the reported icon in every case. The country code,
		// popup and analytics run only with IsOwnProfile and a non-empty Headline.
		avatarHeader.reportButton.SetActive(false);
		avatarHeader.reportedIcon.SetActive(true);
		if(viewedProfile.IsOwnProfile && viewedProfile.Headline.Length > 0)
		{
			Account.Instance2.CountryCode = viewedProfile.Headline;
            CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("importanttitle"), LocalizationManager2.Instance.GetLocalizedText("myprreportdonebody")
				, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint, 0.25f, 28);

            FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socReport.ToString(), LanguageManager.Instance.GetSelectedLanguage().ToString(), false, false);
		}
	}
	
	/// <summary>
	/// A bound of 0 or less from GetExcvf or GetExcvt disables the check. Otherwise the card's
	/// volume plus one must fall inclusively between them, so volume 2 becomes 3 and passes with
	/// bounds 1 to 5.
	/// </summary>
	bool IsCardWithinCraftRange(int cardId)
	{
		int lowestHighestPlayableChapter = GameBalance.Instance.GetExcvf();
		int highestHighestPlayableChapter = GameBalance.Instance.GetExcvt();
		
		if ((lowestHighestPlayableChapter <= 0) || (highestHighestPlayableChapter <= 0))
		{
			return true;
		}

		int chapterId = JsonRecordTable.Instance.ReadVolume(cardId) + 1;
		return (chapterId >= lowestHighestPlayableChapter) && (chapterId <= highestHighestPlayableChapter);
	}
    
    // Reconciles the public profile theme state after the window was disabled
    void ReconcilePublicProfileThemeOnEnable()
    {
        // A currentThemeId of 0 or more means a theme request was outstanding. A theme that
        // arrived is applied only if activeThemeRequestId still matches it. A missing theme is
        // dropped only once AssetsManager is idle; while it is busy, the request stays pending.
        if (currentThemeId >= 0)
        {
            if (AssetLookup.HasPublicProfileTheme(currentThemeId))
            {
                int readyThemeIndex = currentThemeId;
                currentThemeId = -1;
                if (activeThemeRequestId == readyThemeIndex)
                {
                    GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ReconcilePublicProfileThemeOnEnable(): theme " + readyThemeIndex.ToString() + " arrived while the window was closed, applying it now");
                    ApplyPublicProfileTheme(AssetLookup.FindPublicProfileTheme(readyThemeIndex));
                }
                else
                {
                    GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ReconcilePublicProfileThemeOnEnable(): theme " + readyThemeIndex.ToString() + " arrived while the window was closed with no choice behind it, left to the reader");
                }
            }
            else if (false == AssetsManager.Instance2.IsBusy())
            {
                GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ReconcilePublicProfileThemeOnEnable(): the request for theme " + currentThemeId.ToString() + " was lost while the window was closed, dropped");
                currentThemeId = -1;
                ResetPageState();
            }
        }

        // If the applied theme was released from AssetLookup, it is cleared and requested again.
        // Its index is copied first so the request does not rely on publicProfileTheme after the
        // clear.
        if (null != publicProfileTheme)
        {
            if (null == AssetLookup.FindPublicProfileTheme(publicProfileTheme.index))
            {
                int assetThemeIndex = publicProfileTheme.index;
                GameUtils.LogDebugIfEnabledFlag("ProfileItem2.ReconcilePublicProfileThemeOnEnable(): theme " + assetThemeIndex.ToString() + " was released by the lobby while the window was closed, requesting it again");

                // Request the reload now
                ClearPublicProfileTheme();
                RequestPublicProfileTheme(assetThemeIndex);
            }
        }
    }

    private IEnumerator ThemeRoutine()
	{
		// Shows the waiting friend letters one at a time; it runs only through StartCoroutine.
		return FriendsLetterRoutine();
    }
	
	string FormatCardNameItalic(int cardId)
	{
        string colouredCharacterCardName = JsonRecordTable.Instance.LocalizedCardsTitle(cardId);
        return "<i>" + colouredCharacterCardName + "</i>";
	}

    /// <summary>
    /// HasNoParts and a profile with IsOff each block the add with an explanatory popup; only when
    /// neither applies does the flow continue to OnAddFriendByUID.
    /// </summary>
    public void OnAddFirstFriend()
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

        OnAddFriendByUID();
    }

    private IEnumerator FriendRoutine()
    {
        // Returns a FriendRoutineState in state 0 with owner set, for use with StartCoroutine.
        return FriendRoutineState();
    }

    private void ApplyProfileData(LobbyStoryData profile)
    {
        avatarHeader.SetAvatarIcon(profile);
        RefreshFavoriteCutscenes2(profile);
        RefreshFavoriteChars(profile);
        PopulateFavoriteStories(profile);
        PopulateWishedCards(profile);
        // The account's favorites are compared with the loaded profile after the lists are filled,
        // and theme colours are refreshed last.
        Account.Instance2.Profile.Favorites.ApplyToAll(profile);

        RefreshThemeColors();
    }

    private void ClearPendingProfile()
    {
        // Remove the spinning connection icon popup
        CommonUserInterface.Instance.HideConnectingAnimation();
        // Dropping cardsData and the achievements flag makes the next profile load start from
        // empty state.
        cardsData = null;
        isAchievementsLoaded = false;
    }

    /// <summary>
    /// Configure popup to delete wishlist cards or setting favorites cards
    /// </summary>
    /// <param name="gameObject">Wish list or favorite list</param>
    public void ConfirmClearFavorites(GameObject gameObject)
    {
        // The context keeps this component and the chosen list for the "yes" callback. A list
        // whose name matches the wished cards page goes to OnRemoveGameObjectRequested; any other
        // list goes to OnRemoveGameObjectConfirmed.
        ClearFavoritesContext context = new ClearFavoritesContext();
        context.owner = this;
        context.gameObject = gameObject;

        if (context.gameObject.name == contentWishedCardsPage.name)
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("clearwishedchardsbody")
            , LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), context.OnRemoveGameObjectRequested, NoOpPlaceholder, UiScreenId.popupQuitConfirm, 0f, 28);
        }
        else
        {
            CommonUserInterface.Instance.ShowGenericPopupWithTwoButtons(LocalizationManager2.Instance.GetLocalizedText("areyousure"), LocalizationManager2.Instance.GetLocalizedText("clearfavbody")
            , LocalizationManager2.Instance.GetLocalizedText("yes"), LocalizationManager2.Instance.GetLocalizedText("no"), context.OnRemoveGameObjectConfirmed, NoOpPlaceholder, UiScreenId.popupQuitConfirm, 0f, 28);
        }
    }
}
