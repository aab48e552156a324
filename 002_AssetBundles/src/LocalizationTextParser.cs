/*
 * Splits text written in several languages into one string per language, reads comma-separated
 * numbers that follow a key, unwraps marker-delimited payloads through a key table, and maps fixed
 * names to indexes, enum values and configured numbers. All state is static. Two shared builders
 * are reused by the splitting and extraction methods, so each method clears them before use and
 * one call must finish before another starts. The lookup tables must be set through
 * SetLookupTables before payloads can be decoded. QualityValues must be loaded before quality
 * names give useful numbers. Several line-picking helpers remove the matched line from the
 * caller's list, so the order of calls decides which line each one finds.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Holds only static members. Callers use the class directly and never need an instance.
/// </summary>
public class LocalizationTextParser
{
    /// <summary>
    /// Converts the name to an index with QualityNameToIndex and reads that slot of QualityValues.
    /// Unknown names map to index 0. A loaded array shorter than the index plus one throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static int GetQualityValue(string quality)
    {
        return QualityValues[QualityNameToIndex(quality)];
    }

    /// <summary>
    /// Checks lines in order and tries enum values 0 through 26 by their exact, case-sensitive
    /// ToString names. The first line that matches decides the result. The list is left unchanged,
    /// and neutral is returned when nothing matches.
    /// </summary>
    public static CharacterEmotion FindExpressionInList(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            for (var expression = 0; expression < 27; expression++)
            {
                if (lines[i].Equals(((CharacterEmotion) expression).ToString()))
                {
                    return (CharacterEmotion) expression;
                }
            }
        }

        return CharacterEmotion.neutral;
    }

    /// <summary>
    /// Working buffer shared by ExtractValueAfter, SplitList and SplitLanguageText. Each of them
    /// sets Length to 0 before use. SplitList clears it only after ExtractValueAfter has already
    /// turned its contents into a string.
    /// </summary>
    private static StringBuilder sharedBuilder = new StringBuilder();
    /// <summary>
    /// Collects the characters of a language marker while SplitLanguageText is reading one.
    /// </summary>
    private static StringBuilder tagBuilder = new StringBuilder();

    /// <summary>
    /// Parallel to lookupValues: the key at index i pairs with the value at the same index.
    /// </summary>
    private static List<string> lookupKeys = new List<string>();
    private static List<string> lookupValues = new List<string>();
    /// <summary>
    /// Starts as eight zeros, so every quality reads 0 until LoadQualityValues replaces the array.
    /// </summary>
    public static int[] QualityValues = new int[8];
    /// <summary>
    /// Stays -1 until ExtractPilcrowPayload sees non-empty text. It then becomes 0 when no marker
    /// is present and 1 when one is. Null or empty input leaves the previous value.
    /// </summary>
    public static int ParseStatus = -1;
    public static int SelectedIndex = -1;

    /// <summary>
    /// Maps three non-ASCII punctuation marks to an ASCII comma and parentheses. Null or empty text
    /// is returned as it is.
    /// </summary>
    public static string NormalizeFullWidthPunctuation(string text)
    {
        if (text == null || text.Length == 0)
        {
            return text;
        }

        text = text.Replace("،", ",");
        text = text.Replace("〈", "(");
        text = text.Replace("〉", ")");

        return text;
    }

    /// <summary>
    /// Removes and returns the first line that contains "voiceover" anywhere, matched
    /// case-sensitively. Later calls on the same list therefore find the next such line. Returns ""
    /// and leaves the list alone when there is none.
    /// </summary>
    public static string TakeVoiceoverLine(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("voiceover"))
            {
                var line = lines[i];
                lines.RemoveAt(i);
                return line;
            }
        }

        return "";
    }

    /// <summary>
    /// Replaces the array with one sized to the JSON array. A shorter input therefore shrinks it,
    /// and GetQualityValue can then fail for higher indexes.
    /// </summary>
    public static void LoadQualityValues(JSONArray values)
    {
        QualityValues = new int[values.Count];
        for (var i = 0; i < values.Count; i++)
        {
            QualityValues[i] = values[i].AsInt;
        }
    }

    /// <summary>
    /// Returns the first parsed integer, or 0 when the list is empty. A missing key and a literal 0
    /// look the same to the caller.
    /// </summary>
    public static int ParseFirstInt(string text, string key, char terminator, bool skipSpaces = true)
    {
        var values = ParseIntListSafe(text, key, terminator, skipSpaces);
        if (values.Count > 0)
        {
            return values[0];
        }

        return 0;
    }


    /// <summary>
    /// Same search as FindExpressionInList, but removes the matched line from the caller's list
    /// before returning its emotion.
    /// </summary>
    public static CharacterEmotion TakeFirstExpressionFromLines(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            for (var expression = 0; expression < 27; expression++)
            {
                if (lines[i].Equals(((CharacterEmotion) expression).ToString()))
                {
                    lines.RemoveAt(i);
                    return (CharacterEmotion) expression;
                }
            }
        }

        return CharacterEmotion.neutral;
    }

    /// <summary>
    /// Stores the caller's list references rather than copies. Later changes to those lists show up
    /// in lookups. The values list must be at least as long as the keys list.
    /// </summary>
    public static void SetLookupTables(List<string> keys, List<string> values)
    {
        lookupKeys = keys;
        lookupValues = values;
    }

    /// <summary>
    /// Applies the replacements left to right. For example, "&lt;color=+ff0000&gt;" becomes
    /// "&lt;color=#ff0000&gt;", each section sign becomes a newline, and full-width hash and at
    /// signs become ASCII.
    /// </summary>
    public static string ReplaceMarkupTokens(string text)
    {
        if (text == null || text.Length == 0)
        {
            return text;
        }

        return text.Replace("<color=+", "<color=#").Replace("§", "\n").Replace("＃", "#").Replace("＠", "@");
    }

    /// <summary>
    /// Returns the first parsed float, or 0 when nothing was parsed, so a missing key reads as 0.
    /// </summary>
    public static float ParseFirstFloat(string text, string key, char terminator, bool skipSpaces = true)
    {
        var values = ParseFloatListSimple(text, key, terminator, skipSpaces);
        if (values.Count > 0)
        {
            return values[0];
        }

        return 0f;
    }

    /// <summary>
    /// Passes only non-empty text on to GameUtils.InsertBeforePlusOrMakeup along with the key. Null
    /// and empty text come back untouched.
    /// </summary>
    public static string DecodeValue(string value, string key)
    {
        if (value == null || value.Length == 0)
        {
            return value;
        }

        return GameUtils.InsertBeforePlusOrMakeup(value, key);
    }

    /// <summary>
    /// Exact, case-sensitive match of "hint0" to "hint7" onto 0 to 7. Any other name gives -1, and
    /// a null name throws on the Equals call.
    /// </summary>
    public static int HintNameToIndex(string name)
    {
        if (name.Equals("hint0"))
        {
            return 0;
        }

        if (name.Equals("hint1"))
        {
            return 1;
        }

        if (name.Equals("hint2"))
        {
            return 2;
        }

        if (name.Equals("hint3"))
        {
            return 3;
        }

        if (name.Equals("hint4"))
        {
            return 4;
        }

        if (name.Equals("hint5"))
        {
            return 5;
        }

        if (name.Equals("hint6"))
        {
            return 6;
        }

        if (name.Equals("hint7"))
        {
            return 7;
        }

        return -1;
    }

    /// <summary>
    /// Unknown text logs a debug message and returns none. Callers cannot tell it apart from the
    /// literal "none" except through the log.
    /// </summary>
    public static PlayerStat ParseStatType(string text)
    {
        if (text.Equals("stat0"))
        {
            return PlayerStat.stat0;
        }

        if (text.Equals("stat1"))
        {
            return PlayerStat.stat1;
        }

        if (text.Equals("stat2"))
        {
            return PlayerStat.stat2;
        }

        if (text.Equals("stat3"))
        {
            return PlayerStat.stat3;
        }

        if (text.Equals("stat4"))
        {
            return PlayerStat.stat4;
        }

        if (text.Equals("stat5"))
        {
            return PlayerStat.stat5;
        }

        if (text.Equals("stat6"))
        {
            return PlayerStat.stat6;
        }

        if (text.Equals("none"))
        {
            return PlayerStat.none;
        }

        GameUtils.LogDebugIfOn("StatTypeFromString() - unknown type:" + text);

        return PlayerStat.none;
    }

    /// <summary>
    /// Indexes follow the order of the checks, so "high2" is 5 although it reads after "high".
    /// Unrecognised names fall back to 0, the same as "micro".
    /// </summary>
    public static int QualityNameToIndex(string quality)
    {
        if (quality.Equals("micro"))
        {
            return 0;
        }

        if (quality.Equals("low"))
        {
            return 1;
        }

        if (quality.Equals("mid"))
        {
            return 2;
        }

        if (quality.Equals("high"))
        {
            return 3;
        }

        if (quality.Equals("mega"))
        {
            return 4;
        }

        if (quality.Equals("high2"))
        {
            return 5;
        }

        if (quality.Equals("high3"))
        {
            return 6;
        }

        if (quality.Equals("mega2"))
        {
            return 7;
        }

        return 0;
    }

    /// <summary>
    /// Linear scan in which the first equal key wins when keys repeat. Returns null when the key is
    /// absent, and ExtractPilcrowPayload relies on that null to skip decoding.
    /// </summary>
    private static string FindLookupValue(string key)
    {
        for (var i = 0; i < lookupKeys.Count; i++)
        {
            if (lookupKeys[i].Equals(key))
            {
                return lookupValues[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns 32 strings indexed by LanguageCode. Text before any marker goes to the
    /// DefaultLangStep.DefaultLanguage slot. Each recognised marker such as "$en" sends the text
    /// after it to that language's slot. Every language value used here must be below 32.
    /// </summary>
    public static string[] SplitLanguageText(string text, bool moveSpeakerPrefix)
    {
        // Inserts a colon before each '$' that comes before the first colon, provided something
        // precedes it. For example, "Anna$en: Hi" becomes "Anna:$en: Hi". Text from the first
        // colon onward is copied unchanged.
        if (text != null && text.Contains(":") & moveSpeakerPrefix)
        {
            var prefixed = new StringBuilder();
            var afterColon = false;
            for (var k = 0; k < text.Length; k++)
            {
                if (afterColon)
                {
                    prefixed.Append(text[k]);
                }
                else
                {
                    if (text[k] == ':')
                    {
                        afterColon = true;
                    }
                    else if (text[k] == '$' && prefixed.Length > 0)
                    {
                        prefixed.Append(':');
                    }

                    // Runs after the colon check, so the first colon itself is kept, and an
                    // inserted colon lands just before its '$'.
                    prefixed.Append(text[k]);
                }
            }

            text = prefixed.ToString();
        }

        LanguageCode language = DefaultLangStep.DefaultLanguage;
        var readingTag = false;
        sharedBuilder.Length = 0;
        tagBuilder.Length = 0;
        // Every slot starts as "", so the returned array never contains null even for languages
        // with no text.
        var sections = new string[32];
        for (var n = 0; n < 32; n++)
        {
            sections[n] = "";
        }

        // Null or empty text returns before the selected-language fallback below, so the caller
        // gets 32 empty strings.
        if (text == null || (text != null && text.Length == 0))
        {
            return sections;
        }

        for (var p = 0; p < text.Length; p++)
        {
            // Outside a marker, every character except '$' is buffered as text for the current
            // language, including spaces.
            if (text[p] != '$' && !readingTag)
            {
                sharedBuilder.Append(text[p]);
            }
            else
            {
                if (!readingTag)
                {
                    // Flushes the text buffered so far into the current language before the new
                    // marker can switch language. Segments for the same language are concatenated.
                    if (sharedBuilder.Length > 0)
                    {
                        sections[(int) language] = sections[(int) language] + sharedBuilder.ToString();
                        sharedBuilder.Length = 0;
                    }

                    readingTag = true;
                    tagBuilder.Length = 0;
                }

                // Marker matching is case-insensitive, because the tag is upper-cased and then
                // lowered before comparing. For example, "$RU" switches to Russian. Characters of
                // an unrecognised marker are dropped until a space ends it. "$e1" matches nothing,
                // so it keeps reading until "$e1en" matches.
                if (text[p] != ' ')
                {
                    tagBuilder.Append(text[p]);
                    var tag = tagBuilder.ToString().ToUpper();
                    if (tag.ToLower().Equals("$en"))
                    {
                        language = LanguageCode.en;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$ru"))
                    {
                        language = LanguageCode.ru;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$fr"))
                    {
                        language = LanguageCode.fr;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$es"))
                    {
                        language = LanguageCode.es;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$pt"))
                    {
                        language = LanguageCode.pt;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$de"))
                    {
                        language = LanguageCode.de;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$it"))
                    {
                        language = LanguageCode.it;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$pl"))
                    {
                        language = LanguageCode.pl;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$tr"))
                    {
                        language = LanguageCode.tr;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$jp"))
                    {
                        language = LanguageCode.jp;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$io"))
                    {
                        language = LanguageCode.io;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$nl"))
                    {
                        language = LanguageCode.nl;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$ro"))
                    {
                        language = LanguageCode.ro;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$cz"))
                    {
                        language = LanguageCode.cz;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$cs"))
                    {
                        language = LanguageCode.cs;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$ct"))
                    {
                        language = LanguageCode.ct;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1en"))
                    {
                        language = LanguageCode.e1en;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1ru"))
                    {
                        language = LanguageCode.e1ru;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1fr"))
                    {
                        language = LanguageCode.e1fr;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1es"))
                    {
                        language = LanguageCode.e1es;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1pt"))
                    {
                        language = LanguageCode.e1pt;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1de"))
                    {
                        language = LanguageCode.e1de;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1it"))
                    {
                        language = LanguageCode.e1it;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1pl"))
                    {
                        language = LanguageCode.e1pl;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1tr"))
                    {
                        language = LanguageCode.e1tr;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1jp"))
                    {
                        language = LanguageCode.e1jp;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1io"))
                    {
                        language = LanguageCode.e1io;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1nl"))
                    {
                        language = LanguageCode.e1nl;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1ro"))
                    {
                        language = LanguageCode.e1ro;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1cz"))
                    {
                        language = LanguageCode.e1cz;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1cs"))
                    {
                        language = LanguageCode.e1cs;
                        readingTag = false;
                    }
                    else if (tag.ToLower().Equals("$e1ct"))
                    {
                        language = LanguageCode.e1ct;
                        readingTag = false;
                    }
                }
                else
                {
                    // A space ends an unfinished marker without changing language. The space
                    // itself is not added to the text.
                    readingTag = false;
                }
            }
        }

        // Flushes the text after the last marker, which would otherwise be lost.
        if (sharedBuilder.Length > 0)
        {
            sections[(int) language] = sections[(int) language] + sharedBuilder.ToString();
            sharedBuilder.Length = 0;
        }

        // Removes at most one leading space and then one trailing space from each slot. For
        // example, "$en Hello $ru Privet" gives "Hello" for en and "Privet" for Russian. Slots of
        // length 1 are left unchanged.
        for (var r = 0; r < 32; r++)
        {
            if (sections[r].Length > 1 && sections[r][0] == ' ')
            {
                sections[r] = sections[r].Substring(1);
            }
        }

        for (var t = 0; t < 32; t++)
        {
            if (sections[t].Length > 1 && sections[t][sections[t].Length - 1] == ' ')
            {
                sections[t] = sections[t].Substring(0, sections[t].Length - 1);
            }
        }

        // When CutsceneStep.NoneIndex is positive and the extended language slot is in range and
        // non-empty, that text overwrites the selected language slot. Any exception is logged and
        // the split result is kept.
        try
        {
            if (CutsceneStep.NoneIndex > 0 &&
                (int) LanguageManager.Instance.GetSelectedLanguageWithExtension(CutsceneStep.NoneIndex) <
                sections.Length &&
                sections[(int) LanguageManager.Instance.GetSelectedLanguageWithExtension(CutsceneStep.NoneIndex)] !=
                null &&
                sections[(int) LanguageManager.Instance.GetSelectedLanguageWithExtension(CutsceneStep.NoneIndex)]
                    .Length > 0)
            {
                sections[(int) LanguageManager.Instance.GetSelectedLanguage()] = sections[
                    (int) LanguageManager.Instance.GetSelectedLanguageWithExtension(CutsceneStep.NoneIndex)];
            }
        }
        catch (System.Exception exception)
        {
            GameUtils.LogException3(exception);
        }

        // Fills an empty selected-language slot with the text of the
        // DefaultLangStep.DefaultLanguage slot. The selected language then has text whenever the
        // default slot had any.
        if (sections[(int) LanguageManager.Instance.GetSelectedLanguage()] == null ||
            sections[(int) LanguageManager.Instance.GetSelectedLanguage()].Length == 0)
        {
            if (sections[(int) DefaultLangStep.DefaultLanguage] != null)
            {
                sections[(int) LanguageManager.Instance.GetSelectedLanguage()] = sections[(int) DefaultLangStep.DefaultLanguage];
            }
        }

        return sections;
    }

    public static CharacterEmotion ParseExpressionByName(string name)
    {
        for (var expression = 0; expression < 27; expression++)
        {
            if (name.Equals(((CharacterEmotion) expression).ToString()))
            {
                return (CharacterEmotion) expression;
            }
        }

        return CharacterEmotion.neutral;
    }

    /// <summary>
    /// Returns the characters after the first occurrence of key up to a terminator. For example,
    /// "pos: 1, 2;" with key "pos:" and ';' gives "1,2" when spaces are skipped.
    /// </summary>
    public static string ExtractValueAfter(string text, string key, char terminator,
        bool skipSpaces = true)
    {
        if (text == null || (text != null && text.Length == 0))
        {
            return "";
        }

        sharedBuilder.Length = 0;
        var start = text.IndexOf(key);
        if (start >= 0)
        {
            for (var i = start + key.Length; i < text.Length; i++)
            {
                // A terminator reached while nothing is buffered is passed over. With key "a=",
                // the text "a=;5;" therefore gives "5".
                if (text[i] == terminator)
                {
                    if (sharedBuilder.Length > 0)
                    {
                        return sharedBuilder.ToString();
                    }
                }
                else if (!skipSpaces || (skipSpaces && text[i] != ' '))
                {
                    sharedBuilder.Append(text[i]);
                }
            }
        }

        // Also reached when the key is missing or no terminator follows the value. Any characters
        // collected so far are discarded and "" is returned.
        return "";
    }

    /// <summary>
    /// Returns the first line containing both "story" and "char" anywhere, matched
    /// case-sensitively. The placeholder "storyXcharY" is returned when no line matches.
    /// </summary>
    public static string FindStoryCharLine(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("story") && lines[i].Contains("char"))
            {
                return lines[i];
            }
        }

        return "storyXcharY";
    }

    /// <summary>
    /// Splits the extracted value on commas and drops empty segments. For example, "1,,2" gives
    /// ["1","2"]. The text is checked for null or empty only after extraction, and
    /// ExtractValueAfter already returns "" for such input.
    /// </summary>
    public static List<string> SplitList(string text, string key, char terminator,
        bool skipSpaces = true)
    {
        var value = ExtractValueAfter(text, key, terminator, skipSpaces);
        var items = new List<string>();
        if (text == null || (text != null && text.Length == 0))
        {
            return items;
        }

        sharedBuilder.Length = 0;
        for (var i = 0; i < value.Length; i++)
        {
            // With skipSpaces on, spaces inside an item are removed as well as around it, so "1 0"
            // becomes "10".
            if (value[i] != ',')
            {
                if (!skipSpaces || (skipSpaces && value[i] != ' '))
                {
                    sharedBuilder.Append(value[i]);
                }
            }
            else if (sharedBuilder.Length > 0)
            {
                items.Add(sharedBuilder.ToString());
                sharedBuilder.Length = 0;
            }
        }

        if (sharedBuilder.Length > 0)
        {
            items.Add(sharedBuilder.ToString());
            sharedBuilder.Length = 0;
        }

        return items;
    }

    /// <summary>
    /// Expects the layout: marker, key, marker, payload, marker. The key is looked up in the tables
    /// and the payload is decoded with GameUtils.DecodeXorBase64 using the value found. Text with
    /// fewer than three markers, or with an unknown key, is returned whole.
    /// </summary>
    public static string ExtractPilcrowPayload(string text)
    {
        if (text == null || text.Length == 0)
        {
            return text;
        }

        if (!text.Contains("¶"))
        {
            ParseStatus = 0;
            return text;
        }

        ParseStatus = 1;
        var key = "";
        // Starts at -1 so that the first marker makes it 0. Characters are gathered as the key
        // only while it is 0, and characters before the first marker are ignored.
        var markerCount = -1;
        var start = -1;
        var end = -1;
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] == 182)
            {
                markerCount++;
                if (markerCount == 1)
                {
                    start = i + 1;
                }

                // The payload runs from just after the second marker to just before the third. For
                // example, with markers at 0, 3 and 7, start is 4, end is 6 and the length is 3.
                if (markerCount == 2)
                {
                    end = i - 1;
                    var secret = FindLookupValue(key);
                    if (secret != null)
                    {
                        return GameUtils.DecodeXorBase64(text.Substring(start, end + 1 - start), secret);
                    }

                    return text;
                }
            }
            else if (markerCount == 0)
            {
                key += text[i].ToString();
            }
        }

        return text;
    }

    /// <summary>
    /// Needs "story", "item" and "img" all in one line. Returns "" rather than a placeholder when
    /// no line matches.
    /// </summary>
    public static string FindStoryItemImgLine(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("story") && lines[i].Contains("item") && lines[i].Contains("img"))
            {
                return lines[i];
            }
        }

        return "";
    }

    /// <summary>
    /// Lines containing "img" are excluded, so this finds the item line that is not the image line.
    /// The placeholder "storyXitemY" is returned otherwise.
    /// </summary>
    public static string FindStoryItemLine(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("story") && lines[i].Contains("item") && !lines[i].Contains("img"))
            {
                return lines[i];
            }
        }

        return "storyXitemY";
    }

    /// <summary>
    /// Returns the text after the first colon in element 0 and the text before it in element 1. For
    /// example, "Anna: Hello" gives {"Hello","Anna"}. Text without a colon, or ending in a colon,
    /// puts the head in element 0 and "" in element 1.
    /// </summary>
    public static string[] SplitColonPair(string text)
    {
        string[] parts = {"", ""};
        if (text == null || (text != null && text.Length == 0))
        {
            return parts;
        }

        var head = new StringBuilder();
        var index = 0;
        for (var f = 0; f < text.Length; f++)
        {
            if (!text[f].Equals(':'))
            {
                if (f == 0)
                {
                    if (text[f].Equals(' '))
                    {
                        continue;
                    }
                }

                var afterColon = false;
                // Searches back from the current character for any colon. The first character
                // found after a colon takes the whole rest of the string, including later colons,
                // and ends the scan.
                for (var k = f; k >= 0; k--)
                {
                    if (text[k].Equals(':'))
                    {
                        afterColon = true;
                        break;
                    }
                }

                if (afterColon)
                {
                    var rest = text.Substring(f);
                    if (rest.Length > 1)
                    {
                        if (rest[0].Equals(' '))
                        {
                            parts[index++] = rest.Substring(1);
                            break;
                        }
                    }

                    parts[index++] = rest;
                    break;
                }

                head.Append(text[f]);
            }
        }

        // Stores the head in whichever slot is still free. That is slot 1 after a tail was found
        // and slot 0 otherwise.
        parts[index++] = head.ToString();
        _ = parts.Length;

        return parts;
    }

    /// <summary>
    /// Returns eight offsets. Offset k has size (column + k) % (k + 2). Even k is negative when row
    /// and column share parity and positive otherwise, and odd k takes the opposite sign. For
    /// example, row 0, column 0 gives [0,1,-2,3,-4,5,-6,7], and row 1, column 0 gives
    /// [0,-1,2,-3,4,-5,6,-7]. In C#, % of a negative number is zero or negative, so a negative odd
    /// row or column never equals 1 here.
    /// </summary>
    public static int[] ComputeOffsetsC(int row, int column)
    {
        var offsets = new int[8];
        if ((column % 2 == 0 && row % 2 == 0) || (column % 2 == 1 && row % 2 == 1))
        {
            offsets[0] = -(column % 2);
            offsets[1] = (column + 1) % 3;
            offsets[2] = -((column + 2) % 4);
            offsets[3] = (column + 3) % 5;
            offsets[4] = -((column + 4) % 6);
            offsets[5] = (column + 5) % 7;
            offsets[6] = -((column + 6) % 8);
            offsets[7] = (column + 7) % 9;
        }
        else
        {
            offsets[0] = column % 2;
            offsets[1] = -((column + 1) % 3);
            offsets[2] = (column + 2) % 4;
            offsets[3] = -((column + 3) % 5);
            offsets[4] = (column + 4) % 6;
            offsets[5] = -((column + 5) % 7);
            offsets[6] = (column + 6) % 8;
            offsets[7] = -(column + 7) % 9;
        }

        return offsets;
    }

    /// <summary>
    /// Removes and returns the first line containing "sfx". Returns "" and leaves the list alone
    /// when there is none.
    /// </summary>
    public static string TakeSfxLine(List<string> lines)
    {
        for (var i = 0; i < lines.Count; i++)
        {
            if (lines[i].Contains("sfx"))
            {
                var line = lines[i];
                lines.RemoveAt(i);
                return line;
            }
        }

        return "";
    }

    public static List<float> ParseFloatListSimple(string text, string key, char terminator,
        bool skipSpaces = true)
    {
        var items = SplitList(text, key, terminator, skipSpaces);
        var values = new List<float>();
        for (var i = 0; i < items.Count; i++)
        {
            if (items[i].Length > 0)
            {
                try
                {
                    values.Add((float) System.Convert.ToDouble(items[i], System.Globalization.CultureInfo.InvariantCulture));
                }
                catch (System.Exception exception)
                {
                    values.Add(0f);
                    GameUtils.LogException3(exception);
                }
            }
            else
            {
                values.Add(0f);
            }
        }

        return values;
    }

    /// <summary>
    /// Unparseable items become 0 and are logged instead of being skipped. For example,
    /// "pos:3,x,5;" gives [3,0,5], and "1.5" also fails and gives 0.
    /// </summary>
    public static List<int> ParseIntListSafe(string text, string key, char terminator,
        bool skipSpaces = true)
    {
        var items = SplitList(text, key, terminator, skipSpaces);
        var values = new List<int>();
        for (var i = 0; i < items.Count; i++)
        {
            if (items[i].Length > 0)
            {
                try
                {
                    values.Add(System.Convert.ToInt32(items[i]));
                }
                catch (System.Exception exception)
                {
                    values.Add(0);
                    GameUtils.LogException3(exception);
                }
            }
            else
            {
                values.Add(0);
            }
        }

        return values;
    }

    /// <summary>
    /// Returns the second value, or 0 when fewer than two were parsed. For example, "pos:3,7;"
    /// gives 7.
    /// </summary>
    public static int ParseSecondInt(string text, string key, char terminator, bool skipSpaces = true)
    {
        var values = ParseIntListSafe(text, key, terminator, skipSpaces);
        if (values.Count > 1)
        {
            return values[1];
        }

        return 0;
    }

    /// <summary>
    /// Null and empty entries are skipped. The result can therefore be shorter than the input, and
    /// its indexes may not line up with it.
    /// </summary>
    public static List<string> DecodeList(List<string> values, string key)
    {
        var decoded = new List<string>();
        for (var i = 0; i < values.Count; i++)
        {
            if (values[i] != null && values[i].Length > 0)
            {
                decoded.Add(GameUtils.InsertBeforePlusOrMakeup(values[i], key));
            }
        }

        return decoded;
    }

    // The story scripts reach the three text stages under several names each: payload
    // extraction (ExtractPilcrowPayload), punctuation normalization (NormalizeFullWidthPunctuation)
    // and markup replacement (ReplaceMarkupTokens). The names below are those stages.
    public static string ExtractEmptyParents(string text) { return ExtractPilcrowPayload(text); }
    public static string ExtractAttemptPayload(string text) { return ExtractPilcrowPayload(text); }
    public static string ExtractErtPayload(string text) { return ExtractPilcrowPayload(text); }
    public static string ExtractProfilePayload(string text) { return ExtractPilcrowPayload(text); }
    public static string ExtractHardPopupPayload(string text) { return ExtractPilcrowPayload(text); }
    public static string ExtractBracketPayload(string text) { return ExtractPilcrowPayload(text); }
    public static string ReplaceLogTokens(string text) { return NormalizeFullWidthPunctuation(text); }
    public static string ReplaceProfileTokens(string text) { return NormalizeFullWidthPunctuation(text); }
    public static string ReplaceCleanupTokens(string text) { return ReplaceMarkupTokens(text); }
    public static string ReplaceKeyTokens(string text) { return ReplaceMarkupTokens(text); }
    public static string ReplaceTextTokens(string text) { return ReplaceMarkupTokens(text); }
    public static string ReplaceUiTokens(string text) { return ReplaceMarkupTokens(text); }
    public static string ReplaceHtmlTokens(string text) { return ReplaceMarkupTokens(text); }

    public static void SetLookupTablesAlt(List<string> keys, List<string> values) { SetLookupTables(keys, values); }
}
