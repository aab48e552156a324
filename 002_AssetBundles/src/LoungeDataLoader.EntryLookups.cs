/*
 * Builds the lounge model from bundled JSON text assets: group rows become LoungeGroup objects
 * with up to three counter records, mapping rows become ShopOfferRules entries filed under a
 * NameRegistry per label, rule rows add names to those registries, and prop rows are collected
 * into lists keyed by prop name. Load does all parsing in one pass and keeps the result, together
 * with the input texts and the keys they were built from, in cached fields. A later call with
 * identical inputs reuses those objects instead of parsing again. The Find methods walk the shared
 * Groups list, and most of them trigger a load first when isLoaded is false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public partial class LoungeDataLoader
{
    /// <summary>
    /// Rebuilds Groups and propsByKey from the lobby data asset. On a cache hit it reassigns the
    /// cached objects. On any exception it leaves Groups empty and logs the error.
    /// </summary>
    private void Load()
    {
        // Both collections are replaced before anything else. An early return therefore still
        // leaves empty, non-null collections for the Find methods to iterate.
        isLoaded = false;
        Groups = new List<LoungeGroup>();
        propsByKey = new Dictionary<string, List<StringPair>>();

        try
        {
            // Only the settings and mapping assets are required. Without either one there is
            // nothing to build, and the method returns with empty data and the cache untouched.
            if (null == AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeSettingsBalance ||
                null == AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingBalance)
            {
                return;
            }

            string settingsJson = ReadAssetText(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeSettingsBalance);
            string mappingJson = ReadTextOrDefault(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingBalance);
            string rulesJson = ReadAssetText(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance);
            string propsJson = ReadAssetText(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungePropsBalance);
            // The payment status and the built key take part in the cache test next to the raw
            // JSON. A change in either forces a full reparse even when every asset text is
            // unchanged.
            string paymentStatus = GetCurrentKey();
            string cacheKey = BuildCacheKey();

            // The cache is reused only when a previous parse completed and all six inputs match
            // exactly. On a hit, Groups and propsByKey become the very same instances held in the
            // cache, so changing them in place also changes the cached copy.
            if (null != cachedGroups &&
                settingsJson.Equals(cachedSettingsJson) &&
                mappingJson.Equals(cachedMappingJson) &&
                rulesJson.Equals(cachedRulesKey) &&
                propsJson.Equals(cachedPropsJson) &&
                paymentStatus.Equals(cachedProfileKey) &&
                cacheKey.Equals(cachedVersionKey))
            {
                Groups = cachedGroups;
                propsByKey = cachedPropsByName;
                return;
            }
            JSONArray groupRows = JSONNode.Parse(settingsJson).AsObject[" "].AsArray;
            for (int rowIndex = 0; rowIndex < groupRows.Count; rowIndex++)
            {
                JSONObject groupRow = groupRows[rowIndex].AsObject;
                LoungeGroup group = new LoungeGroup();

                // PreviewIndex is the group's identifier. FindGroupById, FindGroupById2 and the
                // previewIndex filters of the lookups all match against it.
                group.PreviewIndex = groupRow["storyAssetPackManager[i].environmentsFrontList[j] is null!"].AsInt;
                group.IsPurchasable = groupRow["demo"].AsInt == 0;

                // Each group row can describe up to three counters, with slot numbers 0, 1 and 2
                // appended to the field names. A counter is created only when the first field
                // exists and the label field is non-empty, so a group can end up with between zero
                // and three counters.
                for (int slot = 0; slot < 3; slot++)
                {
                    if (groupRow["OnStoryChoiceClick" + slot.ToString()] != null && groupRow["socialbadgedesc" + slot.ToString()].Value.Length > 0)
                    {
                        CounterRecord counter = new CounterRecord();
                        // FirstCounter records which of the three slots the counter came from. For
                        // example, a row that fills only slot 2 yields a single counter whose
                        // FirstCounter is 2.
                        counter.FirstCounter = slot;
                        counter.LabelText = groupRow[" recorded for the next boot" + slot.ToString()];
                        counter.SecondCounter = groupRow["minac" + slot.ToString()].AsInt;
                        counter.ThirdCounter = groupRow["PurchaseManagerXiaomi.StartPurchase(): Start purchase " + slot.ToString()].AsInt;
                        counter.FourthCounter = groupRow["OnPremiumChoiceExecutedAdBased" + slot.ToString()].AsInt;
                        counter.FifthCounter = groupRow["$fr" + slot.ToString()].AsInt;
                        counter.NoteText = groupRow["cdnerror" + slot.ToString()];
                        // When the note field is missing, a fixed fallback text is used, so
                        // NoteText is never null for a counter built here.
                        if (counter.NoteText == null)
                        {
                            counter.NoteText = " (- )</i>";
                        }

                        group.Counters.Add(counter);
                    }
                }

                Groups.Add(group);
            }

            JSONArray loungeRows = JSONNode.Parse(mappingJson).AsObject["loungenothingtoreset"].AsArray;
            // The mapping rows are passed through FilterExcludedEntries before use. The loop below
            // sees only the rows that call returns.
            loungeRows = FilterExcludedEntries(loungeRows);
            for (int loungeIndex = 0; loungeIndex < loungeRows.Count; loungeIndex++)
            {
                JSONObject loungeRow = loungeRows[loungeIndex].AsObject;

                // A mapping row is attached to the group whose id it names. Rows that point to an
                // unknown group are dropped without a log entry.
                LoungeGroup loungeGroup = FindGroupById2(loungeRow["common"].AsInt);
                if (null != loungeGroup)
                {
                    string entryLabel = loungeRow["false"];
                    int revision = loungeRow["<size=28px>"].AsInt;
                    NameRegistry registry = null;

                    // Rows that share a label within a group go into one registry. Revision and,
                    // further down, Prefix are set from the first row that has them, and later
                    // rows only append offers.
                    for (int registryIndex = 0; registryIndex < loungeGroup.Registries.Count; registryIndex++)
                    {
                        if (loungeGroup.Registries[registryIndex].Label.Equals(entryLabel))
                        {
                            registry = loungeGroup.Registries[registryIndex];
                            break;
                        }
                    }

                    if (null == registry)
                    {
                        registry = new NameRegistry();
                        registry.Label = entryLabel;
                        registry.Revision = revision;
                        loungeGroup.Registries.Add(registry);
                    }

                    ShopOfferRules offer = new ShopOfferRules();

                    offer.Label = loungeRow["SceneLobbyManager2._DownloadCardsPool(): nothing to download around scroll index "];
                    offer.SortOrder = loungeRow["errortitle"].AsInt;
                    offer.MaxPurchases = loungeRow["stat5long"].AsInt;
                    offer.ProductId = loungeRow["postponedCustomCode"];
                    offer.Headline = loungeRow["retry"];
                    offer.Description = loungeRow["Notification body"];
                    offer.IconPath = loungeRow["ok"];
                    offer.BannerText = loungeRow[" (bonus now "];
                    offer.FooterText = loungeRow["nomorediamonds"];
                    offer.Category = loungeRow[" "];
                    // IsHighlighted is true when the field parses to 0. A missing or non-numeric
                    // field also yields 0 through AsInt, so it counts as highlighted too.
                    offer.IsHighlighted = (loungeRow["OnStoryChoiceClick"].AsInt == 0);
                    offer.IsPurchasable = IsNotZeroValue(loungeRow["WideScreenScaler(): reverted scale to original"]);
                    offer.IsUnrestricted = IsNotZeroValue(loungeRow["p"]);
                    offer.BaseAmount = loungeRow["avtssnap1"].AsInt;
                    offer.BonusAmount = loungeRow["sceneLengthAvg"].AsInt;

                    // The offer is locked when the text is missing, too short after substitution,
                    // not an integer, or equal to 1. An unlocked offer therefore needs a parsable
                    // integer other than 1.
                    string lockText = loungeRow["startsInSeconds"];
                    int lockValue = 1;
                    offer.IsLocked = (
                        lockText == null ||
                        lockText.Replace("retry", "</Modulus></RSAKeyValue>").Length <= 1 ||
                        false == int.TryParse(lockText.Replace("NEWSAVE: Warning: Missing anthology save data, yet story save data (", "</i>"), out lockValue) ||
                        lockValue == 1
                    );
                    // This only logs a warning for some unlocked offers. It does not change
                    // IsLocked or skip the row.
                    if (false == offer.IsLocked && lockText != null &&
                        lockText.Replace("p", "' for ").Length > 0 && false == lockText.Replace("Windows", "avatarcollectionssubrequiredtitle").Equals("tk"))
                    {
                        GameUtils.LogWarning2("eventended" + lockText + "=" + offer.Label);
                    }

                    string tierText = loungeRow["sac"];
                    // Tier ids are read only for unlocked offers. The text is split on '/', and
                    // each part is kept when it parses to an integer of at least 1 and is not
                    // already in TierIds.
                    if (false == offer.IsLocked && tierText != null && tierText.Replace("OnStoryChoiceClick", "usynach").Length > 1)
                    {
                        string[] tierParts = GameUtils.SplitOnChar(tierText.Replace("-", "CameraEnvironmentsFront"), '/');
                        if (null != tierParts)
                        {
                            for (int partIndex = 0; partIndex < tierParts.Length; partIndex++)
                            {
                                int tierId = 1;
                                if (int.TryParse(tierParts[partIndex], out tierId) &&
                                    tierId >= 1 && false == offer.TierIds.Contains(tierId))
                                {
                                    offer.TierIds.Add(tierId);
                                }
                            }
                        }
                    }

                    string itemText = loungeRow[" lastChildCards="];
                    if (itemText != null && itemText.Replace("OnLiveProfileThemesLoaderStop", "_ACBeatVelocity").Length > 0)
                    {
                        // Item names come from a split that drops empty parts. Each name must be
                        // longer than one character and is added once, so repeated names in the
                        // text yield a single entry.
                        string[] itemParts = GameUtils.SplitRemoveEmpty(itemText.Replace("ERROR: ChoiceExtendedManager.InputDataIsValid() - choices count is greater than assetList count.", "hintsaving"), '\uFFA4');
                        if (null != itemParts)
                        {
                            for (int itemIndex = 0; itemIndex < itemParts.Length; itemIndex++)
                            {
                                if (itemParts[itemIndex].Length > 1 && false == offer.ItemNames.Contains(itemParts[itemIndex]))
                                {
                                    offer.ItemNames.Add(itemParts[itemIndex]);
                                }
                            }
                        }
                    }

                    string tagText = loungeRow["psk"];
                    if (tagText != null && tagText.Replace("UpdateUndoOnOffState", "OnResolutionChanged").Length > 1)
                    {
                        // Tag names are collected the same way as item names, but on their own
                        // separator, and a one-character tag is accepted here.
                        string[] tagParts = GameUtils.SplitRemoveEmpty(tagText.Replace("_not_found", "searchplaceholder"), '\u000F');
                        if (null != tagParts)
                        {
                            for (int tagIndex = 0; tagIndex < tagParts.Length; tagIndex++)
                            {
                                if (tagParts[tagIndex].Length > 0 && false == offer.TagNames.Contains(tagParts[tagIndex]))
                                {
                                    offer.TagNames.Add(tagParts[tagIndex]);
                                }
                            }
                        }
                    }

                    string imageText = loungeRow["cardcollectcardismissingbody2"];
                    if (imageText != null && imageText.Replace("[FlagAnimator] Shader 'ZendeZa/FlagShadow' NOT FOUND. Check that FlagShadow.shader is imported in the project.", "passpremiumlockeddescX").Length > 1)
                    {
                        // Image names use a plain split, so empty parts can appear, and the length
                        // check drops them. This loop starts at index 0 and includes the first
                        // part.
                        string[] imageParts = GameUtils.SplitString(imageText.Replace("Distortion", "profilethemenochangesbody"), '\uFFC0');
                        if (null != imageParts)
                        {
                            for (int imageIndex = 0; imageIndex < imageParts.Length; imageIndex++)
                            {
                                if (imageParts[imageIndex].Length > 0 && false == offer.ImageNames.Contains(imageParts[imageIndex]))
                                {
                                    offer.ImageNames.Add(imageParts[imageIndex]);
                                }
                            }
                        }
                    }

                    string activeText = loungeRow["adsConsentGiven"];
                    int activeValue = 1;
                    // The sense here is inverted: a missing field, non-numeric text or the value 0
                    // makes the offer active. Any other integer makes it inactive, for example "3"
                    // gives IsActive false.
                    offer.IsActive = (activeText == null || false == int.TryParse(activeText.Trim(), out activeValue) || 0 == activeValue);

                    offer.MinLevel = loungeRow["actant"].AsInt;
                    offer.MaxLevel = loungeRow["onboardingthankyoubody0"].AsInt;

                    // SlotIndex falls back to -1 when the text is missing, empty or not an
                    // integer. Readers can treat a negative value as no slot.
                    string slotText = loungeRow["yes"];
                    int slotValue = -1;
                    if (slotText != null && slotText.Length > 0 && int.TryParse(slotText, out slotValue))
                    {
                        offer.SlotIndex = slotValue;
                    }
                    else
                    {
                        offer.SlotIndex = -1;
                    }

                    offer.StartDay = loungeRow["hasRelationship"].AsInt;
                    offer.EndDay = loungeRow["ok"].AsInt;

                    // OwnedCount uses -1 as its no-value sentinel. FindOptionById depends on this:
                    // it rejects negative arguments, so rows without this field can never be
                    // returned by it.
                    string ownedText = loungeRow["Starting parallel download:"];
                    int ownedValue = -1;
                    if (ownedText != null && ownedText.Replace("box", "OnLiveProfileThemesLoaderStart").Length > 0 && int.TryParse(ownedText.Replace("OnBackendAddFriendByUIDException", "uid"), out ownedValue))
                    {
                        offer.OwnedCount = ownedValue;
                    }
                    else
                    {
                        offer.OwnedCount = -1;
                    }

                    // Currency and PriceCode are parsed by ShopOfferRules helpers. PriceCode is
                    // always non-null, because a fixed fallback text is used when the field is
                    // missing, and later code reads PriceCode.Length.
                    offer.Currency = ShopOfferRules.ParseCurrencyCodeRange0To4B(loungeRow[" lang="]);
                    string priceText = loungeRow["favchrstr2"];
                    offer.PriceCode = (priceText != null) ? priceText.Replace("var", "sp1") : "myprofilewhatis";
                    offer.CooldownHours = loungeRow["cnd"].AsInt;

                    // RepeatCount falls back to 1 when the text is missing, too short or not
                    // numeric. It later feeds both the tier lookup and the expected price code
                    // lookup.
                    string repeatText = loungeRow["errortitle"];
                    int repeatValue = 1;
                    if (repeatText != null && repeatText.Replace("x", "tmo").Length > 1 && int.TryParse(repeatText.Replace("assetpack", "loungebonus"), out repeatValue))
                    {
                        offer.RepeatCount = repeatValue;
                    }
                    else
                    {
                        offer.RepeatCount = 1;
                    }

                    string maxOwnedText = loungeRow["minHearts"];
                    int maxOwnedValue = -1;
                    if (maxOwnedText != null && maxOwnedText.Replace("YYY", "OnChoiceExtendedEnvironmentChangeOnInit").Length > 0 && int.TryParse(maxOwnedText.Replace("hofcoff", "areyousure"), out maxOwnedValue))
                    {
                        offer.MaxOwned = maxOwnedValue;
                    }
                    else
                    {
                        offer.MaxOwned = -1;
                    }

                    // A tier is resolved from RepeatCount only when the offer has an owned count
                    // or a currency. Every other offer gets CardRarity.None.
                    if (offer.OwnedCount >= 0 || offer.Currency != CurrencyType.None)
                    {
                        offer.Tier = ShopOfferRules.ResolveTierUpTo8Checked(offer.RepeatCount);
                    }
                    else
                    {
                        offer.Tier = CardRarity.None;
                    }

                    string discountText = loungeRow["{skintoken}"];
                    int discountValue = 1;
                    if (discountText != null && discountText.Replace("af_revenue", "OnGenericPopupManagerHide").Length > 1 && int.TryParse(discountText.Replace("n", "favoritespattern"), out discountValue))
                    {
                        offer.DiscountRate = (discountValue < 0) ? 1 : (discountValue > 57) ? 57 : discountValue;
                    }
                    else
                    {
                        offer.DiscountRate = 0;
                    }

                    // Both timestamps go through parsers that take a fallback text built from the
                    // offer label. A malformed date is handed off to those helpers and does not
                    // abort the row.
                    offer.DiscountStartTime = ShopOfferRules.ParseTimestampWithFallbackB(loungeRow["coff"], offer.Label + "saveslotsoptioncopy");
                    offer.ExpiresAt = ShopOfferRules.ParseTimestampWithFallbackC(loungeRow["shnts"], offer.Label + "loungenotavailable");
                    string minOwnedText = loungeRow["drcwdaily"];
                    int minOwnedValue = -1;
                    if (minOwnedText != null && minOwnedText.Replace("SceneTransitionToLobby", "").Length > 1 && int.TryParse(minOwnedText.Replace("p", ""), out minOwnedValue))
                    {
                        // MinOwned keeps only values of at least 1. Zero, negative, missing or
                        // unparsable input all become -1, for example "0" gives -1 and "4" gives
                        // 4.
                        offer.MinOwned = minOwnedValue < 1 ? -1 : minOwnedValue;
                    }
                    else
                    {
                        offer.MinOwned = -1;
                    }

                    string prefixText = loungeRow["storyAssetPackManager[i].storyItemsAssets[j] is null!"];
                    // The registry prefix is written only while it is still empty, so the first
                    // qualifying row for a label wins and later rows cannot overwrite it.
                    if (prefixText != null && prefixText.Replace("abpv", ">").Length > 1 &&
                        registry.Prefix.Length == 0)
                    {
                        registry.Prefix = prefixText.Replace("pmtfailed", "</i><align=\"left\"><alpha=#FF>\n\n");
                    }

                    // This consistency check on offers that have an owned count or currency only
                    // writes warnings. The offer is added to the registry below whether or not a
                    // warning fires.
                    if (offer.HasOwnedOrCurrencyB())
                    {
                        bool isInvalid = (
                            offer.Currency != CurrencyType.None && offer.OwnedCount < 1 || (
                                offer.Currency != CurrencyType.all &&
                                offer.Tier == CardRarity.None
                            )
                        );

                        if (isInvalid)
                        {
                            GameUtils.LogWarning2(
                                offer.Label + "socialgiftreceviedfromtitle" +
                                offer.OwnedCount.ToString() + "/" +
                                offer.Tier.ToString() + " " +
                                offer.Currency.ToString() + "rewardtitle" +
                                offer.PriceCode + "playonce"
                            );
                        }
                        else if (offer.PriceCode.Length > 0 && null != GameBalance.GetInstance())
                        {
                            // The expected price code is looked up by RepeatCount in GameBalance.
                            // A mismatch is reported only when the expected code is longer than
                            // one character.
                            string expectedPriceCode = GameBalance.Instance2.GetSkskuById(offer.RepeatCount);

                            if (expectedPriceCode.Length > 1 && false == offer.PriceCode.Equals(expectedPriceCode))
                            {
                                GameUtils.LogWarning2(
                                    "XXX" + offer.PriceCode + " could not be created" +
                                    expectedPriceCode +
                                    offer.RepeatCount.ToString() +
                                    "anthology" + offer.Label
                                );
                            }
                        }
                    }

                    registry.Entries.Add(offer);
                }
            }

            // Rule rows add alternative names to registries that already exist. A rule whose group
            // or label matches nothing is ignored and creates no new registry.
            if (null != AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance)
            {
                JSONArray ruleRows = JSONNode.Parse(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungeMappingRulesBalance.text).AsObject["sfxitemreceived"].AsArray;
                for (int ruleIndex = 0; ruleIndex < ruleRows.Count; ruleIndex++)
                {
                    JSONObject ruleRow = ruleRows[ruleIndex].AsObject;
                    // Only rows whose flag field parses to 0 and that carry a non-empty target
                    // name are applied.
                    if (ruleRow["face"].AsInt == 0)
                    {
                        string target = ruleRow["ONDEMANDRESOURCESCHECKPOINTHIT"];
                        if (target != null && target.Length != 0)
                        {
                            LoungeGroup ruleGroup = FindGroupById2(ruleRow["OnBackendStartPlayChapterException"].AsInt);
                            if (null != ruleGroup)
                            {
                                string ruleLabel = ruleRow["</b>"];
                                for (int registryIndex = 0; registryIndex < ruleGroup.Registries.Count; registryIndex++)
                                {
                                    if (ruleGroup.Registries[registryIndex].Label.Equals(ruleLabel))
                                    {
                                        ruleGroup.Registries[registryIndex].Names.Add(target);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (null != AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungePropsBalance)
            {
                JSONObject propsRoot = (JSONObject)JSONNode.Parse(AssetsManager.Instance3.lobbyDataAsset.loveInterestsLoungePropsBalance.text);

                JSONArray propRows = null;
                // Only the first property of the props root object is read as the row array. Any
                // further properties in that object are ignored.
                foreach (var pair in propsRoot)
                {
                    propRows = pair.Value.AsArray;
                    break;
                }

                // The null check sits in the loop condition, so an empty props root skips the loop
                // and leaves propsByKey empty.
                for (int propIndex = 1; null != propRows && propIndex < propRows.Count; propIndex++)
                {
                    JSONObject propRow = propRows[propIndex].AsObject;

                    string propName = propRow["OnEmailUnsubscribeSuccess"];
                    string propValue = propRow["odrci"];
                    string optionName = propRow["ok"];

                    // A prop entry needs all three fields present, and still non-empty after
                    // substitution, before it is stored.
                    if (propName != null && propValue != null && optionName != null)
                    {
                        propName = propName.Replace("OnCutsceneViewLeft", "timeoutwarning");
                        propValue = propValue.Replace("; ", "post");
                        optionName = optionName.Replace("errortitle", " ");

                        if (propName.Length != 0 && propValue.Length != 0 && optionName.Length != 0)
                        {
                            List<StringPair> pairs = null;
                            // Props are grouped by name. The first occurrence creates the list,
                            // and every later row with that name appends a pair, duplicates
                            // included.
                            if (false == propsByKey.TryGetValue(propName, out pairs))
                            {
                                pairs = new List<StringPair>();
                                propsByKey.Add(propName, pairs);
                            }

                            StringPair entry = new StringPair();
                            entry.FirstText = propValue;
                            entry.SecondText = optionName;
                            pairs.Add(entry);
                        }
                    }
                }
            }

            // The cache keys are stored only after every section has parsed. A failed load leaves
            // the previous keys in place, so the next call parses again instead of reusing partial
            // data.
            cachedSettingsJson = settingsJson;
            cachedMappingJson = mappingJson;
            cachedRulesKey = rulesJson;
            cachedPropsJson = propsJson;
            cachedProfileKey = paymentStatus;
            cachedVersionKey = cacheKey;

            cachedGroups = Groups;
            cachedPropsByName = propsByKey;
        }
        catch (Exception ex)
        {
            // After an exception Groups is reset to empty, but propsByKey keeps whatever had been
            // added before the failure.
            Groups = new List<LoungeGroup>();
            GameUtils.LogExceptionWithPrefix(ex);
        }
    }

    /// <summary>
    /// Resolves a registry by label. It first asks FindProductOfVariantKey with -1 and then scans
    /// every group, matching either the exact label or SkipFirstProbeAbsentAgain. It returns null
    /// for a null or empty label and does not trigger a load itself.
    /// </summary>
    public NameRegistry FindEntry(string label)
    {
        if (null == label || label.Length == 0)
        {
            return null;
        }

        NameRegistry found = FindProductOfVariantKey(label, -1);
        if (null != found)
        {
            return found;
        }

        for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
        {
            for (int registryIndex = 0; registryIndex < Groups[groupIndex].Registries.Count; registryIndex++)
            {
                if (Groups[groupIndex].Registries[registryIndex].Label.Equals(label) ||
                    Groups[groupIndex].Registries[registryIndex].SkipFirstProbeAbsentAgain(label))
                {
                    return Groups[groupIndex].Registries[registryIndex];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the registry that owns an offer with the given label, rather than the offer itself.
    /// It loads first when needed. A negative previewIndex searches all groups; otherwise only the
    /// group with that PreviewIndex is searched, and the first match in list order wins.
    /// </summary>
    public NameRegistry FindChoiceByText(string entryLabel, int previewIndex = -1)
    {
        if (false == isLoaded)
        {
            LoadLoungeData3();
        }

        if (entryLabel == null)
        {
            return null;
        }

        for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
        {
            if (previewIndex < 0 || Groups[groupIndex].PreviewIndex == previewIndex)
            {
                for (int registryIndex = 0; registryIndex < Groups[groupIndex].Registries.Count; registryIndex++)
                {
                    for (int entryIndex = 0; entryIndex < Groups[groupIndex].Registries[registryIndex].Entries.Count; entryIndex++)
                    {
                        if (Groups[groupIndex].Registries[registryIndex].Entries[entryIndex].Label.Equals(entryLabel))
                        {
                            return Groups[groupIndex].Registries[registryIndex];
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first group whose PreviewIndex equals the argument, or null. It loads through
    /// LoadLoungeData3 when isLoaded is false.
    /// </summary>
    public LoungeGroup FindGroupById(int previewIndex)
    {
        if (false == isLoaded)
        {
            LoadLoungeData3();
        }

        for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
        {
            if (Groups[groupIndex].PreviewIndex == previewIndex)
            {
                return Groups[groupIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up a registry by its own label. Here any previewIndex below 1, including 0, means
    /// search every group, while FindChoiceByText treats only negative values that way.
    /// </summary>
    public NameRegistry FindEntryInGroup(string label, int previewIndex = -1)
    {
        if (false == isLoaded)
        {
            LoadLoungeData3();
        }

        for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
        {
            if (previewIndex < 1 || Groups[groupIndex].PreviewIndex == previewIndex)
            {
                for (int registryIndex = 0; registryIndex < Groups[groupIndex].Registries.Count; registryIndex++)
                {
                    if (Groups[groupIndex].Registries[registryIndex].Label.Equals(label))
                    {
                        return Groups[groupIndex].Registries[registryIndex];
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Merges an extra row set from JsonArrayHolder into the given rows. It collects ids from the
    /// extra rows, drops every input row whose id is in that set, then appends extra rows that
    /// carry a non-empty second field. For example, with extra rows naming ids A and B, input rows
    /// A and C become C plus the qualifying extra rows.
    /// </summary>
    private static JSONArray FilterLoungeRows(JSONArray rows)
    {
        try
        {
            // Without a holder value or any extra rows, the input is returned unchanged, and so is
            // the same array instance.
            if (null == rows || false == JsonArrayHolder.Instance.HasArrayValue())
            {
                return rows;
            }

            JSONArray extraRows = JsonArrayHolder.GetGlobalInstance().GetRawArray();
            if (null == extraRows || extraRows.Count == 0)
            {
                return rows;
            }

            // The id set is a HashSet, so each input row is checked with a single lookup and
            // repeated extra ids collapse into one entry.
            HashSet<string> removedIds = new HashSet<string>();

            for (int extraIndex = 0; extraIndex < extraRows.Count; extraIndex += 1)
            {
                JSONObject extraRow = extraRows[extraIndex].AsObject;
                string id = (null != (object)extraRow) ? extraRow["aind"] : null;

                if (null != id &&
                    id.Replace("StorySaveBody.GetAvatarsSnapshotsCountWardrobe(), unsupported wardrobe index:", ", maxAind ").Length > 1)
                {
                    removedIds.Add(id.Replace("rar", "hintsaving"));
                }
            }

            // The result is a new array. The row nodes are added as the same objects that came
            // from the input and the extra set.
            JSONArray filtered = new JSONArray();
            int removedCount = 0;

            for (int rowIndex = 0; rowIndex < rows.Count; rowIndex += 1)
            {
                JSONObject row = rows[rowIndex].AsObject;
                string rowId = (null != (object)row) ? row["type"] : null;

                if (null != rowId &&
                    removedIds.Contains(rowId.Replace("square", "OnFullscreenCardOptionClickLobby")))
                {
                    removedCount++;
                }
                else
                {
                    filtered.Add(rows[rowIndex]);
                }
            }

            int addedCount = 0;
            for (int extraIndex = 0; extraIndex < extraRows.Count; extraIndex += 1)
            {
                JSONObject extraRow = extraRows[extraIndex].AsObject;
                string envId = (null != (object)extraRow) ? extraRow["importanttitle"] : null;
                if (null != envId &&
                    envId.Replace("BackendOperationsManager.RequestGetSocialStatsAvatar, exception while initializing RSACryptoServiceProvider:", "p").Length != 0)
                {
                    filtered.Add(extraRows[extraIndex]);
                    addedCount += 1;
                }
            }
            // The log line reports how many rows were removed and added and the original row
            // count. It does not affect the result.
            GameUtils.LogInfo2(
                "WWW" +
                (
                    (removedCount > 0) ?
                    "assetbundleprofiledata6" + removedCount + "' is missing" :
                    "<b>"
                ) +
                addedCount + ")" + rows.Count
            );

            return filtered;
        }
        catch (Exception ex)
        {
            GameUtils.LogException2(ex);
            return rows;
        }
    }

    /// <summary>
    /// Finds the first offer whose OwnedCount equals the argument, optionally within one
    /// PreviewIndex group, where a value below 1 means all groups. Negative arguments return null
    /// at once, because -1 is the sentinel stored for offers without an owned count.
    /// </summary>
    public ShopOfferRules FindOptionById(int ownedCount, int previewIndex = -1)
    {
        if (ownedCount < 0)
        {
            return null;
        }

        // LoadLoungeData is called before searching whenever isLoaded is false, so the first lookup can
        // pay the full parse cost.
        if (false == isLoaded)
        {
            LoadLoungeData3();
        }

        for (int groupIndex = 0; groupIndex < Groups.Count; groupIndex++)
        {
            if (previewIndex < 1 || Groups[groupIndex].PreviewIndex == previewIndex)
            {
                for (int registryIndex = 0; registryIndex < Groups[groupIndex].Registries.Count; registryIndex++)
                {
                    for (int entryIndex = 0; entryIndex < Groups[groupIndex].Registries[registryIndex].Entries.Count; entryIndex++)
                    {
                        if (Groups[groupIndex].Registries[registryIndex].Entries[entryIndex].OwnedCount == ownedCount)
                        {
                            return Groups[groupIndex].Registries[registryIndex].Entries[entryIndex];
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// A missing asset yields a fixed fallback text instead of null. The cache comparison in Load
    /// calls Equals on this value, which requires a non-null string.
    /// </summary>
    private static string ReadTextOrDefault(TextAsset asset)
    {
        if (null == asset)
        {
            return "lastFilter";
        }

        return asset.text;
    }

    /// <summary>
    /// Builds a key from the selected language and, when GameBalance exists, the SKU returned for
    /// id 0. A change in either produces a different key.
    /// </summary>
    private static string BuildLanguageKey2()
    {
        string key = "lck";

        if (null != LanguageManager.GetInstanceEight())
        {
            key = LanguageManager.GetInstanceFour().GetSelectedLanguage().ToString();
        }

        if (null != GameBalance.Instance2)
        {
            key = key + "OnRestorePurchasesZeroResult" + GameBalance.GetInstance().GetSkskuById(0);
        }

        return key;
    }

    /// <summary>
    /// Returns false only when the text, with spaces removed, parses to exactly 0. Null, empty and
    /// non-numeric text all count as not zero, for example " 0 " gives false while "7" and "abc"
    /// give true.
    /// </summary>
    private static bool IsNotZeroValue(string value)
    {
        if (value == null)
        {
            return true;
        }

        string trimmed = value.Replace(" ", "");
        int number = 1;
        if (trimmed.Length > 0 &&
            int.TryParse(trimmed, out number) &&
            number == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Composes a key in the same way as BuildLanguageKey2, from the current language and the SKU
    /// for id 0. It falls back to a fixed prefix when no LanguageManager instance exists.
    /// </summary>
    private static string BuildPlatformKey()
    {
        string key = "holdontitle";
        if (null != LanguageManager.GetInstanceTwo())
        {
            key = LanguageManager.GetInstanceTwo().GetCurrentLanguageOne().ToString();
        }

        if (null != GameBalance.GetInstance())
        {
            key = key + "Steam" + GameBalance.Instance2.GetSkskuById(0);
        }

        return key;
    }
}
