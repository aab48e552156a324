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

	/// <summary>
	/// The title in the selected language; the asset name when the asset has no title text.
	/// </summary>
	public string GetTitle()
	{
		if (PrimaryEncodedTexts != null)
		{
			string title = PrimaryEncodedTexts[(int)LanguageManager.Instance.GetSelectedLanguage()];
			if (!string.IsNullOrEmpty(title))
			{
				return title;
			}
		}
		return DefaultText;
	}
}
