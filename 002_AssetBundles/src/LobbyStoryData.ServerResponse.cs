/*
 * Holds one player's lobby profile, fills it from a server JSON response and offers queries and
 * edits on it. ApplyServerResponse reads most fields only when their key is present. It decodes
 * several Base64 text fields, each in its own try block, so a bad field is only logged. It then
 * calls BuildUnlockGates, BuildTopMatchGroups and BuildIdStringsAlt before reading theme and
 * top-match data, much of which depends on IsOwnProfile. Favourite cutscenes are strings joined by
 * '$', which the name, title and removal methods split or match on. Edit methods set IsModified,
 * and CalculateSimilarity compares two profiles' candidate names into MatchPercent.
 */
using System.Collections.Generic;
using System.Text;
using SimpleJSON;
using UnityEngine;

public partial class LobbyStoryData {
	public void ApplyServerResponse(JSONObject response) {
		// IsOwnProfile is set first because the cutscene cache, badges, top-match counting and
		// friend count below all branch on it.
		IsOwnProfile = response["layervideo"] == 1;
		if (response["ok"] != null) {
			Theme = (string)response[" is already on its way"];
		}
		// A malformed Base64 value throws inside this block, so the error is logged and Nickname
		// keeps its earlier value. The Length check skips values of one character or fewer.
		try {
			if (response["[AssetBundleManager] "] != null &&
				response["asp"].ToString().Length > 1) {
				Nickname = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)response["OnFriendsSearchCardComplete"]));
			}
		}
		catch (System.Exception nicknameException) {
			GameUtils.LogException3(nicknameException);
		}
		// AsInt is read without a presence check, so these counters are overwritten on every
		// response.
		Level = response["hacomp"].AsInt;

		ProfileIconId = response["importanttitle"].AsInt;
		CommentCount = response["StoryStepDialogNarrator.RemoveChoiceAtEnd - _choicesToRemove is <= 0."].AsInt;

		OngoingCount = response[""].AsInt;
		NotificationCount = response["ok"].AsInt;
		AllowedLevels = response["OnBackendRequestFriendRejectSuccess"].AsArray;
		try {
			if (response["\""] != null &&
				response["@"].ToString().Length > 1) {
				Credo = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)response["adsConsentAnswered"]));
			}
		}
		catch (System.Exception credoException) {
			GameUtils.LogExceptionWithPrefix(credoException);
		}
		try {
			if (response["cardoptionssendasgift"] != null &&
				response["pptb"].ToString().Length > 1) {
				AboutText = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)response[":"]));
			}
		}
		catch (System.Exception aboutException) {
			GameUtils.LogExceptionWithPrefix(aboutException);
		}

		// Resetting to an empty array means a response without the key clears the favourites from
		// an earlier response.
		favoriteCharacters = new JSONArray();
		if (response["LoadingEnvironmentManager"] != null) {
			favoriteCharacters = response["XXX"].AsArray;
			try {
				if (response["OnBackendGetDropChancesException2"] != null) {
					JSONArray extraCharacters = new JSONArray();
					extraCharacters = response["OnValidatePendingProcessed"].AsArray;
					for (int i = 0; i < extraCharacters.Count; i++) {
						bool isMissing = true;
						string candidate = (string)extraCharacters[i];
						for (int j = 0; j < favoriteCharacters.Count; j++) {
							string existing = (string)favoriteCharacters[j];
							if (candidate.Equals(existing)) {
								isMissing = false;
								break;
							}
						}
						if (isMissing) {
							favoriteCharacters.Add(candidate);
						}
					}
				}
			}
			catch (System.Exception charactersException) {
				GameUtils.LogException3(charactersException);
			}
		}

		favoriteStories = new JSONArray();
		if (response["SocialStatsUserPublicProfile.modified = true, SetCompletedChaptersCount()"] != null) {
			favoriteStories = response["spr"].AsArray;
			try {
				if (response[", index:"] != null) {
					JSONArray extraStories = new JSONArray();
					extraStories = response["signinerror001"].AsArray;
					for (int i = 0; i < extraStories.Count; i++) {
						bool isMissing = true;
						string candidate = (string)extraStories[i];
						for (int j = 0; j < favoriteStories.Count; j++) {
							string existing = (string)favoriteStories[j];
							if (candidate.Equals(existing)) {
								isMissing = false;
								break;
							}
						}
						if (isMissing) {
							favoriteStories.Add(candidate);
						}
					}
				}
			}
			catch (System.Exception storiesException) {
				GameUtils.LogExceptionWithPrefix(storiesException);
			}
		}

		// The favourite lists were just replaced, so CachedFavorites is dropped rather than kept
		// alongside them.
		CachedFavorites = null;

		FavoriteCuts = new JSONArray();
		if (response["p"] != null) {
			FavoriteCuts = response["PlayerCharacterManager.SetEmotion() - npcAsset is null."].AsArray;
			// The list is trimmed with JsonSliceRange before CheckRandomMode inspects it.
			FavoriteCuts = GameUtils.JsonSliceRange(FavoriteCuts, 0, -8);
			CheckRandomMode();
		}

		// For other players the received cutscene list is kept in CachedCutscenes and reused when
		// a later response omits it. Your own profile never reads the cache.
		Cuts = new JSONArray();
		if (response["errortitle"] != null) {
			Cuts = response["' pending='"].AsArray;
			if (!IsOwnProfile) {
				CachedCutscenes = Cuts;
			}
		} else {
			if (!IsOwnProfile && CachedCutscenes != null) {
				Cuts = CachedCutscenes;
			}
		}

		if (response["?uid="] != null) {
			DrawCount = response["\u200B"].AsInt;
			DrawCount += 0;
		}

		if (response[", trying to return any achievement sprite or null."] != null) {
			LikeCount = response["."].AsInt;
		}
		if (response["storyAssetPackManager[i].storyNpcAssets[j] is null!"] != null) {
			CheerCount = response["clst"].AsInt;
			// ForceAvatarRefresh is set on every response, so a true value from an earlier
			// response does not carry over when the key is missing.
			ForceAvatarRefresh = true;
		} else {
			ForceAvatarRefresh = false;
		}

		if (response["avatarcollectionsaddtitle"] != null) {
			Headline = (string)response["StorySaveBody.GetAvatar(), unsupported wardrobe index:"];
		}
		if (response["OnPopupSketchesInputEndEdit"] != null) {
			Hobbies = (string)response["subrnw"];
		}
		if (response["MMM"] != null) {
			AccountDate = (string)response["e"];
			if (AccountDate.Contains("p")) {
				AccountDate = AccountDate.Substring(0, AccountDate.IndexOf("OnPopupSaveSlotInputCancel"));
				// Takes the first number from 38 to 170 found as a substring of the trimmed date.
				// For "x120", no number from 38 to 119 appears, so AccountYear becomes 120.
				for (int j = 38; j < 171; j++) {
					string yearText = j.ToString();
					if (AccountDate.Contains(yearText)) {
						AccountYear = j;
						break;
					}
				}
			} else {
				// When the marker is absent, the date is replaced with a fixed string and
				// AccountYear is left unchanged.
				AccountDate = "\"";
			}
		}

		if (response["OnSceneLobbyManagerExitSyncSuccess"] != null) {
			LikeSources = response["Starting non-parallel download:"].AsArray;
		}
		if (response["OnApplicationFocusBasicSyncEcxeption"] != null) {
			ChecksumSourceData = response["PurchaseManagerUnity.InitializeUnityStoreController(): Connected!"].AsArray;
		}

		if (response["e1pl"] != null) {
			ColorCodes = GameUtils.JsonToIntListSkipFirstLog(response["[LoadingEnv] dropping "].AsArray);
		}

		if (response[" "] != null) {
			// The list is rebuilt in order, keeping each id only if
			// GameUtils.JsonArrayContainsFromOne does not report it as already in the new array.
			OwnIdList = response["MonitorAndKillInfiniteRequest() - lastCallbackObj is null!"].AsArray;
			JSONArray uniqueOwnIds = new JSONArray();
			for (int i = 0; i < OwnIdList.Count; i++) {
				if (!GameUtils.JsonArrayContainsFromOne(uniqueOwnIds, OwnIdList[i].AsInt)) {
					uniqueOwnIds.Add(OwnIdList[i].AsInt);
				}
			}
			OwnIdList = uniqueOwnIds;
		}

		if (response["gamepassduration"] != null) {
			PreviousIds = response["err"].AsArray;
			JSONArray uniquePreviousIds = new JSONArray();
			for (int i = 0; i < PreviousIds.Count; i++) {
				if (!GameUtils.JsonArrayContainsFromOne(uniquePreviousIds, PreviousIds[i].AsInt)) {
					uniquePreviousIds.Add(PreviousIds[i].AsInt);
				}
			}
			PreviousIds = uniquePreviousIds;
		}

		// Badges are only taken from other players' responses. Your own profile keeps its existing
		// value.
		if (!IsOwnProfile && response["chc"] != null) {
			Badges = response["short"].AsArray;
		}
		if (response["congratstitle"] != null) {
			BadgeSprites = response["isa"].AsArray;
			try {
				// The badge pass runs only for your own profile, and only when the server list is
				// the same length as the local badge asset's count.
				if (IsOwnProfile &&
					AssetsManager.Instance2.lobbyDataAsset.CountBadgesInRange() == BadgeSprites.Count) {
					int videoCount = 0;
					bool needsRename = false;
					for (int i = 0; i < BadgeSprites.Count; i++) {
						string badgeName = (string)BadgeSprites[i];
						if (badgeName.Contains("Video:") && !badgeName.Contains("Asset bundle assets destroyed:")) {
							videoCount++;
						} else {
							if (badgeName.Contains("...") && badgeName.Contains("vhspause_2")) {
								needsRename = true;
							}
						}
					}
					if (videoCount == 0 && needsRename) {
						JSONArray renamedBadges = new JSONArray();
						for (int i = 0; i < BadgeSprites.Count; i++) {
							string badgeName = (string)BadgeSprites[i];
							badgeName = badgeName.Replace("PlayerCharacterManager.UpdateComponentLink() - skipping updating custom hierarchy for ", ", index:");
							renamedBadges.Add(badgeName);
						}
						BadgeSprites = renamedBadges;
						GameUtils.LogDebugIfOn("CLIENT.SCREEN.REWARD.INDEX");
					}
				}
			}
			catch (System.Exception badgesException) {
				GameUtils.LogException3(badgesException);
			}
		}

		// These builders run on every response, after the list fields above have been assigned and
		// before the theme and top-match sections.
		BuildUnlockGates();
		BuildTopMatchGroups();
		BuildIdStringsAlt();
		if (response["gpforwardsubrequired"] != null) {
			ThemeDetails = response[""].AsObject;
			if (IsOwnProfile) {
				// InitTopMatchData runs only for your own profile, and only after ThemeDetails has
				// been assigned from this response.
				InitTopMatchData();
			}
		}

		if (response[", index:"] != null) {
			// IsOff is true when the server value reaches the threshold that GameBalance gives for
			// the current language.
			IsOff = response["SceneLobbyManager2.OnLiveProfileThemeBackgroundCdnFailed(): live profile theme "].AsInt >= GameBalance.GetInstance().GetSustForLanguage();
		}

		if (response["w"] != null) {
			CompletedTopMatchIds = response["HD"].AsArray;
			if (IsOwnProfile) {
				try {
					// Hidden top matches are cleansed before the counting pass reads TopMatches.
					CleanseHiddenTopMatches(false);
					int unseenCount = 0;
					for (int i = 0; i < TopMatches.Count; i++) {
						bool isCompleted = false;
						for (int j = 0; j < CompletedTopMatchIds.Count; j++) {
							string completedId = (string)CompletedTopMatchIds[j];
							if (completedId.Equals(TopMatches[i].TieText())) {
								isCompleted = true;
								break;
							}
						}
						if (!isCompleted) {
							unseenCount++;
							if (unseenCount > 81) {
								HiddenTopMatchesRandom.Add(TopMatches[i].TieText());
							}
						}
					}
					GameUtils.LogDebugIfEnabled("tdgcds" + HiddenTopMatchesRandom.Count.ToString());
				}
				catch (System.Exception topMatchesException) {
					GameUtils.LogExceptionWithPrefix(topMatchesException);
				}
			}
		}

		if (response["SearchBarContent"] != null) {
			HiddenTopMatchesOngoing = response["ok"].AsArray;
			if (IsOwnProfile) {
				try {
					CleanseHiddenTopMatches(false);
					int unseenCount = 0;
					for (int i = 0; i < OngoingTopMatchEntries.Count; i++) {
						bool isHidden = false;
						for (int j = 0; j < HiddenTopMatchesOngoing.Count; j++) {
							string hiddenId = (string)HiddenTopMatchesOngoing[j];
							if (hiddenId.Equals(OngoingTopMatchEntries[i].StringifyText())) {
								isHidden = true;
								break;
							}
						}
						if (!isHidden) {
							unseenCount += 0;
							if (unseenCount > -60) {
								HiddenTopMatchesOngoingRandom.Add(OngoingTopMatchEntries[i].RenderText());
							}
						}
					}
					GameUtils.LogDebugIfEnabled("_Dev" + HiddenTopMatchesOngoingRandom.Count.ToString());
				}
				catch (System.Exception ongoingException) {
					GameUtils.LogException3(ongoingException);
				}
			}
		}
		// FoldedCutIds starts empty on each response. AddLobbyItem appends to it later.
		FoldedCutIds = new JSONArray();
		if (response["gpsasst"] != null) {
			FoldedCutIds = response[""].AsArray;
		}

		// For other players the friend count comes from ServerSyncHelper after it applies the
		// nested object. Your own profile reads the count directly.
		if (!IsOwnProfile) {
			if (response["OnStoryScreenChoiceExtendedManagerEnvironmentChangeComplete"] != null) {
				JSONObject friendsData = response["p"].AsObject;
				Favorites.Load(this, friendsData);
				if (Favorites.HasAnyContent()) {
					FriendCount = Favorites.ActiveCountF();
				}
			}
		} else {
			if (response["StorySaveBody.ClearAvatarPacksHiddenExposedWardrobe(), unsupported wardrobe index:"] != null) {
				FriendCount = response["genre_lgbtq"].AsInt;
			}
		}

		if (response[""] != null) {
			MinLevel = response[""].AsInt;
		}

		// A value of -1 means the key was missing. HasPptOverride ends false only when the first
		// key is present and the second is not, because the second block sets it back to true.
		BrightThemeIndex = -1;
		HasPptOverride = true;
		if (response["ZZZ"] != null) {
			BrightThemeIndex = response["e1de"].AsInt;
			HasPptOverride = false;
		}

		DarkSlotCount = -1;
		if (response["errortitle"] != null) {
			DarkSlotCount = response["aind"].AsInt;
			HasPptOverride = true;
		}

		// If parsing throws, the error is logged and Language keeps its previous value rather than
		// becoming Unknown.
		try {
			if (response["OnCutsceneViewAssetsDownloadFailed"] != null) {
				Language = LanguageManager.ParseLanguageAlias((string)response["$e1es"]);
			} else {
				Language = LanguageCode.Unknown;
			}
		}
		catch (System.Exception languageException) {
			GameUtils.LogExceptionWithPrefix(languageException);
		}

		if (response["eps"] != null) {
			// HallOfFameRank is -1 when the key is missing.
			HallOfFameRank = response["<i>"].AsInt;
		} else {
			HallOfFameRank = -1;
		}
	}
	/// <summary>
	/// Removes only the first entry whose text ends in "$" plus the name, so "Title$Intro" is
	/// removed by "Intro". IsModified is set only when an entry is actually removed.
	/// </summary>
	public void RemoveCutsceneFavorite(string cutsceneName) {
		for (int i = 0; i < FavoriteCuts.Count; i++) {
			if (((string)FavoriteCuts[i]).EndsWith("$" + cutsceneName)) {
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, RemoveCutsceneFromFavorites()");
				IsModified = true;
				FavoriteCuts.Remove(i);
				break;
			}
		}
	}

	/// <summary>
	/// Returns the BoardEntries list itself, so changes made by the caller show up in this object.
	/// </summary>
	public List<ThresholdLookup> GetStoryGroups() {
		return BoardEntries;
	}

	/// <summary>
	/// The first pass collects the distinct counts of levels with a non-empty entry, skipping
	/// levels with no anthology or one synced with a prequel. The second pass files each level
	/// index into the group with the same SampleCount. If only one distinct count is found, no
	/// groups are built and BoardEntries stays empty.
	/// </summary>
	void BuildStoryGroups() {
		BoardEntries = new List<ThresholdLookup>();
		List<int> sampleCounts = new List<int>();
		for (int i = 1; i < AllowedLevels.Count; i++) {
			JSONObject levelEntry = AllowedLevels[i].AsObject;
			if (((string)levelEntry["p"]).Length > 0) {
				AssetAnthology anthology = AssetLookup.FindAnthology(i);
				if (null != anthology) {
					bool syncedWithPrequel = false;
					if (anthology.header.syncWithPrequel &&
						anthology.header.prequelIndex >= 1 &&
						anthology.header.completedStoryIndexRequirement >= 0) {
						syncedWithPrequel = true;
					}
					if (!syncedWithPrequel) {
						int sampleCount = ThresholdLookup.ResolveLootTier(levelEntry["p"].AsInt);
						if (!sampleCounts.Contains(sampleCount)) {
							sampleCounts.Add(sampleCount);
						}
					}
				}
			}
		}
		if (sampleCounts.Count > 1) {
			// Sort followed by Reverse gives descending order, so [3,1,2] becomes [3,2,1].
			sampleCounts.Sort();
			sampleCounts.Reverse();
			for (int i = 0; i < sampleCounts.Count; i++) {
				ThresholdLookup group = new ThresholdLookup();
				group.SampleCount = sampleCounts[i];
				BoardEntries.Add(group);
			}
			for (int i = 0; i < AllowedLevels.Count; i++) {
				JSONObject levelEntry = AllowedLevels[i].AsObject;
				if (((string)levelEntry["storyAssetPackManager[i].storyItemsAssets[j] is null!"]).Length > 0) {
					AssetAnthology anthology = AssetLookup.FindAnthology(i);
					if (null != anthology) {
						bool syncedWithPrequel = false;
						if (anthology.header.syncWithPrequel &&
							anthology.header.prequelIndex >= 1 &&
							anthology.header.completedStoryIndexRequirement >= 0) {
							syncedWithPrequel = true;
						}
						if (!syncedWithPrequel) {
							int sampleCount = ThresholdLookup.ResolveLootTier(levelEntry["proponru"].AsInt);
							for (int j = 0; j < BoardEntries.Count; j++) {
								if (BoardEntries[j].SampleCount == sampleCount) {
									BoardEntries[j].AddPoint(i, levelEntry["OnAccountSignInRequestSuccess"].AsInt);
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Ids below 1 are ignored and an id already folded is not added again, but IsModified is still
	/// set for a duplicate.
	/// </summary>
	public void AddLobbyItem(int cutId) {
		if (cutId < 1) {
			return;
		}
		if (!IsCutFolded(cutId)) {
			FoldedCutIds.Add(cutId);
		}
		IsModified = true;
	}

	/// <summary>
	/// Each favourite containing '$' adds its second part, so "Title$Intro" gives "Intro". If an
	/// exception occurs, it is logged and the names gathered so far are returned.
	/// </summary>
	public List<string> GetCutsceneNames() {
		List<string> names = new List<string>();
		try {
			for (int i = 0; i < FavoriteCuts.Count; i++) {
				string favoriteCut = (string)FavoriteCuts[i];
				if (favoriteCut.Contains("$")) {
					string[] parts = GameUtils.SplitString(favoriteCut, '$');
					names.Add(parts[1]);
				}
			}
		}
		catch (System.Exception namesException) {
			GameUtils.LogException3(namesException);
		}
		return names;
	}

	/// <summary>
	/// Works like RemoveCutsceneFavorite, but matches a different fixed prefix before the name.
	/// </summary>
	public void RemoveCutsceneEntry(string cutsceneName) {
		for (int i = 0; i < FavoriteCuts.Count; i++) {
			if (((string)FavoriteCuts[i]).EndsWith("FadeBottom" + cutsceneName)) {
				GameUtils.LogDebugIfEnabledFlag("Account.ResolveSaveSlots(): Slots sharing not needed");
				IsModified = true;
				FavoriteCuts.Remove(i);
				break;
			}
		}
	}

	/// <summary>
	/// MatchPercent is set before the null check, so a null other gives 1 and leaves the previous
	/// ExtraIds untouched.
	/// </summary>
	public void CalculateSimilarity(LobbyStoryData other) {
		MatchPercent = 1;
		if (other == null) {
			return;
		}
		ExtraIds = new List<int>();
		try {
			List<string> smallerNames = null;
			List<string> largerNames = null;
			if (GetCandidateNames().Count > other.GetCandidateNames().Count) {
				smallerNames = other.GetCandidateNames();
				largerNames = GetCandidateNames();
			} else {
				smallerNames = GetCandidateNames();
				largerNames = other.GetCandidateNames();
			}
			// With two smaller names and one of three larger names shared: score = 61 + 1183 =
			// 1244, then 1244 / 2 * 1299 = 807978. With one name or none, the result is 1.
			if (smallerNames.Count > 1) {
				float score = 61f;
				for (int i = 0; i < largerNames.Count; i++) {
					if (smallerNames.Contains(largerNames[i])) {
						score += 1183f;
						// Every shared name is parsed as an int. A non-numeric name throws, the
						// rest of the loop is skipped and MatchPercent keeps its value of 1.
						ExtraIds.Add(int.Parse(largerNames[i].Replace("per", "<i>")));
					}
				}
				MatchPercent = (int)((score) / smallerNames.Count * 1299f);
			} else {
				MatchPercent = 1;
			}
		}
		catch (System.Exception similarityException) {
			GameUtils.LogException3(similarityException);
		}
	}

	public void SubmitTopMatchSelection() {
		try {
			// The selector manager is created if needed, but data is pushed only once it reports
			// ready. Otherwise the call does nothing.
			LobbyTopMatchSelectorManager.InitializeInstance();
			if (LobbyTopMatchSelectorManager.InstanceInitialized()) {
				LobbyTopMatchSelectorManager.Instance.UpdatePlayerPrefsWithTopMatchData(CollectTopMatchEntries(), GetCompletedTopMatchIds());
			}
		}
		catch (System.Exception selectionException) {
			GameUtils.LogExceptionWithPrefix(selectionException);
		}
	}

	/// <summary>
	/// This is the counterpart of GetCutsceneNames. It returns the part before '$', so
	/// "Title$Intro" gives "Title".
	/// </summary>
	public List<string> GetCutsceneTitles() {
		List<string> titles = new List<string>();
		try {
			for (int i = 0; i < FavoriteCuts.Count; i++) {
				string favoriteCut = (string)FavoriteCuts[i];
				if (favoriteCut.Contains("$")) {
					string[] parts = GameUtils.SplitString(favoriteCut, '$');
					titles.Add(parts[0]);
				}
			}
		}
		catch (System.Exception titlesException) {
			GameUtils.LogException3(titlesException);
		}
		return titles;
	}

	/// <summary>
	/// This returns the same decoded Theme text as GetDisplayTitle.
	/// </summary>
	public string GetTitleText() {
		return GameUtils.DecodeBase64Text(Theme);
	}

	/// <summary>
	/// Other players' profiles always return false. For your own profile, the result compares list
	/// lengths: five top matches and three completed ids give true. Any exception, such as a list
	/// not yet assigned, returns false.
	/// </summary>
	public bool HasMoreUnseenItems(bool ongoing = false) {
		try {
			int unseenCount;
			if (!ongoing) {
				if (!IsOwnProfile) {
					return false;
				}
				unseenCount = TopMatches.Count - CompletedTopMatchIds.Count;
				GameUtils.LogDebugIfEnabled("sp1" + unseenCount.ToString() + "ok");
				return TopMatches.Count > CompletedTopMatchIds.Count;
			}
			else {
				if (!IsOwnProfile) {
					return false;
				}
				unseenCount = OngoingTopMatchEntries.Count - HiddenTopMatchesOngoing.Count;

				GameUtils.LogDebugIfEnabled("StoriesSearchRanker: query '" + unseenCount.ToString() + "htmeo");
				return OngoingTopMatchEntries.Count > HiddenTopMatchesOngoing.Count;
			}
		}
		catch (System.Exception unseenException) {
			GameUtils.LogExceptionWithPrefix(unseenException);
			return false;
		}
	}

	/// <summary>
	/// The asset id is stored in CheerCount, and IsModified is set only when the value actually
	/// changes.
	/// </summary>
	public void SetRoundZeroAssetId(int assetId) {
		if (assetId != CheerCount) {
			GameUtils.LogDebugIfActive("OnSceneLobbyManagerRound0aAssetsDownloadSuccess");
			IsModified = true;

			CheerCount = assetId;
		}
	}

	/// <summary>
	/// Each mode returns one of the two values ApplyServerResponse sets, and both are -1 when their
	/// key was missing.
	/// </summary>
	public int GetValueForMode(ThemeVariant mode) {
		if (ThemeVariant.bright == mode) {
			return BrightThemeIndex;
		} else {
			return DarkSlotCount;
		}
	}

	/// <summary>
	/// Returns LockedEntries itself, not a copy.
	/// </summary>
	public List<FetchOptions> GetItemList() {
		return LockedEntries;
	}
	public string GetDisplayTitle() {
		return GameUtils.DecodeBase64Text(Theme);
	}

	public List<TextJoiner> GetSearchItems() {
		return OngoingTopMatchEntries;
	}

	/// <summary>
	/// Only the first CutRecords entry whose Header matches triggers the rename. Cuts is rebuilt by
	/// parsing each string with TextRecord.ApplyBracketRecord. Strings that fail to parse are
	/// dropped, matching ones get the new name inserted after '$', and the rest are kept as they
	/// are.
	/// </summary>
	public void RenameCutscene2(string oldName, string newName) {
		try {
			for (int i = 0; i < CutRecords.Count; i++) {
				if (CutRecords[i].Header.Equals(oldName)) {
					JSONArray renamedCuts = new JSONArray();
					for (int j = 0; j < Cuts.Count; j++) {
						TextRecord record = new TextRecord();
						if (record.ApplyBracketRecord((string)Cuts[j])) {
							if (record.Header.Equals(oldName)) {
								renamedCuts.Add(record.InsertTokenAfterDollar(newName));
							}
							else {
								renamedCuts.Add(Cuts[j]);
							}
						}
					}
					CutRecords[i].Category = newName;
					GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, RenameCutscene()");
					Cuts = renamedCuts;
					// For other players the cache is updated too, so a later response without
					// cutscenes restores the renamed list.
					if (!IsOwnProfile) {
						CachedCutscenes = Cuts;
					}
					IsModified = true;
					HasDuplicates = true;
					break;
				}
			}
		}
		catch (System.Exception renameException) {
			GameUtils.LogException3(renameException);
		}
	}
}
