/*
 * Answers read-only questions about content that AssetsManager.Instance2 holds in lists loaded
 * from downloadable bundles. Almost every lookup is a linear scan that returns the first match by
 * index, id, alias or name, or null, false, -1 or an empty string when nothing matches. Several
 * lookups fall back softly instead: anthologies, live offers, anthology previews, avatar
 * components and achievement sprites return the first loaded entry, and text lookups return a
 * "string_not_found" sentinel. Avatar selection combines pack components with the player's saved
 * story or anthology wardrobe and with CustomWardrobeSettings index ranges, which depend on
 * parsing a number out of an item name. Localized text lives in the static LocalizationTables,
 * which LoadLocalizationAsset must fill before any lookup. The three card body variation methods
 * share one path from JsonRecordTable records, through the player's anthology and story saves, to
 * a single matching record.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Constants;

/// <summary>
/// Utilities related to AssetsManager
/// </summary>
public partial class AssetLookup
{
    /// <summary>
    /// This will return the id of the environment that should be preloaded when the card is equipped.
    /// </summary>
    /// <returns>The environment id, empty if none applies.</returns>
    /// <param name="cardBodyVariationIndex">Card body variation index.</param>
    public static string GetEnvironmentIdForCardBody(int cardBodyVariationIndex) //card body variation index not card index
    {
        // Resolves the active record in four steps shared with GetSupplementaryPackIndex and
        // GetCardIdForCardBodyVariation. It reads the records for this variation and finds the
        // anthology whose index ReadAntCount gives. It then takes the player's default slot in
        // that anthology as a story position, and returns the first record whose Title prefixes a
        // value read from that story's save. Any exception along the way is logged, and the method
        // returns the empty string.
        try
        {
            // Without loaded records there is nothing to match, so the method stops before
            // touching the account.
            if (JsonRecordTable.Instance.HasRecords() == false)
            {
                GameUtils.LogDebugIfOn("AssetsManagerUtils.GetEnvironmentIdForCardBodyVariation(), CardsBalance is not initialized.");
                return "";
            }
            // A null or empty record list means no record can match, so the default is returned.
            List<LookupRecord> cardsConf = JsonRecordTable.Instance.ParseRecordsFromBv(cardBodyVariationIndex);
            if (cardsConf != null && cardsConf.Count > 0)
            {
                // ReadAntCount(cardBodyVariationIndex) serves as the anthology index for both the
                // loaded asset and the player's saved entry, so the two always refer to the same
                // anthology.
                AssetAnthology anthoAsset = AssetLookup.FindAnthology(JsonRecordTable.Instance.ReadAntCount(cardBodyVariationIndex));
                AnthologySave cardBodyExtension = Account.Instance2.FindAnthologyEntry(JsonRecordTable.Instance.ReadAntCount(cardBodyVariationIndex));
                // A missing saved entry or a negative default slot value means the player has no
                // selection in this anthology, so no environment applies.
                if (cardBodyExtension != null && cardBodyExtension.GetDefaultSlotValue() >= 0)
                {
                    int storyIndex = cardBodyExtension.GetDefaultSlotValue();
                    // The slot value is a position in availableStories and is clamped to the last
                    // one. Example: slot 5 with three stories becomes 2.
                    if (storyIndex > anthoAsset.header.availableStories.Count - 1)
                    {
                        storyIndex = anthoAsset.header.availableStories.Count - 1;
                    }
                    StorySaveData storyData = Account.Instance2.FindStorySave(anthoAsset.header.availableStories[storyIndex]);
                    // If the player has no save for that story, one step back is tried once.
                    // Example: position 2 falls back to 1. Position 0 has no fallback and leaves
                    // storyData null.
                    if (storyData == null && storyIndex > 0)
                    {
                        storyIndex--;
                        storyData = Account.Instance2.FindStorySave(anthoAsset.header.availableStories[storyIndex]);//safe
                    }
                    if (storyData != null)
                    {
                        // Records are checked in list order. The first record whose Title is a
                        // prefix of the first Lines entry returned by GetOrCreateLoadout for that
                        // record's Score wins, and later matches are ignored.
                        for (int cardI = 0; cardI < cardsConf.Count; cardI++) //could improve by precaching account ids per story item id
                        {
                            if (storyData.Body.GetOrCreateLoadout(cardsConf[cardI].Score).Lines[0].StartsWith(cardsConf[cardI].Title))
                            {
                                return cardsConf[cardI].Description; //environmentId
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Logged through LogException3; the caller only sees the empty-string default below.
            GameUtils.LogException3(e);
        }
        return ""; //no active environment;
    }

    /// <summary>
    /// This will return the index of the supplimentary pack the contains the environment that should be preloaded when the card is equipped.
    /// </summary>
    /// <returns>The supplementary pack index, -1 if none applies.</returns>
    /// <param name="cardBodyVariationIndex">Card body variation index.</param>
    public static int GetSupplementaryPackIndex(int cardBodyVariationIndex) //card body variation index not card index
    {
        // Runs the same resolution as GetEnvironmentIdForCardBody, step for step. It differs only
        // in returning the matched record's Position, or -1 when records are missing, no record
        // matches or an exception is caught.
        try
        {
            if (JsonRecordTable.Instance.HasRecords() == false)
            {
                GameUtils.LogDebugIfOn("AssetsManagerUtils.GetEnvironmentSupplimentaryPackIndexForCardBodyVariation(), CardsBalance is not initialized.");
                return -1;
            }
            List<LookupRecord> cardsConf = JsonRecordTable.Instance.ParseRecordsFromBv(cardBodyVariationIndex);
            if (cardsConf != null && cardsConf.Count > 0)
            {
                AssetAnthology anthoAsset = AssetLookup.FindAnthology(JsonRecordTable.Instance.ReadAntCount(cardBodyVariationIndex));
                AnthologySave cardBodyExtension = Account.Instance2.FindAnthologyEntry(JsonRecordTable.Instance.ReadAntCount(cardBodyVariationIndex));
                if (cardBodyExtension != null && cardBodyExtension.GetDefaultSlotValue() >= 0)
                {
                    int storyIndex = cardBodyExtension.GetDefaultSlotValue();
                    // Clamped the same way as in GetEnvironmentIdForCardBody, so a stored slot
                    // past the end still picks the last story.
                    if (storyIndex > anthoAsset.header.availableStories.Count - 1)
                    {
                        storyIndex = anthoAsset.header.availableStories.Count - 1;
                    }
                    StorySaveData storyData = Account.Instance2.FindStorySave(anthoAsset.header.availableStories[storyIndex]);
                    if (storyData == null && storyIndex > 0)
                    {
                        storyIndex--;
                        storyData = Account.Instance2.FindStorySave(anthoAsset.header.availableStories[storyIndex]);//safe
                    }
                    if (storyData != null)
                    {
                        // The same record order decides here, so for one variation this index and
                        // the environment id come from the same record.
                        for (int cardI = 0; cardI < cardsConf.Count; cardI++) //could improve by precaching account ids per story item id
                        {
                            if (storyData.Body.GetOrCreateLoadout(cardsConf[cardI].Score).Lines[0].StartsWith(cardsConf[cardI].Title))
                            {
                                return cardsConf[cardI].Position; //environmentPackIndex
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        return -1; //no active environment;
    }

    /// <summary>
    /// This will return the card id assigned to the card body variation given parameter, -1 otherwise.
    /// </summary>
    /// <returns>The card index</returns>
    /// <param name="cardBodyVariationIndex">Card (body) index. No alt/extra.</param>
    public static int GetCardIdForCardBodyVariation(int cardBodyVariationIndex) //card body variation index not card index
    {
        // Resolves the same matching record as GetEnvironmentIdForCardBody, then builds a numeric
        // id from its Title instead of reading a stored field.
        try
        {
            if (JsonRecordTable.Instance.HasRecords() == false)
            {
                GameUtils.LogDebugIfOn("AssetsManagerUtils.GetCardIdForCardBodyVariation(), CardsBalance is not initialized.");
                return -1;
            }
            List<LookupRecord> cardsConf = JsonRecordTable.Instance.ParseRecordsFromBv(cardBodyVariationIndex);
            if (cardsConf != null && cardsConf.Count > 0)
            {
                AssetAnthology anthoAsset = AssetLookup.FindAnthology(JsonRecordTable.Instance.ReadAntCount(cardBodyVariationIndex));
                AnthologySave cardBodyExtension = Account.Instance2.FindAnthologyEntry(JsonRecordTable.Instance.ReadAntCount(cardBodyVariationIndex));
                if (cardBodyExtension != null && cardBodyExtension.GetDefaultSlotValue() >= 0)
                {
                    // The clamp and the one-step fallback below are identical to those in the two
                    // methods above; keep the three in step when changing any of them.
                    int storyIndex = cardBodyExtension.GetDefaultSlotValue();
                    if (storyIndex > anthoAsset.header.availableStories.Count - 1)
                    {
                        storyIndex = anthoAsset.header.availableStories.Count - 1;
                    }
                    StorySaveData storyData = Account.Instance2.FindStorySave(anthoAsset.header.availableStories[storyIndex]);
                    if (storyData == null && storyIndex > 0)
                    {
                        storyIndex--;
                        storyData = Account.Instance2.FindStorySave(anthoAsset.header.availableStories[storyIndex]);//safe
                    }
                    if (storyData != null)
                    {
                        for (int cardI = 0; cardI < cardsConf.Count; cardI++) //could improve by precaching account ids per story item id
                        {
                            if (storyData.Body.GetOrCreateLoadout(cardsConf[cardI].Score).Lines[0].StartsWith(cardsConf[cardI].Title))
                            {
                                //expected result:
                                if (cardI == 0)
                                {
                                    //reset card variation, favor base generic, i.e. card11
                                    return -1;
                                }
                                // The digits after the first "body" in the Title form
                                // cardBodyIndex. Example: Title "card12body3" gives "body3", then
                                // 3. A Title without "body" makes IndexOf return -1 and Substring
                                // throw, and the catch below turns that into -1.
                                int cardBodyIndex = int.Parse(GameUtils.KeepDigitChars(cardsConf[cardI].Title.Substring(cardsConf[cardI].Title.IndexOf("body"))));
                                // Example: variation 12 with cardBodyIndex 3 gives 12 * 10000 +
                                // 100000000 + 3 = 100120003. cardBodyIndex must stay below 10000
                                // to keep it apart from the variation part.
                                return cardBodyVariationIndex * 10000 + 100000000 + cardBodyIndex;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        // Returned when records are missing, no save applies, no record matches, the first record
        // matches or an exception was caught.
        return -1; //no active discounts;
    }

    /// <summary>
    /// Determines whether a collectable card asset with the given index is loaded.
    /// </summary>
    /// <returns><c>true</c> if the card asset is loaded; otherwise, <c>false</c>.</returns>
    /// <param name="cardIndex">Card index.</param>
    public static bool HasCollectableCard(int cardIndex)
    {
        // Null slots in collectableCardAssets are skipped, and the first entry with a matching
        // index answers true.
        for (int i = 0; i < AssetsManager.Instance2.collectableCardAssets.Count; i++)
        {
            if (null != AssetsManager.Instance2.collectableCardAssets[i] && AssetsManager.Instance2.collectableCardAssets[i].index == cardIndex)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether this instance contains the frame container given _index.
    /// </summary>
    /// <returns><c>true</c> if this instance contains the asset; otherwise, <c>false</c>.</returns>
    /// <param name="index">Index.</param>
    public static bool IsFrameContainerPresent(int index)
    {
        // Gives the same test as HasFrameContainer and HasFrameContainerByIndex: true only when
        // FindFrameContainer finds a non-null container with this index.
        return null != AssetLookup.FindFrameContainer(index);
    }

    /// <summary>
    /// Determines whether this instance contains the anthology given _index.
    /// </summary>
    /// <returns><c>true</c> if this instance contains the asset; otherwise, <c>false</c>.</returns>
    /// <param name="anthologyIndex">Index.</param>
    public static bool HasAnthology(int anthologyIndex)
    {
        // Delegates to FindAnthology, so the match is on header.index.
        return null != AssetLookup.FindAnthology(anthologyIndex);
    }

    /// <summary>
    /// Determines whether this instance contains the frame container given _index.
    /// </summary>
    /// <returns><c>true</c> if this instance contains the asset; otherwise, <c>false</c>.</returns>
    /// <param name="index">Index.</param>
    public static bool HasFrameContainer(int index)
    {
        return null != AssetLookup.FindFrameContainer(index);
    }

    public static List<TextAsset> GetSketchDialogs()
    {
        // Returns the list held by the loaded sketches data asset itself, not a copy, so a caller
        // that changes it changes it for every later caller. Returns null when no sketches asset
        // is loaded.
        if (null != AssetsManager.Instance2.sketchesDataAsset)
        {
            return AssetsManager.Instance2.sketchesDataAsset.sketchesDialogsList;
        }
        GameUtils.LogDebugIfOn("ERROR: GetSketchesDialogsBalance(), AssetsManager.Instance.headersPacksAssets is empty.");
        return null;
    }

    public static AssetAvatarComponent SelectAvatarComponent(string currentId, AvatarPartSlot type, NavigationDirection direction, AssetStoryHeader storyHeader, AssetAnthologyHeader anthologyHeader, List<string> allowedIds, int avatarFilter, List<string> excludedIds, CustomWardrobeSettings wardrobeSettings, int wardrobeIndex)
    {
        // Picks an avatar component of one slot type in two modes. With an empty currentId, it
        // returns the first component in pack and component order that passes the filters and is
        // visible or allowed, and it never cycles. Otherwise it collects every selectable
        // component and moves from currentId to the current, next or previous one, wrapping at
        // both ends.
        bool includePrivate = false; //include private avatars
        StorySaveData islandState = null;
        // With a story header, the player's save for that story decides hidden and exposable
        // components. Without one, exposable components are checked against the anthology's saved
        // record instead.
        if (null != storyHeader)
        {
            islandState = Account.Instance2.GetStorySaveSafe(storyHeader.index);
        }
        // An empty currentId switches to equipped mode; currentId must not be null, since its
        // Length is read directly.
        bool includeEquipped = currentId.Length == 0;
        List<AssetAvatarComponent> validAssets = new List<AssetAvatarComponent>();
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                if (avatarPack.components[assetI].type == type)
                {
                    // A component with a non-negative anthologyFilter only shows in the anthology
                    // whose ResolveAssetIndexNegative equals it; a negative filter means any
                    // anthology.
                    if (avatarPack.components[assetI].anthologyFilter < 0 || avatarPack.components[assetI].anthologyFilter == anthologyHeader.ResolveAssetIndexNegative())
                    {
                        // excludedIds must not be null. Listed ids are skipped whatever else they
                        // match.
                        if (!excludedIds.Contains(avatarPack.components[assetI].id))
                        {
                            // Because && binds tighter than ||, this reads as four alternatives.
                            // The component has no avatar filter, or the same filter. Or the
                            // context is a lobby (no story header) whose anthology sets
                            // ignoreAvatarFilterForLobby. Or the anthology allows an override
                            // through CanApplyAvatarOverride.
                            if (avatarPack.components[assetI].GetFilterNumber() < 0 || avatarPack.components[assetI].GetFilterNumber() == avatarFilter || 
                                (null == storyHeader && null != anthologyHeader && anthologyHeader.ignoreAvatarFilterForLobby || null != anthologyHeader && anthologyHeader.CanApplyAvatarOverride(avatarPack.components[assetI], storyHeader, avatarFilter)))
                            {
                                if (includeEquipped) //equipped characters
                                {
                                    // In equipped mode, a component qualifies when it is visible
                                    // or allowedIds is non-empty, and only within the wardrobe
                                    // range; hidden and exposable components are not checked
                                    // against any save here. includePrivate is false, so it never
                                    // admits a component by itself.
                                    if ((includePrivate || avatarPack.components[assetI].exposition == VisibilityState.exposed || (null != allowedIds && allowedIds.Count > 0)) && AssetLookup.IsInWardrobeRange(wardrobeSettings, avatarPack.components[assetI].id))
                                    {
                                        // With allowedIds given, the first component in pack order
                                        // whose id is listed wins, not the component named by the
                                        // first entry of allowedIds.
                                        if (null != allowedIds && allowedIds.Count > 0)
                                        {
                                            for (int componentI = 0; componentI < allowedIds.Count; componentI++)
                                            {
                                                if (allowedIds[componentI].Equals(avatarPack.components[assetI].id))
                                                {
                                                    return avatarPack.components[assetI];
                                                }
                                            }
                                        }
                                        else
                                        {
                                            return avatarPack.components[assetI];
                                        }
                                    }
                                }
                                else if (includePrivate || null != allowedIds && allowedIds.Count > 0 || avatarPack.components[assetI].exposition == VisibilityState.exposed ||
                                    (null != islandState && avatarPack.components[assetI].exposition == VisibilityState.hidden && islandState.Body.GetAvatar(avatarFilter, wardrobeIndex).Tags.Contains(avatarPack.components[assetI].id)) ||
                                    (null != islandState && avatarPack.components[assetI].exposition == VisibilityState.exposable && islandState.Body.HasWardrobeItem(avatarPack.components[assetI].id, wardrobeIndex)) ||
                                    (null == islandState && avatarPack.components[assetI].exposition == VisibilityState.exposable && Account.Instance2.GetOrCreateRecord(anthologyHeader.ResolveAssetIndexNegative()).HasComponentInWardrobe(avatarPack.components[assetI].id, wardrobeIndex)))
                                {
                                    if (AssetLookup.IsInWardrobeRange(wardrobeSettings, avatarPack.components[assetI].id))
                                    {
                                        // If allowedIds holds the same id twice, the component is
                                        // added twice and takes two positions in the cycle.
                                        if (null != allowedIds && allowedIds.Count > 0)
                                        {
                                            for (int componentI = 0; componentI < allowedIds.Count; componentI++)
                                            {
                                                if (allowedIds[componentI].Equals(avatarPack.components[assetI].id))
                                                {
                                                    validAssets.Add(avatarPack.components[assetI]);
                                                    // Each kept component is given its pack's header
                                                    // through BindPackHeader before it can be returned.
                                                    avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            validAssets.Add(avatarPack.components[assetI]);
                                            avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Equipped mode returns inside the loop as soon as it finds a component, so reaching here
        // means none qualified.
        if (includeEquipped)
        {
            return null;
        }
        // Only the first entry equal to currentId is used. If currentId is not in the list, the
        // method returns null; none (how the callers ask for the named entry) gives it as current does.
        for (int assetI = 0; assetI < validAssets.Count; assetI++)
        {
            if (validAssets[assetI].id.Equals(currentId))
            {
                if (NavigationDirection.current == direction || NavigationDirection.none == direction)
                {
                    return validAssets[assetI];
                }
                else if (NavigationDirection.next == direction)
                {
                    // Wraps around: with [a, b, c], next from c gives a.
                    if (assetI < validAssets.Count - 1)
                    {
                        return validAssets[assetI + 1];
                    }
                    return validAssets[0];
                }
                else if (NavigationDirection.prev == direction)
                {
                    // Wraps around: with [a, b, c], prev from a gives c.
                    if (assetI > 0)
                    {
                        return validAssets[assetI - 1];
                    }
                    return validAssets[validAssets.Count - 1];
                }
            }
        }
        return null;
    }

    public static void UnloadAvatarPackBundle()
    {
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarPack);
    }

    /// <summary>
    /// Determines whether this instance contains anthology preview image group set given _index.
    /// </summary>
    /// <returns><c>true</c> if this instance contains the asset; otherwise, <c>false</c>.</returns>
    /// <param name="anthologyIndex">Index.</param>
    public static bool HasAnthologyPreview(int anthologyIndex)
    {
        // A preview in either the full list or the mini list counts. AllAnthologiesHavePreview
        // looks only at the full list.
        for (int i = 0; i < AssetsManager.Instance2.anthologyPreview2Assets.Count; i++)
        {
            if (AssetsManager.Instance2.anthologyPreview2Assets[i].index == anthologyIndex)
            {
                return true;
            }
        }
        for (int i = 0; i < AssetsManager.Instance2.anthologyPreview2AssetsMini.Count; i++)
        {
            if (AssetsManager.Instance2.anthologyPreview2AssetsMini[i].index == anthologyIndex)
            {
                return true;
            }
        }
        return false;
    }

    public static AssetStoryHeader FindStoryHeaderByIndex(int index)
    {
        // The first header with this index wins, and null is returned when no story header with
        // that index is loaded.
        for (int i = 0; i < AssetsManager.Instance2.storyHeaderAssets.Count; i++)
        {
            if (AssetsManager.Instance2.storyHeaderAssets[i].index == index)
            {
                return AssetsManager.Instance2.storyHeaderAssets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true if a public profile theme asset with the given index is loaded.
    /// </summary>
    /// <returns><c>true</c> if this instance contains the asset; otherwise, <c>false</c>.</returns>
    /// <param name="index">Index.</param>
    public static bool HasPublicProfileTheme(int index)
    {
        return null != AssetLookup.FindPublicProfileTheme(index);
    }

    public static bool HasAllCollectableCards(List<IncrementSettings> rewards)
    {
        // No rewards means nothing to wait for, so the check passes.
        if (null == rewards || rewards.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < rewards.Count; i++)
        {
            bool cardFound = false;
            for (int j = 0; j < AssetsManager.Instance2.collectableCardAssets.Count; j++)
            {
                // Each reward's MinValue is used as the card index to look for, and null card
                // slots are skipped.
                if (null != AssetsManager.Instance2.collectableCardAssets[j] && AssetsManager.Instance2.collectableCardAssets[j].index == rewards[i].MinValue)
                {
                    cardFound = true;
                    break;
                }
            }
            if (!cardFound)
            {
                return false; //reward card not ready, assets will get lazy loaded (we may just be trying to download manifest for first time and will be handled by the loading layer)
            }
        }
        return true;
    }

    /// <summary>
    /// Holds one Inventory per LoadingTextCategory, indexed by the enum's int value. The slots stay
    /// null until the first LoadLocalizationAsset call fills them all. The text lookups below scan
    /// only slots 0 to 4.
    /// </summary>
    public static Inventory[] LocalizationTables = new Inventory[10];

    /// <summary>
    /// Maps an anthology index to its first story index. It is null until CacheFirstStory creates
    /// it, and after that unset entries hold -1.
    /// </summary>
    public static int[] FirstStoryByAnthology = null;

    /// <summary>
    /// Cache text asset to list of internal data entries (strings)
    /// </summary>
    /// <param name="category">Text asset type</param>
    /// <param name="asset">Text asset</param>
    public static void LoadLocalizationAsset(LoadingTextCategory category, TextAsset asset)
    {
        // The first load creates all ten inventories at once, using slot 0 being null as the sign
        // that nothing was created yet.
        if (AssetLookup.LocalizationTables[0] == null)
        {
            for (int i = 0; i < AssetLookup.LocalizationTables.Length; i++)
            {
                AssetLookup.LocalizationTables[i] = new Inventory();
                AssetLookup.LocalizationTables[i].Entries = new List<TranslationTable>();
            }
        }
        // Removes an already loaded table that has the same name as the asset (only the first such
        // entry), so reloading an asset replaces it instead of stacking a second copy.
        for (int i = 0; i < AssetLookup.LocalizationTables[(int)category].Entries.Count; i++)
        {
            if (AssetLookup.LocalizationTables[(int)category].Entries[i].GetContainerCaption().Equals(asset.name))
            {
                AssetLookup.LocalizationTables[(int)category].Entries.RemoveAt(i);
                break;
            }
        }
        TranslationTable table = new TranslationTable();
        // The asset name is passed for both name arguments. FindLocalizationEntryByKey later
        // matches tables by comparing GetContainerCaption with this name.
        table.LoadRowsById(asset.text, asset.name, asset.name);
        AssetLookup.LocalizationTables[(int)category].Entries.Add(table); //add last as it may be more recent
    }

    /// <summary>
    /// Retrieve alphanumeric text for UI, prompts, etc.
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="key">String id.</param>
    /// <param name="tableName">Table name, empty to search all tables.</param>
    /// <param name="language">Language.</param>
    public static string GetLocalizedString(string key, string tableName, LanguageCode language)
    {
        // Falls back to English when the requested language has no usable text, otherwise returns
        // whatever the first lookup gave. Example: a lookup in another language that gives
        // "string_not_found" retries with en. If en also misses, the first result, the sentinel,
        // is returned.
        try
        {
            string text = AssetLookup.LookupLocalizedText(key, tableName, language);
            // English is not retried when English was the language asked for, which avoids a
            // second identical lookup.
            if (LanguageCode.en != language && AssetLookup.IsMissingText(text))
            {
                string englishText = AssetLookup.LookupLocalizedText(key, tableName, LanguageCode.en);
                if (!AssetLookup.IsMissingText(englishText))
                {
                    return englishText;
                }
            }
            return text;
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        // Reached only when an exception was caught, for example from a search made before any
        // table was loaded; a normal miss returns the lookup's own result above.
        return "string_not_found";
    }

    /// <summary>
    /// Gets the sketch thumbnail asset for the given sketch id.
    /// </summary>
    /// <returns>The thumbnail asset, null if not found.</returns>
    /// <param name="sketchId">Sketch id.</param>
    public static AssetSketchThumbnail FindSketchThumbnailForId(int sketchId)
    {
        // Matches on sketchId, and the first match wins.
        for (int i = 0; i < AssetsManager.Instance2.sketchThumbnailAssets.Count; i++)
        {
            if (AssetsManager.Instance2.sketchThumbnailAssets[i].sketchId == sketchId)
            {
                return AssetsManager.Instance2.sketchThumbnailAssets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Return true if there's a face component asset with the given alias
    /// whose parents include the given parent identifier
    /// </summary>
    /// <returns>true if a matching alias with that parent is found, false otherwise</returns>
    /// <param name="type">type of avatarcomponent</param>
    /// <param name="alias">alias</param>
    /// <param name="parentId">parent identifier</param>
    /// <param name="wardrobeSettings">wardrobe settings</param>
    public static bool HasFaceParent(AvatarPartSlot type, string alias, string parentId, CustomWardrobeSettings wardrobeSettings)
    {
        // Builds one bucket per slot type, six in all, but fills only the bucket of the requested
        // type, so that type's int value must be below 6.
        List<AssetAvatarComponent>[] avatarAssets = new List<AssetAvatarComponent>[6];
        for (int assetType = 0; assetType < 6; assetType++)
        {
            avatarAssets[assetType] = new List<AssetAvatarComponent>();
        }
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                if (avatarPack.components[assetI].type == type)
                {
                    avatarAssets[(int)avatarPack.components[assetI].type].Add(avatarPack.components[assetI]);
                    // Each collected component is given its pack header through BindPackHeader,
                    // even though this method only answers true or false.
                    avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                }
            }
        }
        // Only face components are searched; any other type returns false.
        if (type == AvatarPartSlot.face)
        {
            for (int i = 0; i < avatarAssets[(int)type].Count; i++)
            {
                // The wardrobe range is tested on the alias, not the id, so the alias needs a
                // number ExtractAssetIndex can read, or it counts as 0. Example: alias "face12"
                // with a 10 to 19 range and parentId among its parents gives true.
                if (avatarAssets[(int)type][i].alias != null && avatarAssets[(int)type][i].alias.Length > 0 && 
                    avatarAssets[(int)type][i].alias.Equals(alias) && AssetLookup.IsInWardrobeRange(wardrobeSettings, avatarAssets[(int)type][i].alias) &&
                    avatarAssets[(int)type][i].parents != null && avatarAssets[(int)type][i].parents.Count > 0)
                {
                    for (int parentI = 0; parentI < avatarAssets[(int)type][i].parents.Count; parentI++)
                    {
                        if (avatarAssets[(int)type][i].parents[parentI].Equals(parentId))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gets list of Achievements UI icons based on achievement index.
    /// </summary>
    /// <returns>List of Achievements UI icons based on achievement index.</returns>
    /// <param name="achievementIds">Achievements indexes.</param>
    /// <param name="sortedByNewestFirst">If true the most recent achievement icon first in the list.</param>
    public static List<Sprite> GetAchievementSprites(List<string> achievementIds, bool sortedByNewestFirst = true)
    {
        // A null or empty achievementIds returns every achievement sprite. Otherwise a sprite is
        // kept when its name, with every "achiev" removed, is in the list. Example: sprite
        // "achiev_3id12" becomes "_3id12", so the list must hold "_3id12".
        List<Sprite> sprites = new List<Sprite>();
        if (!sortedByNewestFirst)//chronological non-alphabetical order
        {
            for (int i = 0; i < AssetsManager.Instance2.iconsPackAssets.Count; i++)
            {
                for (int j = 0; j < AssetsManager.Instance2.iconsPackAssets[i].achievements.Count; j++)
                {
                    string achievementId = AssetsManager.Instance2.iconsPackAssets[i].achievements[j].name;
                    achievementId = achievementId.Replace("achiev", "");
                    if (achievementIds == null || achievementIds.Count == 0 || achievementIds.Contains(achievementId))
                    {
                        sprites.Add(AssetsManager.Instance2.iconsPackAssets[i].achievements[j]);
                    }
                }
            }
        }
        else //chronological alphabetical order
        {
            // Packs are walked last to first, but sprites within each pack keep their own order;
            // only the pack order is reversed.
            for (int i = AssetsManager.Instance2.iconsPackAssets.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < AssetsManager.Instance2.iconsPackAssets[i].achievements.Count; j++)
                {
                    string achievementId = AssetsManager.Instance2.iconsPackAssets[i].achievements[j].name;
                    achievementId = achievementId.Replace("achiev", "");
                    if (achievementIds == null || achievementIds.Count == 0 || achievementIds.Contains(achievementId))
                    {
                        sprites.Add(AssetsManager.Instance2.iconsPackAssets[i].achievements[j]);
                    }
                }
            }
        }
        return sprites;
    }

    /// <summary>
    /// Return the recommendation algorithm balance text asset from the headers pack.
    /// </summary>
    /// <returns>The text asset.</returns>
    public static TextAsset GetRecommendationBalance()
    {
        // Returns null when the headers pack is not loaded; the message is logged through
        // LogDebugIfOn.
        if (null != AssetsManager.Instance2.headersPackAsset)
        {
            return AssetsManager.Instance2.headersPackAsset.recommendatioAlgorithmBalance;
        }
        GameUtils.LogDebugIfOn("ERROR: GetSRABalance(), AssetsManager.Instance.headersPacksAssets is empty.");
        return null;
    }

    /// <summary>
    /// This returns the index of the custom wardrobe setting corresponding to the avatar item, or 0 if the
    /// avatar item does not correspond to any component or custom wardrobe settings has not been initialized
    /// </summary>
    /// <returns>the index of the matching custom wardrobe setting</returns>
    /// <param name="anthology">anthology</param>
    /// <param name="avatarItem">avatar item</param>
    public static int GetWardrobeSettingsIndex(AssetAnthology anthology, string avatarItem)
    {
        // Without extra wardrobe settings, every item maps to setting 0.
        if (anthology.header.HasExtraWardrobeSettings())
        {
            try
            {
                // Example: settings with ranges 0 to 9 and 10 to 19, and item "face12", give index
                // 12 and return 1. An item with no readable number counts as 0 and takes the first
                // range containing 0, or 0 when none does.
                int componentIndex = AssetLookup.ExtractAssetIndex(avatarItem);
                for (int i = 0; i < anthology.header.customWardrobeSettings.Count; i++)
                {
                    // Ranges are inclusive at both ends and checked in list order, so when ranges
                    // overlap the earlier setting wins.
                    if (componentIndex >= anthology.header.customWardrobeSettings[i].rangeStart &&
                       componentIndex <= anthology.header.customWardrobeSettings[i].rangeEnd)
                    {
                        return i;
                    }
                }
            }
            catch (System.Exception e)
            {
                GameUtils.LogException3(e);
            }
        }
        return 0;
    }

    /// <summary>
    /// This returns the number of avatar components of the given type that can be selected
    /// in the given story and anthology context.
    /// </summary>
    /// <returns>the number of selectable components</returns>
    public static int CountAvatarComponents(AvatarPartSlot type, AssetStoryHeader storyHeader, AssetAnthologyHeader anthologyHeader, List<string> allowedIds, int avatarFilter, List<string> excludedIds, CustomWardrobeSettings wardrobeSettings, int wardrobeIndex)
    {
        // Applies the same filters as the cycling mode of SelectAvatarComponent and returns how
        // many components that mode would cycle through. The count includes duplicates added when
        // allowedIds lists an id twice.
        bool includePrivate = false; //include private avatars
        StorySaveData islandState = null;
        if (null != storyHeader)
        {
            islandState = Account.Instance2.GetStorySaveSafe(storyHeader.index);
        }
        // The list is only counted. It is built the same way as SelectAvatarComponent's collection
        // step, including the BindPackHeader calls.
        List<AssetAvatarComponent> validAssets = new List<AssetAvatarComponent>();
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                if (avatarPack.components[assetI].type == type)
                {
                    if (avatarPack.components[assetI].anthologyFilter < 0 || avatarPack.components[assetI].anthologyFilter == anthologyHeader.ResolveAssetIndexNegative())
                    {
                        if (!excludedIds.Contains(avatarPack.components[assetI].id))
                        {
                            if (avatarPack.components[assetI].GetFilterNumber() < 0 || avatarPack.components[assetI].GetFilterNumber() == avatarFilter ||
                                (null == storyHeader && null != anthologyHeader && anthologyHeader.ignoreAvatarFilterForLobby || null != anthologyHeader && anthologyHeader.CanApplyAvatarOverride(avatarPack.components[assetI], storyHeader, avatarFilter)))
                            {
                                if (includePrivate || avatarPack.components[assetI].exposition == VisibilityState.exposed || (null != allowedIds && allowedIds.Count > 0) ||
                                    (null != islandState && avatarPack.components[assetI].exposition == VisibilityState.hidden && islandState.Body.GetAvatar(avatarFilter, wardrobeIndex).Tags.Contains(avatarPack.components[assetI].id)) ||
                                    (null != islandState && avatarPack.components[assetI].exposition == VisibilityState.exposable && islandState.Body.HasWardrobeItem(avatarPack.components[assetI].id, wardrobeIndex)) ||
                                    (null == islandState && avatarPack.components[assetI].exposition == VisibilityState.exposable && Account.Instance2.GetOrCreateRecord(anthologyHeader.ResolveAssetIndexNegative()).HasComponentInWardrobe(avatarPack.components[assetI].id, wardrobeIndex)))
                                {
                                    if (AssetLookup.IsInWardrobeRange(wardrobeSettings, avatarPack.components[assetI].id))
                                    {
                                        if (null != allowedIds && allowedIds.Count > 0)
                                        {
                                            for (int componentI = 0; componentI < allowedIds.Count; componentI++)
                                            {
                                                if (allowedIds[componentI].Equals(avatarPack.components[assetI].id))
                                                {
                                                    validAssets.Add(avatarPack.components[assetI]);
                                                    avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            validAssets.Add(avatarPack.components[assetI]);
                                            avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return validAssets.Count;
    }

    private static AssetStoryNpc FindStoryNpcInList(List<AssetStoryNpc> npcs, string npcId, string property)
    {
        // A null list yields null, so FindStoryNpc can pass a story with no npcs.
        if (null == npcs)
        {
            return null;
        }
        for (int i = 0; i < npcs.Count; i++)
        {
            // An entry matches on id or on idAka. Example: npcId "guide" matches an entry whose
            // idAka is "guide".
            if ((null != npcs[i].id && npcs[i].id.Equals(npcId)) || (null != npcs[i].idAka && npcs[i].idAka.Equals(npcId)))
            {
                // When a property is asked for, only an entry with that same non-empty property
                // matches; an entry without a property does not serve as a fallback.
                if (null != property && property.Length > 0)
                {
                    if (null != npcs[i].property && npcs[i].property.Length > 0 && property.Equals(npcs[i].property))
                    {
                        return npcs[i];
                    }
                }
                else if (null == npcs[i].property || npcs[i].property.Length == 0)
                {
                    // Without a requested property, only entries with no property match, so
                    // property-bound variants never answer a plain lookup.
                    return npcs[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Return the anthologies contentents of a live content asset
    /// </summary>
    /// <returns>null if input index not found</returns>
    /// <param name="liveOfferIndex">live content index</param>
    public static AssetLiveOfferContent FindLiveOfferContent(int liveOfferIndex)
    {
        // Tries an exact index match first. When none is found, the first loaded entry is
        // returned, so the result is null only when no live offer content is loaded.
        // HasLiveOfferContent gives the exact test without this fallback.
        for (int i = 0; i < AssetsManager.Instance2.liveOfferContentAssets.Count; i++)
        {
            if (AssetsManager.Instance2.liveOfferContentAssets[i].index == liveOfferIndex)
            {
                return AssetsManager.Instance2.liveOfferContentAssets[i];
            }
        }
        if (AssetsManager.Instance2.liveOfferContentAssets.Count > 0)
        {
            return AssetsManager.Instance2.liveOfferContentAssets[0]; //failsafe
        }
        return null;
    }

    /// <summary>
    /// Gets the custom particle effect asset given index.
    /// </summary>
    /// <returns>The custom particle effect asset given index.</returns>
    /// <param name="effectIndex">Index.</param>
    public static AssetCustomEffects FindCustomEffectsByIndex(int effectIndex)
    {
        // Null slots are skipped, and the first effect asset with this index wins.
        for (int i = 0; i < AssetsManager.Instance2.customEffectsAssets.Count; i++)
        {
            if (null != AssetsManager.Instance2.customEffectsAssets[i] && AssetsManager.Instance2.customEffectsAssets[i].index == effectIndex)
            {
                return AssetsManager.Instance2.customEffectsAssets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true if every anthology asset has a matching anthology preview asset.
    /// </summary>
    public static bool AllAnthologiesHavePreview()
    {
        // Each anthology must have a full preview with the same index; mini previews do not count
        // here. With no anthologies loaded the result is true.
        for (int anthoI = 0; anthoI < AssetsManager.Instance2.anthologyAssets.Count; anthoI++)
        {
            bool previewFound = false;
            for (int previewI = 0; previewI < AssetsManager.Instance2.anthologyPreview2Assets.Count; previewI++)
            {
                if (AssetsManager.Instance2.anthologyPreview2Assets[previewI].index == AssetsManager.Instance2.anthologyAssets[anthoI].header.index)
                {
                    previewFound = true;
                    break;
                }
            }
            if (!previewFound)
            {
                return false;
            }
        }
        return true;
    }

    public static AssetAnthology GetAnthologyForContext(RemoteConfigRecord context)
    {
        // The three GetAnthologyForContext variants differ only in which context value they use as
        // a story index. All go through GetAnthologyByStorySafe, so each returns the first loaded
        // anthology when no anthology holds the story.
        return AssetLookup.GetAnthologyByStorySafe(context.ReadValue30());
    }

    public static AssetAnthology GetAnthologyForContextAlt(RemoteConfigRecord context)
    {
        return AssetLookup.GetAnthologyByStorySafe(context.ReadValue12());
    }

    public static AssetAnthology GetAnthologyForContextSafe(RemoteConfigRecord context)
    {
        return AssetLookup.GetAnthologyByStorySafe(context.ReadValue29());
    }

    public static AssetFrameContainer FindFrameContainer(int index)
    {
        // Null entries are skipped, and the first container with this index is returned.
        for (int i = 0; i < AssetsManager.Instance2.frameContainerAssets.Count; i++)
        {
            AssetFrameContainer container = AssetsManager.Instance2.frameContainerAssets[i];
            if (null != container && container.index == index)
            {
                return container;
            }
        }
        return null;
    }

    public static bool HasFrameContainerByIndex(int index)
    {
        return null != AssetLookup.FindFrameContainer(index);
    }

    /// <summary>
    /// Counts the achievement icons of the given icon packs whose id is in the given list (all when the list is empty).
    /// </summary>
    /// <returns>The number of matching achievement icons.</returns>
    /// <param name="achievementIds">Achievement ids.</param>
    /// <param name="packIndexes">Icon pack indexes to count in.</param>
    public static int CountAchievements(List<string> achievementIds, int[] packIndexes)
    {
        // Counts only packs whose index appears in packIndexes, so a null or empty packIndexes
        // counts nothing and returns 0. Within a counted pack, the id test is the same as in
        // GetAchievementSprites.
        int total = 0;
        try
        {
            for (int packI = 0; packI < AssetsManager.Instance2.iconsPackAssets.Count; packI++)
            {
                bool packIncluded = false;
                if (packIndexes != null)
                {
                    for (int indexI = 0; indexI < packIndexes.Length; indexI++)
                    {
                        if (packIndexes[indexI] == AssetsManager.Instance2.iconsPackAssets[packI].index)
                        {
                            packIncluded = true;
                            break;
                        }
                    }
                }
                if (packIncluded)
                {
                    for (int spriteI = 0; spriteI < AssetsManager.Instance2.iconsPackAssets[packI].achievements.Count; spriteI++)
                    {
                        string achievementId = AssetsManager.Instance2.iconsPackAssets[packI].achievements[spriteI].name.Replace("achiev", "");
                        if (achievementIds == null || achievementIds.Count == 0 || achievementIds.Contains(achievementId))
                        {
                            total++;
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Any exception makes the method report 1, whatever had been counted before it.
            total = 1;
            GameUtils.LogException3(e);
        }
        return total;
    }

    public static List<TextAsset> GetSketchFrames()
    {
        // Like GetSketchDialogs: returns the list on the loaded sketches data asset, or null when
        // that asset is absent.
        if (null != AssetsManager.Instance2.sketchesDataAsset)
        {
            return AssetsManager.Instance2.sketchesDataAsset.sketchesFramesList;
        }
        GameUtils.LogDebugIfOn("ERROR: GetSketchesFramesBalance(), AssetsManager.Instance.headersPacksAssets is empty.");
        return null;
    }

    public static List<TextAsset> GetSketchLayers()
    {
        // Reads sketchesLayersList from the same asset as GetSketchDialogs and GetSketchFrames,
        // and returns null when that asset is absent.
        if (null != AssetsManager.Instance2.sketchesDataAsset)
        {
            return AssetsManager.Instance2.sketchesDataAsset.sketchesLayersList;
        }
        GameUtils.LogDebugIfOn("ERROR: GetSketchesLayersBalance(), AssetsManager.Instance.headersPacksAssets is empty.");
        return null;
    }

    public static List<TextAsset> GetSketchActors()
    {
        if (null != AssetsManager.Instance2.sketchesDataAsset)
        {
            return AssetsManager.Instance2.sketchesDataAsset.sketchesActorsList;
        }
        GameUtils.LogDebugIfOn("ERROR: GetSketchesActorsBalance(), AssetsManager.Instance.headersPacksAssets is empty.");
        return null;
    }

    /// <summary>
    /// Returns true if any loaded achievement icon matches the given ids (any icon when the list is empty).
    /// </summary>
    public static bool HasAchievement(List<string> achievementIds)
    {
        // Stops at the first match. With a null or empty list it is true as soon as any
        // achievement sprite is loaded, and false when no icon pack holds sprites.
        for (int packI = 0; packI < AssetsManager.Instance2.iconsPackAssets.Count; packI++)
        {
            for (int spriteI = 0; spriteI < AssetsManager.Instance2.iconsPackAssets[packI].achievements.Count; spriteI++)
            {
                string achievementId = AssetsManager.Instance2.iconsPackAssets[packI].achievements[spriteI].name.Replace("achiev", "");
                if (achievementIds == null || achievementIds.Count == 0 || achievementIds.Contains(achievementId))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the npc animation asset for the given npc. An animation bound to one of the given properties wins,
    /// otherwise the first animation with no property is returned.
    /// </summary>
    public static AssetStoryNpcAnimation FindStoryNpcAnimation(string npcId, List<string> npcProperties = null)
    {
        // A null or empty npc id finds nothing.
        if (npcId == null || npcId.Length == 0)
        {
            return null;
        }
        AssetStoryNpcAnimation fallback = null;
        for (int i = 0; i < AssetsManager.Instance2.storyNpcAnimationAssets.Count; i++)
        {
            AssetStoryNpcAnimation animation = AssetsManager.Instance2.storyNpcAnimationAssets[i];
            // Null entries and animations for other npcs are skipped.
            if (null == animation || animation.npcId == null || !animation.npcId.Equals(npcId))
            {
                continue;
            }
            // An animation bound to a property is used only when that property is in
            // npcProperties, and then it returns at once, even if an unbound fallback was found
            // earlier. Example: entries [unbound A, bound "wet" B] with npcProperties ["wet"]
            // return B.
            if (animation.npcProperty != null && animation.npcProperty.Length != 0)
            {
                if (npcProperties != null && npcProperties.Contains(animation.npcProperty))
                {
                    return animation;
                }
            }
            else if (null == fallback)
            {
                // Only the first unbound animation is kept; later unbound ones are ignored.
                fallback = animation;
            }
        }
        return fallback;
    }

    public static TextAsset GetStoriesSearchBalance2()
    {
        // Two separate null checks log distinct messages: one for no headers pack at all, one for
        // a headers pack without storiesSearchBalance.
        if (null == AssetsManager.Instance2.headersPackAsset)
        {
            GameUtils.LogDebugIfEnabled("GetStoriesSearchBalance(), AssetsManager.Instance.headersPackAsset is empty, stories search disabled.");
            return null;
        }
        if (null == AssetsManager.Instance2.headersPackAsset.storiesSearchBalance)
        {
            GameUtils.LogDebugIfEnabled("GetStoriesSearchBalance(), headers pack has no storiesSearchBalance TextAsset, stories search disabled.");
            return null;
        }
        return AssetsManager.Instance2.headersPackAsset.storiesSearchBalance;
    }

    public static bool IsAnthologyLoaded(int anthologyIndex)
    {
        return AssetLookup.FindAnthology(anthologyIndex) != null;
    }

    public static bool HasAvatarComponent(AvatarPartSlot type, string componentId)
    {
        // Null or empty ids find nothing. Null packs and components are skipped, and any exception
        // is logged and gives false.
        try
        {
            if (componentId == null || componentId.Length == 0)
            {
                return false;
            }
            for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
            {
                AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
                if (null == avatarPack)
                {
                    continue;
                }
                for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
                {
                    AssetAvatarComponent component = avatarPack.components[assetI];
                    if (null != component && component.type == type && component.id.Equals(componentId))
                    {
                        return true;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        return false;
    }

    public static bool ArePreviewsComplete()
    {
        // When there are no mini previews the check passes outright; otherwise every anthology
        // must have a full preview.
        return AssetsManager.Instance2.anthologyPreview2AssetsMini.Count == 0 || AssetLookup.AllAnthologiesHavePreview();
    }

    public static AssetPublicProfileTheme FindPublicProfileTheme(int index)
    {
        for (int i = 0; i < AssetsManager.Instance2.publicProfileThemeAssets.Count; i++)
        {
            AssetPublicProfileTheme theme = AssetsManager.Instance2.publicProfileThemeAssets[i];
            if (null != theme && theme.index == index)
            {
                return theme;
            }
        }
        return null;
    }

    public static AssetAvatarExtension FindAvatarExtension(string extensionId)
    {
        // Searches every extension pack in load order and returns the first extension with an
        // equal extensionId, or null when none matches.
        for (int packI = 0; packI < AssetsManager.Instance2.avatarExtensionPackAssets.Count; packI++)
        {
            AssetAvatarExtensionPack extensionPack = AssetsManager.Instance2.avatarExtensionPackAssets[packI];
            for (int extensionI = 0; extensionI < extensionPack.extensions.Count; extensionI++)
            {
                // Equals is called on the stored extensionId, so every stored extension needs a
                // non-null extensionId.
                if (extensionPack.extensions[extensionI].extensionId.Equals(extensionId))
                {
                    return extensionPack.extensions[extensionI];
                }
            }
        }
        return null;
    }

    public static bool HasLiveProfileTheme(int themeIndex)
    {
        return null != AssetLookup.FindLiveProfileTheme(themeIndex);
    }

    public static AssetLiveProfileTheme FindLiveProfileTheme(int themeIndex)
    {
        for (int i = 0; i < AssetsManager.Instance2.liveProfileThemesAssets.Count; i++)
        {
            AssetLiveProfileTheme theme = AssetsManager.Instance2.liveProfileThemesAssets[i];
            if (null != theme && theme.index == themeIndex)
            {
                return theme;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the face component with the given alias whose parents include the given parent identifier.
    /// Falls back to the first visible component within the wardrobe range.
    /// </summary>
    public static AssetAvatarComponent FindAvatarComponentByAlias(AvatarPartSlot type, string alias, string parentId, CustomWardrobeSettings wardrobeSettings)
    {
        // Collects components of the requested type into its bucket and binds each to its pack
        // header. For faces it then tries an alias-plus-parent match before the visible fallback.
        List<AssetAvatarComponent>[] avatarAssets = new List<AssetAvatarComponent>[6];
        for (int assetType = 0; assetType < 6; assetType++)
        {
            avatarAssets[assetType] = new List<AssetAvatarComponent>();
        }
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                if (avatarPack.components[assetI].type == type)
                {
                    avatarAssets[(int)type].Add(avatarPack.components[assetI]);
                    avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                }
            }
        }
        List<AssetAvatarComponent> candidates = avatarAssets[(int)type];
        if (type == AvatarPartSlot.face)
        {
            foreach (AssetAvatarComponent candidate in candidates)
            {
                // Skips candidates that have no alias, a different alias, an alias number outside
                // the wardrobe range, or no parents. Example: alias "face12" with parents ["p1"]
                // matches parentId "p1" when 12 lies in the range.
                if (candidate.alias == null || candidate.alias.Length == 0 || !candidate.alias.Equals(alias) ||
                    !AssetLookup.IsInWardrobeRange(wardrobeSettings, candidate.alias) || candidate.parents == null || candidate.parents.Count == 0)
                {
                    continue;
                }
                if (candidate.parents.Contains(parentId))
                {
                    return candidate;
                }
            }
            // Reached when no face matched. The method then goes on to the visible fallback
            // instead of returning.
            GameUtils.LogDebugIfOn("ERROR: GetAvatarComponentAssetGivenAlias(), could not find asset with alias:" + alias);
        }
        else
        {
            // Non-face types skip the alias search entirely and only get the visible fallback.
            GameUtils.LogDebugIfOn("ERROR: GetAvatarComponentAssetGivenAlias(), _type not implemented:" + type.ToString());
        }
        // The fallback for any type is the first visible candidate whose alias number lies in the
        // wardrobe range. With null wardrobeSettings it is simply the first visible candidate.
        foreach (AssetAvatarComponent candidate in candidates)
        {
            if (candidate.exposition == VisibilityState.exposed && AssetLookup.IsInWardrobeRange(wardrobeSettings, candidate.alias))
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the face component whose parents include the given parent identifier.
    /// </summary>
    public static AssetAvatarComponent FindFaceComponentByParent(AvatarPartSlot type, string parentId, CustomWardrobeSettings wardrobeSettings)
    {
        // Unlike FindAvatarComponentByAlias, this ignores the alias value and has no visible
        // fallback. The first face that lists parentId among its parents and has an alias number
        // in range wins, else null.
        List<AssetAvatarComponent>[] avatarAssets = new List<AssetAvatarComponent>[6];
        for (int assetType = 0; assetType < 6; assetType++)
        {
            avatarAssets[assetType] = new List<AssetAvatarComponent>();
        }
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                if (avatarPack.components[assetI].type == type)
                {
                    avatarAssets[(int)type].Add(avatarPack.components[assetI]);
                    avatarPack.components[assetI].BindPackHeader(avatarPack.header);
                }
            }
        }
        if (type == AvatarPartSlot.face)
        {
            foreach (AssetAvatarComponent candidate in avatarAssets[(int)type])
            {
                if (candidate.parents != null && candidate.parents.Count > 0 && AssetLookup.IsInWardrobeRange(wardrobeSettings, candidate.alias) &&
                    candidate.parents.Contains(parentId))
                {
                    return candidate;
                }
            }
            GameUtils.LogDebugIfOn("ERROR: GetAvatarComponentAssetGivenAlias(), could not find asset with parent constraint:" + parentId);
        }
        else
        {
            // Non-face types return null without any search.
            GameUtils.LogDebugIfOn("ERROR: GetAvatarComponentAssetGivenAlias(), _type not implemented:" + type.ToString());
        }
        return null;
    }

    /// <summary>
    /// Gets the avatar component of the given type and id. Falls back to the first visible one
    /// (within the wardrobe range when settings are given).
    /// </summary>
    public static AssetAvatarComponent FindAvatarComponentById(AvatarPartSlot type, string componentId, CustomWardrobeSettings wardrobeSettings = null)
    {
        // Unlike the face lookups, this buckets every component by its own type, and skips null
        // packs and null components.
        List<AssetAvatarComponent>[] avatarAssets = new List<AssetAvatarComponent>[6];
        for (int assetType = 0; assetType < 6; assetType++)
        {
            avatarAssets[assetType] = new List<AssetAvatarComponent>();
        }
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            if (null == avatarPack)
            {
                continue;
            }
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                AssetAvatarComponent component = avatarPack.components[assetI];
                if (null != component)
                {
                    avatarAssets[(int)component.type].Add(component);
                    component.BindPackHeader(avatarPack.header);
                }
            }
        }
        List<AssetAvatarComponent> candidates = avatarAssets[(int)type];
        // An exact id match wins regardless of visibility or wardrobe range.
        foreach (AssetAvatarComponent candidate in candidates)
        {
            if (candidate.id.Equals(componentId))
            {
                return candidate;
            }
        }
        foreach (AssetAvatarComponent candidate in candidates)
        {
            // The fallback is the first visible candidate, with the range test on its id applied
            // only when wardrobeSettings is given. The result is null when the type has no visible
            // component.
            if (candidate.exposition == VisibilityState.exposed && (wardrobeSettings == null || AssetLookup.IsInWardrobeRange(wardrobeSettings, candidate.id)))
            {
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the ids of the avatar components of the given type that can be selected in the given story and anthology context.
    /// </summary>
    public static List<string> GetAvatarComponentIds(AvatarPartSlot type, AssetStoryHeader storyHeader, AssetAnthologyHeader anthologyHeader, int avatarFilter, List<string> excludedIds, CustomWardrobeSettings wardrobeSettings, int wardrobeIndex)
    {
        // Applies the same avatar filter and visibility rules as CountAvatarComponents, without
        // allowedIds, and returns ids in pack and component order. Each component is added at most
        // once, and BindPackHeader is not called.
        bool includePrivate = false; //include private avatars
        StorySaveData islandState = null;
        if (null != storyHeader)
        {
            islandState = Account.Instance2.GetStorySaveSafe(storyHeader.index);
        }
        List<string> componentIds = new List<string>();
        for (int packI = 0; packI < AssetsManager.Instance2.avatarPackAssets.Count; packI++)
        {
            AssetAvatarPack avatarPack = AssetsManager.Instance2.avatarPackAssets[packI];
            for (int assetI = 0; assetI < avatarPack.components.Count; assetI++)
            {
                AssetAvatarComponent component = avatarPack.components[assetI];
                if (component.type != type)
                {
                    continue;
                }
                // These checks use early continues but are the same tests as the nested conditions
                // in SelectAvatarComponent, in the same order.
                if (component.anthologyFilter >= 0 && component.anthologyFilter != anthologyHeader.ResolveAssetIndexNegative())
                {
                    continue;
                }
                if (excludedIds.Contains(component.id))
                {
                    continue;
                }
                // The explicit grouping here matches what && binding tighter than || gives the
                // one-line form in SelectAvatarComponent.
                bool filterMatches = component.GetFilterNumber() < 0 || component.GetFilterNumber() == avatarFilter ||
                    (null == storyHeader && null != anthologyHeader && anthologyHeader.ignoreAvatarFilterForLobby) ||
                    (null != anthologyHeader && anthologyHeader.CanApplyAvatarOverride(component, storyHeader, avatarFilter));
                if (!filterMatches)
                {
                    continue;
                }
                // A component is available when it is visible, or hidden but passing GetAvatar
                // and Tags.Contains on the story save. It is also available when exposable and
                // passing HasWardrobeItem on the story save, or, with no story save, exposable and in
                // the anthology record's wardrobe.
                bool available = includePrivate || component.exposition == VisibilityState.exposed ||
                    (null != islandState && component.exposition == VisibilityState.hidden && islandState.Body.GetAvatar(avatarFilter, wardrobeIndex).Tags.Contains(component.id)) ||
                    (null != islandState && component.exposition == VisibilityState.exposable && islandState.Body.HasWardrobeItem(component.id, wardrobeIndex)) ||
                    (null == islandState && component.exposition == VisibilityState.exposable && Account.Instance2.GetOrCreateRecord(anthologyHeader.ResolveAssetIndexNegative()).HasComponentInWardrobe(component.id, wardrobeIndex));
                if (available && AssetLookup.IsInWardrobeRange(wardrobeSettings, component.id))
                {
                    componentIds.Add(component.id);
                }
            }
        }
        return componentIds;
    }

    /// <summary>
    /// Remembers the first story of the given anthology.
    /// </summary>
    public static void CacheFirstStory(AssetAnthology anthology)
    {
        // Created on the first call with 128 slots, all set to -1, so anthologies never cached
        // read as -1 in GetFirstStoryIndex. header.index must lie between 0 and 127.
        if (AssetLookup.FirstStoryByAnthology == null)
        {
            AssetLookup.FirstStoryByAnthology = new int[128];
            for (int i = 0; i < AssetLookup.FirstStoryByAnthology.Length; i++)
            {
                AssetLookup.FirstStoryByAnthology[i] = -1;
            }
        }
        // An anthology with no stories leaves its slot unchanged, which is -1 unless an earlier
        // call set it.
        if (anthology.header.availableStories.Count > 0)
        {
            AssetLookup.FirstStoryByAnthology[anthology.header.index] = anthology.header.availableStories[0];
        }
    }

    public static int GetFirstStoryIndex(int anthologyIndex)
    {
        // Negative anthology indexes have no first story.
        if (anthologyIndex < 0)
        {
            return -1;
        }
        // Once the cache exists, it answers for every index below its length, including -1 for
        // anthologies that were never cached; FindAnthology is then not consulted.
        if (AssetLookup.FirstStoryByAnthology != null && anthologyIndex < AssetLookup.FirstStoryByAnthology.Length)
        {
            return AssetLookup.FirstStoryByAnthology[anthologyIndex];
        }
        // Without the cache, or for an index of 128 or more, the loaded anthology answers, and its
        // availableStories must hold at least one story.
        AssetAnthology anthology = AssetLookup.FindAnthology(anthologyIndex);
        if (null != anthology)
        {
            return anthology.header.availableStories[0];
        }
        return -1;
    }

    public static AssetCustomFader FindCustomFader(int faderIndex)
    {
        for (int i = 0; i < AssetsManager.Instance2.customFaderAssets.Count; i++)
        {
            // Matches on index, and the first fader found wins.
            if (AssetsManager.Instance2.customFaderAssets[i].index == faderIndex)
            {
                return AssetsManager.Instance2.customFaderAssets[i];
            }
        }
        return null;
    }

    public static bool IsMiniPreview(AssetAnthologyPreview2 preview)
    {
        // Compares references, so only the very object stored in the mini list counts, not another
        // preview with the same index.
        for (int i = 0; i < AssetsManager.Instance2.anthologyPreview2AssetsMini.Count; i++)
        {
            if (AssetsManager.Instance2.anthologyPreview2AssetsMini[i] == preview)
            {
                return true;
            }
        }
        return false;
    }

    public static AssetPublicProfileThemePreview FindPublicProfileThemePreview(int index)
    {
        for (int i = 0; i < AssetsManager.Instance2.publicProfileThemePreviewAssets.Count; i++)
        {
            AssetPublicProfileThemePreview preview = AssetsManager.Instance2.publicProfileThemePreviewAssets[i];
            if (null != preview && preview.index == index)
            {
                return preview;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the anthology containing the given story, or the first anthology when none contains it.
    /// </summary>
    public static AssetAnthology GetAnthologyByStorySafe(int storyIndex)
    {
        // Negative story indexes are read as story 0.
        if (storyIndex < 0)
        {
            storyIndex = 0;
        }
        // The first anthology whose availableStories contains the story wins.
        foreach (AssetAnthology anthology in AssetsManager.Instance2.anthologyAssets)
        {
            if (anthology.header.availableStories.Contains(storyIndex))
            {
                return anthology;
            }
        }
        // The fallback is the first loaded anthology, with a log message, and the result is null
        // only when no anthology is loaded. Example: story 999 in no anthology returns
        // anthologyAssets[0].
        if (AssetsManager.Instance2.anthologyAssets.Count > 0)
        {
            GameUtils.LogDebugIfOn("AssetsManagerUtils.GetAnthologyByStorySafe(), failing safe (return anthology " + AssetsManager.Instance2.anthologyAssets[0].header.index.ToString() + ") for story index " + storyIndex.ToString());
            return AssetsManager.Instance2.anthologyAssets[0];
        }
        return null;
    }

    /// <summary>
    /// Gets the anthology containing the given story, or null.
    /// </summary>
    public static AssetAnthology GetAnthologyByStoryUnsafe(int storyIndex, bool logMissing = false)
    {
        // Same search as GetAnthologyByStorySafe, including mapping negative indexes to 0, but it
        // returns null instead of falling back. logMissing only decides whether that miss is
        // logged.
        if (storyIndex < 0)
        {
            storyIndex = 0;
        }
        foreach (AssetAnthology anthology in AssetsManager.Instance2.anthologyAssets)
        {
            if (anthology.header.availableStories.Contains(storyIndex))
            {
                return anthology;
            }
        }
        if (logMissing)
        {
            GameUtils.LogDebugIfOn("AssetsManagerUtils.GetAnthologyByStoryUnsafe(), returning null for story index " + storyIndex.ToString());
        }
        return null;
    }

    public static AssetAnthology GetAnthologyForContextOrStory(RemoteConfigRecord context, int storyIndex)
    {
        // When ReadValue13 is 1 or more, the story index comes from ReadValue3 and a miss is
        // logged; otherwise the given storyIndex is used without logging.
        if (context.ReadValue13() >= 1)
        {
            return AssetLookup.GetAnthologyByStoryUnsafe(context.ReadValue3(), true);
        }
        return AssetLookup.GetAnthologyByStoryUnsafe(storyIndex, false);
    }

    public static AssetAnthology GetAnthologyForContextWithFallback(RemoteConfigRecord context, int storyIndex)
    {
        // A ReadValue30 of 0 or more is used as the story index, and only a negative one defers to
        // storyIndex. Neither path falls back to another anthology.
        if (context.ReadValue30() >= 0)
        {
            return AssetLookup.GetAnthologyByStoryUnsafe(context.ReadValue30(), false);
        }
        return AssetLookup.GetAnthologyByStoryUnsafe(storyIndex, false);
    }

    /// <summary>
    /// Extracts the numeric asset index from an avatar item name, i.e. "face12+x" gives 12.
    /// </summary>
    /// <returns>The asset index, 0 if none could be found.</returns>
    private static int ExtractAssetIndex(string avatarItem)
    {
        // Keeps the untouched input for the log messages, since avatarItem is cut down step by
        // step.
        string originalItem = avatarItem;
        try
        {
            // Checks slot names 0 to 5 and stops at the first one that occurs in the item. An item
            // containing "makeup" is handled on the very first pass, whatever slot 0 is named.
            for (int slotI = 0; slotI < 6; slotI++)
            {
                string slotName = ((AvatarPartSlot)slotI).ToString();
                bool isMakeup = avatarItem.Contains("makeup");
                if (!avatarItem.Contains(slotName) && !isMakeup)
                {
                    continue;
                }
                // Face and makeup items take the text after the keyword, and when both occur,
                // "makeup" is used. Example: "facemakeup7" leaves "7".
                if ((AvatarPartSlot)slotI == AvatarPartSlot.face || isMakeup)
                {
                    if (isMakeup)
                    {
                        avatarItem = avatarItem.Substring(avatarItem.IndexOf("makeup") + "makeup".Length);
                    }
                    else if (avatarItem.Contains(slotName))
                    {
                        avatarItem = avatarItem.Substring(avatarItem.IndexOf(slotName) + slotName.Length);
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("AssetsManagerUtils.ExtractAssetIndex() - no component type could be found (face/makeup), returning 0:" + originalItem);
                        return 0;
                    }
                }
                else
                {
                    // Other slots take the text after the first occurrence of their own name.
                    avatarItem = avatarItem.Substring(avatarItem.IndexOf(slotName) + slotName.Length);
                }
                // Anything from the first "+" on is dropped. Example: "face12+x" becomes "12".
                if (avatarItem.Contains("+"))
                {
                    avatarItem = avatarItem.Substring(0, avatarItem.IndexOf("+"));
                }
                // Remaining non-digits are removed, so "12b" reads as 12, and text with no digits
                // gives 0.
                avatarItem = GameUtils.KeepDigitChars(avatarItem);
                if (avatarItem.Length > 0 && GameUtils.IsIntegerString(avatarItem))
                {
                    return int.Parse(avatarItem);
                }
                GameUtils.LogDebugIfEnabled("AssetsManagerUtils.ExtractAssetIndex() - could not extrat index, returning 0:" + originalItem);
                return 0;
            }
            // Reached when the item contains no slot name and no "makeup"; this is logged and the
            // result is 0.
            GameUtils.LogDebugIfEnabled("AssetsManagerUtils.ExtractAssetIndex() - no component type could be found, returning 0:" + originalItem);
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        // Every failure path returns 0, which IsInWardrobeRange and GetWardrobeSettingsIndex
        // compare against ranges like any other index.
        return 0;
    }

    public static void UnloadAvatarExtensionBundle()
    {
        AssetsManager.Instance2.DestroyAssetBundleAssets(AssetBundleKind.AssetBundleAvatarExtensionPack);
    }

    /// <summary>
    /// Looks up a localized text by key, in the given table or else in every loaded table.
    /// </summary>
    public static string LookupLocalizedText(string key, string tableName, LanguageCode language)
    {
        // A null or empty table name searches categories 0 to 4 in order, and within each the
        // tables in load order. It returns the first table that has the key for this language;
        // slots 5 to 9 of LocalizationTables are never searched.
        if (tableName == null || tableName.Length == 0)
        {
            for (int categoryI = 0; categoryI < 5; categoryI++)
            {
                foreach (TranslationTable table in AssetLookup.LocalizationTables[categoryI].Entries)
                {
                    if (table.ContainsKeyForLanguage(key, language))
                    {
                        return GameUtils.TrimNewlineEnds(table.GetValueByKey(key, language));
                    }
                }
            }
        }
        else
        {
            // A named table is found through FindLocalizationEntryByKey and asked for the key
            // directly, without a presence check, so whatever GetValueByKey gives for a missing
            // key is returned.
            TranslationTable table = AssetLookup.FindLocalizationEntryByKey(tableName);
            if (table != null)
            {
                return GameUtils.TrimNewlineEnds(table.GetValueByKey(key, language));
            }
        }
        // Reached when no table holds the key or the named table is not loaded. IsMissingText
        // recognises this value by its "_not_found" ending.
        return "string_not_found";
    }

    /// <summary>
    /// Looks up a localized text by row index, in the given table or else in every loaded table.
    /// </summary>
    public static string LookupLocalizedText(int rowIndex, string tableName, LanguageCode language)
    {
        // Same search order as the key overload, but by row index, with IsRowPresent as the test
        // and GetValueAtOrMissing for the value.
        if (tableName == null || tableName.Length == 0)
        {
            for (int categoryI = 0; categoryI < 5; categoryI++)
            {
                foreach (TranslationTable table in AssetLookup.LocalizationTables[categoryI].Entries)
                {
                    if (table.IsRowPresent(rowIndex, language))
                    {
                        return GameUtils.TrimNewlineEnds(table.GetValueAtOrMissing(rowIndex, language));
                    }
                }
            }
        }
        else
        {
            TranslationTable table = AssetLookup.FindLocalizationEntryByKey(tableName);
            if (table != null)
            {
                return GameUtils.TrimNewlineEnds(table.GetValueAtOrMissing(rowIndex, language));
            }
        }
        return "string_not_found";
    }

    /// <summary>
    /// Gets the loaded string table with the given name. The category is the first one whose name prefixes the table name.
    /// </summary>
    public static TranslationTable FindLocalizationEntryByKey(string tableName)
    {
        // The category is the first of 0 to 4 whose enum name prefixes tableName. If none does,
        // the loop leaves category at 4, so names with an unknown prefix are looked up in category
        // 4.
        LoadingTextCategory category = LoadingTextCategory.common;
        for (int categoryI = 0; categoryI < 5; categoryI++)
        {
            category = (LoadingTextCategory)categoryI;
            if (tableName.StartsWith(category.ToString()))
            {
                break;
            }
        }
        // Only that one category is searched, so a table loaded under a different category than
        // its name prefix picks is not found here.
        foreach (TranslationTable table in AssetLookup.LocalizationTables[(int)category].Entries)
        {
            if (table.GetContainerCaption().Equals(tableName))
            {
                return table;
            }
        }
        return null;
    }

    private static bool IsMissingText(string text)
    {
        // Treats null, empty, or text ending in "_not_found" as missing, which covers the
        // "string_not_found" sentinel returned by the lookups above.
        return text == null || text.Length == 0 || text.EndsWith("_not_found");
    }

    public static AssetAnthologyHeader FindAnthologyHeaderForIndex(int anthologyIndex)
    {
        // Returns null when no anthology with this index is loaded.
        AssetAnthology anthology = AssetLookup.FindAnthology(anthologyIndex);
        return anthology != null ? anthology.header : null;
    }

    public static AssetAnthology FindAnthology(int anthologyIndex)
    {
        // Matches on header.index, and the first anthology with that index wins.
        for (int i = 0; i < AssetsManager.Instance2.anthologyAssets.Count; i++)
        {
            if (AssetsManager.Instance2.anthologyAssets[i].header.index == anthologyIndex)
            {
                return AssetsManager.Instance2.anthologyAssets[i];
            }
        }
        return null;
    }

    public static AssetStoryItem FindStoryItem(string itemId)
    {
        for (int storyI = 0; storyI < AssetsManager.Instance2.storyAssets.Count; storyI++)
        {
            // Searches stories in load order and, within each story, items in list order; the
            // first equal id wins across all stories.
            List<AssetStoryItem> items = AssetsManager.Instance2.storyAssets[storyI].GetStoryItemsAssets();
            foreach (AssetStoryItem item in items)
            {
                if (item.id.Equals(itemId))
                {
                    return item;
                }
            }
        }
        return null;
    }

    public static bool HasLiveOfferContent(int liveOfferIndex)
    {
        // Exact match only, unlike FindLiveOfferContent, which falls back to the first entry.
        for (int i = 0; i < AssetsManager.Instance2.liveOfferContentAssets.Count; i++)
        {
            AssetLiveOfferContent content = AssetsManager.Instance2.liveOfferContentAssets[i];
            if (null != content && content.index == liveOfferIndex)
            {
                return true;
            }
        }
        return false;
    }

    public static AssetLiveEventContent FindLiveEventContentByIndex(int liveEventIndex)
    {
        for (int i = 0; i < AssetsManager.Instance2.liveEventContentAssets.Count; i++)
        {
            if (AssetsManager.Instance2.liveEventContentAssets[i].index == liveEventIndex)
            {
                return AssetsManager.Instance2.liveEventContentAssets[i];
            }
        }
        return null;
    }

    public static AssetCustomEffects FindCustomEffectsForEffect(string effectId)
    {
        // FindCustomEffectsForEffect and FindCustomEffectsByEffect run the same search: the first
        // non-null effects asset whose effectId equals the argument. Null or empty ids find
        // nothing.
        if (effectId == null || effectId.Length == 0)
        {
            return null;
        }
        foreach (AssetCustomEffects effects in AssetsManager.Instance2.customEffectsAssets)
        {
            if (null != effects && effectId.Equals(effects.effectId))
            {
                return effects;
            }
        }
        return null;
    }

    public static AssetCustomEffects FindCustomEffectsByEffect(string effectId)
    {
        if (effectId == null || effectId.Length == 0)
        {
            return null;
        }
        foreach (AssetCustomEffects effects in AssetsManager.Instance2.customEffectsAssets)
        {
            if (null != effects && effectId.Equals(effects.effectId))
            {
                return effects;
            }
        }
        return null;
    }

    public static AssetCollectableCard FindCollectableCard(int cardIndex)
    {
        // Null entries are skipped, and the first card with this index wins.
        foreach (AssetCollectableCard card in AssetsManager.Instance2.collectableCardAssets)
        {
            if (null != card && card.index == cardIndex)
            {
                return card;
            }
        }
        return null;
    }

    public static bool IsStoryInAnthology(int storyIndex, int anthologyIndex)
    {
        // False when the anthology is not loaded, even if the story exists in another anthology.
        AssetAnthology anthology = AssetLookup.FindAnthology(anthologyIndex);
        return null != anthology && anthology.header.availableStories.Contains(storyIndex);
    }

    /// <summary>
    /// Shows the frame animation of a story item on the given image.
    /// </summary>
    /// <returns>true if an animation was applied.</returns>
    public static bool ApplyStoryItemAnimation(Image image, AssetStoryItem storyItem)
    {
        // A missing image or item means no animation, so the result is false.
        if (null == image || null == storyItem)
        {
            return false;
        }
        try
        {
            AssetStoryItemAnimation itemAnimation = AssetLookup.FindStoryItemAnimation(storyItem.id);
            // Items without an animation asset, or whose asset has no frames, leave the image
            // untouched.
            if (null == itemAnimation || !itemAnimation.HasAnyFrames())
            {
                return false;
            }
            // The first frame is shown at once, and the image is sized to it before the frame
            // animation takes over.
            image.sprite = itemAnimation.frames[0];
            image.SetNativeSize();
            // An existing ImageFrameAnimation on the object is reused and reconfigured, so
            // repeated calls do not stack components.
            ImageFrameAnimation frameAnimation = image.gameObject.GetComponent<ImageFrameAnimation>();
            if (null == frameAnimation)
            {
                frameAnimation = image.gameObject.AddComponent<ImageFrameAnimation>();
            }
            // ToArray copies the frames into a new array; the animation then loops at the asset's
            // frameChangeInterval.
            frameAnimation.framesSD = itemAnimation.frames.ToArray();
            frameAnimation.frameChangeInterval = itemAnimation.frameChangeInterval;
            frameAnimation.isLooped = true;
        }
        catch (System.Exception e)
        {
            // Any failure while applying is logged and reported as false, though the sprite may
            // already have been set by then.
            GameUtils.LogException3(e);
            return false;
        }
        return true;
    }

    public static AssetStoryItemAnimation FindStoryItemAnimation(string itemId)
    {
        // Null or empty ids find nothing; otherwise the first animation with an equal itemId wins.
        if (itemId == null || itemId.Length == 0)
        {
            return null;
        }
        foreach (AssetStoryItemAnimation itemAnimation in AssetsManager.Instance2.storyItemAnimationAssets)
        {
            if (null != itemAnimation && itemAnimation.itemId != null && itemAnimation.itemId.Equals(itemId))
            {
                return itemAnimation;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets a story npc by id and optional property, searching the stories first and then the lobby lounge npcs.
    /// Anything after a space in the id or the property is ignored.
    /// </summary>
    public static AssetStoryNpc FindStoryNpc(string npcId, string property = "")
    {
        // Only the text before the first space is used, for both the id and the property. Example:
        // "guide smile" becomes "guide".
        if (npcId != null && npcId.Contains(" "))
        {
            npcId = npcId.Substring(0, npcId.IndexOf(" "));
        }
        if (property != null && property.Contains(" "))
        {
            property = property.Substring(0, property.IndexOf(" "));
        }
        // Stories are searched in load order before the lobby lounge npcs, so a story npc hides a
        // lobby npc with the same id and property.
        for (int storyI = 0; storyI < AssetsManager.Instance2.storyAssets.Count; storyI++)
        {
            AssetStoryNpc npc = AssetLookup.FindStoryNpcInList(AssetsManager.Instance2.storyAssets[storyI].GetStoryNpcAssets(), npcId, property);
            if (null != npc)
            {
                return npc;
            }
        }
        return AssetLookup.FindStoryNpcInList(AssetsManager.Instance2.lobbyLoungeNpcAssets, npcId, property);
    }

    public static Sprite GetLobbySprite(string spriteName)
    {
        // Unlike the other lookups, this one also handles a missing AssetsManager instance, by
        // returning null.
        if (null == AssetsManager.Instance2 || null == AssetsManager.Instance2.lobbyDataAsset2)
        {
            return null;
        }
        return AssetsManager.Instance2.lobbyDataAsset2.FindPatternByName(spriteName);
    }

    /// <summary>
    /// Returns true if the avatar item index lies in the wardrobe range, or if there is no range to check.
    /// </summary>
    public static bool IsInWardrobeRange(CustomWardrobeSettings wardrobeSettings, string avatarItem)
    {
        // With no settings or an empty item there is no range to enforce, so the item passes.
        // A null avatarItem is treated like an empty one.
        if (wardrobeSettings != null && avatarItem != null && avatarItem.Length > 0)
        {
            try
            {
                int componentIndex = AssetLookup.ExtractAssetIndex(avatarItem);
                // The range is inclusive at both ends. Example: a 10 to 19 range accepts "face12"
                // and rejects "face25"; an item with no readable number counts as 0.
                return componentIndex >= wardrobeSettings.rangeStart && componentIndex <= wardrobeSettings.rangeEnd;
            }
            catch (System.Exception e)
            {
                GameUtils.LogException3(e);
            }
        }
        // Reached without settings, with an empty item, or after a caught exception; in each case
        // the item is accepted.
        return true;
    }

    /// <summary>
    /// Gets the anthology preview with the given index, else the first preview available.
    /// </summary>
    public static AssetAnthologyPreview2 FindAnthologyPreview2(int index)
    {
        // Full previews are preferred over mini ones with the same index.
        foreach (AssetAnthologyPreview2 preview in AssetsManager.Instance2.anthologyPreview2Assets)
        {
            if (preview.index == index)
            {
                return preview;
            }
        }
        foreach (AssetAnthologyPreview2 preview in AssetsManager.Instance2.anthologyPreview2AssetsMini)
        {
            if (preview.index == index)
            {
                return preview;
            }
        }
        // The fallback is the first full preview, else the first mini preview. At least one
        // preview must be loaded, or indexing the empty mini list throws.
        if (AssetsManager.Instance2.anthologyPreview2Assets.Count > 0)
        {
            return AssetsManager.Instance2.anthologyPreview2Assets[0];
        }
        return AssetsManager.Instance2.anthologyPreview2AssetsMini[0];
    }

    /// <summary>
    /// Gets the achievement sprite with the given name, e.g. "achiev_3id12". Falls back to any achievement sprite.
    /// </summary>
    public static Sprite GetAchievementSprite2(string spriteName)
    {
        // Names without the "achiev" prefix get it added, so "_3id12" and "achiev_3id12" find the
        // same sprite.
        if (!spriteName.StartsWith("achiev"))
        {
            spriteName = "achiev" + spriteName;
        }
        int anthologyIndex = -1;
        try
        {
            // The text from position 7 up to the first "id" is the icon pack index. Example: in
            // "achiev_3id12", "id" sits at 8, so Substring(7, 1) gives 3. A name without "id", or
            // without a number there, throws and leaves the index at -1.
            anthologyIndex = int.Parse(spriteName.Substring(7, spriteName.IndexOf("id") - 7));
        }
        catch (System.Exception e)
        {
            GameUtils.LogException3(e);
        }
        // A negative index skips the pack search and goes straight to the fallback.
        if (anthologyIndex < 0)
        {
            GameUtils.LogDebugIfOn("ERROR: GetAchievementSprite(), anthologyIndex is negative for sprite " + spriteName + ", trying to return any achievement sprite or null.");
        }
        else
        {
            foreach (var iconsPack in AssetsManager.Instance2.iconsPackAssets)
            {
                // Only the icon pack whose index equals the parsed number is searched, and the
                // full sprite name must match.
                if (iconsPack.index != anthologyIndex)
                {
                    continue;
                }
                foreach (Sprite achievement in iconsPack.achievements)
                {
                    if (null != achievement && achievement.name.Equals(spriteName))
                    {
                        return achievement;
                    }
                }
            }
            GameUtils.LogDebugIfOn("ERROR: GetAchievementSprite(), achievement sprite " + spriteName + " not found, trying to return any achievement sprite or null.");
        }
        // The fallback is the first non-null achievement sprite of any pack, so an unmatched name
        // still gets some icon; the result is null only when no pack holds a sprite.
        foreach (var iconsPack in AssetsManager.Instance2.iconsPackAssets)
        {
            foreach (Sprite achievement in iconsPack.achievements)
            {
                if (null != achievement)
                {
                    return achievement;
                }
            }
        }
        return null;
    }
}
