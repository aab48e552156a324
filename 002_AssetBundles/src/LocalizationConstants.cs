/*
 * Localization keys of popups whose key table is not in the project. Each key is a placeholder
 * word, kept as written; a key the loaded text tables don't hold reads back the way a missing key
 * does.
 */
public static class LocalizationConstants
{
    public const string StoryKeyMissingText = "LOLLPFKKFLF";
    public const string StoryLoadErrorButtonText = "HPFOALONNJC";
    public const string StoryParseFailedText = "GGMNEFLDGNE";
}
