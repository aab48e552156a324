/*
 * Fills this object from a profile JSON object sent by the server, then offers small edits and
 * lookups on the stored state. LoadProfile reads the "rand" flag first, and that flag decides
 * which fields are taken, cached or post-processed. It decodes base64 text fields, merges
 * secondary favourite lists without repeats, removes duplicate ids, fixes a badge-sprite case and
 * trims the hidden top-match lists. After storing the raw fields it runs BuildUnlockGates,
 * BuildTopMatchGroups and BuildIdStrings, which all come before the top-match handling. The later
 * methods change Theme, Cuts and the hidden lists, and they record pending changes through
 * IsModified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SimpleJSON;
using UnityEngine;
public partial class LobbyStoryData
{
	/// <summary>
	/// Most fields are only overwritten when their key is present. FavoriteCuts, Cuts,
	/// FoldedCutIds, BrightThemeIndex, DarkSlotCount, HasPptOverride and HallOfFameRank are reset
	/// on every call.
	/// </summary>
	public void LoadProfile(SimpleJSON.JSONObject json)
	{
		// IsOwnProfile is true only when "rand" compares equal to 1, and every later branch on it
		// depends on this line running first.
		IsOwnProfile = ((SimpleJSON.JSONNode)json)["rand"] == (object)1;
		if (((SimpleJSON.JSONNode)json)["thmstr"] != (object)null)
		{
			Theme = (string)((SimpleJSON.JSONNode)json)["thmstr"];
		}
		try
		{
			// Each base64 text field is decoded only when present and non-empty. A failed decode
			// is logged, the old value is kept, and loading carries on with the next field.
			if (((SimpleJSON.JSONNode)json)["nick"] != (object)null && ((object)((SimpleJSON.JSONNode)json)["nick"]).ToString().Length > 0)
			{
				Nickname = Encoding.UTF8.GetString(Convert.FromBase64String((string)((SimpleJSON.JSONNode)json)["nick"]));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		Level = ((SimpleJSON.JSONNode)json)["lvl"].AsInt;
		ProfileIconId = ((SimpleJSON.JSONNode)json)["top"].AsInt;
		CommentCount = ((SimpleJSON.JSONNode)json)["com"].AsInt;
		OngoingCount = ((SimpleJSON.JSONNode)json)["ong"].AsInt;
		NotificationCount = ((SimpleJSON.JSONNode)json)["not"].AsInt;
		AllowedLevels = ((SimpleJSON.JSONNode)json)["alvl"].AsArray;
		try
		{
			if (((SimpleJSON.JSONNode)json)["credo"] != (object)null && ((object)((SimpleJSON.JSONNode)json)["credo"]).ToString().Length > 0)
			{
				Credo = Encoding.UTF8.GetString(Convert.FromBase64String((string)((SimpleJSON.JSONNode)json)["credo"]));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		try
		{
			if (((SimpleJSON.JSONNode)json)["love"] != (object)null && ((object)((SimpleJSON.JSONNode)json)["love"]).ToString().Length > 0)
			{
				AboutText = Encoding.UTF8.GetString(Convert.FromBase64String((string)((SimpleJSON.JSONNode)json)["love"]));
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		// Entries from "favchrstr2" are appended only if an exact string match is not already
		// present. For example, ["a","b"] merged with ["b","c"] gives ["a","b","c"]. The secondary
		// list is ignored when "favchrstr" is missing.
		favoriteCharacters = new SimpleJSON.JSONArray();
		if (((SimpleJSON.JSONNode)json)["favchrstr"] != (object)null)
		{
			favoriteCharacters = ((SimpleJSON.JSONNode)json)["favchrstr"].AsArray;
			try
			{
				if (((SimpleJSON.JSONNode)json)["favchrstr2"] != (object)null)
				{
					SimpleJSON.JSONArray extraCharacters = new SimpleJSON.JSONArray();
					extraCharacters = ((SimpleJSON.JSONNode)json)["favchrstr2"].AsArray;
					for (int i = 0; i < ((SimpleJSON.JSONNode)extraCharacters).Count; i++)
					{
						bool found = false;
						string character = (string)((SimpleJSON.JSONNode)extraCharacters)[i];
						for (int j = 0; j < ((SimpleJSON.JSONNode)favoriteCharacters).Count; j++)
						{
							string existing = (string)((SimpleJSON.JSONNode)favoriteCharacters)[j];
							if (character.Equals(existing))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							((SimpleJSON.JSONNode)favoriteCharacters).Add((SimpleJSON.JSONNode)character);
						}
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
		// Favourite stories are merged from "favstostr2" by the same exact-match rule as
		// characters.
		favoriteStories = new SimpleJSON.JSONArray();
		if (((SimpleJSON.JSONNode)json)["favstostr"] != (object)null)
		{
			favoriteStories = ((SimpleJSON.JSONNode)json)["favstostr"].AsArray;
			try
			{
				if (((SimpleJSON.JSONNode)json)["favstostr2"] != (object)null)
				{
					SimpleJSON.JSONArray extraStories = new SimpleJSON.JSONArray();
					extraStories = ((SimpleJSON.JSONNode)json)["favstostr2"].AsArray;
					for (int i = 0; i < ((SimpleJSON.JSONNode)extraStories).Count; i++)
					{
						bool found = false;
						string story = (string)((SimpleJSON.JSONNode)extraStories)[i];
						for (int j = 0; j < ((SimpleJSON.JSONNode)favoriteStories).Count; j++)
						{
							string existing = (string)((SimpleJSON.JSONNode)favoriteStories)[j];
							if (story.Equals(existing))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							((SimpleJSON.JSONNode)favoriteStories).Add((SimpleJSON.JSONNode)story);
						}
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
		CachedFavorites = null;
		FavoriteCuts = new SimpleJSON.JSONArray();
		if (((SimpleJSON.JSONNode)json)["favcut"] != (object)null)
		{
			FavoriteCuts = ((SimpleJSON.JSONNode)json)["favcut"].AsArray;
			FavoriteCuts = GameUtils.JsonSliceRange(FavoriteCuts, 0, 18);
			CheckRandomMode();
		}
		// For another player's profile the received cuts are cached in CachedCutscenes and reused
		// by a later load that omits "cut". The own profile never touches that cache, so a missing
		// key leaves Cuts empty.
		Cuts = new SimpleJSON.JSONArray();
		if (((SimpleJSON.JSONNode)json)["cut"] != (object)null)
		{
			Cuts = ((SimpleJSON.JSONNode)json)["cut"].AsArray;
			if (!IsOwnProfile)
			{
				CachedCutscenes = Cuts;
			}
		}
		else if (!IsOwnProfile && (SimpleJSON.JSONNode)CachedCutscenes != (object)null)
		{
			Cuts = CachedCutscenes;
		}
		if (((SimpleJSON.JSONNode)json)["drs"] != (object)null)
		{
			DrawCount = ((SimpleJSON.JSONNode)json)["drs"].AsInt;
			// The stored value is one more than the received value, so "drs": 4 gives DrawCount 5.
			// A missing key keeps the old count.
			DrawCount++;
		}
		if (((SimpleJSON.JSONNode)json)["lk"] != (object)null)
		{
			LikeCount = ((SimpleJSON.JSONNode)json)["lk"].AsInt;
		}
		// A missing "ccc" sets ForceAvatarRefresh, which makes the next SetTheme or SetPageTheme
		// call rewrite Theme even when the text is unchanged.
		if (((SimpleJSON.JSONNode)json)["ccc"] != (object)null)
		{
			CheerCount = ((SimpleJSON.JSONNode)json)["ccc"].AsInt;
			ForceAvatarRefresh = false;
		}
		else
		{
			ForceAvatarRefresh = true;
		}
		if (((SimpleJSON.JSONNode)json)["suid"] != (object)null)
		{
			Headline = (string)((SimpleJSON.JSONNode)json)["suid"];
		}
		if (((SimpleJSON.JSONNode)json)["pid"] != (object)null)
		{
			Hobbies = (string)((SimpleJSON.JSONNode)json)["pid"];
		}
		if (((SimpleJSON.JSONNode)json)["acd"] != (object)null)
		{
			AccountDate = (string)((SimpleJSON.JSONNode)json)["acd"];
			// Only the text before the first "T" is kept. AccountYear becomes the lowest year from
			// 2018 to 2049 whose digits appear in that text, and if none match it keeps its old
			// value. Without a "T", AccountDate becomes empty and AccountYear is not touched.
			if (AccountDate.Contains("T"))
			{
				AccountDate = AccountDate.Substring(0, AccountDate.IndexOf("T"));
				for (int year = 2018; year < 2050; year++)
				{
					if (AccountDate.Contains(year.ToString() ?? ""))
					{
						AccountYear = year;
						break;
					}
				}
			}
			else
			{
				AccountDate = "";
			}
		}
		if (((SimpleJSON.JSONNode)json)["lksrc"] != (object)null)
		{
			LikeSources = ((SimpleJSON.JSONNode)json)["lksrc"].AsArray;
		}
		if (((SimpleJSON.JSONNode)json)["ach"] != (object)null)
		{
			ChecksumSourceData = ((SimpleJSON.JSONNode)json)["ach"].AsArray;
		}
		if (((SimpleJSON.JSONNode)json)["colcds"] != (object)null)
		{
			ColorCodes = GameUtils.JsonToIntList(((SimpleJSON.JSONNode)json)["colcds"].AsArray);
		}
		if (((SimpleJSON.JSONNode)json)["wshcds"] != (object)null)
		{
			// Duplicates are dropped while keeping the first-occurrence order, and the values are
			// stored as ints. For example, [3,5,3] becomes [3,5].
			OwnIdList = ((SimpleJSON.JSONNode)json)["wshcds"].AsArray;
			SimpleJSON.JSONArray uniqueIds = new SimpleJSON.JSONArray();
			for (int i = 0; i < ((SimpleJSON.JSONNode)OwnIdList).Count; i++)
			{
				if (!GameUtils.JsonArrayContainsInt(uniqueIds, ((SimpleJSON.JSONNode)OwnIdList)[i].AsInt))
				{
					((SimpleJSON.JSONNode)uniqueIds).Add((SimpleJSON.JSONNode)((SimpleJSON.JSONNode)OwnIdList)[i].AsInt);
				}
			}
			OwnIdList = uniqueIds;
		}
		if (((SimpleJSON.JSONNode)json)["tdgcds"] != (object)null)
		{
			PreviousIds = ((SimpleJSON.JSONNode)json)["tdgcds"].AsArray;
			SimpleJSON.JSONArray uniquePreviousIds = new SimpleJSON.JSONArray();
			for (int i = 0; i < ((SimpleJSON.JSONNode)PreviousIds).Count; i++)
			{
				if (!GameUtils.JsonArrayContainsInt(uniquePreviousIds, ((SimpleJSON.JSONNode)PreviousIds)[i].AsInt))
				{
					((SimpleJSON.JSONNode)uniquePreviousIds).Add((SimpleJSON.JSONNode)((SimpleJSON.JSONNode)PreviousIds)[i].AsInt);
				}
			}
			PreviousIds = uniquePreviousIds;
		}
		// Badges are taken only for other players. The own profile keeps its previous Badges.
		if (!IsOwnProfile && ((SimpleJSON.JSONNode)json)["bdgs"] != (object)null)
		{
			Badges = ((SimpleJSON.JSONNode)json)["bdgs"].AsArray;
		}
		if (((SimpleJSON.JSONNode)json)["bdgsspr"] != (object)null)
		{
			BadgeSprites = ((SimpleJSON.JSONNode)json)["bdgsspr"].AsArray;
			try
			{
				// This check runs only for the own profile, and only when the sprite count equals
				// the asset's badge count. It counts sprites containing "locked" with and without
				// "499".
				if (IsOwnProfile && AssetsManager.Instance2.lobbyDataAsset.CountBadgesInRange() == (int)((SimpleJSON.JSONNode)BadgeSprites).Count)
				{
					int lockedCount = 0;
					bool hasLocked499 = false;
					for (int i = 0; (int)((SimpleJSON.JSONNode)BadgeSprites).Count > i; i++)
					{
						string sprite = (string)((SimpleJSON.JSONNode)BadgeSprites)[i];
						if (sprite.Contains("locked") && !sprite.Contains("499"))
						{
							lockedCount++;
						}
						else if (sprite.Contains("locked") && sprite.Contains("499"))
						{
							hasLocked499 = true;
						}
					}
					// If every locked sprite contains "499" and at least one exists, "locked" is
					// stripped from every sprite name. Both operands are plain bools, so & gives
					// the same result as &&.
					if (lockedCount == 0 & hasLocked499)
					{
						SimpleJSON.JSONArray unlockedSprites = new SimpleJSON.JSONArray();
						for (int j = 0; (int)((SimpleJSON.JSONNode)BadgeSprites).Count > j; j++)
						{
							string sprite = (string)((SimpleJSON.JSONNode)BadgeSprites)[j];
							sprite = sprite.Replace("locked", "");
							((SimpleJSON.JSONNode)unlockedSprites).Add((SimpleJSON.JSONNode)sprite);
						}
						BadgeSprites = unlockedSprites;
						GameUtils.LogDebugIfOn("Random profile: fixed the socialbadgelocked499 issue.");
					}
				}
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
		// These builders run after the cuts, id lists and badges above are stored, and before the
		// theme and top-match handling below.
		BuildUnlockGates();
		BuildTopMatchGroups();
		BuildIdStrings();
		if (((SimpleJSON.JSONNode)json)["tmd"] != (object)null)
		{
			ThemeDetails = ((SimpleJSON.JSONNode)json)["tmd"].AsObject;
			if (IsOwnProfile)
			{
				InitTopMatchData();
			}
		}
		if (((SimpleJSON.JSONNode)json)["rep"] != (object)null)
		{
			// IsOff compares the "rep" value against the language threshold. For example, with a
			// threshold of 5, a rep of 5 gives true and a rep of 4 gives false. A missing key
			// keeps the old value.
			IsOff = ((SimpleJSON.JSONNode)json)["rep"].AsInt >= GameBalance.Instance.GetSustForLanguage();
		}
		if (((SimpleJSON.JSONNode)json)["htme"] != (object)null)
		{
			CompletedTopMatchIds = ((SimpleJSON.JSONNode)json)["htme"].AsArray;
			if (IsOwnProfile)
			{
				try
				{
					// Obsolete ids are removed first. Then the first 10 top matches not in the
					// completed list stay visible, and each later visible one has its ChainText
					// appended. For example, 14 matches with 2 hidden gives 12 visible, so 2 are
					// appended. HiddenTopMatchesRandom is appended to, not reset, here.
					CleanseHiddenTopMatches(ongoing: false);
					int visibleCount = 0;
					for (int i = 0; i < TopMatches.Count; i++)
					{
						bool hidden = false;
						for (int j = 0; (int)((SimpleJSON.JSONNode)CompletedTopMatchIds).Count > j; j++)
						{
							if (((string)((SimpleJSON.JSONNode)CompletedTopMatchIds)[j]).Equals(TopMatches[i].ChainText()))
							{
								hidden = true;
								break;
							}
						}
						if (hidden)
						{
							continue;
						}
						visibleCount++;
						if (visibleCount <= 10)
						{
							continue;
						}
						((SimpleJSON.JSONNode)HiddenTopMatchesRandom).Add((SimpleJSON.JSONNode)TopMatches[i].ChainText());
					}
					GameUtils.LogDebugIfEnabled("hiddenTopMatchEntriesRandom:" + ((SimpleJSON.JSONNode)HiddenTopMatchesRandom).Count);
				}
				catch (Exception ex)
				{
					GameUtils.LogException3(ex);
				}
			}
		}
		if (((SimpleJSON.JSONNode)json)["htmeo"] != (object)null)
		{
			HiddenTopMatchesOngoing = ((SimpleJSON.JSONNode)json)["htmeo"].AsArray;
			if (IsOwnProfile)
			{
				try
				{
					// The ongoing entries use the same rule: obsolete hidden ids are removed
					// first, then every visible entry past the tenth is appended to
					// HiddenTopMatchesOngoingRandom.
					CleanseHiddenTopMatches(ongoing: true);
					int visibleCount = 0;
					for (int i = 0; i < OngoingTopMatchEntries.Count; i++)
					{
						bool hidden = false;
						for (int j = 0; (int)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing).Count > j; j++)
						{
							if (((string)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing)[j]).Equals(OngoingTopMatchEntries[i].ChainText()))
							{
								hidden = true;
								break;
							}
						}
						if (hidden)
						{
							continue;
						}
						visibleCount++;
						if (visibleCount <= 10)
						{
							continue;
						}
						((SimpleJSON.JSONNode)HiddenTopMatchesOngoingRandom).Add((SimpleJSON.JSONNode)OngoingTopMatchEntries[i].ChainText());
					}
					GameUtils.LogDebugIfEnabled("hiddenTopMatchOngoingEntriesRandom:" + ((SimpleJSON.JSONNode)HiddenTopMatchesOngoingRandom).Count);
				}
				catch (Exception ex)
				{
					GameUtils.LogException3(ex);
				}
			}
		}
		// FoldedCutIds is reset on every load and is the list IsCutFolded searches.
		FoldedCutIds = new SimpleJSON.JSONArray();
		if (((SimpleJSON.JSONNode)json)["foldcutsto"] != (object)null)
		{
			FoldedCutIds = ((SimpleJSON.JSONNode)json)["foldcutsto"].AsArray;
		}
		// For other players, "fdata" is loaded into Favorites and FriendCount comes from
		// ActiveCountF, but only when Favorites has content. The own profile takes "frcnt"
		// directly, and either path keeps the old FriendCount when nothing applies.
		if (!IsOwnProfile)
		{
			if (((SimpleJSON.JSONNode)json)["fdata"] != (object)null)
			{
				SimpleJSON.JSONObject friendData = ((SimpleJSON.JSONNode)json)["fdata"].AsObject;
				Favorites.Load(this, friendData);
				if (Favorites.HasAnyContent())
				{
					FriendCount = Favorites.ActiveCountF();
				}
			}
		}
		else if (((SimpleJSON.JSONNode)json)["frcnt"] != (object)null)
		{
			FriendCount = ((SimpleJSON.JSONNode)json)["frcnt"].AsInt;
		}
		if (((SimpleJSON.JSONNode)json)["socdnd"] != (object)null)
		{
			MinLevel = ((SimpleJSON.JSONNode)json)["socdnd"].AsInt;
		}
		// Both values default to -1 with the flag cleared, and either key being present sets
		// HasPptOverride.
		BrightThemeIndex = -1;
		HasPptOverride = false;
		if (((SimpleJSON.JSONNode)json)["pptb"] != (object)null)
		{
			BrightThemeIndex = ((SimpleJSON.JSONNode)json)["pptb"].AsInt;
			HasPptOverride = true;
		}
		DarkSlotCount = -1;
		if (((SimpleJSON.JSONNode)json)["pptd"] != (object)null)
		{
			DarkSlotCount = ((SimpleJSON.JSONNode)json)["pptd"].AsInt;
			HasPptOverride = true;
		}
		try
		{
			if (((SimpleJSON.JSONNode)json)["lang"] != (object)null)
			{
				SimpleJSON.JSONNode langNode = ((SimpleJSON.JSONNode)json)["lang"];
				string value = (string)langNode;
				Language = LanguageManager.FromString(value);
			}
			else
			{
				// A missing "lang" gives LanguageCode.count. A parse failure is logged and leaves
				// Language unchanged.
				Language = LanguageCode.count;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		if (((SimpleJSON.JSONNode)json)["hofr"] != (object)null)
		{
			HallOfFameRank = ((SimpleJSON.JSONNode)json)["hofr"].AsInt;
		}
		else
		{
			HallOfFameRank = -1;
		}
	}

	/// <summary>
	/// For the own profile this returns FriendCount. For others it returns Favorites.ActiveCountB()
	/// when Favorites has content, and 0 otherwise; that count is not the ActiveCountF value
	/// LoadProfile stored.
	/// </summary>
	public int GetFriendTotal()
	{
		if (!IsOwnProfile)
		{
			if (Favorites.HasAnyContent())
			{
				return Favorites.ActiveCountB();
			}
		}
		else
		{
			return FriendCount;
		}
		return 0;
	}

	/// <summary>
	/// Theme is stored as base64 UTF-8, so it is decoded before comparing. A rewrite clears
	/// IsModified and sets ForceAvatarRefresh, so the next SetTheme or SetPageTheme call always
	/// rewrites again.
	/// </summary>
	public void SetTheme(string theme)
	{
		if (!GameUtils.DecodeBase64Utf8(Theme).Equals(theme) || ForceAvatarRefresh)
		{
			GameUtils.LogDebugIfActive("ind");
			IsModified = false;
			Theme = GameUtils.EncodeBase64Utf8(theme);
			ForceAvatarRefresh = true;
		}
	}

	/// <summary>
	/// Both reset methods empty favoriteStories and differ only in whether IsModified is raised.
	/// </summary>
	public void ResetFavoriteStoriesDirty()
	{
		favoriteStories = new SimpleJSON.JSONArray();
		IsModified = true;
	}

	public void ResetFavoriteStories()
	{
		favoriteStories = new SimpleJSON.JSONArray();
		IsModified = false;
	}

	/// <summary>
	/// A null other counts as the same profile. Otherwise the Hobbies strings, taken from "pid",
	/// must match exactly.
	/// </summary>
	public bool IsSameProfile(LobbyStoryData other)
	{
		return other == null || other.Hobbies.Equals(Hobbies);
	}

	public void CheckRandomMode()
	{
	}

	/// <summary>
	/// This runs only when HasDuplicates is set, which ReplaceCutValue does. The first chunk holds
	/// 10 cuts and each later chunk holds 200. For example, 415 cuts give "cut" 10 entries and
	/// "cuta" chunks of 200, 200 and 5. If json already has "cut", the first chunk goes to "cuta"
	/// as well. With no cuts, "cut" is an empty array.
	/// </summary>
	private void SplitCutsIntoChunks(SimpleJSON.JSONObject json)
	{
		if (!HasDuplicates)
		{
			return;
		}
		int chunkSize = 10;
		SimpleJSON.JSONArray chunk = new SimpleJSON.JSONArray();
		SimpleJSON.JSONArray extraChunks = new SimpleJSON.JSONArray();
		for (int i = 0; (int)((SimpleJSON.JSONNode)Cuts).Count > i; i++)
		{
			if ((int)((SimpleJSON.JSONNode)chunk).Count == chunkSize)
			{
				if (((SimpleJSON.JSONNode)json)["cut"] == (object)null)
				{
					((SimpleJSON.JSONNode)json).Add("cut", (SimpleJSON.JSONNode)chunk);
				}
				else
				{
					((SimpleJSON.JSONNode)extraChunks).Add((SimpleJSON.JSONNode)chunk);
				}
				chunk = new SimpleJSON.JSONArray();
				chunkSize = 200;
			}
			((SimpleJSON.JSONNode)chunk).Add(((SimpleJSON.JSONNode)Cuts)[i]);
		}
		if (((SimpleJSON.JSONNode)json)["cut"] == (object)null)
		{
			((SimpleJSON.JSONNode)json).Add("cut", (SimpleJSON.JSONNode)chunk);
		}
		else if ((int)((SimpleJSON.JSONNode)chunk).Count > 0)
		{
			((SimpleJSON.JSONNode)extraChunks).Add((SimpleJSON.JSONNode)chunk);
		}
		((SimpleJSON.JSONNode)json).Add("cuta", (SimpleJSON.JSONNode)extraChunks);
	}

	/// <summary>
	/// This is a linear scan comparing each entry's AsInt with cutId, so an entry that is not
	/// numeric never matches unless cutId equals the value AsInt gives it.
	/// </summary>
	public bool IsCutFolded(int cutId)
	{
		for (int i = 0; (int)((SimpleJSON.JSONNode)FoldedCutIds).Count > i; i++)
		{
			if (((SimpleJSON.JSONNode)FoldedCutIds)[i].AsInt == cutId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An id is kept only if it equals the ChainText of a current entry, and the kept ids stay in
	/// their old order. IsModified is raised only when at least one id was removed. An empty list
	/// is left as it is, and any exception is logged.
	/// </summary>
	public void CleanseHiddenTopMatches(bool ongoing)
	{
		try
		{
			if (!ongoing)
			{
				if ((int)((SimpleJSON.JSONNode)CompletedTopMatchIds).Count > 0)
				{
					SimpleJSON.JSONArray kept = new SimpleJSON.JSONArray();
					for (int i = 0; (int)((SimpleJSON.JSONNode)CompletedTopMatchIds).Count > i; i++)
					{
						string id = (string)((SimpleJSON.JSONNode)CompletedTopMatchIds)[i];
						for (int j = 0; TopMatches.Count > j; j++)
						{
							if (id.Equals(TopMatches[j].ChainText()))
							{
								((SimpleJSON.JSONNode)kept).Add((SimpleJSON.JSONNode)TopMatches[j].ChainText());
								break;
							}
						}
					}
					int removed = (int)((SimpleJSON.JSONNode)CompletedTopMatchIds).Count - (int)((SimpleJSON.JSONNode)kept).Count;
					CompletedTopMatchIds = kept;
					if (removed > 0)
					{
						IsModified = true;
					}
					GameUtils.LogDebugIfEnabled("CleanseHiddenTopMatchLists(): removed " + removed + " entries from the user hidden list (completed) as obsolete.");
				}
				GameUtils.LogDebugIfEnabled("topMatch:" + TopMatches.Count);
				GameUtils.LogDebugIfEnabled("hiddenTopMatchEntries:" + (int)((SimpleJSON.JSONNode)CompletedTopMatchIds).Count);
			}
			if (ongoing)
			{
				if ((int)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing).Count > 0)
				{
					SimpleJSON.JSONArray kept = new SimpleJSON.JSONArray();
					for (int i = 0; (int)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing).Count > i; i++)
					{
						string id = (string)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing)[i];
						for (int j = 0; OngoingTopMatchEntries.Count > j; j++)
						{
							if (id.Equals(OngoingTopMatchEntries[j].ChainText()))
							{
								((SimpleJSON.JSONNode)kept).Add((SimpleJSON.JSONNode)OngoingTopMatchEntries[j].ChainText());
								break;
							}
						}
					}
					int removed = (int)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing).Count - (int)((SimpleJSON.JSONNode)kept).Count;
					HiddenTopMatchesOngoing = kept;
					if (removed > 0)
					{
						IsModified = true;
					}
					GameUtils.LogDebugIfEnabled("CleanseHiddenTopMatchLists(): removed " + removed + " entries from the user hidden list (ongoing) as obsolete.");
				}
				GameUtils.LogDebugIfEnabled("topMatchOngoing:" + OngoingTopMatchEntries.Count);
				GameUtils.LogDebugIfEnabled("hiddenTopMatchOngoingEntries:" + (int)((SimpleJSON.JSONNode)HiddenTopMatchesOngoing).Count);
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Only the first CutRecords entry whose header matches is handled. Cuts is rebuilt by parsing
	/// each string, and matching records are rewritten with the category token. Strings that fail
	/// ApplyAlternateRecord are left out of the new list. If no header matches, nothing changes.
	/// </summary>
	public void ReplaceCutValue(string header, string category)
	{
		try
		{
			for (int i = 0; CutRecords.Count > i; i++)
			{
				if (!CutRecords[i].Header.Equals(header))
				{
					continue;
				}
				SimpleJSON.JSONArray updatedCuts = new SimpleJSON.JSONArray();
				for (int j = 0; (int)((SimpleJSON.JSONNode)Cuts).Count > j; j++)
				{
					TextRecord record = new TextRecord();
					if (record.ApplyAlternateRecord((string)((SimpleJSON.JSONNode)Cuts)[j]))
					{
						if (record.Header.Equals(header))
						{
							((SimpleJSON.JSONNode)updatedCuts).Add((SimpleJSON.JSONNode)record.InsertTokenIntoAnthologiesTitle(category));
						}
						else
						{
							((SimpleJSON.JSONNode)updatedCuts).Add((SimpleJSON.JSONNode)((SimpleJSON.JSONNode)Cuts)[j]);
						}
					}
				}
				CutRecords[i].Category = category;
				GameUtils.LogDebugIfEnabledFlag("ok");
				Cuts = updatedCuts;
				if (!IsOwnProfile)
				{
					CachedCutscenes = Cuts;
				}
				// Setting HasDuplicates lets SplitCutsIntoChunks write the rebuilt cuts out.
				IsModified = (HasDuplicates = true);
				break;
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}
	}

	/// <summary>
	/// This works like SetTheme, but it raises IsModified and clears ForceAvatarRefresh, so the
	/// next call with the same theme changes nothing.
	/// </summary>
	public void SetPageTheme(string theme)
	{
		if (!GameUtils.DecodeBase64Utf8(Theme).Equals(theme) || ForceAvatarRefresh)
		{
			GameUtils.LogDebugIfActive("p");
			IsModified = true;
			Theme = GameUtils.EncodeBase64Utf8(theme);
			ForceAvatarRefresh = false;
		}
	}

	public List<ThresholdLookup> GetBoardEntries()
	{
		return BoardEntries;
	}

	/// <summary>
	/// The scan starts at index 1, so ChecksumStrings[0] is never tested, and with fewer than two
	/// entries the result is always false.
	/// </summary>
	public bool EndsWithSuffix(string value)
	{
		for (int i = 1; ChecksumStrings.Count > i; i++)
		{
			if (value.EndsWith(ChecksumStrings[i]))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// For the own profile this returns FriendCount. For others it returns Favorites.ActiveCount()
	/// when HasAnyAlways holds, and 1 otherwise.
	/// </summary>
	public int GetFoldLevel()
	{
		if (!IsOwnProfile)
		{
			if (Favorites.HasAnyContent())
			{
				return Favorites.ActiveCount();
			}
		}
		else
		{
			return FriendCount;
		}
		return 1;
	}
}
