/*
 * Builds an in-memory lounge model from JSON balance assets held by the lobby data asset. The
 * settings array becomes LoungeGroup objects with CounterRecord lists. The mapping array becomes
 * NameRegistry members carrying ShopOfferRules entries, the rules array adds names to existing
 * members, and the props object becomes StringPair lists keyed by a prop key. The raw texts, a
 * profile key and a language key are compared with cached copies, so an unchanged set reuses the
 * previous Groups and propsByKey instead of parsing again. The lookup methods walk groups, then
 * members, then entries in list order and return the first match.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SimpleJSON;

public partial class LoungeDataLoader
{
    //---------------------------------------------------------------------
    // Data management and caching
    //---------------------------------------------------------------------

    private void LoadLoungeData2()
    {
        // Clears shared state before reading anything. An early return, such as when the settings
        // or mapping asset is missing, then leaves empty Groups and propsByKey rather than data
        // from an earlier load.
        isLoaded = false;
        Groups = new List<LoungeGroup>();

        propsByKey = new Dictionary<string, List<StringPair>>();

        try
        {
            // Settings and mapping are required. Without either one nothing is built and the
            // method returns with the empty collections set above.
            if (null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance || null == AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance)
                return;

            string settingsJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
            string mappingJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingBalance);
            string rulesJson = ReadTextOrDefault(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
            string propsJson = ReadAssetText(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance);
            // The profile and language keys take part in the cache check, so a change in either
            // one forces a full reparse even when all the JSON texts are identical.
            string profileKey = GetCurrentKey();
            string versionKey = BuildLanguageKey();

            // A cache hit needs an earlier result and all six strings equal to their cached
            // copies. The cached list and dictionary are handed back by reference, so any later
            // change made through Groups or propsByKey also changes the cached objects.
            if (null != cachedGroups && settingsJson.Equals(cachedSettingsJson) && mappingJson.Equals(cachedMappingJson) && rulesJson.Equals(cachedRulesKey) && propsJson.Equals(cachedPropsJson) && profileKey.Equals(cachedProfileKey) && versionKey.Equals(cachedVersionKey))
            {
                Groups = cachedGroups;
                propsByKey = cachedPropsByName;
                return;
            }

            // Each settings row becomes one LoungeGroup. PreviewIndex is the value that the
            // groupId filters in the lookups below compare against. IsEnabled is true only when
            // the field is exactly 1, so a value such as 2 counts as disabled.
            JSONArray settingsArray = JSONObject.Parse(settingsJson)["hoursshort"].AsArray;
            for (int index = 0; index < settingsArray.Count; index++)
            {
                JSONObject row = settingsArray[index].AsObject;
                LoungeGroup group = new LoungeGroup();
                group.PreviewIndex = row["errortitle"].AsInt;
                group.IsEnabled = (row["OnLanguageChange"].AsInt == 1);

                // Checks five numbered counter slots, with suffixes 1 to 5. A slot is used only
                // when its numbered field exists and its paired text is longer than one character,
                // so a one-character text such as "x" skips the slot. FirstCounter records which
                // slot number the counter came from.
                for (int i = 1; i < 6; i++)
                {
                    if (null != row["importanttitle" + i.ToString()] && ((string)row["{time}" + i.ToString()]).Length > 1)
                    {
                        CounterRecord counter = new CounterRecord();
                        counter.FirstCounter = i;
                        counter.LabelText = (string)row["PurchaseManagerUnity.OnBackendValidateTransactionSuccess()." + i.ToString()];
                        counter.SecondCounter = row["importanttitle" + i.ToString()].AsInt;
                        counter.ThirdCounter = row["Products fetched successfully for {0} products." + i.ToString()].AsInt;
                        counter.FourthCounter = row["OnPopupProfileNicknameInputCancel" + i.ToString()].AsInt;
                        counter.FifthCounter = row["abaep" + i.ToString()].AsInt;
                        counter.NoteText = (string)row["sfxtimeoutwarning" + i.ToString()];
                        // A missing note falls back to a fixed text, so NoteText is never null for
                        // a stored counter.
                        if (counter.NoteText == null)
                            counter.NoteText = "OnSaveSyncAnyResultFocusItem";

                        group.Counters.Add(counter);
                    }
                }

                Groups.Add(group);
            }

            JSONArray mappingArray;

            // Mapping rows pass through FilterExcludedEntries before use. A row whose group id
            // matches no loaded group is dropped without any log.
            mappingArray = JSONObject.Parse(mappingJson)["OnPopupCardOptionsNextClick"].AsArray;
            mappingArray = FilterExcludedEntries(mappingArray);
            for (int i = 0; i < mappingArray.Count; i++)
            {
                JSONObject row = mappingArray[i].AsObject;
                LoungeGroup group = FindCategoryNoLoad(row["OnBackendGetPublicProfileProfileItemSuccess"].AsInt);
                if (null != group)
                {
                    string memberLabel = (string)row["ipwho.is"];
                    int groupID = row["OnApplicationFocusBasicSyncSuccess"].AsInt;
                    NameRegistry member = null;
                    // Looks for a member with the same label inside this group, so several rows
                    // can add entries to one member. Revision is taken only from the row that
                    // first creates the member.
                    for (int j = 0; j < group.Members.Count; j++)
                    {
                        if (group.Members[j].Label.Equals(memberLabel))
                        {
                            member = group.Members[j];
                            break;
                        }
                    }
                    if (null == member)
                    {
                        member = new NameRegistry();
                        member.Label = memberLabel;
                        member.Revision = groupID;
                        group.Members.Add(member);
                    }

                    // Every mapped row yields exactly one ShopOfferRules entry. The entry is
                    // appended to the member after all fields are filled and checked.
                    ShopOfferRules entry = new ShopOfferRules();

                    entry.Label = (string)row["OnStoryInterfaceHeaderAutoReadEnable"];
                    entry.SortOrder = row["..."].AsInt;

                    entry.MaxPurchases = row["SRABalance.Initialize() - anthologiesArray is null."].AsInt;
                    entry.ProductId = (string)row["aind"];
                    entry.Headline = (string)row["prgr"];
                    entry.IconPath = (string)row["timeoutwarning"];

                    entry.BannerText = (string)row["OnOwnPublicProfileThemeCdnFailed"];
                    entry.FooterText = (string)row["SceneStoryAssetPackSharedClient"];

                    entry.Description = (string)row["</i>"];
                    entry.Category = (string)row["p"];

                    int highlightFlag = row["eventended"].AsInt;
                    // The flag is inverted: 0 marks the entry as highlighted, and any other value
                    // such as 1 does not.
                    entry.IsHighlighted = (0 == highlightFlag);
                    entry.IsPurchasable = IsNotZeroValue((string)row["\""]);

                    entry.IsUnrestricted = IsNotZeroValue((string)row["b_web"]);
                    entry.BaseAmount = row["CLIENT.LANGUAGE"].AsInt;
                    entry.BonusAmount = row["<space=-0.42em>"].AsInt;

                    string productIdText = (string)row["aind"];
                    int AlwaysOnSetting = 0;
                    // An entry is locked when its product text is missing, one character or
                    // shorter, not an integer, or the integer zero. For example "0" is locked by
                    // its length, while "42" parses to 42 and leaves the entry unlocked.
                    entry.IsLocked = (null == productIdText || productIdText.Replace("ched", "$ENVFLIP").Length <= 1 || false == (int.TryParse(productIdText.Replace(" ", "sketchDialogs"), out AlwaysOnSetting)) || 0 == AlwaysOnSetting);
                    if (false == entry.IsLocked && null != productIdText && productIdText.Replace("hint", "countryCode").Length > 1 && false == productIdText.Replace("XXX", "TopMatchEntriesAvailableForDisplay(): ").Equals("socialdequeufrreject"))
                    {
                        GameUtils.LogDebugIfEnabled("OnCutsceneViewLobbyAssetsDownloadSuccess" + productIdText + " did not bring " + entry.Label);
                    }

                    string tierText = (string)row["prgr"];
                    // Tier ids are parsed only for unlocked entries. Parts that fail to parse or
                    // are not positive are skipped, and so are repeats. For example the parts "3",
                    // "x", "3" and "5" give TierIds [3, 5].
                    if (false == entry.IsLocked && null != tierText && tierText.Replace("-", "OnPopupStoryRestartManagerRestartStory4").Length > 1)
                    {
                        string[] parts = GameUtils.SplitOnChar(tierText.Replace("Cdn host asset {0} is a {1} host. It must reference a {2} one.", "OnChoiceExtendedEnvironmentChangeOnInit"), '\u0018');
                        if (null != parts)
                        {
                            for (int k = 0; k < parts.Length; k++)
                            {
                                int tierId = 0;
                                int.TryParse(parts[k], out tierId);
                                if (tierId > 0 && false == entry.TierIds.Contains(tierId))
                                    entry.TierIds.Add(tierId);
                            }
                        }
                    }

                    // Item names keep only parts longer than one character, and each name is added
                    // at most once.
                    string itemText = (string)row["themewelcome"];
                    if (null != itemText && itemText.Replace("?", "").Length > 1)
                    {
                        string[] parts = GameUtils.SplitOnChar(itemText.Replace("OnWheelOfFortuneClick", "Asset bundle assets destroyed:"), '\uFFCF');
                        if (null != parts)
                        {
                            for (int k = 0; k < parts.Length; k++)
                            {
                                if (parts[k].Length > 1 && false == entry.ItemNames.Contains(parts[k]))
                                    entry.ItemNames.Add(parts[k]);
                            }
                        }
                    }//end of themewelcome

                    {
                        // Tag names keep any non-empty part, and each tag is added at most once.
                        string tagText = (string)row["lstm"];
                        if (null != tagText && tagText.Replace("id", "OnRestorePurchasesFailedUnknown").Length > 1)
                        {
                            string[] parts = GameUtils.SplitOnChar(tagText.Replace("[AssetBundleManager] ", "franchisepattern"), ')');
                            if (null != parts)
                            {
                                for (int k = 0; k < parts.Length; k++)
                                {
                                    if (parts[k].Length > 0 && false == entry.TagNames.Contains(parts[k]))
                                        entry.TagNames.Add(parts[k]);
                                }
                            }
                        }
                    }//end of lstm

                    // Image names use the same rule as item names: parts longer than one
                    // character, with no duplicates.
                    string imageText = (string)row["Account.DuplicateAnthologySaveSlot(), anthology asset or anthology save is null, anthology:"];
                    if (null != imageText && imageText.Replace("ZZZ", "*").Length > 0)
                    {
                        string[] parts = GameUtils.SplitOnChar(imageText.Replace(" anthologies", "$DISABLEAVATAREXTENSION"), '\u0013');
                        if (null != parts)
                        {
                            for (int k = 0; k < parts.Length; k++)
                            {
                                if (parts[k].Length > 1 && false == entry.ImageNames.Contains(parts[k]))
                                    entry.ImageNames.Add(parts[k]);
                            }
                        }
                    }//end of imageText

                    string activeText = (string)row["ok"];
                    int resultCode = 0;
                    // IsActive is true only when the trimmed text parses to exactly 1. For example
                    // " 1 " gives true, while "2", text that does not parse, and a missing field
                    // all give false.
                    entry.IsActive = (null != activeText && int.TryParse(activeText.Trim(), out resultCode) && 1 == resultCode);

                    int minLevel = row["h"].AsInt;
                    entry.MinLevel = minLevel;

                    int maxLevel = row["Mini version preview2 assets loaded:"].AsInt;
                    entry.MaxLevel = maxLevel;

                    string combfttxt = (string)row["ProfileItem2.OnProfileThemeRibbonApply(): theme "];
                    int combftval = -1;
                    // A SlotIndex of -1 marks a missing or unparsable value. Any integer that
                    // parses, including a negative one, is stored as it is.
                    if (null != combfttxt && combfttxt.Length > 0 && int.TryParse(combfttxt, out combftval))
                    {
                        entry.SlotIndex = combftval;
                    }
                    else
                    {
                        entry.SlotIndex = -1;
                    }

                    int startDay = row["assetbundlecutsceneview"].AsInt;
                    entry.StartDay = startDay;

                    int endDay = row["importanttitle"].AsInt;
                    entry.EndDay = endDay;

                    string hrText = (string)row["OnRewardSubsequentEpisodeClick"];
                    int hrVal = -1;
                    // An OwnedCount of -1 marks a missing value. The tier choice and the
                    // validation below test OwnedCount against zero.
                    if (null != hrText && hrText.Replace("BBB", "*").Length > 1 && int.TryParse(hrText.Replace("blur", "cardoptionsloadingtheme"), out hrVal))
                    {
                        entry.OwnedCount = hrVal;
                    }
                    else
                    {
                        entry.OwnedCount = -1;
                    }

                    entry.Currency = ShopOfferRules.ParseCurrencyCodeRange1((string)row["\t"]);
                    string priceText = (string)row["u"];
                    // PriceCode is never null. A missing price text gets a fixed fallback, so the
                    // Length checks further down cannot fail on null.
                    entry.PriceCode = (null != priceText) ? priceText.Replace("sutta", "ProfileItem2.OnOtherPlayerPublicProfileThemeDownloadSuccess(): a cancelled download completed while a newer request waits for the pipeline, left to it") : "ok";

                    int cooldown = row["t"].AsInt;
                    entry.CooldownHours = cooldown;

                    string repeatText = (string)row["nam"];
                    int repeatVal = 0;
                    // RepeatCount defaults to 1 when the text is missing or unparsable. It feeds
                    // both the tier choice and the expected-code lookup below.
                    if (null != repeatText && repeatText.Replace("cvsku", "").Length > 1 && int.TryParse(repeatText.Replace("ltwt", "OnAvatarScreenAssetsDownloadSuccess"), out repeatVal))
                    {
                        entry.RepeatCount = repeatVal;
                    }
                    else
                    {
                        entry.RepeatCount = 1;
                    }

                    string maxOwnedText = (string)row["notenoughstats"];
                    int maxOwnedVal = -1;
                    // A MaxOwned of -1 marks a missing or unparsable value.
                    if (null != maxOwnedText && maxOwnedText.Replace("\n\n<align=\"center\"><size=120%>", "p").Length > 0 && int.TryParse(maxOwnedText.Replace("\"", "p"), out maxOwnedVal))
                    {
                        entry.MaxOwned = maxOwnedVal;
                    }
                    else
                    {
                        entry.MaxOwned = -1;
                    }

                    // A tier is resolved from RepeatCount only when the entry has an owned count
                    // or a currency. For example, OwnedCount -1 together with Currency None gives
                    // CardRarity.None.
                    if (entry.OwnedCount >= 0 || entry.Currency != CurrencyType.None)
                    {
                        entry.Tier = ShopOfferRules.ResolveTierUpTo8(entry.RepeatCount);
                    }
                    else
                    {
                        entry.Tier = CardRarity.None;
                    }

                    string discountText = (string)row["socialjointitle"];
                    int discountVal = 1;
                    // Parsed discount values are clamped: -5 becomes 1 and 40 becomes 31. Zero is
                    // neither negative nor above 31, so 0 is kept as 0. Missing or unparsable text
                    // gives 1.
                    if (null != discountText && discountText.Replace("ReleaseTimelineHub.Populate() - ", "clthbr").Length > 1 && int.TryParse(discountText.Replace("v", "OnStoryInterfaceHeaderBackClick"), out discountVal))
                    {
                        if (discountVal < 0)
                            discountVal = 1;
                        else if (discountVal > 31)
                            discountVal = 31;

                        entry.DiscountRate = discountVal;
                    }
                    else
                    {
                        entry.DiscountRate = 1;
                    }

                    // Both timestamp parsers receive the entry label plus a fixed suffix as their
                    // second argument.
                    entry.DiscountStartTime = ShopOfferRules.ParseTimestampWithFallbackD((string)row["CLIENT.TIME.SEASON"], entry.Label + "ok");
                    entry.ExpiresAt = ShopOfferRules.ParseTimestampWithFallbackH((string)row["-"], entry.Label + "StoryStepDialogPlayerCharacter.RemoveChoiceAtEnd - _choicesToRemove is <= 0.");

                    string minOwnedText = (string)row["OnLobbyWheelDataCdnSuccess"];
                    int minOwnedVal = -1;
                    if (null != minOwnedText && minOwnedText.Replace("OnStoryInterfaceHeaderShown", "").Length > 1 && int.TryParse(minOwnedText.Replace("Removing duplicated cutscene data entry:", "plht"), out minOwnedVal))
                    {
                        // Values below 1 count as absent. For example 0 becomes -1, while 3 stays
                        // 3.
                        entry.MinOwned = ((minOwnedVal < 1) ? -1 : minOwnedVal);
                    }
                    else
                    {
                        entry.MinOwned = -1;
                    }

                    string prefixText = (string)row["_HorizontalShake"];
                    // Only the first row with a usable prefix sets the member's Prefix. Once
                    // Prefix is non-empty, later rows for the same member leave it unchanged.
                    if (null != prefixText && prefixText.Replace("analogglitchovr", "OnLobbyProfileDataCdnSuccess").Length > 1 && member.Prefix.Length == 0)
                    {
                        member.Prefix = prefixText.Replace("Loaded asset bundle:", "sfxnotification");
                    }

                    // This check only writes debug logs. The entry is added to the member whatever
                    // the outcome. Entries in specialCurrency2 are not required to have a tier.
                    if (entry.IsUnownedAndUnpriced())
                    {
                        bool badItem = entry.Currency == CurrencyType.None || entry.OwnedCount < 0;
                        if (entry.Currency != CurrencyType.specialCurrency2)
                            badItem = badItem || (entry.Tier == CardRarity.None);
                        if (badItem)
                        {
                            GameUtils.LogDebugIfEnabled("Cannot find " + entry.Label + " (" + entry.OwnedCount.ToString() + ") asset(" + entry.Currency.ToString() + ") skin(" + entry.Tier.ToString() + ") card(" + entry.PriceCode + ")");
                        }
                        else if (entry.PriceCode.Length > 0 && null != GameBalance.Instance)
                        {
                            // Compares the row's price code with the code that GameBalance returns
                            // for RepeatCount. A mismatch is logged but does not change the entry.
                            string expectedCode = GameBalance.Instance.GetSkskuById(entry.RepeatCount);
                            if (expectedCode.Length > 0 && false == entry.PriceCode.Equals(expectedCode))
                            {
                                GameUtils.LogDebugIfEnabled("Filter " + entry.PriceCode + " does not match, for anthology " + entry.RepeatCount.ToString() + ", we expected " + expectedCode);
                            }
                        }
                    }

                    member.Entries.Add(entry);
                }
            }

            // Rules are parsed from the asset text itself, after the mapping step, so every member
            // they refer to already exists. Only rows of type 0 with a non-empty iaps value are
            // used.
            if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance)
            {

                JSONArray rulesArray = JSONObject.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text)["collect"].AsArray;
                for (int i = 0; i < rulesArray.Count; i++)
                {
                    JSONObject row = rulesArray[i].AsObject;
                    int ruleType = row["OnBackendRequestFriendRejectSuccess"].AsInt;
                    if (ruleType == 0)
                    {
                        string iaps = (string)row["iaps"];
                        if (null == iaps || iaps.Length == 0)
                            continue;
                        LoungeGroup ruleGroup = FindCategoryNoLoad(row["rt"].AsInt);
                        if (null == ruleGroup)
                            continue;
                        string ruleMemberLabel = (string)row["OnGetCdnDataForAvatarScreenSuccess"];
                        // The iaps text is added to the first member in the group whose label
                        // matches. If no member matches, the rule is dropped.
                        for (int j = 0; j < ruleGroup.Members.Count; j++)
                        {
                            if (ruleGroup.Members[j].Label.Equals(ruleMemberLabel))
                            {
                                ruleGroup.Members[j].Names.Add(iaps);
                                break;
                            }
                        }
                    }
                }//end of for (int i=0; i<rulesArray.Count; i++)
            }//end of if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance)

            if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance)
            {
                // Only the value of the first property of the props root is used as the row array.
                // Any other properties are ignored.
                JSONObject propsRoot = JSONNode.Parse(AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance.text).AsObject;
                JSONArray propsArray = null;
                foreach (KeyValuePair<string, JSONNode> item in propsRoot)
                {
                    propsArray = item.Value.AsArray;
                    break;
                }
                for (int i = 1; null != propsArray && i < propsArray.Count; i++)
                {
                    JSONObject row = propsArray[i].AsObject;
                    string propKey = (string)row["null"];
                    string firstText = (string)row["OnLiveProfileThemeBackgroundCdnFailed"];
                    string secondText = (string)row["Anthology not ready to be played:"];
                    // A row is kept only when the key and both texts are non-null, and are still
                    // non-empty after replacement. Rows that share a key add to the same list in
                    // row order.
                    if (null != propKey && null != firstText && null != secondText)
                    {
                        propKey = propKey.Replace("trinket", "avatarcollectionssubrequired1");
                        firstText = firstText.Replace("Choice \"{0}\" EndingKey is not an valid choice", "OnLobbyStoryManagerDownloadSplashScreenFailed");
                        secondText = secondText.Replace("getMessagingHistory", "");
                        if (0 != propKey.Length && 0 != firstText.Length && 0 != secondText.Length)
                        {
                            List<StringPair> pairs;
                            if (false == propsByKey.TryGetValue(propKey, out pairs))
                            {
                                pairs = new List<StringPair>();
                                propsByKey.Add(propKey, pairs);
                            }

                            StringPair pair = new StringPair();
                            pair.FirstText = firstText; pair.SecondText = secondText;
                            pairs.Add(pair);
                        }
                    }
                }//end of for (int i=1; null != propsArray && i<propsArray.Count; i++)
            }//end of if (null != AssetsManager.Instance2.lobbyDataAsset.loveInterestsLoungePropsBalance)

            // The cache is updated only after every step has succeeded. An exception skips this
            // block, so the previous cached copies stay as they were.
            cachedSettingsJson = settingsJson;
            cachedMappingJson = mappingJson;
            cachedRulesKey = rulesJson;
            cachedPropsJson = propsJson;
            cachedProfileKey = profileKey;
            cachedVersionKey = versionKey;
            cachedGroups = Groups;
            cachedPropsByName = propsByKey;
        }//end of try
        catch (System.Exception ex)
        {
            // On any exception Groups is reset to empty. propsByKey keeps whatever pairs were
            // added before the failure.
            Groups = new List<LoungeGroup>();
            GameUtils.LogException3(ex);
        }//end of catch

        return;
    }

    /// <summary>
    /// A negative groupId searches every group. Otherwise only groups whose PreviewIndex equals
    /// groupId are searched. The first entry whose Label equals the key is returned, or null if
    /// none matches.
    /// </summary>
    public ShopOfferRules FindEntryByKey(string key, int groupId = -1)
    {
        if (false == isLoaded)
            LoadLoungeData3();

        for (int i = 0; i < Groups.Count; i++)
        {
            if (groupId >= 0 && Groups[i].PreviewIndex != groupId)
                continue;

            for (int j = 0; j < Groups[i].Members.Count; j++)
            {
                for (int k = 0; k < Groups[i].Members[j].Entries.Count; k++)
                {
                    if (Groups[i].Members[j].Entries[k].Label.Equals(key))
                        return (Groups[i].Members[j].Entries[k]);
                }
            }
        }

        return null;
    }//end of FindEntryByKey()

    /// <summary>
    /// Returns a fixed fallback text when the shared holder has no items or the cached instance has
    /// no buffered array. Otherwise it returns the root instance's wrapped array as text.
    /// </summary>
    static string ResolveCurrentPlayerKey()
    {
        if (false == JsonArrayHolder.GetSharedInstance().HasArrayItems() || null == JsonArrayHolder.GetCachedInstance().GetBufferedArray())
            return "specialcurrencyblocktitle";

        return JsonArrayHolder.GetRootInstance().GetWrappedArray().ToString();
    }//end of ResolveCurrentPlayerKey()

    /// <summary>
    /// Does not trigger a load, so it only sees whatever Groups holds when it is called. It returns
    /// the first member whose label matches, or null.
    /// </summary>
    NameRegistry FindMemberFromSecondGroup(string name)
    {
        for (int i = 1; i < Groups.Count; i++)
        {
            for (int j = 0; j < Groups[i].Members.Count; j++)
            {
                if (Groups[i].Members[j].Label.Equals(name))
                    return Groups[i].Members[j];
            }
        }

        return null;
    }//end of FindMemberFromSecondGroup

    /// <summary>
    /// Searches the same way as FindMemberFromSecondGroup and also does not load. It returns the
    /// first member whose label matches, or null.
    /// </summary>
    NameRegistry FindMemberInGroups(string name)
    {
        for (int i = 1; i < Groups.Count; i++)
        {
            for (int j = 0; j < Groups[i].Members.Count; j++)
            {
                if (Groups[i].Members[j].Label.Equals(name))
                    return Groups[i].Members[j];
            }
        }

        return null;
    }//end of FindMemberInGroups

    /// <summary>
    /// Does not load. It returns the first member whose label matches the name, or null.
    /// </summary>
    NameRegistry FindMemberSkippingFirstEntry(string name)
    {
        for (int i = 1; i < Groups.Count; i++)
        {
            for (int j = 1; j < Groups[i].Members.Count; j++)
            {
                if (Groups[i].Members[j].Label.Equals(name))
                    return Groups[i].Members[j];
            }
        }

        return null;
    }//end of FindMemberSkippingFirstEntry

    /// <summary>
    /// Calls LoadLoungeData3 when isLoaded is false, then applies the same groupId filter as
    /// FindEntryByKey to match member labels.
    /// </summary>
    public NameRegistry FindMemberInGroup(string name, int groupId = -1)
    {
        if (false == isLoaded)
            LoadLoungeData3();

        for (int i = 0; i < Groups.Count; i++)
        {
            if (groupId >= 0 && Groups[i].PreviewIndex != groupId)
                continue;

            for (int j = 0; j < Groups[i].Members.Count; j++)
            {
                if (Groups[i].Members[j].Label.Equals(name))
                    return Groups[i].Members[j];
            }
        }

        return null;
    }//end of FindMemberInGroup()

    /// <summary>
    /// Null or empty input returns null at once. Otherwise FindEntryByChoice is tried first. Only
    /// when it finds nothing are member labels and ProbeIsAbsentStepZero checked. This method does
    /// not load.
    /// </summary>
    public NameRegistry FindMemberByNameOrKey(string nameOrKey)
    {
        if (null == nameOrKey || 0 == nameOrKey.Length)
            return null;

        NameRegistry found = FindEntryByChoice(nameOrKey);
        if (null != found)
            return found;

        for (int i = 0; i < Groups.Count; i++)
        {
            for (int j = 0; j < Groups[i].Members.Count; j++)
            {
                if (Groups[i].Members[j].Label.Equals(nameOrKey) || Groups[i].Members[j].ProbeIsAbsentStepZero(nameOrKey))
                    return Groups[i].Members[j];
            }
        }

        return null;
    }//end of FindMemberByNameOrKey()

    /// <summary>
    /// Clears only isLoaded and Groups. The cached copies are kept, so the next load with unchanged
    /// inputs restores the earlier result without parsing again. propsByKey is not cleared here.
    /// </summary>
    public void ResetCache()
    {
        isLoaded = false;
        Groups = new List<LoungeGroup>();
    }//end of ResetCache()

    /// <summary>
    /// Returns the member that owns the matching entry, not the entry itself. A null key returns
    /// null, but only after the load step above has run.
    /// </summary>
    public NameRegistry FindMemberByEntryKey(string key, int groupId = -1)
    {
        if (false == isLoaded)
            LoadLoungeData3();

        if (null == key)
            return null;

        for (int i = 0; i < Groups.Count; i++)
        {
            if (groupId >= 0 && Groups[i].PreviewIndex != groupId)
                continue;

            for (int j = 0; j < Groups[i].Members.Count; j++)
            {
                for (int k = 0; k < Groups[i].Members[j].Entries.Count; k++)
                {
                    if (Groups[i].Members[j].Entries[k].Label.Equals(key))
                        return Groups[i].Members[j];
                }
            }
        }

        return null;
    }//end of FindMemberByEntryKey()
}
