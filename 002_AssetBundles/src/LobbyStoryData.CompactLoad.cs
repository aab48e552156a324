/*
 * Fills a player profile from compact JSON in LoadCompact, which base64-decodes the free-text
 * fields, merges the secondary favourite lists without duplicates and then calls CompareWith2 with
 * the previous profile. InitTopMatchData builds the completed and ongoing top-match lists from
 * ThemeDetails, and the getters return those same list objects. The three ResetPayloads variants
 * each clear one of four match arrays, chosen by the ongoing flag and IsOwnProfile. The setters
 * and resets share the IsModified flag, and the setters raise it only when a value really changes.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;

public partial class LobbyStoryData
{
	/// <summary>
	/// The array cleared depends on two flags: not ongoing and not own gives CompletedTopMatchIds,
	/// not ongoing and own gives HiddenTopMatchesRandom, ongoing and not own gives
	/// HiddenTopMatchesOngoing, ongoing and own gives HiddenTopMatchesOngoingRandom. Only a profile
	/// that is not the player's own is submitted and marked modified.
	/// </summary>
	public void ResetPayloadsMarkModified(bool ongoing = false)
	{
		if (!ongoing)
		{
			if (!this.IsOwnProfile)
			{
				this.CompletedTopMatchIds = new JSONArray();
			}
			else
			{
				this.HiddenTopMatchesRandom = new JSONArray();
			}
		}
		else if (!this.IsOwnProfile)
		{
			this.HiddenTopMatchesOngoing = new JSONArray();
		}
		else
		{
			this.HiddenTopMatchesOngoingRandom = new JSONArray();
		}
		if (!this.IsOwnProfile)
		{
			this.SubmitTopMatchSelection();
			this.IsModified = true;
		}
	}
	
	/// <summary>
	/// Replaces LockedEntries outright, so entries from an earlier call never survive.
	/// </summary>
	public void LoadMessages(JSONArray messages)
	{
		this.LockedEntries = new List<FetchOptions>();
		try
		{
			for (int i = 0; i < messages.Count; i++)
			{
				JSONObject jsonobject = messages[i].AsObject;
				// The entry is added before its text is decoded. A bad msg64 therefore leaves that
				// entry in the list without a Label, and the catch ends the loop, so later
				// messages are dropped.
				this.LockedEntries.Add(new FetchOptions());
				this.LockedEntries[this.LockedEntries.Count - 1].Label = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)jsonobject["msg64"]));
				this.LockedEntries[this.LockedEntries.Count - 1].Attempts = jsonobject["our"].AsInt;
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
	}
	
	public List<TextJoiner> GetTopMatches2()
	{
		return this.TopMatches;
	}
	
	/// <summary>
	/// For the player's own profile, duplicate ColorCodes are dropped while keeping first-seen
	/// order, then the list is reversed. For example, [3,5,3,7] becomes [3,5,7] and then [7,5,3].
	/// </summary>
	public List<int> GetChapterIds()
	{
		List<int> list = new List<int>();
		List<int> result;
		if (this.IsOwnProfile)
		{
			for (int i = 0; i < this.ColorCodes.Count; i++)
			{
				if (!list.Contains(this.ColorCodes[i]))
				{
					list.Add(this.ColorCodes[i]);
				}
			}
			result = list;
		}
		else
		{
			// The list from the card carousel is reversed in place by the step below.
			result = CardCarousel.Instance.GetOwnedCardIds();
		}
		if (result.Count > 1)
		{
			result.Reverse();
		}
		return result;
	}
	
	/// <summary>
	/// Only index 0 gets an offset. For example, AccountYear 5 gives 3, and every other index gives
	/// 0.
	/// </summary>
	public int GetChapterOffset(int index)
	{
		int result;
		if (index == 0)
		{
			result = this.AccountYear + -2;
		}
		else
		{
			result = 0;
		}
		return result;
	}
	
	public List<TextJoiner> GetTopMatchesAlt()
	{
		return this.OngoingTopMatchEntries;
	}
	
	/// <summary>
	/// Writing the same count again leaves IsModified untouched, so no save is triggered.
	/// </summary>
	public void SetCompletedChaptersCount2(int count)
	{
		if (count != this.CheerCount)
		{
			GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, SetCompletedChaptersCount()");
			this.IsModified = true;
			this.CheerCount = count;
		}
	}
	
	public void LoadCompact(JSONObject data, LobbyStoryData previous)
	{
		// Anything loaded through this method is treated as the player's own profile. This flag
		// steers which arrays the reset methods clear.
		this.IsOwnProfile = true;
		if (data["thmstr"] != null)
		{
			this.Theme = (string)data["thmstr"];
		}
		// Both theme values fall back to -1 when their key is absent. GetScore passes that -1 on
		// unchanged.
		this.BrightThemeIndex = -1;
		if (data["pptb"] != null)
		{
			this.BrightThemeIndex = data["pptb"].AsInt;
		}
		this.DarkSlotCount = -1;
		if (data["pptd"] != null)
		{
			this.DarkSlotCount = data["pptd"].AsInt;
		}
		// Each text field is decoded in its own try block, so one bad base64 value does not stop
		// the rest. On failure the field keeps its earlier value.
		try
		{
			if (data["nick"] != null && data["nick"].ToString().Length > 0)
			{
				this.Nickname = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)data["nick"]));
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		try
		{
			if (data["credo"] != null && data["credo"].ToString().Length > 0)
			{
				this.Credo = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)data["credo"]));
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		try
		{
			if (data["love"] != null && data["love"].ToString().Length > 0)
			{
				this.AboutText = Encoding.UTF8.GetString(System.Convert.FromBase64String((string)data["love"]));
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		this.Level = data["lvl"].AsInt;
		this.ProfileIconId = data["top"].AsInt;
		if (data["suid"] != null)
		{
			this.Headline = (string)data["suid"];
		}
		if (data["csuid"] != null)
		{
			this.AssetPack = (string)data["csuid"];
		}
		if (data["pid"] != null)
		{
			this.Hobbies = (string)data["pid"];
		}
		try
		{
			if (data["gft"] != null)
			{
				JSONObject gift = data["gft"].AsObject;
				this.FeaturedCard = new FeaturedCardRecord();
				this.FeaturedCard.ReadFieldSet22(gift);
			}
		}
		catch (System.Exception e)
		{
			// A gift that fails to parse leaves no half-filled record behind.
			this.FeaturedCard = null;
			GameUtils.LogException3(e);
		}
		try
		{
			if (data["msg64"] != null)
			{
				this.ChanceTitle = GameUtils.DecodeBase64Text((string)data["msg64"]);
			}
		}
		catch (System.Exception e)
		{
			this.ChanceTitle = "";
			GameUtils.LogException3(e);
		}
		// The primary list is taken as it is. Items from the second key are appended only when no
		// equal string is already present, so [a,b] plus [b,c] gives [a,b,c]. When the primary key
		// is absent, the second key is ignored.
		this.favoriteCharacters = new JSONArray();
		if (data["favchrstr"] != null)
		{
			this.favoriteCharacters = data["favchrstr"].AsArray;
			try
			{
				if (data["favchrstr2"] != null)
				{
					JSONArray extra = new JSONArray();
					extra = data["favchrstr2"].AsArray;
					for (int i = 0; i < extra.Count; i++)
					{
						bool check = false;
						string text = (string)extra[i];
						for (int j = 0; j < this.favoriteCharacters.Count; j++)
						{
							if (text.Equals((string)this.favoriteCharacters[j]))
							{
								check = true;
							}
						}
						if (!check)
						{
							this.favoriteCharacters.Add(text);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		this.favoriteStories = new JSONArray();
		if (data["favstostr"] != null)
		{
			this.favoriteStories = data["favstostr"].AsArray;
			try
			{
				if (data["favstostr2"] != null)
				{
					JSONArray extra = new JSONArray();
					extra = data["favstostr2"].AsArray;
					for (int k = 0; k < extra.Count; k++)
					{
						bool check = false;
						string text2 = (string)extra[k];
						for (int l = 0; l < this.favoriteStories.Count; l++)
						{
							if (text2.Equals((string)this.favoriteStories[l]))
							{
								check = true;
							}
						}
						if (!check)
						{
							this.favoriteStories.Add(text2);
						}
					}
				}
			}
			catch (System.Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		if (data["bdgsspr"] != null)
		{
			this.BadgeSprites = data["bdgsspr"].AsArray;
		}
		// Called after favourites and badges are set but before Language and HallOfFameRank are
		// read from this data.
		this.CompareWith2(previous);
		try
		{
			if (data["lang"] != null)
			{
				this.Language = LanguageManager.FromString((string)data["lang"]);
			}
			else
			{
				// LanguageCode.count marks a profile that sent no language.
				this.Language = LanguageCode.count;
			}
		}
		catch (System.Exception e)
		{
			GameUtils.LogException3(e);
		}
		if (data["hofr"] != null)
		{
			this.HallOfFameRank = data["hofr"].AsInt;
		}
		else
		{
			// -1 marks a profile with no hall-of-fame rank.
			this.HallOfFameRank = -1;
		}
	}
	
	/// <summary>
	/// The new list is compared with the decoded current one by their serialized JSON text, so a
	/// change in order alone also counts as a change. The stored copy is kept base64-encoded,
	/// matching what LoadCompact reads.
	/// </summary>
	public void SetFavoriteCharacters2(List<string> characters)
	{
		JSONArray x = GameUtils.ListStringsToJson(characters, 18);
		string text = x.ToString();
		string text2 = GameUtils.DecodeJsonStringsBase64(this.favoriteCharacters).ToString();
		if (!text.Equals(text2))
		{
			GameUtils.LogDebugIfEnabledFlag("SocialStatsUserPublicProfile.modified = true, SetFavoriteCharacters()");
			this.IsModified = true;
			this.favoriteCharacters = GameUtils.EncodeJsonStringsBase64(x);
		}
	}
	
	/// <summary>
	/// Linear scan using ordinal, case-sensitive string equality on Header.
	/// </summary>
	private bool ContainsEntryNamed(string header)
	{
		for (int i = 0; i < this.CutRecords.Count; i++)
		{
			if (this.CutRecords[i].Header.Equals(header))
			{
				return true;
			}
		}
		return false;
	}
	
	public int GetScore(ThemeVariant variant)
	{
		if (ThemeVariant.dark == variant)
		{
			return this.DarkSlotCount;
		}
		return this.BrightThemeIndex;
	}
	
	/// <summary>
	/// Same array selection as ResetPayloadsMarkModified, but for a profile that is not the
	/// player's own the data is pushed to prefs instead of submitted.
	/// </summary>
	public void ResetPayloadsRefresh(bool ongoing = false)
	{
		if (!ongoing)
		{
			if (!this.IsOwnProfile)
			{
				this.CompletedTopMatchIds = new JSONArray();
			}
			else
			{
				this.HiddenTopMatchesRandom = new JSONArray();
			}
		}
		else if (!this.IsOwnProfile)
		{
			this.HiddenTopMatchesOngoing = new JSONArray();
		}
		else
		{
			this.HiddenTopMatchesOngoingRandom = new JSONArray();
		}
		if (!this.IsOwnProfile)
		{
			this.PushTopMatchDataToPrefs();
			this.IsModified = true;
		}
	}
	
	public List<TextJoiner> GetTopMatchesSecondary()
	{
		return this.OngoingTopMatchEntries;
	}
	
	public int GetRecentItemCount()
	{
		return this.Cuts.Count;
	}
	
	/// <summary>
	/// Clears IsModified as well, so any pending change flag is discarded along with FavoriteCuts.
	/// </summary>
	public void ResetPendingEntries()
	{
		this.FavoriteCuts = new JSONArray();
		this.IsModified = false;
	}
	
	/// <summary>
	/// Same array selection as the other resets, but after submitting it clears IsModified instead
	/// of setting it.
	/// </summary>
	public void ResetPayloads(bool ongoing = false)
	{
		if (!ongoing)
		{
			if (!this.IsOwnProfile)
			{
				this.CompletedTopMatchIds = new JSONArray();
			}
			else
			{
				this.HiddenTopMatchesRandom = new JSONArray();
			}
		}
		else if (!this.IsOwnProfile)
		{
			this.HiddenTopMatchesOngoing = new JSONArray();
		}
		else
		{
			this.HiddenTopMatchesOngoingRandom = new JSONArray();
		}
		if (!this.IsOwnProfile)
		{
			this.SubmitTopMatchSelection();
			this.IsModified = false;
		}
	}
	
	/// <summary>
	/// A missing "tm" or "tmo" key gives an empty list. Both lists are rebuilt, never appended to.
	/// In each entry "per", "nam" and "spr" are always read, while "lck" is read only when present,
	/// and ThirdNumber otherwise keeps the TextJoiner default.
	/// </summary>
	private void InitTopMatchData()
	{
		GameUtils.LogDebugIfEnabled("InitTopMatchDataCloud()");
		JSONArray matches = new JSONArray();
		if (this.ThemeDetails["tm"] != null)
		{
			matches = this.ThemeDetails["tm"].AsArray;
		}
		this.TopMatches = new List<TextJoiner>();
		for (int i = 0; i < matches.Count; i++)
		{
			JSONObject jsonobject = matches[i].AsObject;
			TextJoiner entry = new TextJoiner();
			entry.SecondNumber = jsonobject["per"].AsInt;
			entry.Head = (string)jsonobject["nam"];
			entry.Tail = (string)jsonobject["spr"];
			if (jsonobject["lck"] != null)
			{
				entry.ThirdNumber = jsonobject["lck"].AsInt;
			}
			this.TopMatches.Add(entry);
		}
		JSONArray ongoingMatches = new JSONArray();
		if (this.ThemeDetails["tmo"] != null)
		{
			ongoingMatches = this.ThemeDetails["tmo"].AsArray;
		}
		this.OngoingTopMatchEntries = new List<TextJoiner>();
		for (int j = 0; j < ongoingMatches.Count; j++)
		{
			JSONObject jsonobject2 = ongoingMatches[j].AsObject;
			TextJoiner entry2 = new TextJoiner();
			entry2.SecondNumber = jsonobject2["per"].AsInt;
			entry2.Head = (string)jsonobject2["nam"];
			entry2.Tail = (string)jsonobject2["spr"];
			if (jsonobject2["lck"] != null)
			{
				entry2.ThirdNumber = jsonobject2["lck"].AsInt;
			}
			this.OngoingTopMatchEntries.Add(entry2);
		}
	}
}
