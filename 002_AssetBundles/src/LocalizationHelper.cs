/*
 * Builds localized title and subtitle text from a template key and a count. A plural suffix is
 * chosen by the selected language's rules. The suffixed key is tried first, then the base key.
 * Placeholders are replaced and the text is split once on the separator. A lookup that is missing,
 * empty or reports not-found counts as absent.
 */
using System;

/// <summary>
/// Локализованные строки с числительными. Ключи месяцев: month1…month12. Для формы по числу
/// к ключу добавляется окончание _1 или _2 (например key_1, key_2); если такого ключа нет,
/// используется ключ без окончания. В шаблоне подставляются {n}, {year}, {month} и {q}.
/// </summary>
public static class LocalizationHelper
{
    /// <summary>
    /// Only the first separator splits, so any later ones stay inside the subtitle.
    /// </summary>
    public const char SeparatorChar = '|';
    public const string NumberPlaceholder = "{n}";
    public const string MonthPlaceholder = "{month}";
    public const string YearPlaceholder = "{year}";
    public const string QuarterPlaceholder = "{q}";
    public const string OneSuffix = "_1";
    public const string FewSuffix = "_2";
    public const string MonthKeyPrefix = "month";

    /// <summary>
    /// Формирует заголовок и подзаголовок по шаблону: подставляет {n}, {year}, {month} и {q}, затем делит результат по символу '|'. Если ключа нет, возвращает false.
    /// </summary>
    public static bool TryFormatEntry(string FormatKey, int N, int Year, int Month, string QuarterName, out string Title, out string Deck)
    {
        // Both outputs are set before any early return, so every false result leaves them empty.
        Title = "";
        Deck = "";
        try
        {
            string template = Resolve(FormatKey, N);
            if (template == null) return false;

            string qName = QuarterName ?? "";
            template = template.Replace(NumberPlaceholder, N.ToString());
            template = template.Replace(YearPlaceholder, Year.ToString());
            template = template.Replace(MonthPlaceholder, GetMonthName(Month));
            template = template.Replace(QuarterPlaceholder, qName);

            // A limit of 2 turns "A|B|C" into Title "A" and Deck "B|C".
            string[] parts = template.Split(new char[] { SeparatorChar }, 2);
            Title = parts[0].Trim();
            if (parts.Length > 1)
            {
                Deck = parts[1].Trim();
            }
            // A template such as "|Sub" fills Deck but returns false because the title is empty.
            return Title.Length > 0;
        }
        catch (Exception ex)
        {
            // Any exception, including one from the language or localization lookups, is logged
            // and reported as false.
            GameUtils.LogException3(ex);
            return false;
        }
    }

    private static string Resolve(string FormatKey, int N)
    {
        string suffix = GetPluralSuffix(LanguageManager.Instance.GetSelectedLanguage(), N);
        // An empty suffix means the language has no separate form for this count, so only the base
        // key is tried.
        if (suffix.Length > 0)
        {
            string plural = LookupKey(FormatKey + suffix);
            if (plural != null) return plural;
        }
        return LookupKey(FormatKey);
    }

    /// <summary>Full resolved plural format for the given count (same Russian/Polish/CS/RO/FR rules).</summary>
    public static string GetLocalizedString(string FormatKey, int N) => Resolve(FormatKey, N);

    public static string GetMonthName(int Month)
    {
        // An out-of-range month yields empty text, so {month} is removed from the template.
        if (Month < 1 || Month > 12) return "";
        string result = LookupKey(MonthKeyPrefix + Month.ToString());
        return result != null ? result : "";
    }

    public static string GetPluralSuffix(LanguageCode Language, int N)
    {
        // Negative counts take the same form as their absolute value.
        int n = Math.Abs(N);
        int val10 = n % 10;
        int val100 = n % 100;

        switch (Language)
        {
            case LanguageCode.ru:
                // For 21, val10=1 and val100=21, which gives _1. For 11 the result is the base
                // key, for 22 it is _2, and for 12 or 5 it is the base key.
                if (val10 == 1 && val100 != 11) return OneSuffix;
                if (val10 >= 2 && val10 <= 4 && (val100 < 12 || val100 > 14)) return FewSuffix;
                return "";

            case LanguageCode.pl:
                // Unlike the Russian rule, only exactly 1 gets _1, so 21 uses the base key while
                // 22 gets _2.
                if (n == 1) return OneSuffix;
                if (val10 >= 2 && val10 <= 4 && (val100 < 12 || val100 > 14)) return FewSuffix;
                return "";

            // Czech: 1, 2-4, all other
            case LanguageCode.cz:
                if (n == 1) return OneSuffix;
                // This rule tests the whole number rather than its last digits, so 22 uses the
                // base key.
                if (n >= 2 && n <= 4) return FewSuffix;
                return "";

            // Romanian: 1, 0 and 2-19 (by last two digits), all other
            case LanguageCode.ro:
                if (n == 1) return OneSuffix;
                // Since 1 is already handled, 101 has val100=1 and gets _2, 119 gets _2, and 20
                // uses the base key.
                if (n == 0 || (val100 >= 1 && val100 <= 19)) return FewSuffix;
                return "";

            // French: 0 and 1 singular, all other plural
            case LanguageCode.fr:
                // After Math.Abs, n is never negative, so only 0 and 1 take _1.
                if (n <= 1) return OneSuffix;
                return "";

            case LanguageCode.tr:
                // Turkish always uses the base key.
                return "";

            default:
                // English "1 day" / other "2 days"
                if (n == 1) return OneSuffix;
                return "";
        }
    }

    private static string LookupKey(string Key)
    {
        // Returning null rather than throwing lets Resolve fall back to the base key.
        if (Key == null || Key.Length == 0 || LocalizationManager2.Instance == null) return null;
        string value = LocalizationManager2.Instance.GetLocalizedText(Key);
        if (value == null || value.Length == 0 || value.EndsWith("_not_found")) return null;
        return value;
    }
}
