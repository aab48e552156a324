/*
 * Loads a lobby profile from a server JSON object and serves it back to the UI as decoded text, id
 * lists, badge sprites and cutscene data. Populate fills the fields, mostly behind guard keys, and
 * decodes Base64 text inside try blocks so that one bad field is logged and does not stop the
 * rest. MergeCutsceneData folds chunked cutscene arrays into Cuts and removes repeats; any repeat
 * sets HasDuplicates, which SplitCutsceneChunks needs before it does anything. Methods that edit
 * favourites or the location set IsModified to mark the profile as changed.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using SimpleJSON;

public partial class LobbyStoryData 
{
	public bool HasPptOverride;
	public LanguageCode Language;
	/// <summary>
	/// SetLocation consumes this flag: when it is set, the next SetLocation rewrites Theme even if
	/// the text is unchanged, and then clears it.
	/// </summary>
	public bool ForceAvatarRefresh;
	public int Level;
	public int CommentCount;
	public int OngoingCount;
	public int NotificationCount;
	public int LikeCount;
	public int CheerCount;
	public bool IsOwnProfile;
	private JSONArray CachedFavorites;
	/// <summary>
	/// Static, so every instance shares it; MergeCutsceneData writes it only for profiles that are
	/// not the player's own.
	/// </summary>
	public static JSONArray CachedCutscenes;
	public bool IsModified;
	/// <summary>
	/// Set by MergeCutsceneData when it drops a repeated entry and never cleared there;
	/// SplitCutsceneChunks returns at once while it is false.
	/// </summary>
	public bool HasDuplicates;
	public FeaturedCardRecord FeaturedCard;
	public bool HasFavoriteOverride;
	public bool IsOff;
	private bool isInitialized;
	
	private int FriendCount;
	public int MatchPercent;
	public int MinLevel;
	
	public void Populate(JSONObject data, LobbyStoryData previous)
	{
		// Each optional field below is written only when its guard key is present, so a missing
		// key leaves the earlier value in place.
		IsOwnProfile = false;
		if(data["."] != null)
		{
			Theme = (string)data["p"];
		}
		
		// A value of -1 marks the field as absent, because it is only replaced when the guard key
		// exists.
		BrightThemeIndex = -1;
		if(data["@"] != null)
		{
			BrightThemeIndex = data["\""].AsInt;
		}
		
		DarkSlotCount = -1;
		if(data["b_web"] != null)
		{
			DarkSlotCount = data["\r"].AsInt;
		}
		
		try
		{
			// A Base64 or UTF-8 failure is caught and logged, and Nickname keeps its previous
			// value.
			if(data["userpublicprofilecard"] != null && data["strid"].ToString().Length > 0)
			{
				Nickname = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String((string)data["hint"]));
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		
		try
		{
			if(data[">("] != null && data["ejectbtn500"].ToString().Length > 0)
			{
				Credo = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String((string)data["Loaded asset bundle:"]));
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}
		
		try
		{
			if(data["skinshopinfoownedgated"] != null && data["OnBackendGetPublicProfileHallOfFameSuccess"].ToString().Length > 0)
			{
				AboutText = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String((string)data["OnLoungePremiumChoiceExecutedHardBased"]));
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
		}
		
		Level = data[" not found, replacing with "].AsInt;
		ProfileIconId = data["deleteprofilebtn"].AsInt;
		if(data[" (v."] != null)
		{
			Headline = (string)data["energyhinttitle"];
		}
		if(data["assetbundleprofilepack"] != null)
		{
			AssetPack = (string)data["apks1"];
		}
		if(data["_dt"] != null)
		{
			Hobbies = (string)data["XXX"];
		}
		
		try
		{
			if(data["refocus"] != null)
			{
				JSONObject featuredData = data["UpdateNotificationsOnOffState"].AsObject;
				FeaturedCard = new FeaturedCardRecord();
				FeaturedCard.ReadFieldSet28(featuredData);
			}
		}
		catch(System.Exception ex)
		{
			// A partly read card is dropped, so callers see either a complete card or null.
			FeaturedCard = null;
			GameUtils.LogExceptionWithPrefix(ex);
		}
		
		try
		{
			if(data["sd"] != null)
			{
				ChanceTitle = GameUtils.DecodeBase64Utf8((string)data["</i>"]);
			}
		}
		catch(System.Exception ex)
		{
			// A decoding failure leaves a fixed fallback key as the title rather than an empty
			// one.
			ChanceTitle = "cardsvolchancesmsgtitle";
			GameUtils.LogExceptionWithPrefix(ex);
		}
		
		favoriteCharacters = new JSONArray();
		if(data[" • "] != null)
		{
			favoriteCharacters = data["eventended"].AsArray;
			try
			{
				if(data["ok"] != null)
				{
					JSONArray extra = new JSONArray();
					extra = data["assetbundlesketchesdata"].AsArray;
					for(int i=0; i<extra.Count; i++)
					{
						bool found = false;
						string entry = (string)extra[i];
						for(int j=0; j<favoriteCharacters.Count; j++)
						{
							string existing = (string)favoriteCharacters[j];
							if(entry.Equals(existing))
							{
								found = true;
								break;
							}
						}
						if(!found)
						{
							favoriteCharacters.Add(entry);
						}
					}
				}
			}
			catch(System.Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
		
		favoriteStories = new JSONArray();
		if(data[" lang="] != null)
		{
			favoriteStories = data["layervideo"].AsArray;
			try
			{
				if(data["-"] != null)
				{
					JSONArray extra = new JSONArray();
					extra = data["continue"].AsArray;
					for(int i=0; i<extra.Count; i++)
					{
						bool found = false;
						string entry = (string)extra[i];
						for(int j=0; j<favoriteStories.Count; j++)
						{
							string existing = (string)favoriteStories[j];
							if(entry.Equals(existing))
							{
								found = true;
								break;
							}
						}
						if(!found)
						{
							favoriteStories.Add(entry);
						}
					}
				}
			}
			catch(System.Exception ex)
			{
				GameUtils.LogException3(ex);
			}
		}
		
		if(data["err"] != null)
		{
			BadgeSprites = data[". This is not critical."].AsArray;
		}
		
		CompareWith2(previous);
		
		try
		{
			if(data["ok"] != null)
			{
				Language = LanguageManager.FromString((string)data[" "]);
			}
			else
			{
				// Only a missing key gives NONE; if FromString throws, Language keeps its previous
				// value.
				Language = LanguageCode.NONE;
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		
		if(data["OnStoryInterfaceAutoReaderStop"] != null)
		{
			HallOfFameRank = data["wdb"].AsInt;
		}
		else
		{
			// -1 marks that the profile has no rank.
			HallOfFameRank = -1;
		}
	}
	
	private void SplitCutsceneChunks(JSONObject data)
	{
		// Depends on MergeCutsceneData having run first, since only that method sets
		// HasDuplicates.
		if(!HasDuplicates)
		{
			return;
		}
		
		int chunkSize = 102;
		
		JSONArray chunk = new JSONArray();
		JSONArray chunks = new JSONArray();
		
		// Walks Cuts in order, filling chunk; a full chunk is either written straight into data or
		// added to chunks, and a new chunk is started.
		for(int i=0; i<Cuts.Count; i++)
		{
			if(chunk.Count == chunkSize)
			{
				if(data["CoverCard"] == null)
				{
					data.Add("skinshopinfodual", (JSONNode)chunk);
				}
				else
				{
					chunks.Add((JSONNode)chunk);
				}
				
				chunk = new JSONArray();
				chunkSize = 182;
			}
			
			chunk.Add(Cuts[i]);
		}
		
		if(data["' has no usable tokens"] == null)
		{
			data.Add("Steps", (JSONNode)chunk);
		}
		else if( chunk.Count > 0 )
		{
			chunks.Add((JSONNode)chunk);
		}
		
		// The chunks array is always added, even when it is empty.
		data.Add("res", (JSONNode)chunks);
	}
	
	public List<string> GetSeenCutsceneNames()
	{
		// Decodes each Base64 string in favoriteCharacters, so the names come from that list and
		// not from Cuts.
		return GameUtils.JsonToStringList( GameUtils.DecodeJsonStringsBase64(favoriteCharacters) );
	}
	
	public void SubmitTopMatchSelection2()
	{
		try {
			LobbyTopMatchSelectorManager.InitializeInstance();
			// The entries and tags are passed on only when this check returns true; any exception
			// is logged and not rethrown.
			if( LobbyTopMatchSelectorManager.InstanceInitialized() )
			{
				LobbyTopMatchSelectorManager.Instance.UpdatePlayerPrefsWithTopMatchData(CollectTopMatchEntries(), GetAllTags());
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	
	public void MergeCutsceneData(JSONArray cutsceneChunks)
	{
		try
		{
			JSONArray unique = new JSONArray();
			List<string> seen = new List<string>();
			if(null != cutsceneChunks)
			{
				// First adds every element of each chunk to the end of Cuts; elements that are not
				// arrays are skipped.
				for(int i=0; i<cutsceneChunks.Count; i++)
				{
					JSONArray chunk = cutsceneChunks[i].AsArray;
					if(null != chunk)
					{
						for(int j=0; j<chunk.Count; j++)
						{
							Cuts.Add(chunk[j]);
						}
					}
				}
			}
			// Keeps the first copy of each entry in its original order, e.g. Cuts a, b, a, c
			// becomes a, b, c and sets HasDuplicates.
			for(int i=0; i<Cuts.Count; i++)
			{
				string entry = (string)Cuts[i];
				if( !seen.Contains(entry) )
				{
					seen.Add(entry);
					unique.Add(entry);
				}
				else
				{
					HasDuplicates = true;
					GameUtils.LogDebugIfOn("Removing duplicated cutscene data entry:"+entry);
				}
			}
			
			Cuts = unique;
			
			if(!IsOwnProfile)
			{
				CachedCutscenes = Cuts;
			}
		}
		catch(System.Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}
	
	public void RemoveFavorite(int id)
	{
		JSONArray remaining = new JSONArray();
		// Builds a new array from index 0 onward, keeping every id that differs from id; removing
		// several matching copies happens in one pass.
		for(int i=0; i<FoldedCutIds.Count; i++)
		{
			int existing = FoldedCutIds[i].AsInt;
			if( existing != id )
			{
				remaining.Add(existing);
			}
		}
		
		FoldedCutIds = remaining;
		
		IsModified = true;
	}
	
	public List<int> GetCardIds()
	{
		List<int> result = new List<int>();
		if(IsOwnProfile)
		{
			// The player's own profile reads its own list; any other profile reads the account's
			// pending updates.
			result = GameUtils.JsonToIntList( OwnIdList );
		}
		else
		{
			result = GameUtils.JsonToIntList( Account.Instance2.PendingProfileUpdates );
		}
		
		return result;
	}
	
	public void ClearPendingSubmissions()
	{
		FavoriteCuts = new JSONArray();
		
		IsModified = true;
	}
	
	public List<int> GetBadgeIds()
	{
		List<int> result = new List<int>();
		if(IsOwnProfile)
		{
			result = GameUtils.JsonToIntListSkipFirst( OwnIdList );
		}
		else
		{
			result = GameUtils.JsonToIntListSkipFirst( Account.Instance2.PendingProfileUpdates );
		}
		
		return result;
	}
	
	public void AddFavorite(int id)
	{
		// Ids of zero or below are ignored and do not set IsModified.
		if( ! (id > 0) )
		{
			return;
		}
		
		// Adds the id only if it is missing, so the list holds no repeats, but the profile is
		// marked as changed either way.
		if( ! IsCutFolded(id) )
		{
			FoldedCutIds.Add(id);
		}
		
		IsModified = true;
	}
	
	public bool IsSameIdentifier(LobbyStoryData other)
	{
		// Returns false for a null other, and throws if this profile's Hobbies is null, because
		// Equals is called on it.
		return other != null && other.Hobbies.Equals(this.Hobbies);
	}
	
	public List<ThresholdLookup> GetShopItems()
	{
		return BoardEntries;
	}
	
	public void ClearSeenLayers()
	{
		favoriteStories = new JSONArray();
		IsModified = false;
	}
	
	public void DropFavorite(int id)
	{
		JSONArray remaining = new JSONArray();
		for(int i=1; i<FoldedCutIds.Count; i++)
		{
			int existing = FoldedCutIds[i].AsInt;
			if( existing != id )
			{
				remaining.Add(existing);
			}
		}
		
		FoldedCutIds = remaining;
		
		IsModified = true;
	}
	
	public string GetLocationText()
	{
		// Theme is stored as Base64 text, so it is decoded on every read; GetLocationTitle returns
		// the same value.
		return GameUtils.DecodeBase64Text(Theme);
	}
	
	public bool HasRewards()
	{
		return LockedEntries.Count > 0;
	}
	
	public string GetLocationTitle()
	{
		return GameUtils.DecodeBase64Text(Theme);
	}
	
	public List<Sprite> BuildBadgeSprites(bool forceRefresh)
	{
		List<Sprite> result = new List<Sprite>();
		// Another player's profile works out the badges from local state and saves their sprite
		// names into BadgeSprites; the own-profile branch below only turns stored names back into
		// sprites.
		if(!IsOwnProfile)
		{
			int recordCount = RecordStore.Instance.CountRecords();
			for(int i=0; i<AssetsManager.Instance2.lobbyDataAsset.socialStatsBadges.Count; i++)
			{
				bool available = true;
				
				int yearOffset = 0;
				// Only badge index 1 gets a year offset.
				if(i==1)
				{
					yearOffset = GetBaseYearOffset(1);
				}
				
				// Indices 100 to 199 map to record index i - 100, e.g. badge 103 checks record 3
				// and is unavailable when fewer than 4 records exist.
				if(i >= 100 && i < 200)
				{
					int recordIndex = i - 100;
					if(recordIndex < recordCount)
					{
						if( !RecordStore.Instance.HasRevisionAtMost(recordIndex, AppManager.Instance.GetRevision()) || !RecordStore.Instance.HasQfbFlag(recordIndex) )
						{
							available = false;
						}
					}
					else
					{
						available = false;
					}
				}
				
				if(available)
				{
					// Unlocked and locked badges both get a sprite; the third argument chooses
					// which form is loaded.
					if( BadgeUnlockTracker.Instance.UnlockedBadges.Contains(i) )
					{
						Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialBadgeSprite(i, yearOffset, true);
						if( null != sprite )
						{
							result.Add(sprite);
						}
					}
					else
					{
						Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.GetSocialBadgeSprite(i, yearOffset, false);
						if( null != sprite )
						{
							result.Add(sprite);
						}
					}
				}
			}
			
			// Replaced with the names of the sprites that were found, so badges with no sprite are
			// left out.
			BadgeSprites = new JSONArray();
			for(int i=0; i<result.Count; i++)
			{
				BadgeSprites.Add(result[i].name);
			}
		}
		else
		{
			for(int i=0; i<BadgeSprites.Count; i++)
			{
				string spriteName = (string)BadgeSprites[i];
				Sprite sprite = AssetsManager.Instance2.lobbyDataAsset.FindBadgeSpriteByName(spriteName);
				
				if( null != sprite )
				{
					result.Add(sprite);
				}
			}
		}
		
		return result;
	}
	
	public List<int> GetBadgeIdList()
	{
		List<int> result = new List<int>();
		
		if(IsOwnProfile)
		{
			result = GameUtils.JsonToIntList( PreviousIds );
		}
		else
		{
			result = GameUtils.JsonToIntList( Account.Instance2.PremiumChoices );
		}
		
		return result;
	}
	
	public List<TextJoiner> GetAllSocialEntries()
	{
		List<TextJoiner> result = new List<TextJoiner>();
		// Top matches come first and ongoing entries after them; GetAllTags keeps the same
		// completed-then-hidden order.
		result.AddRange(TopMatches);
		result.AddRange(OngoingTopMatchEntries);
		return result;
	}
	
	public List<string> GetAllTags()
	{
		List<string> result = new List<string>();
		List<string> completed = GameUtils.JsonToStringList( CompletedTopMatchIds );
		List<string> hidden = GameUtils.JsonToStringList( HiddenTopMatchesOngoing );
		
		result.AddRange(completed);
		result.AddRange(hidden);
		
		return result;
	}
	
	public void SetLocation(string location)
	{
		// Compares the decoded stored text, so the new location is stored encoded and IsModified
		// is set only on a real change or a forced refresh.
		if( !GameUtils.DecodeBase64Text(Theme).Equals(location) || ForceAvatarRefresh )
		{
			GameUtils.LogDebugIfActive("stat6");
			IsModified = true;
			Theme = GameUtils.EncodeBase64Utf8(location);
			ForceAvatarRefresh = false;
		}
	}
}
