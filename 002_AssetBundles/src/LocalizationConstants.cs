/*
 * Localization keys of popups whose key table is not in the project. Each key is named after its
 * constant; a key the loaded text tables don't hold reads back the way a missing key does.
 */
public static class LocalizationConstants
{
    public const string LOLLPFKKFLF = "LOLLPFKKFLF";
    public const string HPFOALONNJC = "HPFOALONNJC";
    public const string GGMNEFLDGNE = "GGMNEFLDGNE";
}
