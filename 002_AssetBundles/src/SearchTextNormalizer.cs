/*
 * Turns raw search or catalogue text into comparable tokens and compares them with language-aware
 * heuristics. The string helpers each return the input instance when there is nothing to change.
 * SplitTokens turns symbols into spaces, removes abbreviation dots, then cuts the result into runs
 * of letters and runs of digits. Tokens can then be checked against per-language stopword arrays,
 * shortened by StemWord, RemoveSuffixes or StripTrailingVowels, and compared with
 * BoundedEditDistance, SameScript and IsSimilarPrefix. Every per-language table is indexed by the
 * index constants and must keep their order. The stopword arrays are static mutable state set
 * through SetStopwords, and several methods reuse static builders and row buffers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Search text preprocessing: lower-casing, accent transliteration, hyphen,
/// apostrophe and abbreviation-dot removal, tokenization, per-language
/// heuristic suffix stemming, stopword lookup and bounded edit distance.
///
/// Languages are addressed by a dense index:
///   en=0, ru=1, tr=2, es=3, pl=4, cz=5, ro=6, de=7, fr=8.
/// </summary>
public static class SearchTextNormalizer
{
    public const int LanguageCount = 9;
    public const int EnglishIndex = 0;
    public const int RussianIndex = 1;
    public const int TurkishIndex = 2;
    public const int SpanishIndex = 3;
    public const int PolishIndex = 4;
    public const int CzechIndex = 5;
    public const int RomanianIndex = 6;
    public const int GermanIndex = 7;
    public const int FrenchIndex = 8;
    /// <summary>
    /// Has the lowest nine bits set, one per language index, so it is the OR of GetLanguageFlag
    /// over all valid indices.
    /// </summary>
    public const int AllFlagsMask = 511;
    /// <summary>
    /// Used both as the upper-to-lower case distance (FoldCharToLower adds it) and as the length
    /// cap for tokens and edit-distance inputs.
    /// </summary>
    public const int CaseShiftOffset = 32;
    public const int LimitTwo = 2;
    public const int LimitFourA = 4;
    public const int LimitFiveA = 5;
    public const int LimitFiveB = 5;
    public const int IndexEight = 8;
    public const int LimitFourB = 4;
    public const int LimitFiveC = 5;
    public const int LimitFourC = 4;
    public const int LimitFiveD = 5;
    public const int LimitThree = 3;

    // Each entry: replacement=characters mapped to it.
    private const string TransliterationTable = "a=ÀÁÂÃÄÅĀĂĄàáâãäåāăą;c=ÇĆĈĊČçćĉċč;d=ĎĐďđ;e=ÈÉÊËĒĔĖĘĚèéêëēĕėęě;g=ĜĞĠĢĝğġģ;h=ĤĦĥħ;i=ÌÍÎÏĨĪĬĮİìíîïĩīĭįı;j=Ĵĵ;k=Ķķ;l=ĹĻĽĿŁĺļľŀł;n=ÑŃŅŇñńņň;o=ÒÓÔÕÖØŌŎŐòóôõöøōŏő;r=ŔŖŘŕŗř;s=ŚŜŞŠȘśŝşšș;t=ŢŤŦȚţťŧț;u=ÙÚÛÜŨŪŬŮŰŲùúûüũūŭůűų;w=Ŵŵ;y=ÝŶŸýÿŷ;z=ŹŻŽźżž;ss=ß;ae=ÆæǢǣ;oe=Œœ;th=Þþ;ij=Ĳĳ;е=Ёё;и=ІіЇї;е=Єє;г=Ґґ;psi=Ψψ";
    /// <summary>
    /// Includes the soft and hard signs, so StripTrailingVowels also strips those from Russian
    /// words.
    /// </summary>
    private const string RussianVowels = "аеиоуыэюяьъ";
    private const string LatinVowelsWithY = "aeiouy";
    /// <summary>
    /// Used for Turkish only; other Latin-script languages also count 'y' as a vowel.
    /// </summary>
    private const string LatinVowels = "aeiou";

    // Damerau-Levenshtein (restricted) with an early exit once the distance exceeds maxDist.
    public static int BoundedEditDistance(string a, string b, int maxDist)
    {
        // A negative bound is clamped, so the method then returns 0 for equal strings and 1 for
        // anything else.
        if (maxDist < 0)
        {
            maxDist = 0;
        }
        if (a == null || b == null)
        {
            // maxDist + 1 is the single "too far" result for every early exit, so callers only
            // need to test result > maxDist.
            return maxDist + 1;
        }
        int la = a.Length;
        int lb = b.Length;
        // Longer inputs are reported as too far because the shared row buffers hold only 34 cells.
        if (la > CaseShiftOffset || lb > CaseShiftOffset)
        {
            return maxDist + 1;
        }
        int diff = la - lb;
        // The length gap is a lower bound on the distance: "abc" vs "abcdef" with maxDist 2
        // returns 3 without building any rows.
        if (diff > maxDist || diff < -maxDist)
        {
            return maxDist + 1;
        }
        // The three shared arrays hold rows i-2, i-1 and i and are rotated by reference after each
        // row, so no row is copied.
        int[] pp2 = TwoRowsBack;
        int[] prev = PreviousRow;
        int[] cur = CurrentRow;
        for (int j = 0; j <= lb; j++)
        {
            prev[j] = j;
        }
        for (int i = 1; i <= la; i++)
        {
            cur[0] = i;
            int rowMin = i;
            // Only columns within maxDist of the diagonal are filled: for i = 5, maxDist = 1, lb =
            // 8, only j = 4..6.
            int lo = i - maxDist < 1 ? 1 : i - maxDist;
            int hi = i + maxDist > lb ? lb : i + maxDist;
            if (lo > 1)
            {
                // The cell left of the band gets the sentinel, so cur[j-1] at j = lo never reads a
                // smaller value left over from an earlier row.
                cur[lo - 1] = maxDist + 1;
            }
            for (int j = lo; j <= hi; j++)
            {
                int cost = (a[i - 1] == b[j - 1]) ? 0 : 1;
                int dv = prev[j] + 1;
                if (cur[j - 1] + 1 < dv)
                {
                    dv = cur[j - 1] + 1;
                }
                if (prev[j - 1] + cost < dv)
                {
                    dv = prev[j - 1] + cost;
                }
                // An adjacent swap costs 1: for "ab" vs "ba" the other paths give 2 at cell (2,2),
                // but pp2[0] + 1 = 1 wins, so the result is 1.
                if (i > 1 && j > 1 && a[i - 1] == b[j - 2] && a[i - 2] == b[j - 1] && pp2[j - 2] + 1 < dv)
                {
                    dv = pp2[j - 2] + 1;
                }
                cur[j] = dv;
                if (dv < rowMin)
                {
                    rowMin = dv;
                }
            }
            if (hi < lb)
            {
                // The cell right of the band gets the sentinel, because the next row reads prev[j]
                // one column further right.
                cur[hi + 1] = maxDist + 1;
            }
            // If every cell in this band exceeds maxDist, no later row can drop below it, so the
            // scan stops.
            if (rowMin > maxDist)
            {
                return maxDist + 1;
            }
            // After the rotation prev holds the row just finished, so after the last row prev[lb]
            // is the distance.
            int[] tmp = pp2;
            pp2 = prev;
            prev = cur;
            cur = tmp;
        }
        if (prev[lb] > maxDist)
        {
            return maxDist + 1;
        }
        return prev[lb];
    }

    public static string RemoveHyphens(string value)
    {
        // The input is returned as is when it has no hyphen, which includes null; otherwise
        // "e-mail" becomes "email".
        if (!ContainsHyphen(value)) return value;
        StringBuilder sb = new StringBuilder(value.Length);
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (IsHyphen(c)) continue;
            sb.Append(c);
        }
        return sb.ToString();
    }

    public static void ClearStopwords()
    {
        // A null slot makes HasStopwords false and IsStopword return false for that language.
        for (int i = 0; i < LanguageCount; i++) Stopwords[i] = null;
    }

    public static int GetStopwordCount(int languageIndex)
    {
        if (!HasStopwords(languageIndex)) return 0;
        return Stopwords[languageIndex].Length;
    }

    // Lower-cases, transliterates accented letters and drops combining marks.
    public static string FoldToLowerAndStrip(string value)
    {
        if (value == null) return "";
        // The pre-scan decides whether any work is needed. ASCII chars matter only if upper-case;
        // other chars matter if they fold, appear in the table or are combining marks. Otherwise
        // the same instance is returned and SharedBuilder is left untouched.
        bool needsWork = false;
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (c < 128)
            {
                if (c >= 'A' && c <= 'Z') { needsWork = true; break; }
                continue;
            }
            char folded = FoldCharToLower(c);
            if (folded != c || TransliterationMap.ContainsKey(folded) || IsCombiningMark(folded))
            {
                needsWork = true;
                break;
            }
        }
        if (!needsWork) return value;
        SharedBuilder.Length = 0;
        for (int i = 0; i < value.Length; i++)
        {
            // Folding happens before the table lookup, so 'É' becomes 'é' and then "e". 'ß'
            // becomes "ss", so the result can be longer than the input.
            char c = FoldCharToLower(value[i]);
            if (TransliterationMap.TryGetValue(c, out string expanded))
            {
                SharedBuilder.Append(expanded);
                continue;
            }
            // A separate combining accent is dropped and only its base letter is kept.
            if (IsCombiningMark(c)) continue;
            SharedBuilder.Append(c);
        }
        return SharedBuilder.ToString();
    }

    public static int GetLanguageFlag(int languageIndex)
    {
        if (!IsValidLanguageIndex(languageIndex)) return 0;
        // One bit per language, so index 3 gives 8. An invalid index gives 0, which adds nothing
        // to a mask.
        return 1 << languageIndex;
    }

    public static bool IsValidLanguageIndex(int languageIndex)
    {
        return 0 <= languageIndex && languageIndex < LanguageCount;
    }

    public static string ToLowerCase(string value)
    {
        if (value == null) return "";
        // This only folds case: accents and combining marks are kept, so 'É' becomes 'é', not "e".
        bool changed = false;
        for (int i = 0; i < value.Length; i++)
        {
            if (FoldCharToLower(value[i]) != value[i]) { changed = true; break; }
        }
        if (!changed) return value;
        SharedBuilder.Length = 0;
        for (int i = 0; i < value.Length; i++)
        {
            SharedBuilder.Append(FoldCharToLower(value[i]));
        }
        return SharedBuilder.ToString();
    }

    public static bool ContainsHyphen(string value)
    {
        if (value == null) return false;
        for (int i = 0; i < value.Length; i++)
        {
            if (IsHyphen(value[i])) return true;
        }
        return false;
    }

    public static bool IsHyphen(char c)
    {
        // Accepts the ASCII hyphen-minus and the contiguous code points 8208 to 8212.
        // RemoveHyphens deletes all of them, and SplitTokens treats them as boundaries.
        return '-' == c
            || 8208 == c
            || 8209 == c
            || 8210 == c
            || 8211 == c
            || 8212 == c;
    }

    // English plural guard: "es" only after x/z/o/ch/sh, and "s" not after another "s".
    private static bool IsEnglishSuffixAllowed(string stem, string suffix)
    {
        // p is where the suffix starts. RemoveSuffixes calls this only after a match that leaves
        // at least 4 chars, so stem[p-1] exists.
        int p = stem.Length - suffix.Length;
        if (2 == suffix.Length && 'e' == suffix[0] && 's' == suffix[1])
        {
            char bef = stem[p - 1];
            // "churches" keeps its "es" match because it is preceded by "ch", giving "church".
            // "houses" is rejected here, and the later "s" entry gives "house".
            if ('x' == bef || 'z' == bef || 'o' == bef) return true;
            if ('h' == bef && p >= 2)
            {
                char bef2 = stem[p - 2];
                return 'c' == bef2 || 's' == bef2;
            }
            return false;
        }
        if (1 == suffix.Length && 's' == suffix[0])
        {
            // A double "s" blocks the match, so "glass" stays as it is.
            if (p >= 1 && 's' == stem[p - 1]) return false;
            return true;
        }
        return true;
    }

    // Removes each apostrophe together with the letters that directly follow it.
    public static string StripApostrophes(string value)
    {
        if (value == null) return "";
        bool hasAny = false;
        for (int i = 0; i < value.Length; i++) { if (IsApostrophe(value[i])) { hasAny = true; break; } }
        if (!hasAny) return value;
        StringBuilder sb = new StringBuilder(value.Length);
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (IsApostrophe(c))
            {
                // Steps past the apostrophe and the letters or marks after it, then steps back one
                // so the loop increment lands on the next char. "don't" gives "don", and "rock'n
                // roll" gives "rock roll".
                i++;
                while (i < value.Length && (char.IsLetter(value[i]) || IsCombiningMark(value[i]))) i++;
                i--;
                continue;
            }
            sb.Append(c);
        }
        return sb.ToString();
    }

    public static string ReplaceSymbolsWithWords(string value)
    {
        if (value == null) return "";
        bool hasSymbol = false;
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            // '&' and '+' become spaces so they split tokens. Code points 936 and 968 become " psi
            // ", which forms a token of its own.
            if (936 == c || 968 == c || '&' == c || '+' == c)
            {
                hasSymbol = true;
                break;
            }
        }
        if (!hasSymbol) return value;
        SharedBuilder.Length = 0;
        for (int i = 0; i < value.Length; i++)
        {
            char c = value[i];
            if (936 == c || 968 == c)
            {
                SharedBuilder.Append(" psi ");
            }
            else if ('&' == c || '+' == c)
            {
                SharedBuilder.Append(' ');
            }
            else
            {
                SharedBuilder.Append(c);
            }
        }
        return SharedBuilder.ToString();
    }

    public static bool IsAllDigits(string value)
    {
        // An empty string is not all digits.
        if (value == null || value.Length == 0) return false;
        for (int i = 0; i < value.Length; i++)
        {
            if (!IsAsciiDigit(value[i])) return false;
        }
        return true;
    }

    // Returns the end index of a dotted abbreviation ("u.s.a.") starting at the given position, or -1.
    private static int FindAbbreviationEnd(string value, int at)
    {
        // An abbreviation may only start at the start of a token, so mid-word positions fail at
        // once.
        if (0 < at && !IsTokenBoundary(value[at - 1])) return -1;
        int letterCount = 0;
        int q = at;
        // Each letter must be followed by a dot, or end the abbreviation by being followed by a
        // boundary or the end of the text. Any other next char rejects the match, so "dr." is not
        // an abbreviation.
        while (q < value.Length && char.IsLetter(value[q]))
        {
            int next = q + 1;
            if (next < value.Length && '.' == value[next])
            {
                letterCount++;
                q = next + 1;
                continue;
            }
            if (next >= value.Length || IsTokenBoundary(value[next]))
            {
                letterCount++;
                q = next;
                break;
            }
            return -1;
        }
        // At least two letters are needed: "a." is left alone, while "u.s" returns 3.
        if (letterCount < 2) return -1;
        return q;
    }

    public static string RemoveAbbreviationDots(string value)
    {
        if (value == null) return "";
        // Text without a dot is returned as the same instance.
        if (value.IndexOf('.') < 0) return value;
        AbbreviationBuilder.Length = 0;
        int i = 0;
        while (i < value.Length)
        {
            int end = FindAbbreviationEnd(value, i);
            if (end < 0)
            {
                AbbreviationBuilder.Append(value[i]);
                i++;
                continue;
            }
            // Copies the abbreviation without its dots. "u.s.a. army" matches 0..6, so it becomes
            // "usa army".
            for (int j = i; j < end; j++)
            {
                if ('.' != value[j]) AbbreviationBuilder.Append(value[j]);
            }
            i = end;
        }
        return AbbreviationBuilder.ToString();
    }

    public static bool IsApostrophe(char c)
    {
        return '\'' == c
            || 8217 == c
            || 8216 == c
            || 700 == c
            || '`' == c
            || 180 == c;
    }

    public static string GetLanguageCode(int languageIndex)
    {
        if (!IsValidLanguageIndex(languageIndex)) return null;
        // An invalid index gives null here, unlike GetLanguage, which falls back to English.
        return LanguageCodes[languageIndex];
    }

    public static int FindLanguageIndex(string code)
    {
        if (code == null) return -1;
        for (int i = 0; i < LanguageCount; i++)
        {
            // The match is exact and case-sensitive, so "EN" gives -1.
            if (string.CompareOrdinal(LanguageCodes[i], code) == 0) return i;
        }
        return -1;
    }

    public static string StemWord(int languageIndex, string word)
    {
        if (word == null) return "";
        // RemoveSuffixes already needs 4 chars to remain after a suffix, so only words of 5 or
        // more chars can change. This check just skips the call for shorter ones.
        if (word.Length >= 4) return RemoveSuffixes(languageIndex, word);
        return word;
    }

    // Strips known inflection suffixes, longest-first, for a per-language number of passes.
    public static string RemoveSuffixes(int languageIndex, string word)
    {
        // An invalid language index returns the word unchanged.
        if (word == null || !IsValidLanguageIndex(languageIndex)) return word;
        string result = word;
        string[] suffixes = SuffixLists[languageIndex];
        int passes = SuffixPassCounts[languageIndex];
        bool longStemForSingleChar = SpanishIndex == languageIndex || FrenchIndex == languageIndex;
        for (int pass = 0; pass < passes; pass++)
        {
            bool stripped = false;
            // The first suffix in list order that fits wins, not the longest, so list order
            // decides the result.
            for (int k = 0; k < suffixes.Length; k++)
            {
                string suffix = suffixes[k];
                // In Spanish and French a one-char suffix needs 5 chars left. "libros" loses "s"
                // on the first pass; "o" would then leave 4, so the second pass strips nothing and
                // the loop ends.
                int minStem = longStemForSingleChar && 1 == suffix.Length ? 5 : 4;
                if (result.Length - suffix.Length >= minStem && EndsWithOrdinal(result, suffix))
                {
                    if (EnglishIndex == languageIndex)
                    {
                        // A rejected plural does not end the pass; the scan moves on to later,
                        // shorter suffixes.
                        if (!IsEnglishSuffixAllowed(result, suffix)) continue;
                        if (string.CompareOrdinal(suffix, "ies") == 0)
                        {
                            // "berries" becomes "berry".
                            result = result.Substring(0, result.Length - 3) + "y";
                        }
                        else if (string.CompareOrdinal(suffix, "sses") == 0)
                        {
                            // Only the final "es" is removed, so "mattresses" becomes "mattress".
                            result = result.Substring(0, result.Length - 2);
                        }
                        else
                        {
                            result = result.Substring(0, result.Length - suffix.Length);
                        }
                    }
                    else
                    {
                        result = result.Substring(0, result.Length - suffix.Length);
                    }
                    stripped = true;
                    break;
                }
            }
            // A pass that strips nothing ends stemming early, because later passes would see the
            // same word.
            if (!stripped) break;
        }
        return result;
    }

    // For short (4-5 char) words in some languages: drops trailing vowels down to 3 chars.
    // Returns null when nothing changes or the language is not covered.
    public static string StripTrailingVowels(int languageIndex, string word)
    {
        if (word == null) return null;
        if (RussianIndex != languageIndex && PolishIndex != languageIndex && CzechIndex != languageIndex
            && TurkishIndex != languageIndex && FrenchIndex != languageIndex && SpanishIndex != languageIndex)
        {
            return null;
        }
        // Only 4- or 5-char words are considered. Longer words are left to RemoveSuffixes.
        if (word.Length < 4 || word.Length > 5) return null;
        int end = word.Length;
        while (end > 3 && IsVowel(languageIndex, word[end - 1])) end--;
        if (TurkishIndex == languageIndex && end > 3 && word[end - 1] == word[end - 2] && !IsVowel(languageIndex, word[end - 1]))
        {
            end--;
        }
        // Null, not the input, signals "no change", so callers can tell whether a variant exists.
        if (end == word.Length) return null;
        return word.Substring(0, end);
    }

    private static bool IsVowel(int languageIndex, char c)
    {
        string vowels;
        if (RussianIndex == languageIndex)
        {
            vowels = RussianVowels;
        }
        else if (TurkishIndex == languageIndex)
        {
            vowels = LatinVowels;
        }
        else
        {
            vowels = LatinVowelsWithY;
        }
        // Exact char comparison, so an accented vowel only counts after it has been
        // transliterated.
        for (int i = 0; i < vowels.Length; i++)
        {
            if (vowels[i] == c) return true;
        }
        return false;
    }

    private static bool EndsWithOrdinal(string value, string suffix)
    {
        int offset = value.Length - suffix.Length;
        if (offset < 0) return false;
        for (int i = 0; i < suffix.Length; i++)
        {
            if (value[offset + i] != suffix[i]) return false;
        }
        return true;
    }

    public static void SetStopwords(int languageIndex, string[] stopwords)
    {
        if (!IsValidLanguageIndex(languageIndex))
        {
            GameUtils.LogDebugIfEnabled("StoriesSearchNormalizer.SetStopwords() - invalid lobby language index " + languageIndex);
            return;
        }
        if (stopwords == null)
        {
            Stopwords[languageIndex] = null;
            return;
        }
        // The copy is sorted by ordinal order, as IsStopword's binary search needs, and later
        // changes to the caller's array do not affect it.
        string[] copy = new string[stopwords.Length];
        System.Array.Copy(stopwords, copy, stopwords.Length);
        System.Array.Sort(copy, System.StringComparer.Ordinal);
        Stopwords[languageIndex] = copy;
    }

    public static bool HasStopwords(int languageIndex)
    {
        // An empty array counts as having no stopwords.
        return IsValidLanguageIndex(languageIndex) && Stopwords[languageIndex] != null && Stopwords[languageIndex].Length != 0;
    }

    public static LanguageCode GetLanguage(int languageIndex)
    {
        // An invalid index falls back to English.
        if (!IsValidLanguageIndex(languageIndex)) return LanguageCode.en;
        return Languages[languageIndex];
    }

    public static bool IsStopword(int languageIndex, string token)
    {
        if (token == null || !HasStopwords(languageIndex)) return false;
        // The ordinal, case-sensitive search means tokens must be normalized the same way as the
        // stopword list to match.
        return 0 <= System.Array.BinarySearch(Stopwords[languageIndex], token, System.StringComparer.Ordinal);
    }

    public static bool IsTokenBoundary(char c)
    {
        // Digits, letters and combining marks continue a token; everything else, including
        // apostrophes and hyphens, separates tokens.
        if (IsAsciiDigit(c)) return false;
        if (char.IsLetter(c)) return false;
        if (IsCombiningMark(c)) return false;
        return true;
    }

    public static char FoldCharToLower(char c)
    {
        if (c < 128)
        {
            if (c >= 'A' && c <= 'Z') return (char)(c + CaseShiftOffset);
            return c;
        }
        // From 192 to 222, except 215, upper and lower case are 32 apart.
        if (c >= 192 && c <= 222 && 215 != c) return (char)(c + CaseShiftOffset);
        if (c >= 256 && c <= 303)
        {
            // In these ranges the even code is upper case and the next odd one lower case: 256
            // gives 257, and 257 is returned as is.
            if (0 != (c & 1)) return (char)c;
            return (char)(c + 1);
        }
        if (304 == c) return 'i';
        if (c >= 306 && c <= 311)
        {
            if (0 != (c & 1)) return (char)c;
            return (char)(c + 1);
        }
        if (c >= 313 && c <= 328)
        {
            // Here the parity is reversed: an odd code is upper case and maps to the next even
            // one.
            if (1 != (c & 1)) return (char)c;
            return (char)(c + 1);
        }
        if (c >= 330 && c <= 375)
        {
            if (0 != (c & 1)) return (char)c;
            return (char)(c + 1);
        }
        if (376 == c) return 'ÿ';
        if (c >= 377 && c <= 382)
        {
            if (1 != (c & 1)) return (char)c;
            return (char)(c + 1);
        }
        if (482 == c) return 'ǣ';
        if (536 == c || 538 == c) return (char)(c + 1);
        if (936 == c) return 'ψ';
        // 1040 to 1071 shift by 32, so 1040 gives 1072; 1024 to 1039 shift by 80.
        if (c >= 1040 && c <= 1071) return (char)(c + CaseShiftOffset);
        if (c >= 1024 && c <= 1039) return (char)(c + 80);
        if (1168 == c) return 'ґ';
        // Any char not listed above is returned unchanged, including upper-case letters outside
        // these ranges.
        return c;
    }

    private static bool IsCombiningMark(char c)
    {
        // Code points below 768 are never treated as combining, which avoids a category lookup for
        // common text.
        if (c < 768) return false;
        return UnicodeCategory.NonSpacingMark == CharUnicodeInfo.GetUnicodeCategory(c);
    }

    // 4 = digit, 2 = Cyrillic, 3 = Greek, 1 = Latin letter, 0 = other.
    public static int GetScriptKind(char c)
    {
        // Digits are tested first, so an ASCII digit is kind 4 and never a letter kind.
        if (IsAsciiDigit(c)) return 4;
        if (c >= 1024 && c <= 1279) return 2;
        if (c >= 880 && c <= 1023) return 3;
        // Only letters below 592 count as Latin; letters elsewhere outside the Cyrillic and Greek
        // ranges are kind 0, as is 'ß'-free punctuation and symbols.
        if (c < 592 && char.IsLetter(c)) return 1;
        return 0;
    }

    public static bool SameScript(string a, string b)
    {
        if (a == null || b == null || a.Length == 0 || b.Length == 0) return false;
        // Only the first chars are compared, so "abc" vs "1bc" is false (1 vs 4).
        return GetScriptKind(a[0]) == GetScriptKind(b[0]);
    }

    public static bool IsSimilarPrefix(string a, string b)
    {
        if (a == null || b == null || a.Length < 2 || b.Length < 2) return false;
        int diff = a.Length - b.Length;
        if (diff > 2 || diff < -2) return false;
        // Any match among the first two chars, including crossed ones, is enough: "hello" vs
        // "ehllo" is true because a[0] == b[1].
        return a[0] == b[0] || a[1] == b[1] || a[0] == b[1] || a[1] == b[0];
    }

    public static System.Collections.Generic.List<string> SplitTokens(string value)
    {
        // A new list with room for 8 tokens is made for each call.
        System.Collections.Generic.List<string> into = new System.Collections.Generic.List<string>(8);
        SplitTokens(value, into);
        return into;
    }

    // Splits into runs of letters and runs of digits; runs longer than CaseShiftOffset are dropped.
    public static void SplitTokens(string value, System.Collections.Generic.List<string> into)
    {
        // The list is cleared first, so it must not be null and any earlier contents are lost.
        into.Clear();
        string m = ReplaceSymbolsWithWords(value);
        m = RemoveAbbreviationDots(m);
        int start = -1;
        int currentKind = 0;
        // The loop runs one step past the end with kind 0, so the last run is added without
        // separate code.
        for (int i = 0; i <= m.Length; i++)
        {
            int kind = 0;
            if (i < m.Length)
            {
                char c = m[i];
                // Letters and digits are different kinds, so "mp3" gives "mp" and "3".
                // Punctuation, hyphens and apostrophes are kind 0 and split tokens.
                if (IsAsciiDigit(c)) kind = 2;
                else if (char.IsLetter(c)) kind = 1;
                else if (1 == currentKind && IsCombiningMark(c)) kind = 1;
            }
            if (kind != currentKind)
            {
                // start is read only while currentKind is not 0, and by then it has been set at a
                // kind change, so its initial -1 is never used.
                if (currentKind != 0 && i - start <= CaseShiftOffset) into.Add(m.Substring(start, i - start));
                start = i;
                currentKind = kind;
            }
        }
    }

    private static bool IsAsciiDigit(char c)
    {
        return c >= '0' && c <= '9';
    }

    public static int GetLanguageIndex(LanguageCode language)
    {
        switch (language)
        {
            case LanguageCode.en:
                return 0;
            case LanguageCode.ru:
                return 1;
            case LanguageCode.tr:
                return 2;
            case LanguageCode.es:
                return 3;
            case LanguageCode.pl:
                return 4;
            case LanguageCode.cz:
                return 5;
            case LanguageCode.ro:
                return 6;
            case LanguageCode.de:
                return 7;
            case LanguageCode.fr:
                return 8;
        }
        // Any other enum value gives -1, the same not-found value as FindLanguageIndex.
        return -1;
    }

    private static System.Collections.Generic.Dictionary<char, string> BuildTransliterationMap()
    {
        System.Collections.Generic.Dictionary<char, string> m = new System.Collections.Generic.Dictionary<char, string>(200);
        try
        {
            string[] items = TransliterationTable.Split(';');
            for (int i = 0; i < items.Length; i++)
            {
                int eq = items[i].IndexOf('=');
                // Items with no '=' or an empty replacement are skipped.
                if (eq <= 0) continue;
                string repl = items[i].Substring(0, eq);
                string chars = items[i].Substring(eq + 1);
                // A char listed again later overwrites its earlier replacement.
                for (int j = 0; j < chars.Length; j++) m[chars[j]] = repl;
            }
        }
        catch (System.Exception ex)
        {
            // On failure the exception is logged and the map built so far is returned, so
            // transliteration is partial rather than missing.
            GameUtils.LogException3(ex);
        }
        return m;
    }

    /// <summary>
    /// Order must match the index constants; GetLanguageIndex is the reverse mapping.
    /// </summary>
    private static readonly LanguageCode[] Languages = new LanguageCode[]
    {
        LanguageCode.en,
        LanguageCode.ru,
        LanguageCode.tr,
        LanguageCode.es,
        LanguageCode.pl,
        LanguageCode.cz,
        LanguageCode.ro,
        LanguageCode.de,
        LanguageCode.fr,
    };

    /// <summary>
    /// Same order as the index constants, so FindLanguageIndex and GetLanguageCode agree.
    /// </summary>
    private static readonly string[] LanguageCodes = new string[]
    {
        "en", "ru", "tr", "es", "pl", "cz", "ro", "de", "fr",
    };

    // Shared builders; not thread-safe.
    private static readonly System.Text.StringBuilder SharedBuilder = new System.Text.StringBuilder(64);
    /// <summary>
    /// RemoveAbbreviationDots has its own builder and does not touch SharedBuilder.
    /// </summary>
    private static readonly System.Text.StringBuilder AbbreviationBuilder = new System.Text.StringBuilder(64);

    /// <summary>
    /// Built once, when the class is first used.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<char, string> TransliterationMap = BuildTransliterationMap();

    /// <summary>
    /// One slot per language index. Null or empty means no stopwords, and arrays stored here are
    /// always sorted copies made by SetStopwords.
    /// </summary>
    private static string[][] Stopwords = new string[LanguageCount][];

    // Suffix lists, longest-match first.
    private static readonly string[] EnglishSuffixes = new string[] { "ies", "sses", "ing", "ed", "es", "s" };

    /// <summary>
    /// Russian gets a single pass, so one ending at most is removed.
    /// </summary>
    private static readonly string[] RussianSuffixes = new string[]
    {
        "иями", "ями",
        "ами", "ого", "его", "ому", "ему",
        "ыми", "ими", "ах", "ях", "ам", "ям", "ов", "ев", "ей", "ой", "ый", "ий",
        "ая", "яя", "ое", "ее", "ые", "ие", "ых", "их", "ым", "им", "ом", "ем",
        "а", "я", "ы", "и", "у", "ю", "е", "о", "ь", "й",
    };

    /// <summary>
    /// Turkish allows three passes, so stacked endings can come off one per pass; "kitaplardan"
    /// loses "lardan" and becomes "kitap".
    /// </summary>
    private static readonly string[] TurkishSuffixes = new string[]
    {
        "lerinden", "larindan",
        "lerinin", "larinin", "lerine", "larina", "lerini", "larini",
        "lerin", "larin", "leri", "lari",
        "lerde", "larda", "lerden", "lardan",
        "lere", "lara", "ler", "lar",
        "inden", "undan", "indan",
        "inin", "unun", "ini", "unu",
        "nin", "nun", "sin", "sun",
        "daki", "deki", "taki", "teki", "den", "dan", "ten", "tan",
        "yle", "yla",
        "lik", "luk",
        "de", "da", "te", "ta", "le", "la",
        "ye", "ya",
        "in", "un", "im", "um", "si", "su",
        "ki",
        "i", "u", "a", "e",
    };

    private static readonly string[] SpanishSuffixes = new string[] { "es", "s", "o", "a", "e" };

    private static readonly string[] FrenchSuffixes = new string[] { "es", "s", "x", "e" };

    /// <summary>
    /// German allows three passes, so endings such as "er" then "e" can be removed in turn.
    /// </summary>
    private static readonly string[] GermanSuffixes = new string[] { "innen", "ern", "en", "er", "es", "em", "in", "e", "s" };

    private static readonly string[] PolishSuffixes = new string[]
    {
        "ami", "ach", "owie", "owi", "ego", "emu", "ych", "ymi", "ich", "imi", "om", "ow", "em", "ie", "iu", "ej", "ym", "im",
        "a", "u", "y", "i", "e", "o"
    };

    private static readonly string[] CzechSuffixes = new string[]
    {
        "ove", "ovi", "ech", "ich", "ami", "emi", "ach", "eho", "emu", "ych", "ymi", "am", "um", "em", "mi", "ov", "ym",
        "u", "a", "y", "i", "e", "o"
    };

    private static readonly string[] RomanianSuffixes = new string[]
    {
        "urilor", "urile", "ilor", "elor", "ului", "uri", "ele", "ile", "lor", "lui", "ul", "ii", "le",
        "i", "e", "a",
    };

    // Indexed by language index.
    private static readonly string[][] SuffixLists = new string[][] {
        EnglishSuffixes,    // en
        RussianSuffixes,    // ru
        TurkishSuffixes,    // tr
        SpanishSuffixes,    // es
        PolishSuffixes,     // pl
        CzechSuffixes,      // cz
        RomanianSuffixes,   // ro
        GermanSuffixes,     // de
        FrenchSuffixes,     // fr
    };

    // Maximum number of suffix-stripping passes per language.
    private static readonly int[] SuffixPassCounts = new int[] { 1, 1, 3, 3, 1, 1, 2, 3, 2 };

    // Row buffers for BoundedEditDistance (strings up to CaseShiftOffset chars).
    private static readonly int[] TwoRowsBack = new int[34];
    /// <summary>
    /// BoundedEditDistance rotates these three arrays between row roles, so each one holds a
    /// different row at different steps.
    /// </summary>
    private static readonly int[] PreviousRow = new int[34];
    private static readonly int[] CurrentRow = new int[34];
}
