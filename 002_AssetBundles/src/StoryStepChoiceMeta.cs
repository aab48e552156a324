/*
 * Parses one choice-metadata script line into parallel per-choice lists, then serves as the
 * runtime record for that choice step. The constructor pulls each keyword( ) section out of the
 * raw text through LocalizationTextParser, builds asset entries and ContentNode options, and
 * prices bundled "$$$" entries from the other costs. Whenever the parallel lists disagree in
 * length it only logs and never fails. Afterwards callers read shop, subscription and cost data by
 * choice index, and can trim rows by marker, from the start or from the end, which removes the
 * same positions from each per-choice list that is long enough. The step-state overrides let it
 * run as a non-blocking CutsceneStep that reaches done after one Advance.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Every per-choice list below is indexed by choice position, so entry i of Assets, Costs, Stats,
/// ChoiceOptions and the shop lists all describe the same choice; the constructor only logs when
/// their lengths differ.
/// </summary>
public class StoryStepChoiceMeta : CutsceneStep
{
    /// <summary>
    /// Starts at start; Advance moves it to done, which is what IsDone checks.
    /// </summary>
    public ChoiceState state;
    public AssetCategory category; // type of choice (clothes, emotion, etc.)
    public string[] Titles; // choice title
    public int TimerSeconds;
    public bool HasAvatarAssets;
    public bool ChmtaheadEnabled;
    /// <summary>
    /// Written into shopRefs by ResetShopRefOwned and matched by IsShopRefEmpty.
    /// </summary>
    public const string OwnedLabel = "owned";
    public string SourceData = ""; // choice raw data
    public List<TextCatalog> Assets = new List<TextCatalog>(); // assets of next branch with title and desc
    public string MapTarget = ""; // mapTo in the assets
    /// <summary>
    /// Filled in the constructor from CostStrings, one value per entry: bundle entries get a summed
    /// price, and entries whose GetKeyWithSuffixC is 0 get 0.
    /// </summary>
    public List<int> Costs = new List<int>(); // cost to unlock if exists money system
    public List<string> CostStrings = new List<string>(); // cost to unlock if exists money system
    public List<PlayerStat> StatTypes = new List<PlayerStat>(); // stat type
    public List<int> Stats = new List<int>(); // stat granted
    public List<ContentNode> ChoiceOptions = new List<ContentNode>(); // choice IDs, could be for clothes, emotions, etc.
    public List<string> Emotions = new List<string>();
    public List<string> Clothing = new List<string>();
    /// <summary>
    /// These three cached-asset-pack index lists are parsed from the capsi, capapi and capka
    /// sections; each is expected to match Assets in length when non-empty.
    /// </summary>
    public List<int> CachedAssetPackStoryIndices = new List<int>();
    public List<int> CachedAssetPackAvatarIndices = new List<int>();
    public List<int> CachedAssetPackKeepAlive = new List<int>();
    public List<string> LayersToShow = new List<string>();
    public List<string> LayersToHide = new List<string>();
    public List<string> Flags = new List<string>();
    public List<string> Hints = new List<string>();
    public List<string> NpcProps = new List<string>();
    public List<string> AmbienceTracks = new List<string>();
    public List<string> AssetAliases = new List<string>();
    /// <summary>
    /// Default used when the data has neither a fade nor a color section; the constructor also
    /// writes it back explicitly in that case.
    /// </summary>
    public string FadeColor = "black";
    public string ChmtlnPrefix = "";
    /// <summary>
    /// Stays -1 when the data has no ignoredevent section; it is passed to the purchase check
    /// during pricing and copied onto every option's Index at the end of the constructor.
    /// </summary>
    public int IgnoredEventId = -1;
    /// <summary>
    /// Kept at 1 unless the data has a flip( section.
    /// </summary>
    public float FlipAmount = 1f;
    public string TransitionName = "";

    /// <summary>
    /// One int per cost entry: 1 means the choice needs a subscription and 0 means it does not;
    /// indices past its end count as not needed.
    /// </summary>
    private List<int> subscriptionRequirements = new List<int>();
    /// <summary>
    /// -1 marks no currency, both as the out-of-range result of GetShopCurrencyChecked and as the
    /// value ResetShopEntryToNone writes.
    /// </summary>
    private List<int> shopCurrencies = new List<int>(); // shopcur
    private List<string> shopRefs = new List<string>(); // shopref, item ref
    private List<string> shopSkus = new List<string>(); // shopsku

    /// <summary>
    /// Sections are read in a fixed order. Assets come before ids, and the subscription list comes
    /// before costs, because bundle pricing needs HasAvatarAssets, ChoiceOptions and
    /// subscriptionRequirements to be filled already.
    /// </summary>
    public StoryStepChoiceMeta(string data)
    {
        Type = CommandType.choiceMeta;

        SourceData = data;

        // Unrecognised type names fall back to AssetCategory.text through ParseStoryCategory.
        category = ParseStoryCategory(LocalizationTextParser.ExtractValueAfter(data, "type(", ')', true));

        // Titles holds one entry per language, indexed later by GetLocalizedHeading.
        Titles = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(data, "title(", ')', false), false);

        if (data.Contains("ignoredevent"))
        {
            IgnoredEventId = LocalizationTextParser.ParseFirstInt(data, "ignoredevent(", ')', true);
        }

        AssetAliases = LocalizationTextParser.SplitList(data, "assetalias(", ')', true);

        List<string> assetsList = LocalizationTextParser.SplitList(data, "asset(", ')', true);

        // Asset and alias names are decoded only for avatar-part categories and only when NoneCode
        // is not negative; with NoneCode 3 the suffix passed to DecodeList is "+3".
        if(CutsceneStep.NoneCode >= 0)
        {
            if(category == AssetCategory.face || category == AssetCategory.body || category == AssetCategory.clothes || category == AssetCategory.trinket || category == AssetCategory.hair || category == AssetCategory.overlay)
            {
                string baseAssetIndexText = "";
                if (CutsceneStep.NoneCode > 0)
                {
                    baseAssetIndexText = "+" + CutsceneStep.NoneCode.ToString();
                }

                assetsList = LocalizationTextParser.DecodeList(assetsList, baseAssetIndexText);
                if (AssetAliases.Count > 0)
                {
                    AssetAliases = LocalizationTextParser.DecodeList(AssetAliases, baseAssetIndexText);
                }
            }
        }

        List<string> assetTitlesList = LocalizationTextParser.SplitList(data, "assettitle(", ')', false);
        List<string> assetDescriptionsList = LocalizationTextParser.SplitList(data, "assetdesc(", ')', false);

        // Aliases stand in as asset names only when no asset( section yielded entries.
        if (assetsList.Count == 0 && AssetAliases.Count > 0)
        {
            assetsList = AssetAliases;
        }

        for (int i = 0; i < assetsList.Count; ++i)
        {
            TextCatalog assetEntry = new TextCatalog();

            assetEntry.Label = assetsList[i];
            assetEntry.DefaultText = assetsList[i];

            // One matching label anywhere in the list marks the whole step as having avatar
            // assets, which changes the purchase checks and the subscription bypass; the test is
            // by substring, so a label such as "haircut" also matches.
            if (assetEntry.Label.Contains("cloth") || assetEntry.Label.Contains("hair") || assetEntry.Label.Contains("trinket") || assetEntry.Label.Contains("make") || assetEntry.Label.Contains("face") || assetEntry.Label.Contains("overlay") || assetEntry.Label.Contains("body") || assetEntry.Label.Contains("item") || assetEntry.Label.Contains("avatar"))
            {
                HasAvatarAssets = true;
            }

            // Titles and descriptions pair with assets by position; an asset with no matching
            // title or description has that text left unset here.
            if (i < assetTitlesList.Count)
            {
                assetEntry.PrimaryEncodedTexts = LocalizationTextParser.SplitLanguageText(assetTitlesList[i], false);
            }

            if (i < assetDescriptionsList.Count)
            {
                assetEntry.SecondaryEncodedTexts = LocalizationTextParser.SplitLanguageText(assetDescriptionsList[i], false);
            }

            Assets.Add(assetEntry);
        }

        // Only logged; parsing goes on with whatever pairs exist.
        if (assetsList.Count != assetTitlesList.Count)
        {
            GameUtils.LogDebugIfOn("StoryStepChoiceMeta - assets count is different title/desc count.");
        }

        Emotions = LocalizationTextParser.SplitList(data, "emotion(", ')', true);
        Clothing = LocalizationTextParser.SplitList(data, "clothing(", ')', true);

        if(CutsceneStep.NoneCode >= 0)
        {
            string baseAssetIndexText = "";
            if (CutsceneStep.NoneCode > 0)
            {
                baseAssetIndexText = "+" + CutsceneStep.NoneCode.ToString();
            }

            // Unlike assets, clothing entries are decoded whatever the category.
            Clothing = LocalizationTextParser.DecodeList(Clothing, baseAssetIndexText);
        }

        List<string> idList = LocalizationTextParser.SplitList(data, "id(", ')', true);
        ContentNode premiumChoiceGroup = null;

        // Each id becomes a ContentNode; if several are bulk tier, the last one becomes the group
        // that collects the premium-tier options.
        for(int i = 0; i < idList.Count; ++i)
        {
            ContentNode choiceOption = new ContentNode();
            choiceOption.ParseEntry(idList[i]);

            ChoiceOptions.Add(choiceOption);

            if(choiceOption.AssignTier() == ProductTier.bulk)
            {
                premiumChoiceGroup = choiceOption;
            }
        }

        if(premiumChoiceGroup != null)
        {
            // Premium options stay in ChoiceOptions as well; the group only gains references to
            // them as children.
            for (int i = 0; i < ChoiceOptions.Count; ++i)
            {
                if(ChoiceOptions[i].AssignTier() == ProductTier.premium)
                {
                    premiumChoiceGroup.Children.Add(ChoiceOptions[i]);
                }
            }
        }

        MapTarget = LocalizationTextParser.ExtractValueAfter(data, "mapto(", ')', true);
        CostStrings = LocalizationTextParser.SplitList(data, "cost(", ')', true);

        // Each shop and subscription list is read only when its keyword appears, otherwise it
        // keeps its empty default; a non-empty list whose length differs from CostStrings is only
        // logged.
        if (data.Contains("requiresubscription("))
        {
            subscriptionRequirements = LocalizationTextParser.ParseIntListSafe(data, "requiresubscription(", ')', true);

            if(subscriptionRequirements.Count > 0 && subscriptionRequirements.Count != CostStrings.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, requireSubscription != costList.");
            }
        }

        if (data.Contains("shopcur("))
        {
            shopCurrencies = LocalizationTextParser.ParseIntListSafe(data, "shopcur(", ')', true);

            if (shopCurrencies.Count > 0 && shopCurrencies.Count != CostStrings.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, shopcur != costList.");
            }
        }

        if (data.Contains("shopref("))
        {
            shopRefs = LocalizationTextParser.SplitList(data, "shopref(", ')', true);

            if (shopRefs.Count > 0 && shopRefs.Count != CostStrings.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, shopref != costList.");
            }
        }

        if (data.Contains("shopsku("))
        {
            shopSkus = LocalizationTextParser.SplitList(data, "shopsku(", ')', true);

            if (shopSkus.Count > 0 && shopSkus.Count != CostStrings.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, shopsku != costList.");
            }
        }

        // Fetched once before pricing; a non-null result lets subscription-gated choices drop out
        // of the bundle count below.
        PassProductInfo playerSubscriptionInfo = EntryRegistry.FindActiveEntryByKey(PassCategory.gamePass, true);
        for (int i = 0; i < CostStrings.Count; ++i)
        {
            // A "$$$" entry is a bundle: its price is built from all other priced entries that are
            // not yet purchased, counting each option label once.
            if (CostStrings[i].Equals("$$$"))
            {
                // The first pass counts how many such entries the player would still pay for;
                // entries needing a subscription are left out of the count when
                // playerSubscriptionInfo is non-null.
                int sumCapacity = 0;
                List<string> idsAlreadyCounted = new List<string>();
                for (int j = 0; j < CostStrings.Count; ++j)
                {
                    if (CostStrings[j].Equals("$$$"))
                    {
                        continue;
                    }

                    if (GameBalance.Instance.GetKeyWithSuffixC(CostStrings[j]) == 0)
                    {
                        continue;
                    }

                    if (SceneStoryManager.PremiumChoicePurchased(ChoiceOptions[j].ExtractLabel(), HasAvatarAssets, IgnoredEventId))
                        continue;

                    if (idsAlreadyCounted.Contains(ChoiceOptions[j].ExtractLabel()))
                        continue;

                    bool isGamePassRequired = false;
                    if(j < subscriptionRequirements.Count)
                    {
                        if(subscriptionRequirements[j] == 1)
                        {
                            if (playerSubscriptionInfo != null)
                            {
                                isGamePassRequired = true;
                            }
                        }
                    }

                    if(!isGamePassRequired)
                        ++sumCapacity;
                    idsAlreadyCounted.Add(ChoiceOptions[j].ExtractLabel());
                }

                // With at most one payable entry left, the bundle option is marked enabled, which
                // also turns off the discount in the second pass. For example, two unpurchased
                // priced entries, one of them subscription-gated while the player has a pass, give
                // sumCapacity 1.
                if (sumCapacity <= 1)
                {
                    ChoiceOptions[i].IsEnabled = true;
                }

                // The second pass sums the prices of the same entries but does not skip
                // subscription-gated ones, and writes each entry's price to its option's Priority
                // and its subscription flag to SortOrder.
                int totalChoicesCost = 0;
                idsAlreadyCounted = new List<string>();
                for (int j = 0; j < CostStrings.Count; ++j)
                {
                    if (CostStrings[j].Equals("$$$"))
                    {
                        continue;
                    }

                    if (GameBalance.Instance.GetKeyWithSuffixC(CostStrings[j]) == 0)
                        continue;

                    if (SceneStoryManager.PremiumChoicePurchased(ChoiceOptions[j].ExtractLabel(), HasAvatarAssets, IgnoredEventId))
                        continue;

                    if (idsAlreadyCounted.Contains(ChoiceOptions[j].ExtractLabel()))
                        continue;

                    int gemsCost = GameBalance.Instance.GetKeyWithSuffixC(CostStrings[j]);
                    // The discount applies only while the bundle is not enabled: with gemsCost 10
                    // and GetBulkd 4, integer division removes 2, leaving 8.
                    if (GameBalance.Instance.GetBulkd() > 0 && !ChoiceOptions[i].IsEnabled)
                    {
                        gemsCost -= gemsCost / GameBalance.Instance.GetBulkd();
                    }

                    // GetQualityValue is added after the discount, so it is never reduced.
                    totalChoicesCost += gemsCost + LocalizationTextParser.GetQualityValue(CostStrings[j]);
                    ChoiceOptions[j].Priority = gemsCost + LocalizationTextParser.GetQualityValue(CostStrings[j]);

                    if (j < subscriptionRequirements.Count)
                    {
                        ChoiceOptions[j].SortOrder = subscriptionRequirements[j];
                    }

                    idsAlreadyCounted.Add(ChoiceOptions[j].ExtractLabel());
                }

                // A bundle with nothing left to price still gets cost 1, so Costs never holds 0
                // for a bundle and HasPositiveCostAny stays true.
                if (totalChoicesCost == 0)
                    totalChoicesCost = 1;

                Costs.Add(totalChoicesCost);
            }
            else if (GameBalance.Instance.GetKeyWithSuffixC(CostStrings[i]) == 0)
            {
                // Entries whose GetKeyWithSuffixC is 0 are free, and their quality value is not
                // added.
                Costs.Add(0);
            }
            else
            {
                // Other priced entries cost their key value plus their quality value, with no
                // discount.
                Costs.Add(GameBalance.Instance.GetKeyWithSuffixC(CostStrings[i]) + LocalizationTextParser.GetQualityValue(CostStrings[i]));
            }
        }

        // Only logged; Costs keeps its length.
        if (Costs.Count > 0 && Costs.Count != ChoiceOptions.Count)
        {
            GameUtils.LogDebugIfOn("StoryStepChoiceMeta - premium choice is defined without a proper id.");
        }

        List<string> statsList = LocalizationTextParser.SplitList(data, "stat(", ')', true);

        // A single entry written as %name% switches the whole list to per-entry parsing; otherwise
        // ParseIntListSafe reads the section as plain integers.
        bool usingStatIdFormat = false;
        try
        {
            for (int i = 0; i < statsList.Count; ++i)
            {
                if (statsList[i].StartsWith("%") && statsList[i].EndsWith("%"))
                {
                    usingStatIdFormat = true;
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        if (usingStatIdFormat)
        {
            try
            {
                for (int i = 0; i < statsList.Count; ++i)
                {
                    if (statsList[i].StartsWith("%") && statsList[i].EndsWith("%"))
                    {
                        string statId = statsList[i].Replace("%", "").Replace(" ", "");

                        // A %name% that is not an int story variable contributes 0, so the entry
                        // keeps its position.
                        if (StoryVariables.IsIntVariable(statId))
                        {
                            Stats.Add(StoryVariables.GetIntOrZero(statId));
                        }
                        else
                        {
                            Stats.Add(0);
                        }
                    }
                    else
                    {
                        // Plain numbers among %name% entries go through int.Parse; a bad one
                        // throws, and the catch appends a single 0 and abandons the rest, so Stats
                        // may end up shorter than statsList.
                        Stats.Add(int.Parse(statsList[i]));
                    }
                }
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
                Stats.Add(0);
            }
        }
        else
        {
            Stats = LocalizationTextParser.ParseIntListSafe(data, "stat(", ')', true);
        }

        // Stat types are parsed one by one; their pairing with Stats is only checked by the logs
        // below.
        List<string> statTypesList = LocalizationTextParser.SplitList(data, "statType(", ')', true);

        for (int i = 0; i < statTypesList.Count; ++i)
        {
            StatTypes.Add(LocalizationTextParser.ParseStatType(statTypesList[i]));
        }

        TimerSeconds = LocalizationTextParser.ParseFirstInt(data, "timer(", ')', true);
        CachedAssetPackStoryIndices = LocalizationTextParser.ParseIntListSafe(data, "capsi(", ')', true);
        CachedAssetPackAvatarIndices = LocalizationTextParser.ParseIntListSafe(data, "capapi(", ')', true);
        CachedAssetPackKeepAlive = LocalizationTextParser.ParseIntListSafe(data, "capka(", ')', true);
        LayersToShow = LocalizationTextParser.SplitList(data, "layershow(", ')', true);
        LayersToHide = LocalizationTextParser.SplitList(data, "layerhide(", ')', true);
        Flags = LocalizationTextParser.SplitList(data, "flags(", ')', true);
        Hints = LocalizationTextParser.SplitList(data, "hints(", ')', true);
        NpcProps = LocalizationTextParser.SplitList(data, "npcprops(", ')', true);
        AmbienceTracks = LocalizationTextParser.SplitList(data, "amb(", ')', true);

        // All length checks are skipped when there are no assets, and every mismatch is only
        // logged.
        if (Assets.Count > 0)
        {
            if(LayersToShow.Count > 0 && Assets.Count != LayersToShow.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != layersToShow.");
            }

            if(LayersToHide.Count > 0 && Assets.Count != LayersToHide.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != layersToHide.");
            }

            if(CachedAssetPackStoryIndices.Count > 0 && Assets.Count != CachedAssetPackStoryIndices.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != cachedAssetPackStoryIndices.");
            }

            if (CachedAssetPackAvatarIndices.Count > 0 && Assets.Count != CachedAssetPackAvatarIndices.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != cachedAssetPackAvatarPackIndices.");
            }

            if (CachedAssetPackKeepAlive.Count > 0 && Assets.Count != CachedAssetPackKeepAlive.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != cachedAssetPackKeepAlive.");
            }

            if (StatTypes.Count > 0 && Assets.Count != StatTypes.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != statTypeList.");
            }

            if (StatTypes.Count > 0 && Stats.Count != StatTypes.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, statList != statTypeList.");
            }

            if (Costs.Count > 0 && Assets.Count != Costs.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != costList.");
            }

            if (Stats.Count > 0 && Assets.Count != Stats.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != statList.");
            }

            if (Stats.Count > 0 && StatTypes.Count != Stats.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, statTypeList != statList.");
            }

            if (ChoiceOptions.Count > 0 && Assets.Count != ChoiceOptions.Count)
            {
                GameUtils.LogDebugIfOn("StoryStepChoiceMeta - data is not consistent, assetList != idList.");
            }
        }

        // fade( wins over color( when both are present. The test is a substring search, so any
        // text containing "fade" selects this branch; if fade( then yields nothing, FadeColor
        // keeps its default.
        if (data.Contains("fade"))
        {
            List<string> fadeList = LocalizationTextParser.SplitList(data, "fade(", ')', true);

            if (fadeList.Count > 0)
            {
                FadeColor = fadeList[0];
            }
        }
        else if (data.Contains("color"))
        {
            List<string> colorList = LocalizationTextParser.SplitList(data, "color(", ')', true);

            if (colorList.Count > 0)
            {
                FadeColor = colorList[0];
            }
        }
        else
        {
            FadeColor = "black";
        }

        if(data.Contains("chmtahead"))
        {
            // Enabled only when the first int is exactly 1.
            ChmtaheadEnabled = LocalizationTextParser.ParseFirstInt(data, "chmtahead(", ')', true) == 1;
        }

        if (data.Contains("chmtln"))
        {
            // The category name is put in front, so type(hair) with chmtln(x) gives "hairx", which
            // is the marker RemoveSuffixedRows looks for.
            ChmtlnPrefix = category.ToString() + LocalizationTextParser.ExtractValueAfter(data, "chmtln(", ')', true);
        }

        // Runs after all parsing, so every option carries the final IgnoredEventId.
        for(int i = 0; i <  ChoiceOptions.Count; ++i)
        {
            ChoiceOptions[i].Index = IgnoredEventId;
        }

        if (data.Contains("flip("))
        {
            FlipAmount = LocalizationTextParser.ParseFirstFloat(data, "flip(", ')', true);
        }

        if (data.Contains("transition("))
        {
            TransitionName = LocalizationTextParser.ExtractValueAfter(data, "transition(", ')', true);
        }
    }

    public override bool IsDone()
    {
        return state == ChoiceState.done;
    }

    /// <summary>
    /// Compares the numeric state with target2 from CutsceneStep; start is 0 and done is 1.
    /// </summary>
    public override bool IsAtTarget()
    {
        return (int)state == target2;
    }

    /// <summary>
    /// A finished step ignores further calls; steps is added to the enum value, so from start the
    /// default of 1 reaches done.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            state = state + steps;
        }
    }

    /// <summary>
    /// Always returns false, whatever the state.
    /// </summary>
    public override bool IsBlocking()
    {
        return false;
    }

    public override string GetStateName()
    {
        return state.ToString();
    }

    /// <summary>
    /// Indexes Titles by the selected language's numeric value, so Titles needs an entry for every
    /// language in use; the text then goes through pilcrow extraction, full-width punctuation
    /// normalisation and markup token replacement, innermost first.
    /// </summary>
    public string GetLocalizedHeading()
    {
        return LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(Titles[(int)LanguageManager.Instance.GetSelectedLanguage()])));
    }

    /// <summary>
    /// Out-of-range indices, null and "none" all come back the same way, so callers test a single
    /// result.
    /// </summary>
    public string GetShopRefOrEmpty(int index)
    {
        if (index >= 0 && index < shopRefs.Count)
        {
            string val = shopRefs[index];
            if (val == null || val.Equals("none"))
            {
                return "";
            }
            else return val;
        }
        else return "";
    }

    /// <summary>
    /// Returns "none" when Assets is null or the index is past its end.
    /// </summary>
    public string GetAssetNameOrNone(int index)
    {
        if(Assets != null && index < Assets.Count)
        {
            return Assets[index].Label;
        }
        else return "none";
    }

    /// <summary>
    /// True only when the ref at index equals "owned", as written by ResetShopRefOwned;
    /// out-of-range indices give false.
    /// </summary>
    public bool IsShopRefEmpty(int index)
    {
        return GetShopRefOrEmpty(index).Equals("owned");
    }

    /// <summary>
    /// True only when the ref is exactly "normal".
    /// </summary>
    public bool IsShopRefNormal(int index)
    {
        return GetShopRefOrEmpty(index).Equals("normal");
    }

    /// <summary>
    /// Same rules as GetShopRefOrEmpty, applied to shopSkus.
    /// </summary>
    public string GetShopSkuOrEmpty(int index)
    {
        if (index >= 0 && index < shopSkus.Count)
        {
            string val = shopSkus[index];
            if (val == null || val.Equals("none"))
            {
                return "";
            }
            else return val;
        }
        else return "";
    }

    /// <summary>
    /// Any single positive cost is enough; an empty Costs gives false.
    /// </summary>
    public bool HasPositiveCostAny()
    {
        if (Costs.Count > 0)
        {
            for (int i = 0; i < Costs.Count; ++i)
            {
                if (Costs[i] > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The avatar bypass applies only when the step has avatar assets, and indices past the list
    /// mean no subscription. Only the value 1 counts, so a stored 2 gives false here and also false
    /// from CanAccessWithoutSubscription.
    /// </summary>
    public bool NeedsSubscription(int index, bool avatarBypass)
    {
        if (HasAvatarAssets && avatarBypass)
        {
            return false;
        }

        if (index >= subscriptionRequirements.Count)
            return false;

        return subscriptionRequirements[index] == 1;
    }

    /// <summary>
    /// Mirror of NeedsSubscription, except that only the value 0 counts as open access.
    /// </summary>
    public bool CanAccessWithoutSubscription(int index, bool avatarBypass)
    {
        if (HasAvatarAssets && avatarBypass)
        {
            return true;
        }

        if (index >= subscriptionRequirements.Count)
            return true;

        return subscriptionRequirements[index] == 0;
    }

    /// <summary>
    /// Empty lists never count as mismatches; any other checked list must have exactly
    /// expectedCount entries.
    /// </summary>
    public bool HasAnyChoiceCountMismatch(int expectedCount)
    {
        if ((Assets.Count > 0 && Assets.Count != expectedCount) || (Costs.Count > 0 && Costs.Count != expectedCount) || (Stats.Count > 0 && Stats.Count != expectedCount) || (ChoiceOptions.Count > 0 && ChoiceOptions.Count != expectedCount))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns -1 for indices outside shopCurrencies, the same value ResetShopEntryToNone writes.
    /// </summary>
    public int GetShopCurrencyChecked(int index)
    {
        if (index < shopCurrencies.Count && index >= 0)
        {
            return shopCurrencies[index];
        }
        else return -1;
    }

    /// <summary>
    /// Out-of-range indices leave shopRefs untouched.
    /// </summary>
    public void ResetShopRefOwned(int index)
    {
        if (index >= 0 && index < shopRefs.Count)
        {
            shopRefs[index] = OwnedLabel;
        }
    }

    /// <summary>
    /// Afterwards GetShopCurrencyChecked returns -1 and GetShopRefOrEmpty returns an empty string
    /// for that index; shopSkus is not changed.
    /// </summary>
    public void ResetShopEntryToNone(int index)
    {
        if (index >= 0 && index < shopCurrencies.Count)
        {
            shopCurrencies[index] = -1;
        }

        if (index >= 0 && index < shopRefs.Count)
        {
            shopRefs[index] = "none";
        }
    }

    /// <summary>
    /// Runs only when ChmtlnPrefix is set. Each entry containing ChmtlnPrefix plus "+" has that
    /// marker removed and the rest parsed as a row index, so with prefix "hairx" the entry
    /// "hairx+2" gives 2.
    /// </summary>
    public void RemoveSuffixedRows(List<string> entries)
    {
        try
        {
            if (ChmtlnPrefix != null && ChmtlnPrefix.Length > 0 && entries.Count > 0)
            {
                List<int> list = new List<int>();

                for (int i = 0; i < entries.Count; ++i)
                {
                    if (entries[i].Contains(ChmtlnPrefix + "+"))
                    {
                        string value = entries[i];
                        value = value.Replace(ChmtlnPrefix + "+", "");

                        // A remainder that is not an integer throws before any row is removed, so
                        // the catch logs and the step is left unchanged.
                        list.Add(int.Parse(value));
                    }
                }

                // Indices are applied in entry order, and each removal shifts later rows down, so
                // every index is read against the lists as already shortened; for example, 1 then
                // 1 removes the original rows 1 and 2.
                while (list.Count > 0)
                {
                    int index = list[0];

                    // Negative indices are dropped without touching any list.
                    if (index < 0)
                    {
                        list.RemoveAt(0);
                        continue;
                    }

                    // Each list is trimmed only if it reaches the index; LayersToShow,
                    // LayersToHide, Flags, Hints and the shop lists are not trimmed here.
                    if (index < Assets.Count)
                        Assets.RemoveAt(index);

                    if (index < AssetAliases.Count)
                        AssetAliases.RemoveAt(index);

                    if (index < Costs.Count)
                        Costs.RemoveAt(index);

                    if (index < CostStrings.Count)
                        CostStrings.RemoveAt(index);

                    if (index < StatTypes.Count)
                        StatTypes.RemoveAt(index);

                    if (index < Stats.Count)
                        Stats.RemoveAt(index);

                    if (index < ChoiceOptions.Count)
                        ChoiceOptions.RemoveAt(index);

                    if (index < Emotions.Count)
                        Emotions.RemoveAt(index);

                    if (index < Clothing.Count)
                        Clothing.RemoveAt(index);

                    if (index < NpcProps.Count)
                        NpcProps.RemoveAt(index);

                    if (index < AmbienceTracks.Count)
                        AmbienceTracks.RemoveAt(index);

                    list.RemoveAt(0);
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    /// <summary>
    /// Removes the last choicesToRemove rows, but only from lists strictly longer than that count.
    /// With 2 to remove, a 3-entry list keeps its first entry, while a 2-entry list keeps both.
    /// </summary>
    public void RemoveChoiceDataAtEndAlt(int choicesToRemove)
    {
        if (choicesToRemove > 0)
        {
            if (Assets.Count > choicesToRemove)
                Assets.RemoveRange(Assets.Count - choicesToRemove, choicesToRemove);

            if (AssetAliases.Count > choicesToRemove)
                AssetAliases.RemoveRange(AssetAliases.Count - choicesToRemove, choicesToRemove);

            if (Costs.Count > choicesToRemove)
                Costs.RemoveRange(Costs.Count - choicesToRemove, choicesToRemove);

            if (CostStrings.Count > choicesToRemove)
                CostStrings.RemoveRange(CostStrings.Count - choicesToRemove, choicesToRemove);

            if (StatTypes.Count > choicesToRemove)
                StatTypes.RemoveRange(StatTypes.Count - choicesToRemove, choicesToRemove);

            if (Stats.Count > choicesToRemove)
                Stats.RemoveRange(Stats.Count - choicesToRemove, choicesToRemove);

            if (ChoiceOptions.Count > choicesToRemove)
                ChoiceOptions.RemoveRange(ChoiceOptions.Count - choicesToRemove, choicesToRemove);

            if (Emotions.Count > choicesToRemove)
                Emotions.RemoveRange(Emotions.Count - choicesToRemove, choicesToRemove);

            if (Clothing.Count > choicesToRemove)
                Clothing.RemoveRange(Clothing.Count - choicesToRemove, choicesToRemove);

            if (NpcProps.Count > choicesToRemove)
                NpcProps.RemoveRange(NpcProps.Count - choicesToRemove, choicesToRemove);

            if (AmbienceTracks.Count > choicesToRemove)
                AmbienceTracks.RemoveRange(AmbienceTracks.Count - choicesToRemove, choicesToRemove);
        }
        else
        {
            // Zero or negative counts only log and change nothing.
            GameUtils.LogDebugIfOn("StoryStepChoiceMeta.RemoveChoiceDataAtEnd - _choicesToRemove is <= 0.");
        }
    }

    /// <summary>
    /// Same rule applied from the front: with 2 to remove, a 5-entry list keeps its original
    /// entries 2 to 4, while a 2-entry list is untouched.
    /// </summary>
    public void RemoveChoiceDataFromStart(int choicesToRemove)
    {
        if (choicesToRemove > 0)
        {
            if (Assets.Count > choicesToRemove)
                Assets.RemoveRange(0, choicesToRemove);

            if (AssetAliases.Count > choicesToRemove)
                AssetAliases.RemoveRange(0, choicesToRemove);

            if (Costs.Count > choicesToRemove)
                Costs.RemoveRange(0, choicesToRemove);

            if (CostStrings.Count > choicesToRemove)
                CostStrings.RemoveRange(0, choicesToRemove);

            if (StatTypes.Count > choicesToRemove)
                StatTypes.RemoveRange(0, choicesToRemove);

            if (Stats.Count > choicesToRemove)
                Stats.RemoveRange(0, choicesToRemove);

            if (ChoiceOptions.Count > choicesToRemove)
                ChoiceOptions.RemoveRange(0, choicesToRemove);

            if (Emotions.Count > choicesToRemove)
                Emotions.RemoveRange(0, choicesToRemove);

            if (Clothing.Count > choicesToRemove)
                Clothing.RemoveRange(0, choicesToRemove);

            if (NpcProps.Count > choicesToRemove)
                NpcProps.RemoveRange(0, choicesToRemove);

            if (AmbienceTracks.Count > choicesToRemove)
                AmbienceTracks.RemoveRange(0, choicesToRemove);
        }
        else
        {
            GameUtils.LogDebugIfOn("StoryStepChoiceMeta.RemoveChoiceDataFromStart - _choicesToRemove is <= 0.");
        }
    }

    /// <summary>
    /// Matches exact, case-sensitive names and returns text for anything else; value must not be
    /// null, since Equals is called on it.
    /// </summary>
    public static AssetCategory ParseStoryCategory(string value)
    {
        if (value.Equals("clothes"))
        {
            return AssetCategory.clothes;
        }
        else if (value.Equals("hair"))
        {
            return AssetCategory.hair;
        }
        else if (value.Equals("trinket"))
        {
            return AssetCategory.trinket;
        }
        else if (value.Equals("overlay"))
        {
            return AssetCategory.overlay;
        }
        else if (value.Equals("emotion"))
        {
            return AssetCategory.emotion;
        }
        else if (value.Equals("item"))
        {
            return AssetCategory.item;
        }
        else if (value.Equals("npc"))
        {
            return AssetCategory.npc;
        }
        else if (value.Equals("cue"))
        {
            return AssetCategory.cue;
        }
        else if (value.Equals("environment"))
        {
            return AssetCategory.environment;
        }
        else if (value.Equals("face"))
        {
            return AssetCategory.face;
        }
        else if (value.Equals("layer"))
        {
            return AssetCategory.layer;
        }
        else if (value.Equals("body"))
        {
            return AssetCategory.body;
        }
        return AssetCategory.text;
    }

    /// <summary>
    /// Advance relies on done directly following start.
    /// </summary>
    public enum ChoiceState
    {
        start,
        done,
    }

    /// <summary>
    /// text comes first, so it is both the enum's default value and the fallback ParseStoryCategory
    /// returns.
    /// </summary>
    public enum AssetCategory
    {
        text,
        clothes,
        hair,
        trinket,
        emotion,
        item,
        npc,
        cue,
        overlay,
        environment,
        face,
        layer,
        body,
    }
}
