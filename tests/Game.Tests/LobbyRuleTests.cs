// The lobby's story search: ranking through StoriesSearchBalance/StorySearchRanker over an index built
// from a small JSON source, the text normalization the search runs on queries and rows, and ItemRanker's value cap;
// the lobby's release timeline, franchises and genre filters; and the price of a lounge look.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("StaticSearch")]
public class LobbyRuleTests : System.IDisposable
{
    /// <summary>The search index is static: a later game run starts, as a new process would, without it.</summary>
    public void Dispose() => StoriesSearchBalance.Reset();

    const string Source = @"{
  ""storiesSearchBalance"": [
    { ""id"": ""castle"", ""aind"": 0, ""cat"": ""title"", ""en"": ""Dragon Castle"" },
    { ""id"": ""sea"", ""aind"": 1, ""cat"": ""desc"", ""en"": ""A dragon sleeps under the sea"" },
    { ""id"": ""city"", ""aind"": 2, ""cat"": ""title"", ""en"": ""Night City"" }
  ]
}";

    static List<SpriteLayout> Search(string query)
    {
        StoriesSearchBalance.Initialize(new TextAsset(Source), false);
        var results = new List<SpriteLayout>();
        StoriesSearchBalance.Search(query, LanguageCode.en, new List<int> { 0, 1, 2 }, results);
        return results;
    }

    [Fact]
    public void QueryRanksTitleMatchBeforeDescriptionMatch()
    {
        List<SpriteLayout> results = Search("dragon castle");
        Assert.NotEmpty(results);
        Assert.Equal(0, results[0].Id); // both words in the title
        Assert.DoesNotContain(results, r => r.Id == 2);
        Assert.Equal(2, results[0].Layer); // two query tokens hit
    }

    [Fact]
    public void SearchRanksOnlyTheStoriesItIsGiven()
    {
        StoriesSearchBalance.Initialize(new TextAsset(Source), false);
        var results = new List<SpriteLayout>();
        StoriesSearchBalance.Search("dragon", LanguageCode.en, new List<int> { 1, 2 }, results);
        Assert.Equal(new[] { 1 }, results.ConvertAll(r => r.Id));
    }

    [Fact]
    public void AccentedUpperCaseQueryFindsPlainStory()
    {
        List<SpriteLayout> results = Search("NÏGHT");
        Assert.Single(results);
        Assert.Equal(2, results[0].Id);
    }

    [Fact]
    public void FoldingLowersCaseAndTransliteratesAccents()
    {
        Assert.Equal("ca ete strasse", SearchTextNormalizer.FoldToLowerAndStrip("Ça Été Straße"));
        // ToLowerCase only folds case and keeps the accent.
        Assert.Equal("été", SearchTextNormalizer.ToLowerCase("ÉTÉ"));
    }

    [Fact]
    public void ApostrophesDropTheLettersAfterThem()
    {
        Assert.Equal("don", SearchTextNormalizer.StripApostrophes("don't"));
        Assert.Equal("email", SearchTextNormalizer.RemoveHyphens("e-mail"));
    }

    [Fact]
    public void SplitTokensCutsLettersFromDigits()
    {
        var tokens = new List<string>();
        SearchTextNormalizer.SplitTokens(SearchTextNormalizer.ReplaceSymbolsWithWords("Love&War 2"), tokens);
        Assert.Equal(new[] { "Love", "War", "2" }, tokens);
    }

    [Fact]
    public void EditDistanceCountsSwapAsOneAndCapsAtBound()
    {
        Assert.Equal(1, SearchTextNormalizer.BoundedEditDistance("dargon", "dragon", 2));
        Assert.Equal(3, SearchTextNormalizer.BoundedEditDistance("abc", "abcdef", 2));
    }

    [Fact]
    public void ItemRankingUsesEachValueAtMostThreeTimesAndSkipsDisallowed()
    {
        var options = new List<Options2>();
        foreach (string title in new[] { "A", "B", "C", "D", "E" })
            options.Add(new Options2 { Title = title, Values = new List<int> { 7 } });
        options.Add(new Options2 { Title = "X", Values = new List<int> { 9 } });
        List<LobbyEntry> ranked = ItemRanker.BuildRanking(options, new AvatarPartData { Id = 1 },
            v => v != 9, v => new List<StoryFilter>(), v => 1f);
        Assert.Equal(3, ranked.Count);
        Assert.All(ranked, e => Assert.Equal(new[] { 7 }, e.Tags));
        Assert.DoesNotContain(ranked, e => e.Label == "X");
    }
}

// The catalogue data the lobby's tabs rest on: the release timeline (dated stories), the franchise
// list and the genre filters of each story (recommendation balance), read from lobby-data texts.
[Collection("StaticSearch")]
public class LobbyCatalogueRuleTests : System.IDisposable
{
    /// <summary>The story records are static: a later game run loads its own, as a new process would.</summary>
    public void Dispose() => RecordRegistry.ClearRecords();

    static ReleaseTimelineHub Timeline(string rows)
    {
        var hub = new ReleaseTimelineHub();
        hub.SetSourceAsset1(new TextAsset("{\"releaseTimeline\":[" + rows + "]}"));
        return hub;
    }

    [Fact]
    public void TimelineKeepsTheFirstRowDatedAfter1900PerStory()
    {
        ReleaseTimelineHub hub = Timeline(@"{""aind"":3,""rel"":""1899-05""}, {""aind"":3,""rel"":""2015-07-01""},
            {""aind"":3,""rel"":""2020""}, {""aind"":5}, {""aind"":6,""rel"":""98""}, {""aind"":7,""rel"":""2001""}");
        List<TrackingState> entries = hub.GetEntries1();
        Assert.Equal(new[] { 3, 7 }, entries.ConvertAll(e => e.Index));
        Assert.Equal(2015, hub.GetEntryById17(3).Count); // the 1899 row doesn't block the later one
        Assert.Null(hub.GetEntryById17(5));
    }

    [Fact]
    public void TimelineMonthIsReadOnlyFromYearDashMonth()
    {
        Assert.True(ReleaseTimelineHub.TryParseYearMonth(" 2015-07 ", out int year, out int month));
        Assert.Equal((2015, 7), (year, month));
        Assert.True(ReleaseTimelineHub.TryParseYearMonth("2015-13", out _, out month));
        Assert.Equal(0, month);
        Assert.True(ReleaseTimelineHub.TryParseYearMonth("2015/07", out _, out month));
        Assert.Equal(0, month);
        Assert.False(ReleaseTimelineHub.TryParseYearMonth("1900-01", out _, out _));
    }

    [Fact]
    public void FranchiseKeepsSharedStoryForTheEarlierOneAndDropsEmptyOnes()
    {
        var franchises = new FranchiseRepository();
        franchises.SetDataAsset(new TextAsset(@"{""franchisesBalance"":[{""fid"":1,""aind"":""3, 4""},
            {""fid"":2,""aind"":""4,x,5""}, {""fid"":3,""aind"":""3""}, {""fid"":4}]}"));
        franchises.AssignDataAsset(new TextAsset("{\"franchisesBalance\":[]}")); // the first asset stays
        Assert.Equal(new[] { 1, 2 }, franchises.GetFranchiseEntries().ConvertAll(f => f.SelectedIndex));
        Assert.Equal(new[] { 3, 4 }, franchises.FindFranchiseEntry(1).SelectedIndices);
        Assert.Equal(new[] { 5 }, franchises.FindFranchiseEntry(2).SelectedIndices);
        Assert.Null(franchises.FindFranchiseEntry(3));
        Assert.Equal("", franchises.ResolveNameToken(3, LanguageCode.en)); // unknown franchise: no name
    }

    [Fact]
    public void StoryGenreFiltersComeFromTheRecommendationBalance()
    {
        RecordRegistry.LoadRecommendationBalance(new TextAsset(@"{""recommendationAlgorithmBalanceEn"":[
            {""aind"":4,""lf0"":""Fantasy"",""lf1"":""sizzling"",""lf2"":""zzz"",""lf3"":""lgbtq"",""lf4"":""horror"",""newh"":""""}]}"),
            LanguageCode.en, true);
        AnthologyScore story = RecordRegistry.GetRecordDescriptionOrLog(4);
        Assert.Equal(StoryFilter.newFilterFantasy, story.PrimaryFilter); // case-insensitive part of the name
        Assert.Equal(StoryFilter.newFilterSizzling, story.SecondaryFilter);
        Assert.Equal(StoryFilter.newFilterAdventure, story.TertiaryFilter); // no filter name holds it
        Assert.Equal(StoryFilter.newFilterLgbtq, story.FourthFilter);
        Assert.Equal(StoryFilter.newFilterHorror, story.FifthFilter);
        Assert.Null(RecordRegistry.GetRecordDescriptionOrLog(5));
        Assert.True(SceneLobbyManager2.IsGroupedFilter(StoryFilter.filterFavorites));
        Assert.False(SceneLobbyManager2.IsGroupedFilter(StoryFilter.newFilterFantasy));
    }

    [Fact]
    public void LookPriceIsTheTiersGemsLessARunningDiscount()
    {
        GameBalance.Instance.SetBalanceData(SimpleJSON.JSON.Parse("[{\"id\":\"sscsp\",\"v\":\"10,20,500,40,50\"}]").AsArray);
        try
        {
            var look = new ShopOfferRules { Tier = (CardRarity)2, OwnedCount = 10, Currency = CurrencyType.specialCurrency0, DiscountRate = 20 };
            Assert.Equal(400, look.GetDiscountedCountRuleFifteen(1000)); // 500 less 20%
            look.DiscountStartTime = 1000;
            Assert.Equal(500, look.GetDiscountedCountRuleFifteen(1000)); // the discount ends when its time comes
            look.Currency = CurrencyType.iapOnly;
            Assert.Equal(-1, look.GetDiscountedCountRuleFifteen(0)); // a store look has no gem price
            look.Currency = CurrencyType.specialCurrency0;
            look.OwnedCount = -1;
            Assert.Equal(-1, look.GetDiscountedCountRuleFifteen(0)); // no shop index: not sold
            look.OwnedCount = 10;
            GameBalance.Instance.SetBalanceData(SimpleJSON.JSON.Parse("[{\"id\":\"sscsp\",\"v\":\"10,20,500,40\"}]").AsArray);
            Assert.Equal(-1, look.GetDiscountedCountRuleFifteen(0)); // a balance without five tiers prices nothing
        }
        finally
        {
            GameBalance.Instance.SetBalanceData(null);
        }
    }
}
