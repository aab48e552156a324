/// <summary>
/// Scores one anthology against a player's preferences so that anthologies can be ranked for a
/// recommendation hint. LoadFromJsonG fills the fields from a JSON object first.
/// RecalculateScoreSeven then mixes genre, rating, view, position, keyword and tag sub-scores, each
/// from 0 to 100, into FinalScore. ApplyViewPenaltyG must come after that, because
/// RecalculateScoreSeven overwrites FinalScore. IsEligible is only ever cleared here, never set
/// back to true.
/// </summary>
public class AnthologyScore
{
    public int AnthologyIndex;
    public StoryFilter PrimaryFilter;
    public StoryFilter SecondaryFilter;
    public StoryFilter TertiaryFilter;
    public StoryFilter FourthFilter;
    public StoryFilter FifthFilter;
    public int SortIndex;
    public StoryHintKind StoryHintValue;
    public int RewardCount;
    public float ViewScore;
    public int FirstTagId;
    public int SecondTagId;
    public string TitleKeyword;
    public float BaseRating;
    public string Subtitle;
    public int ExcludedId;
    public float ContentRating;
    public string TagText;
    /// <summary>
    /// Rewritten on every GenreMatchScore call, so it reflects the most recent primary-genre list
    /// passed in.
    /// </summary>
    public bool HasPrimaryMatch;
    /// <summary>
    /// Each list entry equal to PrimaryFilter adds 70; the first entry matching SecondaryFilter or
    /// TertiaryFilter adds 20 and later ones add 10. Duplicates count again, so [primary,
    /// secondary, tertiary] gives 70+20+10 = 100, and [primary, primary] gives 140, which is
    /// clamped to 100.
    /// </summary>
    private float GenreMatchScore(System.Collections.Generic.List<int> primaryGenres)
    {
        HasPrimaryMatch = false;
        float score = 0f;
        bool secondaryFound = false;
        for (int i = 0; i < primaryGenres.Count; i++)
        {
            if ((int)PrimaryFilter == primaryGenres[i])
            {
                score += 70f;
                HasPrimaryMatch = true;
            }
            else if ((int)SecondaryFilter == primaryGenres[i] || (int)TertiaryFilter == primaryGenres[i])
            {
                if (!secondaryFound)
                {
                    score += 20f;
                    secondaryFound = true;
                }
                else
                {
                    score += 10f;
                }
            }
        }
        return UnityEngine.Mathf.Clamp(score, 0f, 100f);
    }
    public float ContentRatingFactorC()
    {
        // Maps ratings in the range 4.5 to 4.9 linearly onto 0 to 100. For example, 4.7 gives
        // 0.4-(4.9-4.7) = 0.2, and 0.2/0.4*100 = 50; anything at or below 4.5 scores 0.
        return UnityEngine.Mathf.Clamp01(0.4f - (4.9f - UnityEngine.Mathf.Clamp(ContentRating, 4.5f, 4.9f))) / 0.4f * 100f;
    }
    private float BaseRatingScore()
    {
        return UnityEngine.Mathf.Clamp(BaseRating, 0f, 100f);
    }
    /// <summary>
    /// The weights in each branch add up to 1.25, so FinalScore can reach 125.
    /// </summary>
    public void RecalculateScoreSeven(System.Collections.Generic.List<int> primaryGenres, System.Collections.Generic.List<int> secondaryGenres, System.Collections.Generic.List<int> tagIds, System.Collections.Generic.List<string> keywords, int indexCount, float maxViews)
    {
        if (secondaryGenres.Count == 0)
        {
            FinalScore = GenreMatchScore(primaryGenres) * 0.5f + BaseRatingScore() * 0.125f + ContentRatingFactorC() * 0.125f + ViewRatio(maxViews) * 0.2f + IndexRatioE(indexCount) * 0.05f + KeywordMatchScore(keywords) * 0.05f + TagMatchScore(tagIds) * 0.2f;
        }
        else
        {
            FinalScore = GenreMatchScore(primaryGenres) * 0.4f + ExtraGenreMatchScore(secondaryGenres) * 0.1f + BaseRatingScore() * 0.125f + ContentRatingFactorC() * 0.125f + ViewRatio(maxViews) * 0.2f + IndexRatioE(indexCount) * 0.05f + KeywordMatchScore(keywords) * 0.05f + TagMatchScore(tagIds) * 0.2f;
        }
        // Always uses the 0.4 weight, whichever branch was taken.
        ReferenceScore = GenreMatchScore(primaryGenres) * 0.4f;
        ScoreDelta = FinalScore - ReferenceScore;
        // A non-negative ExcludedId that is missing from the player's tag list makes the anthology
        // ineligible.
        if (ExcludedId >= 0 && !tagIds.Contains(ExcludedId))
        {
            IsEligible = false;
        }
    }
    private StoryFilter ParseFilter(string text)
    {
        // Compares the text case-insensitively against enum values 0 to 18, and the first value
        // whose name contains it wins. Text that matches none falls back to newFilterAdventure.
        for (int i = 0; i <= 18; i++)
        {
            StoryFilter filter = (StoryFilter)i;
            if (filter.ToString().ToLower().Contains(text.ToLower()))
            {
                return filter;
            }
        }
        GameUtils.LogDebugIfOn("SRAAnthologyDesc.Initialize(), could not convert string to AnthologyFilter for input:" + text);
        return StoryFilter.newFilterAdventure;
    }
    /// <summary>
    /// Scores all or nothing: 100 if either tag id appears in the list.
    /// </summary>
    private float TagMatchScore(System.Collections.Generic.List<int> tagIds)
    {
        for (int i = 0; i < tagIds.Count; i++)
        {
            if (FirstTagId == tagIds[i] || SecondTagId == tagIds[i])
            {
                return 100f;
            }
        }
        return 0f;
    }
    /// <summary>
    /// -1 marks these as not yet calculated.
    /// </summary>
    public float FinalScore = -1f;
    public float ReferenceScore = -1f;
    public float ScoreDelta = -1f;
    public bool IsEligible = true;
    public AnthologyScore()
    {
    }
    public bool HasHiatusTag()
    {
        return TagText != null && TagText.ToLower().Contains("hiatus");
    }
    public float IndexRatioE(int indexCount)
    {
        // For example, index 3 with an indexCount of 12 gives 25.
        return UnityEngine.Mathf.Clamp((float)AnthologyIndex / (float)indexCount * 100f, 0f, 100f);
    }
    public void ApplyViewPenaltyG(int viewHits)
    {
        // Scaled by 30 per unit of the ratio and capped at 50. With a divisor of 10, for example,
        // 4 hits gives a penalty of 12.
        float penalty = UnityEngine.Mathf.Clamp((float)viewHits / (float)AppConfig.ReconnectAttempts * 100f * 0.3f, 0f, 50f);
        // Only penalties above 5 are logged, but every penalty is subtracted.
        if (penalty > 5f)
        {
            GameUtils.LogDebugIfOn("SRAAnthologyDesc.CorrectScoreByViewHit(): athology with index " + AnthologyIndex.ToString() + " has " + viewHits.ToString() + " view hits and a score correction is applied of: -" + penalty.ToString());
        }
        FinalScore -= penalty;
    }
    private float ViewRatio(float maxViews)
    {
        return UnityEngine.Mathf.Clamp(ViewScore / maxViews * 100f, 0f, 100f);
    }
    private StoryHintKind ParseHint(string text)
    {
        // The match is case-sensitive, and "episode" is checked before "story".
        if (text.Contains("episode"))
        {
            return StoryHintKind.hintNewEpisodes;
        }
        if (text.Contains("story"))
        {
            return StoryHintKind.hintNewStory;
        }
        return StoryHintKind.hintNone;
    }
    public void LoadFromJsonG(SimpleJSON.JSONObject json)
    {
        AnthologyIndex = json["aind"].AsInt;
        PrimaryFilter = ParseFilter((string)json["lf0"]);
        SecondaryFilter = ParseFilter((string)json["lf1"]);
        TertiaryFilter = ParseFilter((string)json["lf2"]);
        FourthFilter = ParseFilter((string)json["lf3"]);
        FifthFilter = ParseFilter((string)json["lf4"]);
        SortIndex = json["prir"].AsInt;
        StoryHintValue = ParseHint((string)json["newh"]);
        RewardCount = json["fcnt"].AsInt;
        // ViewScore and BaseRating are read as integers and stored as floats.
        ViewScore = json["mpt"].AsInt;
        FirstTagId = json["seq"].AsInt;
        SecondTagId = json["preq"].AsInt;
        TitleKeyword = (string)json["auth"];
        BaseRating = json["qual"].AsInt;
        Subtitle = (string)json["age"];
        ExcludedId = json["car"].AsInt;
        ContentRating = (float)json["rat"].AsFloat;
        TagText = (string)json["sta"];
    }
    private float ExtraGenreMatchScore(System.Collections.Generic.List<int> secondaryGenres)
    {
        float score = 0f;
        bool secondaryFound = false;
        for (int i = 0; i < secondaryGenres.Count; i++)
        {
            if ((int)PrimaryFilter == secondaryGenres[i])
            {
                score += 70f;
            }
            else if ((int)SecondaryFilter == secondaryGenres[i] || (int)TertiaryFilter == secondaryGenres[i])
            {
                if (!secondaryFound)
                {
                    score += 20f;
                    secondaryFound = true;
                }
                else
                {
                    score += 10f;
                }
            }
        }
        return UnityEngine.Mathf.Clamp(score, 0f, 100f);
    }
    /// <summary>
    /// Needs an exact, case-sensitive match; a null or empty TitleKeyword always scores 0.
    /// </summary>
    private float KeywordMatchScore(System.Collections.Generic.List<string> keywords)
    {
        for (int i = 0; i < keywords.Count; i++)
        {
            if (TitleKeyword != null && TitleKeyword.Length > 0 && TitleKeyword.Equals(keywords[i]))
            {
                return 100f;
            }
        }
        return 0f;
    }
}
