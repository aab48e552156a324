/*
 * Serves profile theme, character and cutscene sprites in one of two modes. The built-in public
 * lists are used until packs are registered; after that, the sharded per-pack arrays and their
 * flattened lists are used. RegisterProfilePackF creates and fills the per-pack arrays,
 * FlattenThemeShardsC merges them into the flat theme and character lists, and ResetShardLists
 * returns to built-in mode. IsSharded decides which source every lookup reads. Names that start
 * with the lowercased live-theme group prefix are routed to live themes first. The JSON balance
 * tables and achievement names are parsed on first use and cached in fields for later calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

[CreateAssetMenu(fileName = "assetProfileData", menuName = "ROMANCE/Create assetProfileData", order = 1)]
public partial class AssetProfileData : ScriptableObject 
{
	/// <summary>
	/// Built-in sprite lists; lookups read them only while IsSharded is false.
	/// </summary>
	public List<Sprite> publicProfileThemes;
	public List<Sprite> publicProfileChars;
	public List<Sprite> publicProfileCutscenes;

	/// <summary>
	/// Per-pack shard arrays indexed by the pack's index, sized by the first RegisterProfilePackF
	/// call; a null slot means no pack has filled it.
	/// </summary>
	private List<Sprite>[] _publicProfileThemesSharded;
	private List<Sprite>[] _publicProfileCharsSharded;
	private List<Sprite>[] _publicProfileCutscenesSharded;

	/// <summary>
	/// Flat theme and character lists for sharded mode, filled by FlattenThemeShardsC. Cutscenes
	/// have no flat list and are always searched by shard.
	/// </summary>
	private List<Sprite> _publicProfileThemes;
	private List<Sprite> _publicProfileChars;

	public List<TextAsset> offensiveWords;

	public TextAsset topMatchBalance;

	public TextAsset availableAchievementsBalance;

	/// <summary>
	/// Cache for LoadTopMatchBalance; it stays null until a parse succeeds.
	/// </summary>
	private JSONArray topMatchBalanceJsonArray;

	/// <summary>
	/// Top-match entries grouped by their "ant" value, built once by GetAnthologyEntriesByAnt.
	/// </summary>
	private Dictionary<int, JSONArray> topMatchBalanceByAnthology;
	private List<string> availableAchievementsBalanceList = new List<string>();

	/// <summary>
	/// Returns null for a negative id, or when the manager or its profile asset is missing. When
	/// the lobby asset exists, it also returns null for an id above maxLiveProfileThemeId or an id
	/// in the set it returns. If the lobby asset is null, those two checks are skipped entirely.
	/// Any exception is logged and also yields null.
	/// </summary>
	public Sprite TryGetPlainThemeSprite(int profileThemeId)
	{
		try
		{
			if
			(
				(profileThemeId < 0) ||
				(null == AssetsManager.Instance2) ||
				(null == AssetsManager.Instance2.profileDataAsset6) ||

				(
					(null != AssetsManager.Instance2.lobbyDataAsset) &&

					(
						(profileThemeId > AssetsManager.Instance2.lobbyDataAsset.maxLiveProfileThemeId) ||
						AssetsManager.Instance2.lobbyDataAsset.GetHiddenProfileIds().Contains(profileThemeId)
					)
				)
			)
			{
				return null;
			}

			return(AssetsManager.Instance2.profileDataAsset6.GetLiveThumbnail(profileThemeId));
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}

		return null;
	}

	/// <summary>
	/// A key counts only if it starts with "assetliveprofiletheme", the lowercased enum name. Its
	/// digit characters are parsed as the theme id, and a theme is returned only if it has at least
	/// one frame. A parse failure throws inside the try, is logged, and gives null.
	/// </summary>
	public AssetLiveProfileTheme FindLiveThemeFromKeyD(string fileName)
	{
		try
		{
			if (fileName.StartsWith(AssetGroup.AssetLiveProfileTheme.ToString().ToLower()))
			{
				int profileThemeId = Int32.Parse(GameUtils.KeepDigitChars(fileName));

				if (profileThemeId >= 0)
				{
					AssetLiveProfileTheme liveProfileTheme = AssetLookup.FindLiveProfileTheme(profileThemeId);

					if ((null != liveProfileTheme) && (liveProfileTheme.frames.Count > 0))
					{
						return liveProfileTheme;
					}
				}
			}
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}

		return null;
	}

	/// <summary>
	/// Nulling the shard arrays makes IsSharded false, so lookups fall back to the built-in lists.
	/// The flat lists are recreated empty so a later FlattenThemeShardsC refills them.
	/// </summary>
	public void ResetShardLists()
	{
		_publicProfileThemesSharded = null;
		_publicProfileCharsSharded = null;
		_publicProfileCutscenesSharded = null;

		_publicProfileThemes = new List<Sprite>();
		_publicProfileChars = new List<Sprite>();
	}

	/// <summary>
	/// In sharded mode, the text before the first "env" supplies the story number. That number is
	/// mapped to a pack index through StoryBundleCatalog.AnthologyByStory, and only that pack's
	/// cutscenes are searched. A sprite matches when its name ends with "+" followed by the given
	/// name. Every failed step is logged and gives null.
	/// </summary>
	public Sprite FindCutsceneSpriteG(string name)
	{
		if (IsSharded())
		{
			try
			{
				string tempAnthologyIndexStr = name;

				if (tempAnthologyIndexStr.Contains("env"))
				{
					// Only the digits before the first "env" are kept, so digits after it never
					// affect the story number.
					tempAnthologyIndexStr = tempAnthologyIndexStr.Substring(0, tempAnthologyIndexStr.IndexOf("env"));
					tempAnthologyIndexStr = GameUtils.KeepDigitChars(tempAnthologyIndexStr);

					if (null == tempAnthologyIndexStr || tempAnthologyIndexStr.Length == 0)
					{
						GameUtils.LogDebugIfOn("AssetProfileData.GetCutsceneSprite(): storyIndexStr is null or empty");

						return null;
					}

					int storyIndex = Int32.Parse(tempAnthologyIndexStr);
					if (storyIndex >= 0)
					{
						int anthologyIndex = -1;

						// A story missing from the catalog, or mapped to a pack that was never
						// registered, gives null rather than a search of other packs.
						if (StoryBundleCatalog.AnthologyByStory.TryGetValue(storyIndex, out anthologyIndex))
						{
							if ((anthologyIndex >= 0) && (anthologyIndex < _publicProfileCutscenesSharded.Length) && (null != _publicProfileCutscenesSharded[anthologyIndex]))
							{
								for (int i = 0; i < _publicProfileCutscenesSharded[anthologyIndex].Count; i++)
								{
									if (_publicProfileCutscenesSharded[anthologyIndex][i].name.EndsWith("+" + name))
									{
										return _publicProfileCutscenesSharded[anthologyIndex][i];
									}
								}
							}
							else
							{
								GameUtils.LogDebugIfOn("AssetProfileData.GetCutsceneSprite(): anthologyIndex (" + anthologyIndex.ToString() + ") is outside range");
							}
						}
						else
						{
							GameUtils.LogDebugIfOn("AssetProfileData.GetCutsceneSprite(): could not resolve anthologyIndex of storyIndex (" + storyIndex.ToString() + ")");
						}
					}
					else
					{
						GameUtils.LogDebugIfOn("AssetProfileData.GetCutsceneSprite(): storyIndex (" + storyIndex.ToString() + ") is outside range");
					}
				}
				else
				{
					GameUtils.LogDebugIfOn("AssetProfileData.GetCutsceneSprite(): invalid input data:" + tempAnthologyIndexStr);
				}
			}
			catch (Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		else
		{
			for (int i = 0; i < publicProfileCutscenes.Count; i++)
			{
				if (publicProfileCutscenes[i].name.EndsWith("+" + name))
				{
					return publicProfileCutscenes[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Looks for the asset named after the language code plus "OffensiveWords". When no name
	/// matches, it falls back to the first list entry, so the list must not be empty.
	/// </summary>
	public TextAsset FindOffensiveWordAssetF(LanguageCode contentLanguage)
	{
		for (int i = 0; i < offensiveWords.Count; i++)
		{
			if (offensiveWords[i].name.Equals(contentLanguage.ToString() + "OffensiveWords"))
			{
				return offensiveWords[i];
			}
		}

		return offensiveWords[0];
	}

	/// <summary>
	/// Returns the first sprite of the active theme list, or null when that list is null or empty.
	/// </summary>
	public Sprite GetDefaultThemeSpriteH()
	{
		try
		{
			if (IsSharded())
			{
				if ((null != _publicProfileThemes) && (_publicProfileThemes.Count > 0))
				{
					return(_publicProfileThemes[0]);
				}
			}
			else if ((null != publicProfileThemes) && (publicProfileThemes.Count > 0))
			{
				return(publicProfileThemes[0]);
			}
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}

		return null;
	}

	/// <summary>
	/// The pack index is used directly as a slot in the shard arrays and must be in the range 0 to
	/// numberOfProfilePacks. A pack whose three lists are all empty is rejected.
	/// </summary>
	public void RegisterProfilePackF(AssetProfilePack profilePackAsset
	, int numberOfProfilePacks)
	{
		if (null == profilePackAsset)
		{
			GameUtils.LogDebugIfOn("AssetProfileData.RegisterProfilePack(): _profilePackAsset is null");
			return;
		}

		if (profilePackAsset.publicProfileThemes.Count == 0 && profilePackAsset.publicProfileChars.Count == 0 && profilePackAsset.publicProfileCutscenes.Count == 0)
		{
			GameUtils.LogDebugIfOn("AssetProfileData.RegisterProfilePack(): _profilePackAsset (" + profilePackAsset.index.ToString() + ") is missing data");
			return;
		}

		// Only the first registration sizes the arrays, at numberOfProfilePacks + 1. For example,
		// 3 packs give slots 0 to 3. Later calls ignore their own count. This step also resets the
		// flat lists, so FlattenThemeShardsC must run after all packs are registered.
		if (null == _publicProfileThemesSharded || null == _publicProfileCharsSharded || null == _publicProfileCutscenesSharded)
		{
			_publicProfileThemesSharded = new List<Sprite>[numberOfProfilePacks + 1];
			_publicProfileCharsSharded = new List<Sprite>[numberOfProfilePacks + 1];
			_publicProfileCutscenesSharded = new List<Sprite>[numberOfProfilePacks + 1];

			for (int i = 0; i < numberOfProfilePacks + 1; i++)
			{
				_publicProfileThemesSharded[i] = null;
				_publicProfileCharsSharded[i] = null;
				_publicProfileCutscenesSharded[i] = null;
			}

			_publicProfileThemes = new List<Sprite>();
			_publicProfileChars = new List<Sprite>();
		}

		// A slot is filled only while it is still null, so a second pack with the same index never
		// replaces the first. The pack's list is stored by reference.
		if ((null != profilePackAsset.publicProfileThemes) && (null == _publicProfileThemesSharded[profilePackAsset.index]))
		{
			_publicProfileThemesSharded[profilePackAsset.index] = profilePackAsset.publicProfileThemes;
		}

		if ((null != profilePackAsset.publicProfileChars) && (null == _publicProfileCharsSharded[profilePackAsset.index]))
		{
			_publicProfileCharsSharded[profilePackAsset.index] = profilePackAsset.publicProfileChars;
		}

		if ((null != profilePackAsset.publicProfileCutscenes) && (null == _publicProfileCutscenesSharded[profilePackAsset.index]))
		{
			_publicProfileCutscenesSharded[profilePackAsset.index] = profilePackAsset.publicProfileCutscenes;
		}
	}

	/// <summary>
	/// Returns the flat sharded list in sharded mode and the built-in list otherwise; the sharded
	/// list stays empty until FlattenThemeShardsC has run.
	/// </summary>
	public List<Sprite> GetActiveThemeListE()
	{
		if (IsSharded())
		{
			return _publicProfileThemes;
		}

		return publicProfileThemes;
	}

	public List<Sprite> GetActiveCharListH()
	{
		if (IsSharded())
		{
			return(_publicProfileChars);
		}

		return(publicProfileChars);
	}

	/// <summary>
	/// Appends every non-null shard in index order, so pack 0's sprites come first, and sprite 0
	/// becomes the default theme. The flat lists must already exist from ResetShardLists or a
	/// registration. A list that already holds sprites is left unchanged, so repeated calls never
	/// duplicate entries.
	/// </summary>
	public void FlattenThemeShardsC()
	{
		if (_publicProfileThemes.Count == 0)
		{
			if (null != _publicProfileThemesSharded)
			{
				for (int i = 0; i < _publicProfileThemesSharded.Length; i++)
				{
					if (null != _publicProfileThemesSharded[i])
					{
						_publicProfileThemes.AddRange(_publicProfileThemesSharded[i]);
					}
				}
			}
		}

		if (_publicProfileChars.Count == 0)
		{
			if (null != _publicProfileCharsSharded)
			{
				for (int i = 0; i < _publicProfileCharsSharded.Length; i++)
				{
					if (null != _publicProfileCharsSharded[i])
					{
						_publicProfileChars.AddRange(_publicProfileCharsSharded[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// True only when all three shard arrays exist, which happens only after a RegisterProfilePackF
	/// call and before a ResetShardLists call.
	/// </summary>
	public bool IsSharded()
	{
		if ((null != _publicProfileThemesSharded) && (null != _publicProfileCharsSharded) && (null != _publicProfileCutscenesSharded))
		{
			return(true);
		}

		return(false);
	}

	/// <summary>
	/// Indexes the active theme list directly, so the list must hold at least one sprite.
	/// </summary>
	public Sprite PickRandomThemeA()
	{
		Sprite themeSprite;
		if (IsSharded())
		{
			themeSprite = _publicProfileThemes[GameUtils.RandomIntRange(0, _publicProfileThemes.Count)];
		}
		else
		{
			themeSprite = publicProfileThemes[GameUtils.RandomIntRange(0, publicProfileThemes.Count)];
		}

		return themeSprite;
	}

	public AssetLiveProfileTheme LookupLiveTheme(int profileThemeId)
	{
		return AssetLookup.FindLiveProfileTheme(profileThemeId);
	}

	/// <summary>
	/// In sharded mode, the digits in the character name choose the pack, and an exact name match
	/// is searched only within that pack. A name with no digits, or with an unregistered pack
	/// number, is logged and gives null. List.Find gives null when nothing matches.
	/// </summary>
	public Sprite FindCharSpriteD(string charName, bool considerCDNPreviews)
	{
		if (IsSharded())
		{					
			try
			{
				string tempAnthologyIndexStr = GameUtils.KeepDigitChars(charName);
				if(null == tempAnthologyIndexStr || tempAnthologyIndexStr.Length == 0)
				{
					GameUtils.LogDebugIfOn(@"AssetProfileData.GetCharSprite(): anthologyIndexStr is null or empty");
					return null;
				}
				int anthologyIndex = Int32.Parse(tempAnthologyIndexStr);
				if(anthologyIndex >= 0 && anthologyIndex < _publicProfileCharsSharded.Length && (null != _publicProfileCharsSharded[anthologyIndex]))
				{
					return _publicProfileCharsSharded[anthologyIndex].Find(n => n.name == charName);
				}

				GameUtils.LogDebugIfOn("AssetProfileData.GetCharSprite(): anthologyIndex (" + anthologyIndex.ToString() + ") is outside range");
				return null;
			}
			catch(Exception e)
			{
				GameUtils.LogException3(e);
				return null;
			}
		}

		return publicProfileChars.Find(n => n.name == charName);
	}

	/// <summary>
	/// Resolution order: a live theme's first frame, then TryGetPlainThemeSprite, then the default
	/// theme. A live-theme key never reaches the name lookup below unless its parse throws.
	/// </summary>
	public Sprite FindThemeSpriteF(string profileThemeName)
	{
		Sprite thmSpr = null;

		try
		{
			if (profileThemeName.StartsWith(AssetGroup.AssetLiveProfileTheme.ToString().ToLower()))
			{
				int profileThemeId = Int32.Parse(GameUtils.KeepDigitChars(profileThemeName));
				if (profileThemeId >= 0)
				{
					AssetLiveProfileTheme liveProfileTheme = AssetLookup.FindLiveProfileTheme(profileThemeId);

					if ((null != liveProfileTheme) && (liveProfileTheme.frames.Count > 0))
					{
						return(liveProfileTheme.frames[0]);
					}

					Sprite cdnSprite = TryGetPlainThemeSprite(profileThemeId);
					if (null != cdnSprite)
					{
						return(cdnSprite);
					}
				}

				// Reached for a negative id, or when neither a live nor a plain sprite exists.
				return GetDefaultThemeSpriteH();
			}
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}

		// Non-live names are resolved the same way as characters. In sharded mode, the digits pick
		// the pack for an exact name match; otherwise the built-in list is searched.
		thmSpr = null;
		if (IsSharded())
		{
			try
			{
				int anthologyIndex = Int32.Parse(GameUtils.KeepDigitChars(profileThemeName));

				if (anthologyIndex >= 0 && anthologyIndex < _publicProfileThemesSharded.Length && (null != _publicProfileThemesSharded[anthologyIndex]))
				{
					thmSpr = _publicProfileThemesSharded[anthologyIndex].Find(n => n.name == profileThemeName);
				}
				else
				{
					GameUtils.LogDebugIfOn("AssetProfileData.GetThemeSprite(): anthologyIndex (" + anthologyIndex.ToString() + ") is outside range");
				}
			}
			catch (Exception e)
			{
				GameUtils.LogException3(e);
			}
		}
		else
		{
			thmSpr = publicProfileThemes.Find(n => n.name == profileThemeName);
		}

		if (null != thmSpr)
		{
			return(thmSpr);
		}

		// When no sprite matches, the first theme of the active list is returned, which throws if
		// that list is empty.
		if (IsSharded())
		{
			return(_publicProfileThemes[0]);
		}

		return(publicProfileThemes[0]);
	}

	/// <summary>
	/// Parses the "loveInterestsBalance" array once and caches it. After a failed parse, the cache
	/// stays null, so callers get null and the next call tries again.
	/// </summary>
	public JSONArray LoadTopMatchBalance()
	{
		try
		{
			if(null == topMatchBalanceJsonArray)
			{
				JSONObject obj = (JSONObject)JSONNode.Parse(topMatchBalance.text);
				topMatchBalanceJsonArray = obj["loveInterestsBalance"].AsArray;
			}
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}
		
		return(topMatchBalanceJsonArray);
	}

	/// <summary>
	/// A negative index, or a missing table, returns the whole table unchanged. An anthology with
	/// no entries gets a new empty array. The grouping is built on the first call with a valid
	/// index and never rebuilt.
	/// </summary>
	public JSONArray GetAnthologyEntriesByAnt(int anthologyIndex)
	{
		JSONArray validTopMatchBalanceArray = LoadTopMatchBalance();
		if (anthologyIndex < 0 || null == validTopMatchBalanceArray)
		{
			return validTopMatchBalanceArray;
		}

		try
		{
			if (null == topMatchBalanceByAnthology)
			{
				topMatchBalanceByAnthology = new Dictionary<int, JSONArray>();
				for (int i = 0; i < validTopMatchBalanceArray.Count; i++)
				{
					int balAnt = validTopMatchBalanceArray[i].AsObject["ant"].AsInt;

					if (false == topMatchBalanceByAnthology.ContainsKey(balAnt))
					{
						topMatchBalanceByAnthology.Add(balAnt, new JSONArray());
					}

					topMatchBalanceByAnthology[balAnt].Add(validTopMatchBalanceArray[i]);
				}
			}

			JSONArray validEntries = null;
			if (topMatchBalanceByAnthology.TryGetValue(anthologyIndex, out validEntries))
			{
				return(validEntries);
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}

		return(new JSONArray());
	}

	/// <summary>
	/// Returns the anthology's entries when any of their "oid" values equals the given oid once
	/// spaces are removed. If none match, or an error occurs, it returns the whole table instead.
	/// </summary>
	public JSONArray GetAnthologyEntriesOidMatch(int anthologyIndex, string oid)
	{
		JSONArray validTopMatchBalanceArray = GetAnthologyEntriesByAnt(anthologyIndex);
		// For a null oid, the anthology's entries are returned without any oid check.
		if (anthologyIndex < 0 || null == validTopMatchBalanceArray || oid == null)
		{
			return validTopMatchBalanceArray;
		}

		try
		{
			string trimmedOid = oid.Replace(" ", "");
			for (int i = 0; i < validTopMatchBalanceArray.Count; i++)
			{
				string probeOid = validTopMatchBalanceArray[i].AsObject["oid"];
				if (((probeOid != null) && probeOid.Replace(" ", "").Equals(trimmedOid)))
				{
					return(validTopMatchBalanceArray);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}

		return(LoadTopMatchBalance());
	}

	/// <summary>
	/// Spaces are removed from each entry's "sprite" value but not from searchStr. For example, a
	/// sprite value of "ab 1" matches the search "ab1". The first matching entry with a non-blank
	/// oid wins, and its oid is returned without spaces. Empty input or no match gives an empty
	/// string.
	/// </summary>
	public string LookupBalanceStringE(string searchStr)
	{
		try
		{
			if(null == searchStr || searchStr.Length == 0) { 
				return "";
			}

			JSONArray latestTopMatchBalanceArray = LoadTopMatchBalance();
			if (null == latestTopMatchBalanceArray)
			{
				return "";
			}

			for (int i = 0; i < latestTopMatchBalanceArray.Count; i++)
			{
				JSONObject entry = latestTopMatchBalanceArray[i].AsObject;
				string pretemSpriteIDDataString = entry["sprite"];
				if (pretemSpriteIDDataString != null && pretemSpriteIDDataString.Replace(" ", "").Equals(searchStr))
				{
					string entryOid = entry["oid"];
					if (entryOid != null && entryOid.Replace(" ", "").Length > 0)
					{
						return entryOid.Replace(" ", "");
					}
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}

		return "";
	}

	/// <summary>
	/// Fills the cached list once with each entry's "a" value. While the list is empty, each call
	/// parses again. The cached list itself is returned, so a caller that edits it changes the
	/// cache.
	/// </summary>
	public List<string> LoadAchievementNamesF()
	{
		try
		{
			if (availableAchievementsBalanceList.Count == 0)
			{
				JSONObject obj = (JSONObject)JSONNode.Parse(availableAchievementsBalance.text);
				JSONArray achievementList = obj["availableAchievementsBalance"].AsArray;
				for (int i = 0; i < achievementList.Count; i++)
				{
					JSONObject child = achievementList[i].AsObject;
					availableAchievementsBalanceList.Add(child["a"]);
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
		return availableAchievementsBalanceList;
	}

	/// <summary>
	/// Returns the manager's list itself rather than a copy.
	/// </summary>
	public List<AssetLiveProfileTheme> GetLiveThemeAssetsA() => AssetsManager
			.Instance2.liveProfileThemesAssets;

	/// <summary>
	/// Uses the same test as FindLiveThemeFromKeyD but reports only whether a theme with frames
	/// exists.
	/// </summary>
	public bool IsLiveThemeKeyWithFrames(string profileThemeFileName)
	{
		try
		{
			if (profileThemeFileName.StartsWith(AssetGroup.AssetLiveProfileTheme.ToString().ToLower()))
			{
				int profileThemeId = Int32.Parse(GameUtils.KeepDigitChars(profileThemeFileName));

				if (profileThemeId >= 0)
				{
					AssetLiveProfileTheme liveProfileTheme = AssetLookup.FindLiveProfileTheme(profileThemeId);

					if ((null != liveProfileTheme) && (liveProfileTheme.frames.Count > 0))
					{
						return(true);
					}
				}
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}

		return(false);
	}

	public static bool IsPrefixedKeyC(string fileName)
	{
		if (fileName != null)
		{
			return fileName.StartsWith(AssetGroup.AssetLiveProfileTheme.ToString().ToLower());
		}

		return false;
	}

	/// <summary>
	/// Returns -1 for a null or unprefixed key, or when its digits do not parse. Int32.TryParse
	/// gives false both for no digits and for a value beyond the int range, so neither case throws.
	/// </summary>
	public static int TryParseKeyIndexC(string fileName)
	{
		try
		{
			if (false == IsPrefixedKeyC(fileName))
			{
				return(-1);
			}

			string idStr = GameUtils.KeepDigitChars(fileName);

			int profileThemeId = -1;
			if (false == Int32.TryParse(idStr, out profileThemeId))
			{
				return(-1);
			}

			return(profileThemeId);
		}
		catch(Exception e)
		{
			GameUtils.LogException3(e);
		}

		return -1;
	}
}
