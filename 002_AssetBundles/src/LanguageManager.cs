/*
 * Keeps one persistent reader language for the game. The Instance accessor finds the scene's
 * LanguageManager on first use and loads the saved choice from PlayerPrefs; if none is saved, it
 * maps the device language and saves that. ChangeLanguage is the one path that stores a choice: it
 * falls back to English for codes not in environmentSettings.supportedLanguages, writes
 * PlayerPrefs and dispatches onLanguageChange. The two Next methods step through LanguageCode
 * values below 32 and wrap around. The chapter variant also skips codes held in a list that
 * RegisterCurrenChapterMissingLanguages fills and ClearCurrentChapterMissingLanguages empties. The
 * file name helpers look for a "code_" prefix and compare or swap it against the selected
 * language.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script will do the language switching.
/// </summary>
public class LanguageManager : MonoBehaviour
{
	/// <summary>
	/// Subscribers should register for this event, it will be fired by LanguageManager when selected language changes.
	/// </summary>
	public const string onLanguageChange = "OnLanguageChange";
	/// <summary>
	/// Must be assigned before any language is checked, because IsLanguageSupported reads its
	/// supportedLanguages list, and the Next loops end only when that list holds a code below 32.
	/// </summary>
	public EnvironmentSettings environmentSettings;
	private static LanguageManager INSTANCE;
	/// <summary>
	/// Duplicates may be added; only whether a code is present matters.
	/// </summary>
	private List<LanguageCode> currentChapterMissingLanguages = new List<LanguageCode>();

	private LanguageCode selectedLanguage;

	/// <summary>
	/// Device languages not listed here make LoadSelectedLanguage fall back to en.
	/// </summary>
	private static readonly Dictionary<SystemLanguage, LanguageCode> systemLanguages = new Dictionary<SystemLanguage, LanguageCode>
	{
		{ SystemLanguage.English, LanguageCode.en },
		{ SystemLanguage.Russian, LanguageCode.ru },
		{ SystemLanguage.French, LanguageCode.fr },
		{ SystemLanguage.Spanish, LanguageCode.es },
		{ SystemLanguage.Portuguese, LanguageCode.pt },
		{ SystemLanguage.German, LanguageCode.de },
		{ SystemLanguage.Italian, LanguageCode.it },
		{ SystemLanguage.Polish, LanguageCode.pl },
		{ SystemLanguage.Turkish, LanguageCode.tr },
		{ SystemLanguage.Japanese, LanguageCode.jp },
		{ SystemLanguage.Indonesian, LanguageCode.io },
		{ SystemLanguage.Dutch, LanguageCode.nl },
		{ SystemLanguage.Romanian, LanguageCode.ro },
		{ SystemLanguage.Czech, LanguageCode.cz },
		{ SystemLanguage.ChineseSimplified, LanguageCode.cs },
		{ SystemLanguage.ChineseTraditional, LanguageCode.ct }
	};

	/// <summary>
	/// Maps a base code to its e1 variant; GetSelectedLanguageWithExtension reads it only when
	/// extension is 1.
	/// </summary>
	private static readonly Dictionary<LanguageCode, LanguageCode> extendedLanguages = new Dictionary<LanguageCode, LanguageCode>
	{
		{ LanguageCode.en, LanguageCode.e1en },
		{ LanguageCode.ru, LanguageCode.e1ru },
		{ LanguageCode.fr, LanguageCode.e1fr },
		{ LanguageCode.es, LanguageCode.e1es },
		{ LanguageCode.pt, LanguageCode.e1pt },
		{ LanguageCode.cs, LanguageCode.e1cs },
		{ LanguageCode.it, LanguageCode.e1it },
		{ LanguageCode.pl, LanguageCode.e1pl },
		{ LanguageCode.tr, LanguageCode.e1tr },
		{ LanguageCode.jp, LanguageCode.e1jp },
		{ LanguageCode.io, LanguageCode.e1io },
		{ LanguageCode.nl, LanguageCode.e1nl },
		{ LanguageCode.ro, LanguageCode.e1ro },
		{ LanguageCode.cz, LanguageCode.e1cz },
		{ LanguageCode.de, LanguageCode.e1de },
		{ LanguageCode.ct, LanguageCode.e1ct }
	};

	/// <summary>
	/// Matching ignores case, so "RU" gives Russian; a null value throws at ToLower.
	/// </summary>
	public static LanguageCode FromString(string value)
	{
		if (value.ToLower().Equals("en"))
		{
			return LanguageCode.en;
		}
		if (value.ToLower().Equals("ru"))
		{
			return LanguageCode.ru;
		}
		if (value.ToLower().Equals("fr"))
		{
			return LanguageCode.fr;
		}
		if (value.ToLower().Equals("es"))
		{
			return LanguageCode.es;
		}
		if (value.ToLower().Equals("pt"))
		{
			return LanguageCode.pt;
		}
		if (value.ToLower().Equals("de"))
		{
			return LanguageCode.de;
		}
		if (value.ToLower().Equals("it"))
		{
			return LanguageCode.it;
		}
		if (value.ToLower().Equals("pl"))
		{
			return LanguageCode.pl;
		}
		if (value.ToLower().Equals("tr"))
		{
			return LanguageCode.tr;
		}
		if (value.ToLower().Equals("jp"))
		{
			return LanguageCode.jp;
		}
		if (value.ToLower().Equals("io"))
		{
			return LanguageCode.io;
		}
		if (value.ToLower().Equals("nl"))
		{
			return LanguageCode.nl;
		}
		if (value.ToLower().Equals("ro"))
		{
			return LanguageCode.ro;
		}
		if (value.ToLower().Equals("cz"))
		{
			return LanguageCode.cz;
		}
		if (value.ToLower().Equals("cs"))
		{
			return LanguageCode.cs;
		}
		if (value.ToLower().Equals("ct"))
		{
			return LanguageCode.ct;
		}
		if (value.ToLower().Equals("e1en"))
		{
			return LanguageCode.e1en;
		}
		if (value.ToLower().Equals("e1ru"))
		{
			return LanguageCode.e1ru;
		}
		if (value.ToLower().Equals("e1fr"))
		{
			return LanguageCode.e1fr;
		}
		if (value.ToLower().Equals("e1es"))
		{
			return LanguageCode.e1es;
		}
		if (value.ToLower().Equals("e1pt"))
		{
			return LanguageCode.e1pt;
		}
		if (value.ToLower().Equals("e1de"))
		{
			return LanguageCode.e1de;
		}
		if (value.ToLower().Equals("e1it"))
		{
			return LanguageCode.e1it;
		}
		if (value.ToLower().Equals("e1pl"))
		{
			return LanguageCode.e1pl;
		}
		if (value.ToLower().Equals("e1tr"))
		{
			return LanguageCode.e1tr;
		}
		if (value.ToLower().Equals("e1jp"))
		{
			return LanguageCode.e1jp;
		}
		if (value.ToLower().Equals("e1io"))
		{
			return LanguageCode.e1io;
		}
		if (value.ToLower().Equals("e1nl"))
		{
			return LanguageCode.e1nl;
		}
		if (value.ToLower().Equals("e1ro"))
		{
			return LanguageCode.e1ro;
		}
		if (value.ToLower().Equals("e1cz"))
		{
			return LanguageCode.e1cz;
		}
		if (value.ToLower().Equals("e1cs"))
		{
			return LanguageCode.e1cs;
		}
		if (value.ToLower().Equals("e1ct"))
		{
			return LanguageCode.e1ct;
		}
		// Any unrecognised text, including an empty string, ends up as en.
		return LanguageCode.en;
	}

	private void OnDestroy()
	{
		// Clears the cache only when this object is the cached one, so destroying a duplicate
		// leaves the live instance in place.
		if (INSTANCE == this)
		{
			INSTANCE = null;
		}
	}

	/// <summary>
	/// Selects the next supported language, wrapping around to the first one.
	/// </summary>
	public void NextLanguage()
	{
		do
		{
			// Steps by the enum's integer value and treats 32 as the end. For example, with only
			// en and fr supported and fr selected, it counts past fr up to 32, resets to en and
			// stops there.
			selectedLanguage = (LanguageCode)((int)selectedLanguage + 1);
			if (32 <= (int)selectedLanguage)
			{
				selectedLanguage = LanguageCode.en;
			}
		}
		while (!IsLanguageSupported(selectedLanguage));
		// Saves the result and notifies listeners, the same as a direct choice.
		ChangeLanguage(selectedLanguage);
	}

	public void ClearCurrentChapterMissingLanguages()
	{
		currentChapterMissingLanguages.Clear();
	}

	private void Awake()
	{
		// Keeps the object alive across scene loads so the cached INSTANCE stays valid.
		Object.DontDestroyOnLoad(base.gameObject);
	}

	/// <summary>
	/// Selects the next supported language that is not missing in the current chapter.
	/// </summary>
	public void NextLanguageForCurrentChapter()
	{
		// The loop ends only on a code that is both supported and not registered as missing for
		// the current chapter.
		do
		{
			selectedLanguage = (LanguageCode)((int)selectedLanguage + 1);
			if (32 <= (int)selectedLanguage)
			{
				selectedLanguage = LanguageCode.en;
			}
		}
		while (!IsLanguageSupported(selectedLanguage) || IsMissingInCurrentChapter(selectedLanguage));
		ChangeLanguage(selectedLanguage);
	}

	/// <summary>
	/// Checks codes in numeric order and uses the first prefix found. For example, with fr
	/// selected, "en_intro" becomes "fr_intro", while "fr_intro" and names with no code prefix come
	/// back unchanged.
	/// </summary>
	public string LocalizeFileName(string fileName)
	{
		int index = 0;
		while (index < 32)
		{
			if (fileName.StartsWith(((LanguageCode)index).ToString() + "_"))
			{
				if (selectedLanguage == (LanguageCode)index)
				{
					return fileName;
				}
				return fileName.Replace(((LanguageCode)index).ToString() + "_", selectedLanguage.ToString() + "_");
			}
			index++;
		}
		return fileName;
	}

	public void RegisterCurrenChapterMissingLanguages(LanguageCode language)
	{
		currentChapterMissingLanguages.Add(language);
	}

	/// <summary>
	/// Returns true exactly when LocalizeFileName would change the name. With fr selected,
	/// "en_intro" gives true, while "fr_intro" and "intro" give false.
	/// </summary>
	public bool Localizable(string fileName)
	{
		int index = 0;
		while (index < 32)
		{
			if (fileName.StartsWith(((LanguageCode)index).ToString() + "_"))
			{
				if (selectedLanguage != (LanguageCode)index)
				{
					return true;
				}
				return false;
			}
			index++;
		}
		return false;
	}

	/// <summary>Singleton accessor for the instance.</summary>
	public static LanguageManager Instance
	{
		get
		{
			// Unity's object truth test also treats a destroyed instance as missing, so a new
			// search runs.
			if (!INSTANCE)
			{
				INSTANCE = Object.FindObjectOfType(typeof(LanguageManager)) as LanguageManager;
				if (!INSTANCE)
				{
					GameUtils.LogDebugIfOn("There needs to be one active LanguageManager script on a GameObject in your scene.");
				}
				else
				{
					// The saved language is loaded only when the instance is first found, not on
					// every access.
					INSTANCE.LoadSelectedLanguage();
				}
			}
			return INSTANCE;
		}
	}

	/// <summary>
	/// Restores the saved language, or picks one from the device language.
	/// </summary>
	private void LoadSelectedLanguage()
	{
		if (PlayerPrefs.HasKey("selectedLanguage"))
		{
			// The stored integer is cast back as it is, without being checked against the
			// supported list.
			selectedLanguage = (LanguageCode)PlayerPrefs.GetInt("selectedLanguage");
			return;
		}
		LanguageCode language;
		if (!systemLanguages.TryGetValue(Application.systemLanguage, out language))
		{
			language = LanguageCode.en;
		}
		// Going through ChangeLanguage saves the value, so later runs take the saved branch. A
		// device language that is unsupported still ends up as en.
		ChangeLanguage(language);
	}

	public static string FixLanguageCode(string code)
	{
		// The comparison is exact and case-sensitive; every code other than "cz" is returned
		// unchanged.
		if (code.Equals("cz"))
		{
			return "cs";
		}
		return code;
	}

	/// <summary>
	/// Sets the selected language, falling back to English when it is not supported, saves it and notifies listeners.
	/// </summary>
	public void ChangeLanguage(LanguageCode language)
	{
		// Listeners therefore always receive a supported code, or en.
		if (!IsLanguageSupported(language))
		{
			language = LanguageCode.en;
		}
		selectedLanguage = language;
		PlayerPrefs.SetInt("selectedLanguage", (int)selectedLanguage);
		PlayerPrefs.Save();
		// Every change fires the event, even when the language is the same as before.
		EventDispatcher.Instance.Dispatch(onLanguageChange, 0f);
	}

	/// <summary>Gets the selected language.</summary>
	public LanguageCode GetSelectedLanguage()
	{
		return selectedLanguage;
	}

	public LanguageCode GetSelectedLanguageWithExtension(int extension)
	{
		LanguageCode current = GetSelectedLanguage();
		LanguageCode extended;
		// Any extension other than 1, or a code with no entry, returns the base code. For example,
		// fr with 1 gives e1fr, but e1fr with 1 stays e1fr.
		if (extension == 1 && extendedLanguages.TryGetValue(current, out extended))
		{
			return extended;
		}
		return current;
	}

	/// <summary>
	/// A linear scan of the configured list; an empty list makes every code unsupported.
	/// </summary>
	private bool IsLanguageSupported(LanguageCode language)
	{
		int index = 0;
		while (index < environmentSettings.supportedLanguages.Count)
		{
			if (language == environmentSettings.supportedLanguages[index])
			{
				return true;
			}
			index++;
		}
		return false;
	}

	/// <summary>
	/// A linear scan of the codes registered for the current chapter.
	/// </summary>
	private bool IsMissingInCurrentChapter(LanguageCode language)
	{
		int index = 0;
		while (index < currentChapterMissingLanguages.Count)
		{
			if (language == currentChapterMissingLanguages[index])
			{
				return true;
			}
			index++;
		}
		return false;
	}

	/// <summary>
	/// Further names for Instance and GetSelectedLanguage that callers use.
	/// </summary>
	public static LanguageManager GetInstanceOne() { return Instance; }
	public static LanguageManager GetInstanceTwo() { return Instance; }
	public static LanguageManager GetInstanceThree() { return Instance; }
	public static LanguageManager GetInstanceFour() { return Instance; }
	public static LanguageManager GetInstanceFive() { return Instance; }
	public static LanguageManager GetInstanceSix() { return Instance; }
	public static LanguageManager GetInstanceSeven() { return Instance; }
	public static LanguageManager GetInstanceEight() { return Instance; }
	public static LanguageManager GetInstanceNine() { return Instance; }
	public static LanguageManager GetInstanceTen() { return Instance; }
	public static LanguageManager GetInstanceEleven() { return Instance; }
	public LanguageCode GetCurrentLanguageOne() { return GetSelectedLanguage(); }
	public LanguageCode GetCurrentLanguageTwo() { return GetSelectedLanguage(); }
	public LanguageCode GetCurrentLanguageThree() { return GetSelectedLanguage(); }
	public LanguageCode GetCurrentLanguageFour() { return GetSelectedLanguage(); }
	public LanguageCode GetCurrentLanguageFive() { return GetSelectedLanguage(); }
	public LanguageCode GetCurrentLanguageSix() { return GetSelectedLanguage(); }

	/// <summary>
	/// The language alias parsers are FromString; the file name checks are Localizable and the
	/// file name rewrites LocalizeFileName, under the names their callers use.
	/// </summary>
	public static LanguageCode ParseLanguageAlias(string value) { return FromString(value); }
	public static LanguageCode ParseLanguageAliasExtended(string value) { return FromString(value); }
	public bool IsLocalizedSubscribePrefix(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedLayerVideo(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedAnthologyTitle(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedGpskuPrefix(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedCountryPrefix(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedPrefixAvailable(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedBackEnvPrefix(string fileName) { return Localizable(fileName); }
	public bool IsLocalizedAssetBundlePrefix(string fileName) { return Localizable(fileName); }
	public string LocalizeChatClose(string fileName) { return LocalizeFileName(fileName); }
	public string ReplaceEmsvLanguageTag(string fileName) { return LocalizeFileName(fileName); }
	public string LocalizeSplitsTag(string fileName) { return LocalizeFileName(fileName); }
	public string LocalizeSetAvatarIndex(string fileName) { return LocalizeFileName(fileName); }
	public string LocalizeReturnUrlPrefix(string fileName) { return LocalizeFileName(fileName); }
	public string LocalizeTimeoutWarning(string fileName) { return LocalizeFileName(fileName); }
}
