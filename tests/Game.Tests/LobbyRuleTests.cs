// The lobby's story search: ranking through StoriesSearchBalance/StorySearchRanker over an index built
// from a small JSON source, the text normalization the search runs on queries and rows, and ItemRanker's value cap.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("StaticSearch")]
public class LobbyRuleTests
{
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
    public void QueryMatchingNothingGivesNoResults()
    {
        Assert.Empty(Search("xylophone"));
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
