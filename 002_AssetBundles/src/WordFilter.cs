/*
 * Keeps one shared instance that holds two word lists. LoadLocaleBlocklist fills BlockedWords for
 * the chosen language and fills ExemptWords once with English. IsOffensive then turns separator
 * characters into spaces and reports a hit if either list contains a whole word of the input.
 * Lists must be loaded before checks, or nothing matches.
 */
using System;
using System.Collections.Generic;

public class WordFilter
{
	public List<string> BlockedWords = new List<string>();

	public List<string> ExemptWords = new List<string>();

	private static WordFilter instance;

	private LanguageCode loadedLanguage;

	public static WordFilter Instance => instance ?? (instance = new WordFilter());

	public void LoadLocaleBlocklist(LanguageCode language)
	{
		try
		{
			// Asking again for the language already loaded skips reading the asset, and the
			// default language empties the list.
			if (language != default(LanguageCode) && language != loadedLanguage)
			{
				string text = AssetsManager.Instance2.profileDataAsset.FindOffensiveWordAssetF(language).text;
				BlockedWords = GameUtils.SplitLinesTrimmed(text, '\n');
				loadedLanguage = language;
			}
			else if (language == default(LanguageCode))
			{
				BlockedWords = new List<string>();
				loadedLanguage = language;
			}
			// Filled only while empty, so the English list is read once per instance.
			if (ExemptWords.Count == 0)
			{
				string text2 = AssetsManager.Instance2.profileDataAsset.FindOffensiveWordAssetF(LanguageCode.en).text;
				ExemptWords = GameUtils.SplitLinesTrimmed(text2, '\n');
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
	}

	public bool IsOffensive(string text, LanguageCode language)
	{
		if (text == null || text.Length == 0)
		{
			return false;
		}
		string separators = "……()¿¡.,-+?!¿¡_)(*&^@\"'|:;[]{}\\`~1234567890—–«»’”“„‟″";
		// Example: "bad!" becomes "bad ", which matches the StartsWith test for "bad".
		for (int i = 0; i < separators.Length; i++)
		{
			text = text.Replace(separators[i] + "", " ");
		}
		for (int j = 0; j < BlockedWords.Count; j++)
		{
			// Only the input is lowercased, so list entries match only if they are stored in
			// lowercase.
			if (text.ToLowerInvariant().Equals(BlockedWords[j]) || text.ToLowerInvariant().Contains(" " + BlockedWords[j] + " ") || text.ToLowerInvariant().StartsWith(BlockedWords[j] + " ") || text.ToLowerInvariant().EndsWith(" " + BlockedWords[j]))
			{
				GameUtils.LogDebugIfEnabled("OffensiveWordsManager.IsOffensive() true for word " + BlockedWords[j] + " and input " + text);
				return true;
			}
		}
		for (int l = 0; l < ExemptWords.Count; l++)
		{
			if (text.ToLowerInvariant().Equals(ExemptWords[l]) || text.ToLowerInvariant().Contains(" " + ExemptWords[l] + " ") || text.ToLowerInvariant().StartsWith(ExemptWords[l] + " ") || text.ToLowerInvariant().EndsWith(" " + ExemptWords[l]))
			{
				GameUtils.LogDebugIfEnabled("OffensiveWordsManager.IsOffensive() true for word " + ExemptWords[l] + " and input " + text);
				return true;
			}
		}
		return false;
	}
}
