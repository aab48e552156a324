/*
 * Stores translated texts parsed from a JSON array, with one list per language in which a position
 * is a row number, plus a dictionary from each row's "id" to that row. LoadRowsById must run
 * first; until it does, every lookup throws inside its try block, the exception is logged and the
 * method returns its miss result. Key lookups try the lowercased key before the exact key. A miss
 * returns a marker string, the key itself, false or an empty string, depending on the method.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class TranslationTable {
	/// <summary>
	/// Size of the per-language array; the loader fills lists for LanguageCode values from en up to
	/// 31.
	/// </summary>
	private const int LanguageCount = 32;

	private List<string>[] valuesByLanguage;

	/// <summary>
	/// Keys are stored exactly as they appear in "id", not lowercased. If an id repeats, the later
	/// row's index replaces the earlier one.
	/// </summary>
	private Dictionary<string, int> rowIndexByKey;

	private string containerName;

	/// <summary>
	/// Returns true only when both the lowercased and the exact lookup miss, which is the opposite
	/// of ContainsKeyForLanguage.
	/// </summary>
	public bool IsKeyMissing(string key, LanguageCode language) {
		try {
			int value = -1;
			// For example, "Title" finds a stored "title" here; a stored "Title" is missed here
			// and found by the exact-key try below.
			if (rowIndexByKey.TryGetValue(key.ToLower(), out value) && value >= 0 && value < valuesByLanguage[(int)language].Count) {
				return false;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		try {
			int value2 = -1;
			if (rowIndexByKey.TryGetValue(key, out value2) && value2 >= 0 && value2 < valuesByLanguage[(int)language].Count) {
				return false;
			}
		} catch (Exception ex2) {
			GameUtils.LogException3(ex2);
		}
		return true;
	}

	public string GetContainerName() {
		return containerName;
	}

	public string GetValueAtOrMissing(int index, LanguageCode language) {
		try {
			if (index >= 0 && index < valuesByLanguage[(int)language].Count) {
				return valuesByLanguage[(int)language][index];
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		// For example, index 7 yields "7_not_found".
		return index + "_not_found";
	}

	public string GetContainerTitle() {
		return containerName;
	}

	public bool IsValidIndex(int index, LanguageCode language) {
		try {
			if (index >= 0 && index < valuesByLanguage[(int)language].Count) {
				return true;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		return false;
	}

	public void LoadRowsById(string json, string arrayName, string name = "") {
		containerName = name;
		// Fresh collections replace any earlier load. If parsing fails partway, the rows read
		// before the error stay in place.
		valuesByLanguage = new List<string>[LanguageCount];
		rowIndexByKey = new Dictionary<string, int>();
		try {
			JSONObject jSONObject = JSON.Parse(json) as JSONObject;
			for (int i = 0; i < LanguageCount; i++) {
				valuesByLanguage[i] = new List<string>();
			}
			for (int j = 0; j < jSONObject[arrayName].Count; j++) {
				for (LanguageCode languageCode = LanguageCode.en; (int)languageCode < LanguageCount; languageCode++) {
					// Each row adds one entry to every language list, so the lists stay the same
					// length and one row index is valid for all languages. The JSON field name is
					// the enum value's name.
					valuesByLanguage[(int)languageCode].Add(jSONObject[arrayName][j][languageCode.ToString()]);
				}
				// The row index is recorded only after all its language entries have been added.
				rowIndexByKey[jSONObject[arrayName][j]["id"]] = j;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
			Debug.LogError("Could not parse string container json:" + name);
		}
	}

	public bool HasIndexInRange(int index, LanguageCode language) {
		try {
			if (index >= 0 && index < valuesByLanguage[(int)language].Count) {
				return true;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		return false;
	}

	public string GetContainerLabel() {
		return containerName;
	}

	public string GetValueByKey(string key, LanguageCode language) {
		try {
			int value = -1;
			if (rowIndexByKey.TryGetValue(key.ToLower(), out value) && value >= 0 && value < valuesByLanguage[(int)language].Count) {
				return valuesByLanguage[(int)language][value];
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		try {
			int value2 = -1;
			if (rowIndexByKey.TryGetValue(key, out value2) && value2 >= 0 && value2 < valuesByLanguage[(int)language].Count) {
				return valuesByLanguage[(int)language][value2];
			}
		} catch (Exception ex2) {
			GameUtils.LogException3(ex2);
		}
		// For example, a missing "hello" yields "hello_not_found".
		return key + "_not_found";
	}

	public string GetValueByKeyOrRaw(string key, LanguageCode language) {
		try {
			int value = -1;
			if (rowIndexByKey.TryGetValue(key.ToLower(), out value) && value >= 0 && value < valuesByLanguage[(int)language].Count) {
				return valuesByLanguage[(int)language][value];
			}
		} catch (Exception ex) {
			GameUtils.LogExceptionWithPrefix(ex);
		}
		try {
			int value2 = -1;
			if (rowIndexByKey.TryGetValue(key, out value2) && value2 >= 0 && value2 < valuesByLanguage[(int)language].Count) {
				return valuesByLanguage[(int)language][value2];
			}
		} catch (Exception ex2) {
			GameUtils.LogException3(ex2);
		}
		// Returns the key unchanged so the caller can show it as raw text; a null key gives ""
		// because concatenating null produces an empty string.
		return key + "";
	}

	public string GetContainerCaption() {
		return containerName;
	}

	public string KeyByIndexOrEmpty(int index) {
		try {
			// Linear scan over all keys. A row whose id was later reused by another row has no key
			// left, so its index returns "".
			foreach (KeyValuePair<string, int> item in rowIndexByKey) {
				if (item.Value == index) {
					return item.Key;
				}
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		return "";
	}

	public bool ContainsKeyForLanguage(string key, LanguageCode language) {
		try {
			int value = -1;
			if (rowIndexByKey.TryGetValue(key.ToLower(), out value) && value >= 0 && value < valuesByLanguage[(int)language].Count) {
				return true;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		try {
			int value2 = -1;
			if (rowIndexByKey.TryGetValue(key, out value2) && value2 >= 0 && value2 < valuesByLanguage[(int)language].Count) {
				return true;
			}
		} catch (Exception ex2) {
			GameUtils.LogException3(ex2);
		}
		return false;
	}

	public string GetContainerDescription() {
		return containerName;
	}

	public string GetContainerHeading() {
		return containerName;
	}

	public bool IsRowPresent(int index, LanguageCode language) {
		try {
			if (index >= 0 && index < valuesByLanguage[(int)language].Count) {
				return true;
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		return false;
	}

	public string FindKeyByIndex(int index) {
		try {
			foreach (KeyValuePair<string, int> item in rowIndexByKey) {
				if (item.Value == index) {
					return item.Key;
				}
			}
		} catch (Exception ex) {
			GameUtils.LogException3(ex);
		}
		return "";
	}
}
