/*
 * Keeps the lobby profile's match, cutscene, checksum and reward lists, which are loaded from JSON
 * arrays, and rebuilds derived views from them, such as tier groups, favourite cutscene records
 * and checksum strings. Methods that change data the profile syncs set IsModified. Some derived
 * lists must be built before they are read: AddFavoriteCutscene searches CutRecords, which
 * BuildFavoriteCutsceneEntries fills. Several methods behave differently when IsOwnProfile is set,
 * switching which hidden-match lists they read or clear.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class LobbyStoryData {
	/// <summary>
	/// For a profile that is not the player's own this is always true. Otherwise it compares list
	/// counts: with 5 top matches and 3 completed ids it returns true, and the difference of 2 is
	/// only logged. Any exception yields false.
	/// </summary>
	public bool HasTopMatchesToDisplay(bool ongoing = false) {
		try {
			if (!ongoing) {
				if (!this.IsOwnProfile) {
					return true;
				}
				int num = this.TopMatches.Count - this.CompletedTopMatchIds.Count;
				GameUtils.LogDebugIfEnabled("TopMatchEntriesAvailableForDisplay(): " + num + " topMatch to display.");
				return this.TopMatches.Count > this.CompletedTopMatchIds.Count;
			} else {
				if (!this.IsOwnProfile) {
					return true;
				}
				int num = this.OngoingTopMatchEntries.Count - this.HiddenTopMatchesOngoing.Count;
				GameUtils.LogDebugIfEnabled("TopMatchEntriesAvailableForDisplay(): " + num + " topMatchOngoing to display.");
				return this.OngoingTopMatchEntries.Count > this.HiddenTopMatchesOngoing.Count;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
			return false;
		}
	}

	/// <summary>
	/// Two passes over AllowedLevels. The first collects the distinct tiers that ResolveLootTier
	/// gives for each level's "top" value and sorts them in descending order. The second puts each
	/// level index into its tier's group. For example, tiers 3, 1 and 3 give groups [3, 1], and
	/// levels 0 and 2 land in group 3.
	/// </summary>
	private void BuildTopMatchGroups() {
		this.BoardEntries = new List<ThresholdLookup>();
		List<int> tiers = new List<int>();
		for (int i = 0; i < this.AllowedLevels.Count; i++) {
			JSONObject levelEntry = this.AllowedLevels[i].AsObject;
			// A level is skipped if its docid is empty, if it has no anthology, or if it syncs
			// with a prequel and has non-negative prequel and requirement indices. Both passes
			// must apply the same skip rules, or a level could match no group.
			if (((string)levelEntry["docid"]).Length > 0) {
				AssetAnthology anthology = AssetLookup.FindAnthology(i);
				if (null != anthology) {
					bool skip = false;
					if (anthology.header.syncWithPrequel && anthology.header.prequelIndex >= 0 && anthology.header.completedStoryIndexRequirement >= 0) {
						skip = true;
					}
					if (!skip) {
						int item = ThresholdLookup.ResolveLootTier(levelEntry["top"].AsInt);
						if (!tiers.Contains(item)) {
							tiers.Add(item);
						}
					}
				}
			}
		}
		// If no level qualifies, BoardEntries stays an empty list.
		if (tiers.Count > 0) {
			tiers.Sort();
			tiers.Reverse();
			for (int j = 0; j < tiers.Count; j++) {
				this.BoardEntries.Add(new ThresholdLookup {
					SampleCount = tiers[j]
				});
			}
			for (int k = 0; k < this.AllowedLevels.Count; k++) {
				JSONObject levelEntry2 = this.AllowedLevels[k].AsObject;
				if (((string)levelEntry2["docid"]).Length > 0) {
					AssetAnthology anthology2 = AssetLookup.FindAnthology(k);
					if (null != anthology2) {
						bool skip2 = false;
						if (anthology2.header.syncWithPrequel && anthology2.header.prequelIndex >= 0 && anthology2.header.completedStoryIndexRequirement >= 0) {
							skip2 = true;
						}
						if (!skip2) {
							int tag = ThresholdLookup.ResolveLootTier(levelEntry2["top"].AsInt);
							for (int l = 0; l < this.BoardEntries.Count; l++) {
								if (this.BoardEntries[l].SampleCount == tag) {
									this.BoardEntries[l].AddPoint(k, levelEntry2["top"].AsInt);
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
	/// Returns a new list with top matches first and then ongoing ones, so callers can change the
	/// list without altering either field.
	/// </summary>
	public List<TextJoiner> CollectTopMatchEntries() {
		List<TextJoiner> list = new List<TextJoiner>();
		list.AddRange(this.TopMatches);
		list.AddRange(this.OngoingTopMatchEntries);
		return list;
	}

	public bool IsStoryFiltered(string storyId) {
		return this.LikeSources.Count <= 0 || storyId.Length <= 1 || !GameUtils.JsonToStringList(this.LikeSources).Contains(storyId);
	}

	/// <summary>
	/// Which list is cleared depends on both ongoing and IsOwnProfile. Only a profile that is not
	/// the player's own submits the selection and is marked as changed.
	/// </summary>
	public void ResetTopMatchLists(bool ongoing = false) {
		if (!ongoing) {
			if (!this.IsOwnProfile) {
				this.CompletedTopMatchIds = new JSONArray();
			} else {
				this.HiddenTopMatchesRandom = new JSONArray();
			}
		} else if (!this.IsOwnProfile) {
			this.HiddenTopMatchesOngoing = new JSONArray();
		} else {
			this.HiddenTopMatchesOngoingRandom = new JSONArray();
		}
		if (!this.IsOwnProfile) {
			this.SubmitTopMatchSelection();
			this.IsModified = true;
		}
	}

	/// <summary>
	/// Returns completed ids followed by hidden ongoing ids. Duplicates are kept.
	/// </summary>
	public List<string> GetCompletedTopMatchIds() {
		List<string> ids = new List<string>();
		List<string> completed = GameUtils.JsonToStringList(this.CompletedTopMatchIds);
		List<string> ongoingHidden = GameUtils.JsonToStringList(this.HiddenTopMatchesOngoing);
		ids.AddRange(completed);
		ids.AddRange(ongoingHidden);
		return ids;
	}

	public int GetSlotCount(ThemeVariant variant) {
		if (ThemeVariant.dark == variant) {
			return this.DarkSlotCount;
		}
		return this.BrightThemeIndex;
	}

	public void PushTopMatchDataToPrefs() {
		try {
			// The selector instance is initialised before the check. If it still fails, or the
			// update throws, the exception is logged and nothing is pushed.
			LobbyTopMatchSelectorManager.InitializeInstance();
			if (LobbyTopMatchSelectorManager.InstanceInitialized()) {
				LobbyTopMatchSelectorManager.Instance.UpdatePlayerPrefsWithTopMatchData(this.GetAllMatches(), this.GetAllTags());
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
	}

	public int GetCutsceneCount() {
		return this.Cuts.Count;
	}

	public int GetYearFromOffset(int offset) {
		if (offset == 0) {
			return this.AccountYear - 15;
		}
		return 1;
	}

	/// <summary>
	/// Each checksum string from index 1 onward is cut down to an integer index, and the string is
	/// kept only if an anthology exists for that index. If parsing fails, the whole unfiltered
	/// ChecksumStrings list is returned.
	/// </summary>
	public List<string> GetValidChecksums() {
		try {
			List<string> valid = new List<string>();
			for (int i = 1; i < this.ChecksumStrings.Count; i++) {
				string text = this.ChecksumStrings[i];
				text = text.Substring(1, text.IndexOf("avatarcollectionstutor4title") - 1);
				text = text.Replace("e1cs", "");
				int index = int.Parse(text);
				if (null != AssetLookup.FindAnthology(index)) {
					valid.Add(this.ChecksumStrings[i]);
				}
			}
			return valid;
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
			return this.ChecksumStrings;
		}
	}

	/// <summary>
	/// A profile that is not the player's own reports its favourites' active count, or 0 when it
	/// has no favourites content. The player's own profile reports FriendCount.
	/// </summary>
	public int GetCompletedCount() {
		if (!this.IsOwnProfile) {
			if (this.Favorites.HasAnyContent()) {
				return this.Favorites.ActiveCountF();
			}
		} else {
			return this.FriendCount;
		}
		return 0;
	}

	public List<TextJoiner> CombineTopMatchEntries() {
		List<TextJoiner> combined = new List<TextJoiner>(this.TopMatches);
		combined.AddRange(this.OngoingTopMatchEntries);
		return combined;
	}

	/// <summary>
	/// Cuts are read from newest to oldest, and each BaseIndex is kept in the order it is first
	/// seen. Records are then regrouped by that order: base indices 2, 5, 2 give both base-2
	/// records first, then the base-5 one. CutRecords is filled only when there are at least two
	/// distinct base indices. Otherwise it stays empty.
	/// </summary>
	public void BuildFavoriteCutsceneEntries() {
		this.CutRecords = new List<TextRecord>();
		List<TextRecord> list = new List<TextRecord>();
		List<int> list2 = new List<int>();
		for (int i = this.Cuts.Count - 1; i >= 0; i--) {
			TextRecord record = new TextRecord();
			if (record.ApplyAlternateRecord((string)this.Cuts[i])) {
				list.Add(record);
				if (!list2.Contains(record.BaseIndex)) {
					list2.Add(record.BaseIndex);
				}
			}
		}
		if (list2.Count > 1) {
			for (int j = 0; j < list2.Count; j++) {
				for (int k = 0; k < list.Count; k++) {
					if (list[k].BaseIndex == list2[j]) {
						this.CutRecords.Add(list[k]);
					}
				}
			}
		}
	}

	/// <summary>
	/// The player's own profile uses its PreviousIds. Any other profile uses the account's
	/// PremiumChoices.
	/// </summary>
	public List<int> GetTopMatchIds() {
		List<int> ids = new List<int>();
		if (this.IsOwnProfile) {
			ids = GameUtils.JsonToIntList(this.PreviousIds);
		} else {
			ids = GameUtils.JsonToIntList(Account.Instance2.PremiumChoices);
		}
		return ids;
	}

	/// <summary>
	/// Returns the stored list itself, not a copy.
	/// </summary>
	public List<FetchOptions> GetWheelRewards() {
		return this.LockedEntries;
	}

	/// <summary>
	/// The new list is encoded and compared, as serialised text, with the decoded current value.
	/// Only a real change marks the profile as changed and stores the new base64 form, so saving
	/// the same list again does not trigger a sync.
	/// </summary>
	public void SaveFavoriteStories(List<string> stories) {
		JSONArray n = GameUtils.ListStringsToJson(stories, 18);
		string c = n.ToString();
		string b = GameUtils.DecodeJsonStringsBase64(this.favoriteStories).ToString();
		if (!c.Equals(b)) {
			GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, SetFavoriteStories()");
			this.IsModified = true;
			this.favoriteStories = GameUtils.EncodeJsonStringsBase64(n);
		}
	}

	/// <summary>
	/// Favourites are stored as "subtitle$id", so a suffix match on "$" plus the id finds
	/// duplicates. The subtitle comes from CutRecords, and an id that is not there adds nothing.
	/// New favourites are prepended.
	/// </summary>
	public void AddFavoriteCutscene(string cutsceneId) {
		for (int i = 0; i < this.FavoriteCuts.Count; i++) {
			if (((string)this.FavoriteCuts[i]).EndsWith("$" + cutsceneId)) {
				return;
			}
		}
		for (int j = 0; j < this.CutRecords.Count; j++) {
			if (this.CutRecords[j].Header.Equals(cutsceneId)) {
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, AddCutsceneToFavorites()");
				this.IsModified = true;
				string text = this.CutRecords[j].Subtitle + "$" + cutsceneId;
				this.FavoriteCuts = GameUtils.PrependStringToJson(this.FavoriteCuts, text);
				return;
			}
		}
	}

	public int GetBaseYearOffset(int offset) {
		if (offset == 1) {
			return this.AccountYear - 2018;
		}
		return 0;
	}

	/// <summary>
	/// Returns the TopMatches list itself, not a copy.
	/// </summary>
	public List<TextJoiner> GetCompletedTopMatchEntries() {
		return this.TopMatches;
	}

	/// <summary>
	/// Suffix match against every checksum string. An empty list always gives false.
	/// </summary>
	public bool IsChecksumMatch(string value) {
		for (int i = 0; i < this.ChecksumStrings.Count; i++) {
			if (value.EndsWith(this.ChecksumStrings[i])) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds one string for each legacy bit of each source entry, made from the set's Group and
	/// the bit value. Both loops start at index 1.
	/// </summary>
	private void BuildChecksumStrings() {
		this.ChecksumStrings = new List<string>();
		for (int i = 1; i < this.ChecksumSourceData.Count; i++) {
			BitOptionSet optionSet = new BitOptionSet();
			optionSet.LoadFromText((string)this.ChecksumSourceData[i]);
			List<int> list = optionSet.ListLegacyBits();
			for (int j = 1; j < list.Count; j++) {
				this.ChecksumStrings.Add("CHECKSUM" + optionSet.Group + " aind " + list[j]);
			}
		}
	}

	/// <summary>
	/// Removes only the first cut whose bracket-parsed header matches, and stops because Remove
	/// shifts the later indices. BuildUnlockGates runs even when nothing matched.
	/// </summary>
	public void DeleteCutscene2(string cutsceneId) {
		for (int i = 0; i < this.Cuts.Count; i++) {
			TextRecord record = new TextRecord();
			if (record.ApplyBracketRecord((string)this.Cuts[i]) && record.Header.Equals(cutsceneId)) {
				GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, DeleteCutscene()");
				this.IsModified = (this.HasDuplicates = true);
				this.Cuts.Remove(i);
				break;
			}
		}
		this.BuildUnlockGates();
	}

	/// <summary>
	/// Replaces the list, then adds one entry per reward with a UTF-8 label decoded from base64 and
	/// an integer attempt count. An exception is only logged. Entries added before it stay,
	/// including the one being filled, which keeps its default fields.
	/// </summary>
	public void LoadWheelRewards(JSONArray rewards) {
		this.LockedEntries = new List<FetchOptions>();
		try {
			for (int i = 0; i < rewards.Count; i++) {
				JSONObject asObject = rewards[i].AsObject;
				this.LockedEntries.Add(new FetchOptions());
				this.LockedEntries[this.LockedEntries.Count - 1].Label = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)asObject["WheelItem.IssueRewards() - spinWheelCardIndex < 0"]));
				this.LockedEntries[this.LockedEntries.Count - 1].Attempts = asObject["StorySave.GetChapterSnapshotGuid(): false == chapterSnapshots.Contains(_chapterIndex)"].AsInt;
			}
		} catch (Exception ex) {
			GameUtils.LogExceptionWithPrefix(ex);
		}
	}

	/// <summary>
	/// Compares entry.ChainText() with the completed list, or with the hidden ongoing list when
	/// ongoing is set. The player's own profile also checks the matching random hidden list.
	/// </summary>
	public bool ContainsTopMatchEntry(TextJoiner entry, bool ongoing = false) {
		if (!ongoing) {
			for (int i = 0; i < this.CompletedTopMatchIds.Count; i++) {
				if (((string)this.CompletedTopMatchIds[i]).Equals(entry.ChainText())) {
					return true;
				}
			}
			if (this.IsOwnProfile) {
				for (int j = 0; j < this.HiddenTopMatchesRandom.Count; j++) {
					if (((string)this.HiddenTopMatchesRandom[j]).Equals(entry.ChainText())) {
						return true;
					}
				}
			}
			return false;
		}
		for (int k = 0; k < this.HiddenTopMatchesOngoing.Count; k++) {
			if (((string)this.HiddenTopMatchesOngoing[k]).Equals(entry.ChainText())) {
				return true;
			}
		}
		if (this.IsOwnProfile) {
			for (int l = 0; l < this.HiddenTopMatchesOngoingRandom.Count; l++) {
				if (((string)this.HiddenTopMatchesOngoingRandom[l]).Equals(entry.ChainText())) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds FoldedCutIds without any occurrence of storyIndex. The profile is marked as changed
	/// even if the index was not in the list.
	/// </summary>
	public void HideStory(int storyIndex) {
		JSONArray jsonarray = new JSONArray();
		for (int i = 0; i < this.FoldedCutIds.Count; i++) {
			int asInt = this.FoldedCutIds[i].AsInt;
			if (asInt != storyIndex) {
				jsonarray.Add(asInt);
			}
		}
		this.FoldedCutIds = jsonarray;
		this.IsModified = true;
	}
}
