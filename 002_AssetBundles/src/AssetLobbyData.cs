/*
 * Holds editor-set links, per-language update notices, sprite lists and balance TextAssets, and
 * answers lookups over them. The censoring checks parse their JSON balance files on first call
 * into non-serialized caches and reuse them after that. Any exception in those checks is logged
 * and turned into a negative answer. Sprite getters index the serialized lists directly, while the
 * badge getters check bounds and return null. Data hubs exist once per asset instance, and each
 * accessor hands the matching TextAsset to its hub through a hub method before returning that same
 * shared hub.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu attribute lets the asset be created from the editor's Create menu. Field initializers
/// only give defaults, and values saved in the asset replace them.
/// </summary>
[CreateAssetMenu(fileName = "assetLobbyData", menuName = "ROMANCE/Create assetLobbyData", order = 1)]
public partial class AssetLobbyData : ScriptableObject
{
	/// <summary>
	/// These are runtime-only hubs. NonSerialized stops Unity from saving them, so each is built
	/// with the loaded asset instance and shared by every caller of its accessor.
	/// </summary>
	[System.NonSerialized]
	private LoungeDataLoader loveInterestsLoungesHub = new LoungeDataLoader();

	[System.NonSerialized]
	private AvatarCollectionCatalog avatarCollectionsSettingsHub = new AvatarCollectionCatalog();

	[System.NonSerialized]
	private FranchiseRepository franchisesHub = new FranchiseRepository();

	[System.NonSerialized]
	private ExploreConceptCatalog exploreHub = new ExploreConceptCatalog();

	[System.NonSerialized]
	private ReleaseTimelineHub releaseTimelineHub = new ReleaseTimelineHub();

	[System.NonSerialized]
	private JsonEntryCatalog newReleasesHub = new JsonEntryCatalog();

	[System.NonSerialized]
	private JsonIntLookup assetStoryNpcOffsetsHub = new JsonIntLookup();

	/// <summary>
	/// Store, social and legal addresses. The strings here are defaults, and the values saved in
	/// the asset take precedence.
	/// </summary>
	public string standalonePageLink = "https://studio.example/en/projects/story-game";

	public string steamPageLink = "https://store.steampowered.com/app/STEAM_APP_ID/";

	public string googlePlayAppLinkCustom = "market://details?id=APP_PACKAGE_ID";

	public string googlePlayAppLinkCustomRu = "market://details?id=APP_PACKAGE_ID_RU";

	public string amazonAppLinkCustom = "https://amazon.com/dp/AMAZON_APP_ID/";

	public string iTunesApplLinkCustom = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID";

	public string iTunesApplLinkCustomRu = "itms-apps://itunes.apple.com/app/idAPP_STORE_ID_RU";

	public string newsletterSignUpEn = "https://newsletter.example/en";

	public string newsletterSignUpRu = "https://newsletter.example/ru";

	public string facebookLink = "https://facebook.com/profile.php?id=FACEBOOK_PAGE_ID";

	public string tiktokLink = "https://tiktok.com/@examplegame";

	public string telegramLink = "https://telegram.me/examplegame";

	public string telegramLinkEn = "https://telegram.me/examplegame_en";

	public string vkontakteLink = "https://vk.com/examplegame";

	public string blueskyLink = "https://bsky.app/profile/examplegame.bsky.social";

	public string redditLink = "https://reddit.com/r/ExampleGame/";

	public string instagramLink = "https://instagram.com/_u/examplegame/";

	public string twitterLink = "https://x.com/examplegame";

	public string tumblrLink = "https://www.tumblr.com/examplegame";

	public string pinterestLink = "https://www.pinterest.com/examplegame/";

	public string threadsLink = "https://www.threads.net/@examplegame";

	public string youtubeLink = "https://www.youtube.com/channel/YOUTUBE_CHANNEL_ID";

	public string onlineResourcesLink = "https://game.example/";

	public string onlineResourcesLinkEn = "https://game.example/en/";

	public string privacyLink = "https://studio.example/privacy/";

	public string termsLink = "https://studio.example/terms-of-use/";

	/// <summary>
	/// Next-update notice text, one field per language.
	/// </summary>
	public string nextUpdateIntervalEn;

	public string nextUpdateIntervalRu;

	public string nextUpdateIntervalTr;

	public string nextUpdateIntervalPl;

	public string nextUpdateIntervalEs;

	public string nextUpdateIntervalDe;

	public string nextUpdateIntervalRo;

	public string nextUpdateIntervalCz;

	public string nextUpdateIntervalFr;

	/// <summary>
	/// The welcome notice id, its language list and its image are plain fields, and nothing here
	/// parses them.
	/// </summary>
	public string updateWelcomeId;

	public string updateWelcomeSupportedLangs;

	public Sprite updateWelcomeSprite;

	public List<Sprite> socialStatsLevelSprites;

	public List<Sprite> socialStatsRankSprites;

	public List<Sprite> achievementLockedSprites;

	public int maxAnthologyIndex;

	public List<Sprite> collectableCardRaritiesSprites;

	public int maxCollectableCardId;

	/// <summary>
	/// Censored id lists are kept as raw strings, and no method in this class splits them.
	/// </summary>
	public string unsupportedLiveProfileThemesCensored = "";

	public int maxLiveProfileThemeId;

	public string unsupportedCollectableCardsCensored = "";

	/// <summary>
	/// Indexed by badge id. Each badge holds unlocked and locked sprite lists, both indexed by
	/// level.
	/// </summary>
	public List<SocialStatBadge> socialStatsBadges;

	public Sprite unknownProfileIconSprite;

	public List<Sprite> specialCurrenciesSprites;

	public Sprite goldSubscriptionSprite;

	public Sprite premSubscriptionSprite;

	public Sprite percentSubscriptionSprite;

	public Sprite freeChoiceSubscriptionSprite;

	public GameObject storyInterfaceHeaderManagerPrefab;

	public GameObject storyInterfaceHeaderManagerPrefabV2;

	public GameObject storyInterfaceFastForwardManagerPrefab;

	public GameObject storyInterfaceAutoReaderManagerPrefab;

	public Sprite multiverseLogoEn;

	public Sprite multiverseLogoRu;

	/// <summary>
	/// The three censoring files are parsed lazily into the caches below, and the other balance
	/// files are handed to the hubs.
	/// </summary>
	public TextAsset censoringBalance;

	public TextAsset spriceCensoringBalance;

	public TextAsset topMatchCensoringBalance;

	public TextAsset loveInterestsLoungeSettingsBalance;

	public TextAsset loveInterestsLoungeMappingBalance;

	public TextAsset loveInterestsLoungeMappingRulesBalance;

	public TextAsset loveInterestsLoungePropsBalance;

	public TextAsset avatarCollectionsSettingsBalance;

	public TextAsset franchisesBalance;

	public string franchisesLanguages;

	public TextAsset exploreBalance;

	public string exploreLanguages;

	public TextAsset releaseTimelineBalance;

	public TextAsset newReleasesBalance;

	public TextAsset assetStoryNpcOffsets;

	/// <summary>
	/// Comma-separated list read by IsDiscontinuedLanguage. Entries are trimmed and compared
	/// case-insensitively.
	/// </summary>
	public string discontinuedLanguages;

	/// <summary>
	/// Per-language anthology strings, stored as given and not parsed in this class.
	/// </summary>
	public string completedAnthologiesForBadgesEn;

	public string completedAnthologiesForBadgesRu;

	public string completedAnthologiesForBadgesCensoredRu;

	public string completedAnthologiesForBadgesTr;

	public string completedAnthologiesForBadgesPl;

	public string completedAnthologiesForBadgesRo;

	public string completedAnthologiesForBadgesEs;

	public string completedAnthologiesForBadgesCz;

	public string completedAnthologiesForBadgesDe;

	public string completedAnthologiesForBadgesFr;

	/// <summary>
	/// Lazy caches, where null means not yet parsed. Because they are not serialized, each new
	/// asset instance starts with them empty.
	/// </summary>
	[System.NonSerialized]
	private List<string>[] censoringBalanceList;

	[System.NonSerialized]
	private List<string> spriteCensoringBalanceList;

	[System.NonSerialized]
	private List<string> topMatchCensoringBalanceList;

	/// <summary>
	/// Answers whether an expression appears in the top-match censoring file. Matching is by suffix
	/// for rarities and exact otherwise.
	/// </summary>
	public bool IsTopMatchCensored(string searchedExpression, bool isRarity)
	{
		try
		{
			// The first call keeps the "s" string of each element in the
			// "topMatchCensoringBalance" array. If parsing throws partway, the list keeps the
			// entries added so far and is not parsed again.
			if (topMatchCensoringBalanceList == null)
			{
				topMatchCensoringBalanceList = new List<string>();
				JSONArray jSONArray = JSON.Parse(topMatchCensoringBalance.text)["topMatchCensoringBalance"].AsArray;
				for (int i = 0; i < jSONArray.Count; i++)
				{
					JSONObject asObject = jSONArray[i].AsObject;
					topMatchCensoringBalanceList.Add(asObject["s"]);
				}
			}
			if (topMatchCensoringBalanceList != null)
			{
				// Rarity lookups match by suffix. Searching "2" builds "+2", so an entry "x+2"
				// matches while "x+12" does not.
				if (isRarity)
				{
					string b = "+" + searchedExpression;
					int count = topMatchCensoringBalanceList.Count;
					for (int j = 0; j < count; j++)
					{
						if (topMatchCensoringBalanceList[j].EndsWith(b))
						{
							return true;
						}
					}
				}
				else if (topMatchCensoringBalanceList.Contains(searchedExpression))
				{
					return true;
				}
			}
		}
		catch (System.Exception exception)
		{
			// An unassigned balance file, malformed JSON or any other failure is logged and
			// reported as not censored.
			GameUtils.LogException3(exception);
		}
		return false;
	}

	/// <summary>
	/// Works like IsTopMatchCensored but over the sprite censoring file, whose root key is
	/// "spriteCensoringBalance". Its cache is separate, so each file is parsed at most once.
	/// </summary>
	public bool IsSpriteCensored(string searchedExpression, bool isRarity)
	{
		try
		{
			if (spriteCensoringBalanceList == null)
			{
				spriteCensoringBalanceList = new List<string>();
				JSONArray jSONArray = JSON.Parse(spriceCensoringBalance.text)["spriteCensoringBalance"].AsArray;
				for (int i = 0; i < jSONArray.Count; i++)
				{
					JSONObject asObject = jSONArray[i].AsObject;
					spriteCensoringBalanceList.Add(asObject["s"]);
				}
			}
			if (spriteCensoringBalanceList != null)
			{
				if (isRarity)
				{
					string suffix = "+" + searchedExpression;
					int count = spriteCensoringBalanceList.Count;
					for (int j = 0; j < count; j++)
					{
						if (spriteCensoringBalanceList[j].EndsWith(suffix))
						{
							return true;
						}
					}
				}
				else if (spriteCensoringBalanceList.Contains(searchedExpression))
				{
					return true;
				}
			}
		}
		catch (System.Exception exception)
		{
			GameUtils.LogException3(exception);
		}
		return false;
	}

	/// <summary>
	/// Picks the badge's unlocked or locked sprite list, then the level within it. For example,
	/// badgeId 2 and levelId 3 while locked, with three locked sprites, goes past the end and
	/// returns null. A badge id past the end of the list also gives null.
	/// </summary>
	public Sprite GetSocialBadgeSprite(int badgeId, int levelId, bool isBadgeUnlocked)
	{
		if (badgeId < socialStatsBadges.Count)
		{
			if (isBadgeUnlocked)
			{
				if (levelId < socialStatsBadges[badgeId].sprites.Count)
				{
					return socialStatsBadges[badgeId].sprites[levelId];
				}
			}
			else if (levelId < socialStatsBadges[badgeId].spritesLocked.Count)
			{
				return socialStatsBadges[badgeId].spritesLocked[levelId];
			}
		}
		return null;
	}

	/// <summary>
	/// These four wrappers forward their arguments unchanged to GetSocialBadgeSprite.
	/// </summary>
	public Sprite GetBadgeSpriteByTier(int badgeId, int levelId, bool isBadgeUnlocked)
	{
		return GetSocialBadgeSprite(badgeId, levelId, isBadgeUnlocked);
	}

	public Sprite GetBadgeSpriteForStatus(int badgeId, int levelId, bool isBadgeUnlocked)
	{
		return GetSocialBadgeSprite(badgeId, levelId, isBadgeUnlocked);
	}

	public Sprite GetBadgeSpriteByIndex(int badgeId, int levelId, bool isBadgeUnlocked)
	{
		return GetSocialBadgeSprite(badgeId, levelId, isBadgeUnlocked);
	}

	public Sprite GetBadgeSpriteForState(int badgeId, int levelId, bool isBadgeUnlocked)
	{
		return GetSocialBadgeSprite(badgeId, levelId, isBadgeUnlocked);
	}

	/// <summary>
	/// Indexes the level sprites directly. An index outside the list throws
	/// ArgumentOutOfRangeException instead of returning null, and the next four getters behave the
	/// same way.
	/// </summary>
	public Sprite GetSocialStatsLevelSprite(int levelIndex)
	{
		return socialStatsLevelSprites[levelIndex];
	}

	public Sprite GetLevelSpriteById(int levelIndex)
	{
		return socialStatsLevelSprites[levelIndex];
	}

	public Sprite GetLevelSpriteForIndex(int levelIndex)
	{
		return socialStatsLevelSprites[levelIndex];
	}

	public Sprite GetSocialLevelSpriteAt(int levelIndex)
	{
		return socialStatsLevelSprites[levelIndex];
	}

	public Sprite GetLevelSpriteForBadge(int levelIndex)
	{
		return socialStatsLevelSprites[levelIndex];
	}

	/// <summary>
	/// ThresholdLookup.ResolveLootTier turns the xp value into an index first. The level list and
	/// the rank list must each be long enough for every index it can return.
	/// </summary>
	public Sprite GetMappedLevelSprite(int xp)
	{
		return socialStatsLevelSprites[ThresholdLookup.ResolveLootTier(xp)];
	}

	public Sprite GetRankSpriteForIndex(int xp)
	{
		return socialStatsRankSprites[ThresholdLookup.ResolveLootTier(xp)];
	}

	/// <summary>
	/// Scans badges in order, checking each badge's unlocked sprites before its locked ones. It
	/// returns the first exact, case-sensitive name match, or null if there is none.
	/// </summary>
	public Sprite FindBadgeSpriteByName(string spriteName)
	{
		int count = socialStatsBadges.Count;
		for (int i = 0; i < count; i++)
		{
			if (socialStatsBadges[i].sprites.Count > 0)
			{
				int count2 = socialStatsBadges[i].sprites.Count;
				for (int j = 0; j < count2; j++)
				{
					if (socialStatsBadges[i].sprites[j].name.Equals(spriteName))
					{
						return socialStatsBadges[i].sprites[j];
					}
				}
			}
			// A badge with no locked sprites moves straight on to the next badge.
			if (socialStatsBadges[i].spritesLocked.Count <= 0)
			{
				continue;
			}
			int count3 = socialStatsBadges[i].spritesLocked.Count;
			for (int k = 0; k < count3; k++)
			{
				if (socialStatsBadges[i].spritesLocked[k].name.Equals(spriteName))
				{
					return socialStatsBadges[i].spritesLocked[k];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The rarity value indexes the rarity sprite list directly. The three getters are identical
	/// and throw when the index is out of range.
	/// </summary>
	public Sprite GetCardRaritySpriteById(int cardRarity)
	{
		return collectableCardRaritiesSprites[cardRarity];
	}

	public Sprite GetCollectableCardRaritySprite(int cardRarity)
	{
		return collectableCardRaritiesSprites[cardRarity];
	}

	public Sprite GetCollectableCardSprite(int cardRarity)
	{
		return collectableCardRaritiesSprites[cardRarity];
	}

	/// <summary>
	/// Counts badges that have at least one unlocked sprite and are currently available.
	/// </summary>
	public int CountBadgesInRange()
	{
		int recordCount = RecordStore.Instance.CountRecords();
		int badgeCount = 0;
		for (int i = 0; i < socialStatsBadges.Count; i++)
		{
			bool isAvailable = true;
			// Badge ids 100 to 199 are tied to records, so badge i uses record i - 100. It counts
			// only if that record exists, passes HasRevisionAtMost against the app revision and
			// has HasQfbFlag. For example, i = 105 with 3 records gives record 5, which does not
			// exist, so the badge is skipped; ids outside this band need only sprites.
			if (i >= 100 && i < 200)
			{
				int recordIndex = i - 100;
				if (recordIndex < recordCount)
				{
					if (!RecordStore.Instance.HasRevisionAtMost(recordIndex, AppManager.Instance.GetRevision()) || !RecordStore.Instance.HasQfbFlag(recordIndex))
					{
						isAvailable = false;
					}
				}
				else
				{
					isAvailable = false;
				}
			}
			if (isAvailable && socialStatsBadges[i].sprites.Count > 0)
			{
				badgeCount++;
			}
		}
		return badgeCount;
	}

	public List<int> GetLockedCardIds()
	{
		return new List<int>();
	}

	public List<int> GetUnlockedBadgeIds()
	{
		return new List<int>();
	}

	public List<int> GetRewardIds()
	{
		return new List<int>();
	}

	public List<int> GetPendingLevelIds()
	{
		return new List<int>();
	}

	public List<int> GetHiddenProfileIds()
	{
		return new List<int>();
	}

	/// <summary>
	/// True only when the settings, mapping and props files are all assigned, and the mapping-rules
	/// file is not part of the test. AreLoveInterestsLoungeAssetsReady repeats the same check.
	/// </summary>
	public bool HasLoveInterestsLoungeAssets()
	{
		return loveInterestsLoungeSettingsBalance != null && loveInterestsLoungeMappingBalance != null && loveInterestsLoungePropsBalance != null;
	}

	/// <summary>
	/// Both getters return the shared lounge hub as it is, without passing it any asset.
	/// </summary>
	public LoungeDataLoader GetLoveInterestsLoungesHub()
	{
		return loveInterestsLoungesHub;
	}

	public LoungeDataLoader GetLoveInterestsHub()
	{
		return loveInterestsLoungesHub;
	}

	public bool AreLoveInterestsLoungeAssetsReady()
	{
		return loveInterestsLoungeSettingsBalance != null && loveInterestsLoungeMappingBalance != null && loveInterestsLoungePropsBalance != null;
	}

	/// <summary>
	/// All three getters return the same avatar hub instance without touching it.
	/// </summary>
	public AvatarCollectionCatalog GetAvatarCollectionsSettingsHub()
	{
		return avatarCollectionsSettingsHub;
	}

	public AvatarCollectionCatalog GetAvatarSettingsHub()
	{
		return avatarCollectionsSettingsHub;
	}

	public AvatarCollectionCatalog GetAvatarSettingsHubAlt()
	{
		return avatarCollectionsSettingsHub;
	}

	public bool HasFranchisesAsset()
	{
		return franchisesBalance != null;
	}

	public bool HasFranchisesSource()
	{
		return franchisesBalance != null;
	}

	public bool HasFranchisesAssetLoaded()
	{
		return franchisesBalance != null;
	}

	/// <summary>
	/// Each franchise accessor passes the franchise file to the shared hub through a different hub
	/// method and returns that same instance. All callers therefore see one hub.
	/// </summary>
	public FranchiseRepository LoadFranchisesHub()
	{
		franchisesHub.OfferDataAsset(franchisesBalance);
		return franchisesHub;
	}

	public FranchiseRepository RefreshFranchisesHub()
	{
		franchisesHub.BindDataAsset(franchisesBalance);
		return franchisesHub;
	}

	public FranchiseRepository ResetFranchisesHub()
	{
		franchisesHub.AcceptDataAsset(franchisesBalance);
		return franchisesHub;
	}

	public FranchiseRepository ReloadFranchisesHub()
	{
		franchisesHub.PassDataAsset(franchisesBalance);
		return franchisesHub;
	}

	/// <summary>
	/// Splits the list on commas, then trims and lowercases each entry and compares it with the
	/// lowercased text of the key. For example, "En, ru" matches a key whose text is "RU" through
	/// "ru". A null or empty list gives false, and exceptions are logged and give false.
	/// </summary>
	public bool IsFranchiseLanguage(LanguageCode languageKey)
	{
		try
		{
			if (franchisesLanguages != null && franchisesLanguages.Length > 0)
			{
				string[] array = franchisesLanguages.Split(',');
				int num = array.Length;
				for (int i = 0; i < num; i++)
				{
					if (array[i].Trim().ToLower().Equals(languageKey.ToString().ToLower()))
					{
						return true;
					}
				}
			}
			return false;
		}
		catch (System.Exception exception)
		{
			GameUtils.LogException3(exception);
			return false;
		}
	}

	public bool HasExploreAsset()
	{
		return exploreBalance != null;
	}

	public bool HasExploreSource()
	{
		return exploreBalance != null;
	}

	public bool HasExploreSourceLoaded()
	{
		return exploreBalance != null;
	}

	/// <summary>
	/// The explore accessors pass the explore file to the shared hub through
	/// ProvideDataAssetIfUnset or BindDataAssetIfUnset, and both return the same hub.
	/// </summary>
	public ExploreConceptCatalog LoadExploreHub()
	{
		exploreHub.ProvideDataAssetIfUnset(exploreBalance);
		return exploreHub;
	}

	public ExploreConceptCatalog ReloadExploreHub()
	{
		exploreHub.BindDataAssetIfUnset(exploreBalance);
		return exploreHub;
	}

	/// <summary>
	/// Uses the same comma-list matching as IsFranchiseLanguage, over exploreLanguages.
	/// </summary>
	public bool IsExploreLanguage(LanguageCode languageKey)
	{
		try
		{
			if (exploreLanguages != null && exploreLanguages.Length > 0)
			{
				string[] array = exploreLanguages.Split(',');
				int num = array.Length;
				for (int i = 0; i < num; i++)
				{
					if (array[i].Trim().ToLower().Equals(languageKey.ToString().ToLower()))
					{
						return true;
					}
				}
			}
			return false;
		}
		catch (System.Exception exception)
		{
			GameUtils.LogException3(exception);
			return false;
		}
	}

	/// <summary>
	/// The release timeline, new releases and NPC offset accessors follow one pattern: hand the
	/// file to the hub with one of its SetSourceAsset methods, then return the shared hub.
	/// </summary>
	public ReleaseTimelineHub PrepareReleaseTimelineHub()
	{
		releaseTimelineHub.SetSourceAsset13(releaseTimelineBalance);
		return releaseTimelineHub;
	}

	public ReleaseTimelineHub LoadReleaseTimelineHub()
	{
		releaseTimelineHub.SetSourceAsset10(releaseTimelineBalance);
		return releaseTimelineHub;
	}

	public JsonEntryCatalog LoadNewReleasesHub()
	{
		newReleasesHub.SetSourceAsset25(newReleasesBalance);
		return newReleasesHub;
	}

	public JsonEntryCatalog RefreshNewReleasesHub()
	{
		newReleasesHub.SetSourceAsset20(newReleasesBalance);
		return newReleasesHub;
	}

	public JsonEntryCatalog ReloadNewReleasesHub()
	{
		newReleasesHub.SetSourceAsset12(newReleasesBalance);
		return newReleasesHub;
	}

	public JsonIntLookup GetAssetStoryNpcOffsetsHub()
	{
		assetStoryNpcOffsetsHub.SetSourceAsset1(assetStoryNpcOffsets);
		return assetStoryNpcOffsetsHub;
	}

	public JsonIntLookup RefreshAssetStoryNpcOffsetsHub()
	{
		assetStoryNpcOffsetsHub.SetSourceAsset1(assetStoryNpcOffsets);
		return assetStoryNpcOffsetsHub;
	}

	/// <summary>
	/// Uses the same comma-list matching over discontinuedLanguages. A null or empty list gives
	/// false for every key.
	/// </summary>
	public bool IsDiscontinuedLanguage(LanguageCode languageKey)
	{
		try
		{
			if (discontinuedLanguages != null && discontinuedLanguages.Length > 0)
			{
				string[] array = discontinuedLanguages.Split(',');
				int num = array.Length;
				for (int i = 0; i < num; i++)
				{
					if (array[i].Trim().ToLower().Equals(languageKey.ToString().ToLower()))
					{
						return true;
					}
				}
			}
			return false;
		}
		catch (System.Exception exception)
		{
			GameUtils.LogException3(exception);
			return false;
		}
	}

	/// <summary>
	/// Looks up the comma-separated code list for a character position within a replacement group.
	/// It returns a value derived from the character when the character is in that list, and -1
	/// otherwise.
	/// </summary>
	public int GetCensorCodeResult(int charIndex, int replacementGroup, int charAsAsciiNumber)
	{
		try
		{
			if (censoringBalanceList == null)
			{
				// The first call builds five parallel lists, where list k holds the "c" + k field
				// of every "censoringBalance" entry. So censoringBalanceList[g][i] is entry i's
				// string for c0 to c4.
				censoringBalanceList = new List<string>[5];
				for (int i = 0; i < censoringBalanceList.Length; i++)
				{
					censoringBalanceList[i] = new List<string>();
				}
				JSONArray asArray = JSON.Parse(censoringBalance.text)["censoringBalance"].AsArray;
				int count = asArray.Count;
				for (int j = 0; j < count; j++)
				{
					JSONObject asObject = asArray[j].AsObject;
					for (int k = 0; k < censoringBalanceList.Length; k++)
					{
						string s = asObject["c" + k];
						censoringBalanceList[k].Add(s);
					}
				}
			}
			// A group of 5 or more, a position past the last entry, or a null or empty string all
			// fall through to -1. Negative values throw, are caught, and also give -1.
			if (replacementGroup < censoringBalanceList.Length && charIndex < censoringBalanceList[replacementGroup].Count && censoringBalanceList[replacementGroup][charIndex] != null && censoringBalanceList[replacementGroup][charIndex].Length > 0)
			{
				// The string is parsed again on every call, because the integer arrays are not
				// cached.
				int[] array = GameUtils.ParseIntArrayAlt(censoringBalanceList[replacementGroup][charIndex], ',');
				if (array != null)
				{
					int num = 0;
					while (true)
					{
						int num2 = num;
						int num3 = array.Length;
						if (num2 >= num3)
						{
							break;
						}
						if (array[num] == charAsAsciiNumber)
						{
							// For example, 65 found in the list gives (65 + 50) * 100 + 100 =
							// 11600. Only the first match matters.
							return ((charAsAsciiNumber + 50) * 100) + 100;
						}
						num++;
					}
				}
			}
		}
		catch (System.Exception exception)
		{
			// Parse or lookup failures are logged and give the -1 below.
			GameUtils.LogException3(exception);
		}
		return -1;
	}
}
