/*
 * Builds a static, in-memory word index over story rows from a JSON TextAsset and answers row
 * lookups and statistics against it. Build reads category defaults, stopwords, concepts, then base
 * and derived rows, in that order. Each accepted row's language fields are split into tokens,
 * stemmed and posted under a word key in PostingsByKey, with one entry per row per key that
 * gathers language flags. FinalizeKeys then turns the pending keys into the sorted Keys array,
 * counts distinct ainds per key, assigns IDF weights, buckets keys by label length and sizes the
 * scoring buffers that StorySearchRanker uses. All state is static and shared, so Initialize (or
 * EnsureBuilt after a source is set) must run before Search or the row getters return anything
 * useful.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

public static class StoriesSearchBalance
{
  /// <summary>
  /// The first eight values match the positions of the default categories created by
  /// AddDefaultCategories, and ResolveCategory returns FieldDesc as a category index; FieldExtra
  /// has no default category.
  /// </summary>
  public const int FieldTitle = 0;
  public const int FieldAlias = 1;
  public const int FieldName = 2;
  public const int FieldChar = 3;
  public const int FieldConcept = 4;
  public const int FieldGenre = 5;
  public const int FieldAuthor = 6;
  public const int FieldDesc = 7;
  public const int FieldExtra = 8;

  /// <summary>
  /// Weight given to categories that ResolveCategory creates for unknown names; ParseDefaults
  /// writes the same value as the literal 20.
  /// </summary>
  public const int DefaultWeight = 20;

  /// <summary>
  /// IsCategoryMatchAllowed only checks MatchPrefix and MatchFuzzy; any other kind, MatchExact
  /// included, is allowed for every valid category.
  /// </summary>
  public const int MatchExact = 0;
  public const int MatchPrefix = 1;
  public const int MatchFuzzy = 2;

  /// <summary>
  /// IsCensored compares against the same literal, so the two must stay equal.
  /// </summary>
  public const string GenreLgbtqTag = "genre_lgbtq";

  /// <summary>
  /// Root keys of the JSON document. Build, ParseRows and ParseConcepts repeat these strings as
  /// literals, so renaming a key means changing both places.
  /// </summary>
  private const string KeyBalance = "storiesSearchBalance";

  private const string KeyDerived = "storiesSearchDerived";

  private const string KeyConcepts = "storiesSearchConcepts";

  private const string KeyDefaults = "storiesSearchDefaults";

  private const string KeyStopwords = "storiesSearchStopwords";

  /// <summary>
  /// Only these four characters separate stopwords; any other character stays part of a word.
  /// </summary>
  private static readonly char[] WhitespaceChars = new char[4]
  {
    ' ',
    '\u0009',
    '\r',
    '\n'
  };

  /// <summary>
  /// A language field may hold several alternatives separated by '|', each indexed as its own
  /// phrase.
  /// </summary>
  private static readonly char[] PipeSeparator = new char[1]
  {
    '|'
  };

  /// <summary>
  /// Concept kinds; GetConceptKind results are compared against the literals "author" and "lgbtq"
  /// elsewhere, which must match these.
  /// </summary>
  private const string KindAuthor = "author";

  private const string KindLgbtq = "lgbtq";

  /// <summary>
  /// Entries are diagnostic strings of the form "&lt;id&gt; &lt;language code&gt;
  /// '&lt;phrase&gt;'"; returns null for an index outside the list.
  /// </summary>
  public static string GetRedundantVariant(int index)
  {
    if (index < 0 || index >= redundantVariants.Count)
    {
      return null;
    }
    return redundantVariants[index];
  }

  /// <summary>
  /// Builds without removing censored rows.
  /// </summary>
  public static void Initialize(TextAsset asset, bool includeDerivedRows)
  {
    Initialize(asset, includeDerivedRows, censor: false);
  }

  /// <summary>
  /// Reads the nine language fields keyed by language code; a missing key becomes "" rather than
  /// null, so every slot is a trimmed non-null string.
  /// </summary>
  private static string[] ReadLanguageFields(JSONNode node)
  {
    string[] array = new string[9];
    for (int i = 0; i < 9; i++)
    {
      array[i] = ReadString(node, SearchTextNormalizer.GetLanguageCode(i)).Trim();
    }
    return array;
  }

  /// <summary>
  /// Grid rows are max(MaxQueryTokens, queryTokens, 1) and columns are MaxAind + 1 (at least 1);
  /// Scores, Masks, Matched and Weights each hold rows × columns cells. Example: MaxAind 99,
  /// MaxQueryTokens 8, queryTokens 3 gives 8 × 100 = 800 cells. Arrays are only reallocated when
  /// too small, and reused arrays are not cleared here.
  /// </summary>
  internal static void EnsureBuffers(int queryTokens)
  {
    int num = StorySearchRanker.MaxQueryTokens;
    if (num < queryTokens)
    {
      num = queryTokens;
    }
    if (num < 1)
    {
      num = 1;
    }
    int num2 = MaxAind + 1;
    if (num2 < 1)
    {
      num2 = 1;
    }
    int num3 = num2 * num;
    // All four grids are replaced together so they always share one length and BufferRows.
    if (Scores == null || BufferRows < num || Scores.Length < num3)
    {
      Scores = new float[num3];
      Masks = new ushort[num3];
      Matched = new bool[num3];
      Weights = new float[num3];
      BufferRows = num;
    }
    // Used has one slot per aind and is sized independently of the token count.
    if (Used == null || Used.Length < num2)
    {
      Used = new bool[num2];
    }
  }

  /// <summary>
  /// Tokenises one phrase and posts each usable token for the row. Digit-only tokens are posted
  /// verbatim as numeric. Other tokens are lowercased, one-character tokens are dropped, and
  /// stopwords are kept only for categories 0 and 1. Each kept word is posted as its stem and, when
  /// it differs, as its trailing-vowel-stripped form. num counts posted tokens only, so in
  /// categories 2 and 3 "following word" means any token after the first one actually posted.
  /// </summary>
  private static void IndexPhrase(string phrase, AvatarComponentData row, ushort rowIndex, int language, bool languageNeutral, bool censored)
  {
    SearchTextNormalizer.SplitTokens(phrase, TokenBuffer);
    bool flag = 2 == row.Level || 3 == row.Level;
    bool flag2 = row.Level == 0 || 1 == row.Level;
    int num = 0;
    for (int i = 0; i < TokenBuffer.Count; i++)
    {
      string text = TokenBuffer[i];
      // Computed before num is advanced, so the first posted token of the phrase is never marked
      // as following.
      bool flag3 = flag && 0 < num;
      if (SearchTextNormalizer.IsAllDigits(text))
      {
        AddPosting(text, row, rowIndex, language, languageNeutral, censored, isNumeric: true, isStopword: false, isFollowingWord: flag3, isTrimmedVariant: false);
        num++;
        continue;
      }
      string text2 = SearchTextNormalizer.ToLowerCase(text);
      // The length check comes after lowercasing and before the stopword test, so "a" is dropped
      // without being looked up.
      if (text2.Length < 2)
      {
        continue;
      }
      bool flag4 = SearchTextNormalizer.IsStopword(language, text2);
      if (!flag4 || flag2)
      {
        string word = SearchTextNormalizer.FoldToLowerAndStrip(text2);
        string text3 = SearchTextNormalizer.StemWord(language, word);
        AddPosting(text3, row, rowIndex, language, languageNeutral, censored, isNumeric: false, isStopword: flag4, isFollowingWord: flag3, isTrimmedVariant: false);
        string text4 = SearchTextNormalizer.StripTrailingVowels(language, word);
        // A null result means no trimmed variant exists; an identical one is skipped to avoid a
        // duplicate posting flagged as trimmed.
        if (text4 != null && !string.Equals(text4, text3, StringComparison.Ordinal))
        {
          AddPosting(text4, row, rowIndex, language, languageNeutral, censored, isNumeric: false, isStopword: flag4, isFollowingWord: flag3, isTrimmedVariant: true);
        }
        num++;
      }
    }
  }

  /// <summary>
  /// Keys[i].Index holds the distinct-aind count that FinalizeKeys stored, and the weight is
  /// recomputed from it using the current AnthologyCount and ReservedTierWeight; does nothing
  /// before a build.
  /// </summary>
  public static void UpdateIdfWeights()
  {
    if (Keys == null)
    {
      return;
    }
    for (int i = 0; i < Keys.Length; i++)
    {
      Keys[i].Weight = ComputeIdfWeight(Keys[i].Index);
    }
  }

  public static int GetPostingCount()
  {
    return postingCount;
  }

  /// <summary>
  /// Turns the pending keys into the final sorted Keys array. Each key gets a stamp num2 starting
  /// at 1, so lastSeen[aind] != num2 counts each aind once per key without clearing the array; for
  /// example, entries with ainds 4, 4, 7 give a count of 2. The count goes into saveData.Index and
  /// drives the IDF weight, so AnthologyCount must be final before UpdateIdfWeights runs.
  /// </summary>
  private static void FinalizeKeys()
  {
    int num = MaxAind + 1;
    if (num < 1)
    {
      num = 1;
    }
    int[] lastSeen = new int[num];
    bool[] array = new bool[num];
    int num2 = 0;
    string[] array2 = new string[pendingKeys.Count];
    Keys = new SaveData[pendingKeys.Count];
    for (int i = 0; i < pendingKeys.Count; i++)
    {
      SaveData saveData = pendingKeys[i];
      // The growing list is copied to a fixed array; the finished key in Keys carries only
      // Entries.
      saveData.Entries = saveData.EntryList.ToArray();
      saveData.EntryList = null;
      num2++;
      int num3 = 0;
      bool flag = true;
      for (int j = 0; j < saveData.Entries.Length; j++)
      {
        int index = saveData.Entries[j].Index;
        if (lastSeen[index] != num2)
        {
          lastSeen[index] = num2;
          num3++;
        }
        array[index] = true;
        // IsNew carries the stopword flag, so IsReady ends true only when every entry of the key
        // came from stopword postings.
        if (!saveData.Entries[j].IsNew)
        {
          flag = false;
        }
      }
      saveData.Index = num3;
      saveData.IsReady = flag;
      array2[i] = saveData.Label;
      Keys[i] = saveData;
    }
    pendingKeys.Clear();
    AnthologyCount = 0;
    for (int k = 0; k < num; k++)
    {
      if (array[k])
      {
        AnthologyCount++;
      }
    }
    // Labels and keys are sorted as parallel arrays, keeping each key at its label's position
    // under ordinal order.
    Array.Sort(array2, Keys, StringComparer.Ordinal);
    UpdateIdfWeights();
    // Buckets 0..32 by label length; labels longer than 32 are in Keys but in no bucket. Buckets
    // are filled after sorting, so each one is also in ordinal order.
    KeysByLength = new List<SaveData>[33];
    for (int l = 0; l < Keys.Length; l++)
    {
      int num4 = Keys[l].Label.Length;
      if (num4 <= 32)
      {
        if (KeysByLength[num4] == null)
        {
          KeysByLength[num4] = new List<SaveData>(64);
        }
        KeysByLength[num4].Add(Keys[l]);
      }
    }
    // Runs last because the buffer width depends on the final MaxAind.
    EnsureBuffers(StorySearchRanker.MaxQueryTokens);
  }

  /// <summary>
  /// A row is exempt when its own "nc" flag is set, or else when its referenced concept has "nc"
  /// set; rows without a known concept and bad indices are not exempt.
  /// </summary>
  public static bool IsCensorExempt(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return false;
    }
    AvatarComponentData row = Rows[rowIndex];
    if (row.IsDefault)
    {
      return true;
    }
    Concept concept = null;
    if (row.Label == null || !conceptsByKey.TryGetValue(row.Label, out concept) || concept == null)
    {
      return false;
    }
    return concept.IsDefault;
  }

  /// <summary>
  /// Each entry names a language and a whitespace-separated word list, lowercased before storage.
  /// Entries with an unknown language are logged and skipped. Must run before ParseRows so
  /// IndexPhrase sees the stopwords.
  /// </summary>
  private static void ParseStopwords(JSONNode node)
  {
    JSONArray val = GetArray(node, KeyStopwords);
    if (val == null)
    {
      return;
    }
    for (int i = 0; i < val.Count; i++)
    {
      JSONNode val2 = val[i];
      if (!(val2 == null))
      {
        string languageName = ReadString(val2, "lang").Trim();
        int languageIndex = SearchTextNormalizer.FindLanguageIndex(languageName);
        if (languageIndex < 0)
        {
          GameUtils.LogDebugIfEnabled("StoriesSearchBalance - stopwords row with unknown language '" + languageName + "'");
          continue;
        }
        string[] array = ReadString(val2, "words").Split(WhitespaceChars, StringSplitOptions.RemoveEmptyEntries);
        for (int j = 0; j < array.Length; j++)
        {
          array[j] = SearchTextNormalizer.ToLowerCase(array[j]);
        }
        SearchTextNormalizer.SetStopwords(languageIndex, array);
      }
    }
  }

  /// <summary>
  /// Splits each of the nine language fields into '|' alternatives and indexes every one. Rows with
  /// weight 0 are kept in Rows but never posted. The censored flag is worked out here even when
  /// censoring is off, so entries can still carry it. An alternative after the first that adds no
  /// new entry, because all its tokens already had one for this row, is logged in
  /// redundantVariants.
  /// </summary>
  private static void IndexRow(AvatarComponentData row, ushort rowIndex, string[] fields)
  {
    if (row.Priority == 0)
    {
      return;
    }
    bool languageNeutral = Categories[row.Level].IsLocked;
    bool flag = IsCensored(row.Label);
    // Category 6 rows add their names to authorNames.
    if (6 == row.Level)
    {
      AddAuthorNames(fields);
    }
    for (int i = 0; i < 9; i++)
    {
      string text = fields[i];
      if (text == null || text.Length == 0)
      {
        continue;
      }
      string[] array = text.Split(PipeSeparator);
      for (int j = 0; j < array.Length; j++)
      {
        string text2 = array[j].Trim();
        if (text2.Length == 0)
        {
          continue;
        }
        // i is the language index here; only language 2 has apostrophes stripped.
        if (2 == i)
        {
          text2 = SearchTextNormalizer.StripApostrophes(text2);
        }
        int count = rowPostingCount;
        IndexPhrase(text2, row, rowIndex, i, languageNeutral, flag);
        // A hyphenated phrase is indexed a second time with hyphens removed, so both spellings can
        // match.
        if (SearchTextNormalizer.ContainsHyphen(text2))
        {
          IndexPhrase(SearchTextNormalizer.RemoveHyphens(text2), row, rowIndex, i, languageNeutral, flag);
        }
        // AddPosting only bumps rowPostingCount on a new entry, so an unchanged count means every
        // token merged into an entry this row already had.
        if (0 < j && count == rowPostingCount)
        {
          redundantVariants.Add(row.Id + " " + SearchTextNormalizer.GetLanguageCode(i) + " '" + text2 + "'");
        }
      }
    }
  }

  /// <summary>
  /// Missing or blank values return false with value 0; parsing uses the invariant culture, so " 12
  /// " succeeds and "1.5" fails.
  /// </summary>
  private static bool TryReadInt(JSONNode node, string key, out int value)
  {
    value = 0;
    string text = ReadString(node, key).Trim();
    if (text.Length == 0)
    {
      return false;
    }
    return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
  }

  /// <summary>
  /// authorNames ignores case, so "Jane" and "jane" match the same entry.
  /// </summary>
  public static bool IsAuthorName(string name)
  {
    if (name == null || authorNames.Count == 0)
    {
      return false;
    }
    return authorNames.Contains(name.Trim());
  }

  /// <summary>
  /// Out-of-range indices give a placeholder such as "cat9" instead of null.
  /// </summary>
  public static string GetCategoryName(int category)
  {
    if (category < 0 || category >= Categories.Count)
    {
      return "cat" + category;
    }
    return Categories[category].Name;
  }

  /// <summary>
  /// These five arrays are parallel, one slot per default category, and AddDefaultCategories copies
  /// them in order so their positions match the Field constants.
  /// </summary>
  private static readonly string[] CategoryNames = new string[8]
  {
    "title",
    "alias",
    "name",
    "char",
    "concept",
    "genre",
    "author",
    "desc"
  };

  private static readonly int[] CategoryWeights = new int[8]
  {
    100,
    90,
    80,
    55,
    65,
    45,
    40,
    35
  };

  private static readonly bool[] CategoryPrefixEnabled = new bool[8]
  {
    true,
    true,
    true,
    true,
    true,
    true,
    true,
    true
  };

  /// <summary>
  /// Genre is the only default category with fuzzy matching off.
  /// </summary>
  private static readonly bool[] CategoryFuzzyEnabled = new bool[8]
  {
    true,
    true,
    true,
    true,
    true,
    false,
    true,
    true
  };

  /// <summary>
  /// Language-neutral categories post every word with all nine language bits set, so they match in
  /// every language.
  /// </summary>
  private static readonly bool[] CategoryLanguageNeutral = new bool[8]
  {
    false,
    true,
    true,
    true,
    false,
    false,
    true,
    false
  };

  /// <summary>
  /// Overrides default categories by name, or appends a new one with weight 20 and prefix and fuzzy
  /// matching on. Only fields present in the entry are changed, and any non-zero integer counts as
  /// true. ItemState fields are reused: Index holds the weight, IsActive prefix, IsVisible fuzzy
  /// and IsLocked language-neutral. Runs before rows so their weight fallback sees the overrides.
  /// </summary>
  private static void ParseDefaults(JSONNode node)
  {
    JSONArray val = GetArray(node, KeyDefaults);
    if (val == null)
    {
      return;
    }
    for (int i = 0; i < val.Count; i++)
    {
      JSONNode val2 = val[i];
      if (val2 == null)
      {
        continue;
      }
      string name = ReadString(val2, "cat").Trim();
      if (name.Length == 0)
      {
        continue;
      }
      int num = FindCategory(name);
      ItemState itemState;
      if (num < 0)
      {
        itemState = new ItemState();
        itemState.Name = name;
        itemState.Index = 20;
        itemState.IsActive = true;
        itemState.IsVisible = true;
        itemState.IsLocked = false;
        Categories.Add(itemState);
      }
      else
      {
        itemState = Categories[num];
      }
      int value;
      if (TryReadInt(val2, "w", out value))
      {
        itemState.Index = value;
      }
      if (TryReadInt(val2, "prefixEnabled", out value))
      {
        itemState.IsActive = value != 0;
      }
      if (TryReadInt(val2, "fuzzyEnabled", out value))
      {
        itemState.IsVisible = value != 0;
      }
      if (TryReadInt(val2, "langNeutral", out value))
      {
        itemState.IsLocked = value != 0;
      }
    }
  }

  public static int GetAnthologyCount()
  {
    return AnthologyCount;
  }

  /// <summary>
  /// Returns "" rather than null when the key is null, unknown or has no kind.
  /// </summary>
  private static string GetConceptKind(string conceptKey)
  {
    if (conceptKey == null || !conceptsByKey.TryGetValue(conceptKey, out var value) || value == null || value.Kind == null)
    {
      return "";
    }
    return value.Kind;
  }

  /// <summary>
  /// The key is only used in the log messages; a missing node and a non-array node both return
  /// null.
  /// </summary>
  private static JSONArray GetArray(JSONNode node, string key)
  {
    if (node == null)
    {
      GameUtils.LogDebugIfEnabled("StoriesSearchBalance - root key '" + key + "' is missing");
      return null;
    }
    JSONArray asArray = node.AsArray;
    if (asArray == null)
    {
      GameUtils.LogDebugIfEnabled("StoriesSearchBalance - root key '" + key + "' is not an array");
      return null;
    }
    return asArray;
  }

  public static int GetMaxAind()
  {
    return MaxAind;
  }

  /// <summary>
  /// Runs a full ranking pass with the last argument true and discards its results; exceptions are
  /// logged, not thrown, and the shared result list is always emptied.
  /// </summary>
  public static void SearchQuiet(string query, LanguageCode language, List<int> filter)
  {
    try
    {
      StorySearchRanker.RankStories(query, language, filter, QuietResults, true);
    }
    catch (Exception exception)
    {
      GameUtils.LogException3(exception);
    }
    QuietResults.Clear();
  }

  public static int GetRedundantVariantCount()
  {
    return redundantVariants.Count;
  }

  /// <summary>
  /// Prefers the concept's language fields over the row's, which are only kept for categories 2 and
  /// 3. When the requested language is blank in those categories, falls back to the first non-blank
  /// field from index 0. Only the first '|' alternative is returned, trimmed: "Anna|Ann " gives
  /// "Anna". Returns null when nothing is left.
  /// </summary>
  public static string GetDisplayText(int rowIndex, int language)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count || !SearchTextNormalizer.IsValidLanguageIndex(language))
    {
      return null;
    }
    AvatarComponentData row = Rows[rowIndex];
    string[] array = null;
    Concept value;
    if (row.Label != null && conceptsByKey.TryGetValue(row.Label, out value) && value != null)
    {
      array = value.Tags;
    }
    if (array == null)
    {
      array = row.Tags;
    }
    if (array == null || array.Length == 0)
    {
      return null;
    }
    string text = ((language < array.Length) ? array[language] : null);
    if (text == null || text.Trim().Length == 0)
    {
      int level = row.Level;
      if (2 == level || 3 == level)
      {
        text = ((array.Length != 0) ? array[0] : null);
        for (int i = 0; (text == null || text.Trim().Length == 0) && i < array.Length; i++)
        {
          text = array[i];
        }
      }
    }
    if (text == null)
    {
      return null;
    }
    int num = text.IndexOf('|');
    if (num >= 0)
    {
      text = text.Substring(0, num);
    }
    text = text.Trim();
    if (text.Length != 0)
    {
      return text;
    }
    return null;
  }

  /// <summary>
  /// Returns the row's "au" flag as read in ParseRows.
  /// </summary>
  public static bool IsAuthorMatch(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return false;
    }
    return Rows[rowIndex].IsLocked;
  }

  public static bool IsDerivedIncluded()
  {
    return includeDerived;
  }

  /// <summary>
  /// Lazily builds an aind-to-row-indices map, rebuilt whenever the row count differs from when it
  /// was built. Each list is in ascending row order; result is cleared first and stays empty for an
  /// unknown aind.
  /// </summary>
  public static void GetRowsByAind(int aind, List<int> result)
  {
    result.Clear();
    if (rowsByAind == null || rowsByAindCount != Rows.Count)
    {
      rowsByAind = new Dictionary<int, List<int>>();
      for (int i = 0; i < Rows.Count; i++)
      {
        if (!rowsByAind.TryGetValue(Rows[i].Index, out var value))
        {
          value = new List<int>();
          rowsByAind.Add(Rows[i].Index, value);
        }
        value.Add(i);
      }
      rowsByAindCount = Rows.Count;
    }
    if (rowsByAind.TryGetValue(aind, out var value2))
    {
      result.AddRange(value2);
    }
  }

  /// <summary>
  /// Returns "" when the row index is out of range or the row has no known concept with a kind.
  /// </summary>
  public static string GetRowConceptKind(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return "";
    }
    AvatarComponentData row = Rows[rowIndex];
    Concept value;
    if (row.Label == null || !conceptsByKey.TryGetValue(row.Label, out value) || value == null || value.Kind == null)
    {
      return "";
    }
    return value.Kind;
  }

  public static string GetRowConceptRef(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return null;
    }
    return Rows[rowIndex].Label;
  }

  /// <summary>
  /// Validates each row in a fixed order, counting rejects in skippedRowCount: it needs an id and
  /// an integer aind in 0..32767 so it fits a short, and any concept ref must already be parsed.
  /// With censoring on, censored concepts are counted separately and dropped before indexing.
  /// </summary>
  private static void ParseRows(JSONNode node, bool derived)
  {
    JSONArray val = GetArray(node, derived ? "storiesSearchDerived" : "storiesSearchBalance");
    if (val == null)
    {
      return;
    }
    for (int i = 0; i < val.Count; i++)
    {
      JSONNode val2 = val[i];
      if (val2 == null)
      {
        skippedRowCount++;
        continue;
      }
      string id = ReadString(val2, "id").Trim();
      if (id.Length == 0 || !TryReadInt(val2, "aind", out var aind))
      {
        skippedRowCount++;
        continue;
      }
      if (aind < 0 || aind > 32767)
      {
        GameUtils.LogDebugIfEnabled("StoriesSearchBalance - row '" + id + "' has an out-of-range aind " + aind + ", skipped");
        skippedRowCount++;
        continue;
      }
      string conceptRef = ReadString(val2, "ref").Trim();
      Concept value = null;
      if (0 < conceptRef.Length && !conceptsByKey.TryGetValue(conceptRef, out value))
      {
        GameUtils.LogDebugIfOn("StoriesSearchBalance - row '" + id + "' refs missing concept '" + conceptRef + "', skipped");
        skippedRowCount++;
        continue;
      }
      if (censorEnabled && IsCensored(conceptRef))
      {
        censoredRowCount++;
        continue;
      }
      // Category comes from the row, then its concept, then "desc" for derived rows; base rows
      // with none are skipped.
      string text = ReadString(val2, "cat").Trim();
      if (text.Length == 0 && value != null)
      {
        text = value.Category;
      }
      if (text.Length == 0 && derived)
      {
        text = CategoryNames[7];
      }
      if (text.Length == 0)
      {
        GameUtils.LogDebugIfEnabled("StoriesSearchBalance - row '" + id + "' has no category, skipped");
        skippedRowCount++;
        continue;
      }
      int num = ResolveCategory(text);
      if (!TryReadInt(val2, "w", out var weight))
      {
        weight = Categories[num].Index;
      }
      // Clamped to 0..255 because the weight is stored in a byte; a weight of 0 keeps the row but
      // IndexRow posts nothing for it.
      if (weight < 0)
      {
        weight = 0;
      }
      if (weight > 255)
      {
        weight = 255;
      }
      // Checked before Add, so up to 65536 rows are accepted and the last index, 65535, still fits
      // the ushort stored in entries.
      if (Rows.Count > 65535)
      {
        GameUtils.LogDebugIfOn("StoriesSearchBalance - more than " + ushort.MaxValue + " rows, the rest is ignored");
        break;
      }
      // A concept ref takes all language text from the concept, and the row's own language fields
      // are ignored.
      string[] fields = ((value != null) ? value.Tags : ReadLanguageFields(val2));
      AvatarComponentData row = new AvatarComponentData
      {
        Id = id,
        Index = (short)aind,
        Level = (byte)num,
        Priority = (byte)weight,
        Label = conceptRef,
        IsHidden = derived,
        Tags = (((2 == num || 3 == num) ? fields : null)),
        IsLocked = (1 == val2["au"].AsInt),
        IsDefault = (1 == val2["nc"].AsInt)
      };
      Rows.Add(row);
      if (aind > MaxAind)
      {
        MaxAind = aind;
      }
      IndexRow(row, (ushort)(Rows.Count - 1), fields);
    }
  }

  public static string GetRowId(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return null;
    }
    return Rows[rowIndex].Id;
  }

  /// <summary>
  /// Returns -1 for an index outside Rows.
  /// </summary>
  public static int GetRowAind(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return -1;
    }
    return Rows[rowIndex].Index;
  }

  public static int GetRowCount()
  {
    return Rows.Count;
  }

  /// <summary>
  /// Reset runs first, so the previous index is discarded even when asset is null. A null asset
  /// leaves HasSource false and nothing built, so EnsureBuilt then does nothing. The comparison
  /// uses Unity's null check, so a destroyed asset also counts as null.
  /// </summary>
  public static void Initialize(TextAsset asset, bool includeDerivedRows, bool censor)
  {
    Reset();
    includeDerived = includeDerivedRows;
    censorEnabled = censor;
    if (null == asset)
    {
      GameUtils.LogDebugIfEnabled("StoriesSearchBalance.Initialize() - source is null, search disabled");
      return;
    }
    sourceAsset = asset;
    Build();
  }

  /// <summary>
  /// Filled from author-kind concepts and category 6 rows; compared without regard to case.
  /// </summary>
  private static readonly HashSet<string> authorNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

  private static TextAsset sourceAsset = null;

  private static bool includeDerived = false;

  private static bool censorEnabled = false;

  /// <summary>
  /// Stays null until a build starts; IsBuilt tests only this field.
  /// </summary>
  internal static Dictionary<string, SaveData> PostingsByKey = null;

  /// <summary>
  /// Keys in first-posted order while rows are indexed; FinalizeKeys empties it.
  /// </summary>
  private static readonly List<SaveData> pendingKeys = new List<SaveData>(16384);

  /// <summary>
  /// Sorted by Label under ordinal order once built; each key's Index holds its distinct-aind count
  /// and Weight its IDF weight.
  /// </summary>
  internal static SaveData[] Keys = null;

  internal static List<SaveData>[] KeysByLength = null;

  /// <summary>
  /// A row's position here is the ushort row index stored in each entry's Height.
  /// </summary>
  internal static List<AvatarComponentData> Rows = new List<AvatarComponentData>();

  internal static List<ItemState> Categories = new List<ItemState>();

  private static Dictionary<string, Concept> conceptsByKey = new Dictionary<string, Concept>(StringComparer.Ordinal);

  internal static int AnthologyCount = 0;

  /// <summary>
  /// -1 means no row has been accepted.
  /// </summary>
  internal static int MaxAind = -1;

  private static int postingCount = 0;

  /// <summary>
  /// Runs across the whole build; IndexRow compares it before and after each alternative.
  /// </summary>
  private static int rowPostingCount = 0;

  private static int skippedRowCount = 0;

  private static int censoredRowCount = 0;

  private static int duplicateConceptCount = 0;

  /// <summary>
  /// Per language, how many concepts left that field blank.
  /// </summary>
  private static int[] missingFieldCounts = new int[9];

  private static List<string> redundantVariants = new List<string>();

  /// <summary>
  /// -1 until the first build finishes.
  /// </summary>
  private static long buildMilliseconds = -1L;

  /// <summary>
  /// Scratch grids shared with StorySearchRanker, sized by EnsureBuffers.
  /// </summary>
  internal static float[] Scores = null;

  internal static ushort[] Masks = null;

  internal static bool[] Matched = null;

  internal static float[] Weights = null;

  internal static bool[] Used = null;

  internal static int BufferRows = 0;

  private static Dictionary<int, List<int>> rowsByAind = null;

  private static int rowsByAindCount = -1;

  /// <summary>
  /// Clears state, restores the default categories and creates an empty posting dictionary before
  /// parsing, so AddPosting always has a target. Parse order matters: defaults and stopwords before
  /// rows, concepts before any row that references them, and base rows before derived ones so base
  /// rows get the lower indices. FinalizeKeys runs even when the root is null, giving an empty
  /// index. A thrown exception leaves an empty but built state, and the time is recorded either
  /// way.
  /// </summary>
  private static void Build()
  {
    Stopwatch stopwatch = Stopwatch.StartNew();
    ClearState();
    SearchTextNormalizer.ClearStopwords();
    AddDefaultCategories();
    PostingsByKey = new Dictionary<string, SaveData>(16384, StringComparer.Ordinal);
    authorNames.Clear();
    try
    {
      JSONNode jSONNode = JSON.Parse(sourceAsset.text);
      if (jSONNode == null)
      {
        GameUtils.LogDebugIfOn("StoriesSearchBalance.Build() - JSON root is null");
      }
      else
      {
        ParseDefaults(jSONNode["storiesSearchDefaults"]);
        ParseStopwords(jSONNode["storiesSearchStopwords"]);
        ParseConcepts(jSONNode["storiesSearchConcepts"]);
        ParseRows(jSONNode["storiesSearchBalance"], derived: false);
        ParseRows(jSONNode["storiesSearchDerived"], derived: true);
      }
      FinalizeKeys();
    }
    catch (Exception exception)
    {
      GameUtils.LogException3(exception);
      ClearAfterFailure();
    }
    stopwatch.Stop();
    buildMilliseconds = stopwatch.ElapsedMilliseconds;
    if (AnthologyCount == 0)
    {
      GameUtils.LogDebugIfOn("StoriesSearchBalance.Build() - built index has no anthologies (TextAsset not wired or import empty)");
    }
    GameUtils.LogDebugIfEnabledFlag("StoriesSearchBalance: parse+build " + buildMilliseconds + " ms, rows " + Rows.Count + " (skipped " + skippedRowCount + ", censored " + censoredRowCount + "), concepts " + conceptsByKey.Count + ", keys " + GetKeyCount() + ", postings " + postingCount + ", anthologies " + AnthologyCount + ", maxAind " + MaxAind + ", redundant variants " + redundantVariants.Count);
  }

  /// <summary>
  /// Splits every field on '|' and adds each trimmed, non-empty part.
  /// </summary>
  private static void AddAuthorNames(string[] fields)
  {
    if (fields == null)
    {
      return;
    }
    for (int i = 0; i < fields.Length; i++)
    {
      string text = fields[i];
      if (text == null || text.Length == 0)
      {
        continue;
      }
      string[] array = text.Split(PipeSeparator);
      foreach (string text2 in array)
      {
        string text3 = text2.Trim();
        if (0 < text3.Length)
        {
          authorNames.Add(text3);
        }
      }
    }
  }

  /// <summary>
  /// Returns 0 for an invalid language index.
  /// </summary>
  public static int GetMissingFieldCount(int language)
  {
    if (!SearchTextNormalizer.IsValidLanguageIndex(language))
    {
      return 0;
    }
    return missingFieldCounts[language];
  }

  public static int GetRowWeight(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return 0;
    }
    return Rows[rowIndex].Priority;
  }

  public static long GetBuildMilliseconds()
  {
    return buildMilliseconds;
  }

  /// <summary>
  /// Lists, in ascending order, the ainds that have at least one posting; ainds whose rows all have
  /// weight 0 are not included.
  /// </summary>
  public static void GetUsedAinds(List<int> result)
  {
    result.Clear();
    if (Keys == null || MaxAind < 0)
    {
      return;
    }
    bool[] array = new bool[MaxAind + 1];
    for (int i = 0; i < Keys.Length; i++)
    {
      RawFlagsHeader[] entries = Keys[i].Entries;
      for (int j = 0; j < entries.Length; j++)
      {
        array[entries[j].Index] = true;
      }
    }
    for (int k = 0; k <= MaxAind; k++)
    {
      if (array[k])
      {
        result.Add(k);
      }
    }
  }

  private static readonly List<string> TokenBuffer = new List<string>(16);

  /// <summary>
  /// With N = AnthologyCount + 1, raw = ln(N / (hits + 0.5)) / ln(N / 1.5), clamped to 0..1, then
  /// mapped into [ReservedTierWeight, 1]. Example, N = 100: 1 hit gives raw 1, 10 hits give 2.254 /
  /// 4.200 ≈ 0.537, 99 hits give about 0.001. Zero hits or zero anthologies keep raw at 1, the full
  /// weight.
  /// </summary>
  private static float ComputeIdfWeight(int anthologyHits)
  {
    float reservedTierWeight = StorySearchRanker.ReservedTierWeight;
    float num = 1f;
    if (0 < AnthologyCount && 0 < anthologyHits)
    {
      double num2 = AnthologyCount + 1;
      double num3 = Math.Log(num2 / 1.5);
      if (0.0 < num3)
      {
        num = (float)(Math.Log(num2 / ((double)anthologyHits + 0.5)) / num3);
      }
    }
    if (num < 0f)
    {
      num = 0f;
    }
    if (num > 1f)
    {
      num = 1f;
    }
    return reservedTierWeight + (1f - reservedTierWeight) * num;
  }

  /// <summary>
  /// A null list is ignored. On an exception the list is cleared, so callers see no partial
  /// results.
  /// </summary>
  public static void Search(string query, LanguageCode language, List<int> filter, List<SpriteLayout> results)
  {
    if (results == null)
    {
      return;
    }
    results.Clear();
    try
    {
      StorySearchRanker.RankStories(query, language, filter, results, false);
    }
    catch (Exception exception)
    {
      GameUtils.LogException3(exception);
      results.Clear();
    }
  }

  private static readonly List<SpriteLayout> QuietResults = new List<SpriteLayout>(64);

  public static int GetConceptCount()
  {
    return conceptsByKey.Count;
  }

  /// <summary>
  /// Resets indexing state and counters but not the source, flags, author names or stopwords; Reset
  /// and Build clear those themselves.
  /// </summary>
  private static void ClearState()
  {
    PostingsByKey = null;
    pendingKeys.Clear();
    Keys = null;
    KeysByLength = null;
    Rows.Clear();
    Categories.Clear();
    conceptsByKey.Clear();
    AnthologyCount = 0;
    MaxAind = -1;
    postingCount = 0;
    rowPostingCount = 0;
    skippedRowCount = 0;
    censoredRowCount = 0;
    duplicateConceptCount = 0;
    for (int i = 0; i < missingFieldCounts.Length; i++)
    {
      missingFieldCounts[i] = 0;
    }
    redundantVariants.Clear();
    Scores = null;
    Masks = null;
    Matched = null;
    Weights = null;
    Used = null;
    BufferRows = 0;
    rowsByAind = null;
    rowsByAindCount = -1;
  }

  /// <summary>
  /// Returns -1 for an index outside Rows.
  /// </summary>
  public static int GetRowCategory(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return -1;
    }
    return Rows[rowIndex].Level;
  }

  public static int GetCategoryCount()
  {
    return Categories.Count;
  }

  /// <summary>
  /// True for the GenreLgbtqTag concept itself or any concept whose kind is "lgbtq"; a null or
  /// unknown key gives false.
  /// </summary>
  private static bool IsCensored(string conceptKey)
  {
    if (!string.Equals(conceptKey, "genre_lgbtq", StringComparison.Ordinal))
    {
      return string.Equals("lgbtq", GetConceptKind(conceptKey), StringComparison.Ordinal);
    }
    return true;
  }

  /// <summary>
  /// Adds one token occurrence for a row. A new key takes IsActive from the first occurrence only.
  /// Consecutive postings for the same row merge into one entry: language bits are ORed, the weight
  /// kept at its maximum, and the following-word, trimmed and stopword flags ANDed. A word seen
  /// first as a following word and then as a first word ends with IsHidden false. Only a new entry
  /// bumps the counters.
  /// </summary>
  private static void AddPosting(string key, AvatarComponentData row, ushort rowIndex, int language, bool languageNeutral, bool censored, bool isNumeric, bool isStopword, bool isFollowingWord, bool isTrimmedVariant)
  {
    if (!PostingsByKey.TryGetValue(key, out var value))
    {
      value = new SaveData
      {
        Label = key,
        EntryList = new List<RawFlagsHeader>(4),
        IsActive = isNumeric
      };
      PostingsByKey.Add(key, value);
      pendingKeys.Add(value);
    }
    // A language-neutral category sets the nine low bits (511) in place of the single language
    // flag.
    ushort width = (ushort)(languageNeutral ? 511 : SearchTextNormalizer.GetLanguageFlag(language));
    // Marks keys that occur in categories 0 or 1, and separately in category 2; these marks only
    // ever turn on.
    if (row.Level == 0 || 1 == row.Level)
    {
      value.IsSelected = true;
    }
    if (2 == row.Level)
    {
      value.IsDirty = true;
    }
    int num = value.EntryList.Count - 1;
    if (0 <= num)
    {
      RawFlagsHeader last = value.EntryList[num];
      if (last.Index == row.Index && last.Height == rowIndex)
      {
        last.Width |= width;
        if (row.Priority > last.Slot)
        {
          last.Slot = row.Priority;
        }
        last.IsHidden &= isFollowingWord;
        last.IsFavorite &= isTrimmedVariant;
        last.IsNew &= isStopword;
        value.EntryList[num] = last;
        return;
      }
    }
    RawFlagsHeader item = default(RawFlagsHeader);
    item.Index = (short)row.Index;
    item.Level = row.Level;
    item.Slot = row.Priority;
    item.Width = width;
    item.Height = rowIndex;
    item.IsLocked = censored;
    item.IsHidden = isFollowingWord;
    item.IsFavorite = isTrimmedVariant;
    item.IsNew = isStopword;
    value.EntryList.Add(item);
    postingCount++;
    rowPostingCount++;
  }

  /// <summary>
  /// Builds only when a source is set and nothing is built yet. A failed build still leaves IsBuilt
  /// true, so it is not retried here.
  /// </summary>
  public static void EnsureBuilt()
  {
    if (!HasSource())
    {
      return;
    }
    if (!IsBuilt())
    {
      Build();
    }
    if (AnthologyCount == 0)
    {
      GameUtils.LogDebugIfOn("StoriesSearchBalance.EnsureBuilt() - index has no anthologies (TextAsset not wired, import empty or parse failed)");
    }
  }

  /// <summary>
  /// Keeps the first concept for each key and counts blank and repeated keys in
  /// duplicateConceptCount. Every concept stores nine non-null language fields; blank ones are
  /// counted per language, and author-kind concepts add their names to authorNames. Must run before
  /// ParseRows so row refs resolve.
  /// </summary>
  private static void ParseConcepts(JSONNode node)
  {
    JSONArray val = GetArray(node, "storiesSearchConcepts");
    if (val == null)
    {
      return;
    }
    for (int i = 0; i < val.Count; i++)
    {
      JSONNode val2 = val[i];
      if (val2 == null)
      {
        continue;
      }
      string key = ReadString(val2, "concept").Trim();
      if (key.Length == 0)
      {
        duplicateConceptCount++;
        continue;
      }
      if (conceptsByKey.ContainsKey(key))
      {
        GameUtils.LogDebugIfEnabled("StoriesSearchBalance - duplicate concept '" + key + "', keeping the first");
        duplicateConceptCount++;
        continue;
      }
      Concept concept = new Concept();
      concept.Id = key;
      concept.Category = ReadString(val2, "cat").Trim();
      concept.Kind = ReadString(val2, "kind").Trim();
      concept.IsDefault = (1 == val2["nc"].AsInt);
      concept.Tags = ReadLanguageFields(val2);
      for (int j = 0; j < 9; j++)
      {
        if (concept.Tags[j].Length == 0)
        {
          missingFieldCounts[j]++;
        }
      }
      if (string.Equals("author", concept.Kind, StringComparison.Ordinal))
      {
        AddAuthorNames(concept.Tags);
      }
      conceptsByKey.Add(key, concept);
    }
  }

  /// <summary>
  /// Prefix matches depend on the category's prefix flag and fuzzy matches on its fuzzy flag; every
  /// other kind is allowed, and invalid categories never are.
  /// </summary>
  internal static bool IsCategoryMatchAllowed(int category, int matchKind)
  {
    if (category < 0 || category >= Categories.Count)
    {
      return false;
    }
    if (1 == matchKind)
    {
      return Categories[category].IsActive;
    }
    return 2 != matchKind || Categories[category].IsVisible;
  }

  public static int GetDuplicateConceptCount()
  {
    return duplicateConceptCount;
  }

  /// <summary>
  /// Unlike ClearState this also drops the source and both flags, so a later EnsureBuilt does
  /// nothing until Initialize runs.
  /// </summary>
  public static void Reset()
  {
    sourceAsset = null;
    includeDerived = false;
    censorEnabled = false;
    authorNames.Clear();
    ClearState();
    SearchTextNormalizer.ClearStopwords();
  }

  /// <summary>
  /// SimpleJSON makes a missing key compare equal to null, so absent and valueless keys both give
  /// "" and callers can Trim without a null check.
  /// </summary>
  private static string ReadString(JSONNode node, string key)
  {
    JSONNode val = node[key];
    if (val == null)
    {
      return "";
    }
    return val.Value ?? "";
  }

  /// <summary>
  /// Linear, case-sensitive ordinal search; returns -1 when absent.
  /// </summary>
  private static int FindCategory(string name)
  {
    for (int i = 0; i < Categories.Count; i++)
    {
      if (string.Equals(Categories[i].Name, name, StringComparison.Ordinal))
      {
        return i;
      }
    }
    return -1;
  }

  public static bool HasSource()
  {
    return null != sourceAsset;
  }

  public static bool IsBuilt()
  {
    return PostingsByKey != null;
  }

  /// <summary>
  /// Must run on an empty Categories list so positions 0..7 line up with the Field constants.
  /// </summary>
  private static void AddDefaultCategories()
  {
    for (int i = 0; i < 8; i++)
    {
      ItemState item = new ItemState
      {
        Name = CategoryNames[i],
        Index = CategoryWeights[i],
        IsActive = CategoryPrefixEnabled[i],
        IsVisible = CategoryFuzzyEnabled[i],
        IsLocked = CategoryLanguageNeutral[i]
      };
      Categories.Add(item);
    }
  }

  public static bool IsCensorEnabled()
  {
    return censorEnabled;
  }

  /// <summary>
  /// Unknown names are appended with DefaultWeight. Row levels are stored in a byte, so once 255
  /// categories exist new names go to FieldDesc instead, which keeps every index at 254 or below.
  /// </summary>
  private static int ResolveCategory(string name)
  {
    int num = FindCategory(name);
    if (0 <= num)
    {
      return num;
    }
    if (Categories.Count >= 255)
    {
      GameUtils.LogDebugIfOn("StoriesSearchBalance - too many categories, '" + name + "' folded into desc");
      return FieldDesc;
    }
    GameUtils.LogDebugIfEnabled("StoriesSearchBalance - unknown category '" + name + "', using default w " + DefaultWeight);
    ItemState item = new ItemState
    {
      Name = name,
      Index = DefaultWeight,
      IsActive = true,
      IsVisible = true,
      IsLocked = false
    };
    Categories.Add(item);
    return Categories.Count - 1;
  }

  /// <summary>
  /// Returns the weight held in the category's Index field, or 0 for an invalid index.
  /// </summary>
  public static int GetCategoryWeight(int category)
  {
    if (category < 0 || category >= Categories.Count)
    {
      return 0;
    }
    return Categories[category].Index;
  }

  /// <summary>
  /// True for rows read from the derived array.
  /// </summary>
  public static bool IsDerivedRow(int rowIndex)
  {
    if (rowIndex < 0 || rowIndex >= Rows.Count)
    {
      return false;
    }
    return Rows[rowIndex].IsHidden;
  }

  /// <summary>
  /// Leaves empty but non-null structures, so IsBuilt reports true and lookups return nothing. With
  /// MaxAind back at -1, the buffers get one column.
  /// </summary>
  private static void ClearAfterFailure()
  {
    Rows.Clear();
    conceptsByKey.Clear();
    PostingsByKey = new Dictionary<string, SaveData>(StringComparer.Ordinal);
    authorNames.Clear();
    pendingKeys.Clear();
    Keys = new SaveData[0];
    KeysByLength = new List<SaveData>[33];
    AnthologyCount = 0;
    MaxAind = -1;
    postingCount = 0;
    EnsureBuffers(StorySearchRanker.MaxQueryTokens);
  }

  /// <summary>
  /// Returns 0 before FinalizeKeys has run.
  /// </summary>
  public static int GetKeyCount()
  {
    if (Keys != null)
    {
      return Keys.Length;
    }
    return 0;
  }

  public static int GetSkippedRowCount()
  {
    return skippedRowCount;
  }
}
