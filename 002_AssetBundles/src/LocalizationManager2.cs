/// <summary>
/// Serves client text from one string table that is created and loaded on first use of Instance.
/// Lookups by int index go straight to the table with no language. Lookups by key, and the index
/// lookups that take a language, pass a language from one of several LanguageManager accessors.
/// Their result then goes through GameUtils.TrimNewlineEnds.
/// </summary>
public class LocalizationManager2
{
	private TranslationTable table = new TranslationTable();
	private static LocalizationManager2 instance;
    /// <summary>
    /// The constructor does not load texts, and LoadTexts is private, so a table read through an
    /// object built here stays unloaded; only Instance returns a loaded one.
    /// </summary>
    public LocalizationManager2()
    {
        
    }

    public static LocalizationManager2 Instance
    {
        get 
        {
            // Only the first call creates and loads the instance; every later call returns that
            // same object without reading the file again.
            if(instance == null)
            {
                instance = new LocalizationManager2();
                instance.LoadTexts();
            }

            return instance;
        }
    }

    public static LocalizationManager2 GetInstance() { return Instance; }

    public static LocalizationManager2 CreateLoggedInstance() { return Instance; }

	private void LoadTexts(){
		table.LoadRowsById(PersistentFileHelper.ReadStreamingAssetFile("textsClientPC.json"), "textsClient", "");
	}

	/// <summary>
	/// ReadTextById, GetTextById and GetTextByIdUnformatted all make the same FindKeyByIndex call,
	/// so they return the same result for the same id.
	/// </summary>
	public string ReadTextById(int id)
	{
		return table.FindKeyByIndex(id);
	}

    public string GetTextById(int id)
    {
        return table.FindKeyByIndex(id);
    }

    /// <summary>
    /// Unlike its neighbours, this uses KeyByIndexOrEmpty rather than FindKeyByIndex.
    /// </summary>
    public string ReadStoredText(int id)
    {
        return table.KeyByIndexOrEmpty(id);
    }

    public string GetTextByIdUnformatted(int id)
    {
        return table.FindKeyByIndex(id);
    }

    public string GetRawTextById(int id)
    {
        return table.FindKeyByIndex(id);
    }

	/// <summary>
	/// Uses the same language accessor as GetText, but GetValueByKey instead of GetValueByKeyOrRaw.
	/// </summary>
	public string GetDecoratedText(string key)
    { 
		return GameUtils.TrimNewlineEnds(table.GetValueByKey(key, LanguageManager.Instance.GetCurrentLanguageFour()));
	}

    public string GetFormattedText(string key)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueByKey(key, LanguageManager.GetInstanceFour().GetCurrentLanguageTwo()));
    }

    public string GetLocalizedTextFromCatalog(string key)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueByKey(key, LanguageManager.GetInstanceThree().GetCurrentLanguageFive()));
    }

    public string GetSelectedFormattedTextById(int id)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueAtOrMissing(id, LanguageManager.GetInstanceThree().GetCurrentLanguageFive()));
    }

    public string GetFormattedTextById(int id)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueAtOrMissing(id, LanguageManager.GetInstanceEight().GetCurrentLanguageFour()));
    }

    public string GetText(string key)
    { 
		return GameUtils.TrimNewlineEnds(table.GetValueByKeyOrRaw(key, LanguageManager.Instance.GetCurrentLanguageFour()));
	}

    /// <summary>
    /// From here down, the
    /// language comes from other accessors.
    /// </summary>
    public string TranslateKey(string key)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueByKeyOrRaw(key, LanguageManager.GetInstanceSeven().GetCurrentLanguageSix()));
    }

    public string GetLocalizedTextById(int id)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueAtOrMissing(id, LanguageManager.Instance.GetSelectedLanguage()));
    }

    public string GetLocalizedText(string key)
    { 
		return GameUtils.TrimNewlineEnds (table.GetValueByKey(key, LanguageManager.Instance.GetSelectedLanguage()));
	}

    public string GetPlainFormattedText(string key)
    {
        return GameUtils.TrimNewlineEnds(table.GetValueByKey(key, LanguageManager.GetInstanceSix().GetCurrentLanguageSix()));
    }
}
