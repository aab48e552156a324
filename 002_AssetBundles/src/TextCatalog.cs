/*
 * One asset offered by a choice: its asset name, the name shown when no title is given, and the
 * title and description split into one text per language (indexed by LanguageCode).
 */
public class TextCatalog
{
	public string Label = "";
	public string DefaultText = "";
	public string[] PrimaryEncodedTexts;
	public string[] SecondaryEncodedTexts;
}
