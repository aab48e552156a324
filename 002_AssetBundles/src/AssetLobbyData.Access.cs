/*
 * Other names the callers use for AssetLobbyData's tables and lookups; each calls the one it
 * stands for.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AssetLobbyData : ScriptableObject
{
    /// <summary>
    /// True when the text may be shown (not censored).
    /// </summary>
    public bool IsCutsceneAssetAvailable(string searchedExpression, bool isRarity)
    {
        return !IsSpriteCensored(searchedExpression, isRarity);
    }

    /// <summary>
    /// Raises maxLiveProfileThemeId to the highest live profile theme index loaded.
    /// </summary>
    public void RefreshProfileThemeMaximum()
    {
        if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.liveProfileThemesAssets)
        {
            return;
        }
        foreach (AssetLiveProfileTheme theme in AssetsManager.Instance2.liveProfileThemesAssets)
        {
            if (null != theme && theme.index > maxLiveProfileThemeId)
            {
                maxLiveProfileThemeId = theme.index;
            }
        }
    }

    // The love-interests lounge tables.
    public LoungeDataLoader GetCharacterLoader() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetData() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetDataFileManager() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetGroupLoader() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetLoader() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetLoungeCatalog() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetLoungeData() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetLoungeGroups() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetShopLoungeCatalog() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetTable() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader GetUnlockData() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader OCKGFBJOFDL() { return GetLoveInterestsLoungesHub(); }
    public LoungeDataLoader LHIAJDOMPAE() { return GetLoveInterestsLoungesHub(); }

    // The avatar collections settings.
    public AvatarCollectionCatalog GetAvatarCollectionsSettingsBalance() { return GetAvatarCollectionsSettingsHub(); }

    // The franchises table.
    public FranchiseRepository GetFranchises() { return LoadFranchisesHub(); }
    public FranchiseRepository GetLayout() { return LoadFranchisesHub(); }

    // The explore table.
    public ExploreConceptCatalog GetExploreCatalog() { return LoadExploreHub(); }
    public ExploreConceptCatalog GetExploreConceptCatalog() { return LoadExploreHub(); }
    public ExploreConceptCatalog GetExploreConcepts() { return LoadExploreHub(); }
    public ExploreConceptCatalog GetExploreTabTextPack() { return LoadExploreHub(); }
    public ExploreConceptCatalog GetPlayForwardProperties() { return LoadExploreHub(); }

    // The release timeline.
    public ReleaseTimelineHub GetLobbyData2() { return LoadReleaseTimelineHub(); }

    // The new releases table.
    public JsonEntryCatalog GetEntryCatalog() { return LoadNewReleasesHub(); }

    // Whether the explore table is assigned.
    public bool AreExploreTabTextAssetsLoaded() { return HasExploreAsset(); }
    public bool IsExploreReady() { return HasExploreAsset(); }
    public bool IfPlayForwardConfigured() { return HasExploreAsset(); }

    // Whether the franchises table is assigned.
    public bool HasContent() { return HasFranchisesAsset(); }

    // Whether the lounge tables are assigned.
    public bool IsDataReady() { return HasLoveInterestsLoungeAssets(); }
    public bool RequiresProfileData() { return HasLoveInterestsLoungeAssets(); }

    // Whether the explore texts cover the language.
    public bool AreExploreTabTextAssetsReady(LanguageCode languageKey) { return IsExploreLanguage(languageKey); }
    public bool HasExploreTexts(LanguageCode languageKey) { return IsExploreLanguage(languageKey); }
    public bool HasLanguageData(LanguageCode languageKey) { return IsExploreLanguage(languageKey); }
    public bool IfPlayForwardAvailableInCurrentLanguage(LanguageCode languageKey) { return IsExploreLanguage(languageKey); }
    public bool SupportsLanguage(LanguageCode languageKey) { return IsExploreLanguage(languageKey); }

    // Whether the language is no longer supported.
    public bool IsLocalizationMissing(LanguageCode languageKey) { return IsDiscontinuedLanguage(languageKey); }

    // The sprite of a card rarity.
    public Sprite GetItemQualityByRarity(int cardRarity) { return GetCollectableCardRaritySprite(cardRarity); }
    public Sprite GetItemQualityByRarity1(int cardRarity) { return GetCollectableCardRaritySprite(cardRarity); }
    public Sprite GetItemQualityByRarity2(int cardRarity) { return GetCollectableCardRaritySprite(cardRarity); }
    public Sprite GetRaritySprite(int cardRarity) { return GetCollectableCardRaritySprite(cardRarity); }
    public Sprite GetSprite(int cardRarity) { return GetCollectableCardRaritySprite(cardRarity); }

    // The social rank sprite.
    public Sprite GetFlagSprite(int xp) { return GetRankSpriteForIndex(xp); }

    // The social level sprite.
    public Sprite GetStarSprite(int xp) { return GetMappedLevelSprite(xp); }

    // The social stats level sprite at an index.

    // Profile themes hidden from the lists.
    public List<int> GetEventProfileAvatars() { return GetHiddenProfileIds(); }
    public List<int> GetHiddenEventThemeIds() { return GetHiddenProfileIds(); }
    public List<int> GetHiddenLiveThemeIds() { return GetHiddenProfileIds(); }
    public List<int> GetLiveProfileThemeState() { return GetHiddenProfileIds(); }
    public List<int> GetUnmasteredProfileThemes() { return GetHiddenProfileIds(); }
}
