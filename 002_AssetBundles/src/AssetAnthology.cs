/*
 * Editor-created asset holding a content item's language and variant settings; it decides language
 * support by letting the first confirmed country override win before falling back to the global
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu (fileName = "assetAnthologyX", menuName = "ROMANCE/Create assetAnthologyX", order = 1)]
public class AssetAnthology : ScriptableObject
{
	public string supportedLanguages = "";

	public string unsupportedLanguagesCensored = "";

	public List<SupportedLanguageGeoOverride> supportedLanguagesGeoOverride = new List<SupportedLanguageGeoOverride>();

	public AssetAnthologyHeader header;

	public bool lowEndVersionAvailable;

	public bool miniVersionAvailable;

	public bool mini2VersionAvailable;

	public bool splashLowEndVersionAvailable;

	public int minRevision;

	public bool IsLanguageSupported(string language)
	{
		// Overrides apply only with the environment flag at 1; a matched entry with no languages
		// rejects every language.
		if (AppManager.Instance.environmentSettings.enableLanguagesSupportGeoOverride == 1 && supportedLanguagesGeoOverride != null && supportedLanguagesGeoOverride.Count > 0)
		{
			for (int num = 0; num < supportedLanguagesGeoOverride.Count; num++)
			{
				if (GeoLocationManager.ConfirmGeo(supportedLanguagesGeoOverride[num].countryCode))
				{
					if (supportedLanguagesGeoOverride[num].supportedLanguages == null || supportedLanguagesGeoOverride[num].supportedLanguages.Length == 0)
					{
						return false;
					}
					return supportedLanguagesGeoOverride[num].supportedLanguages.Contains(language);
				}
			}
		}
		// An empty global string allows all languages; otherwise this is a substring test, so "en"
		// passes against "en,fr".
		if (supportedLanguages == null || supportedLanguages.Length == 0)
		{
			return true;
		}
		return supportedLanguages.Contains(language);
	}
}
