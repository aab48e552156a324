/*
 * Keeps one shared SimpleJSON array of balance entries, supplied through SetBalanceData or
 * ReplaceBalanceData, and answers typed lookups against it. Each public getter builds a key,
 * sometimes by appending an index, pass type or language, and passes it to a private scanner. The
 * scanner walks the array in order and returns the first matching entry's value. The scanners
 * differ in which field they match, which field they read, how they convert it (int, float, string
 * or comma-separated list) and what they return when the key or the data is absent. The asf0, asf1
 * and asf2 scales are cached after their first read, so those three survive a later data
 * replacement.
 */
using System;

public class GameBalance
{
	/// <summary>
	/// Null until SetBalanceData or ReplaceBalanceData runs; every scanner checks it first and
	/// falls back to its own default while it is null, so getters can be called before data
	/// arrives.
	/// </summary>
	private SimpleJSON.JSONArray balanceData;

	/// <summary>
	/// Backing field for GetInstance, Instance and Instance2, which all hand out this one object,
	/// created lazily on first access.
	/// </summary>
	private static GameBalance instance;

	/// <summary>
	/// A negative value means "not read yet"; the asf0 getter replaces it on its first call while
	/// data is loaded. None of the setters reset these three caches.
	/// </summary>
	private float cachedAsf0Scale = -1f;

	private float cachedAsf1Scale = -1f;

	private float cachedAsf2Scale = -1f;

	/// <summary>
	/// Linear scan in array order that compares each entry's "id" with the key and converts its "v"
	/// to int. With duplicate ids the first one wins. A missing key or missing data is logged and
	/// yields 0, so callers testing "== 1" read an absent flag as off.
	/// </summary>
	private int SearchKeyInt(string key)
	{
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["id"]).Equals(key))
				{
					return balanceData[i]["v"].AsInt;
				}
			}
		}
		GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyInt() - could not find key:" + key);
		return 0;
	}

	public bool IsDialogInputEndEditOff()
	{
		return SearchFoldedKeyInt("OnDialogReadInputEndEdit", 1) == 0;
	}

	/// <summary>
	/// The flag only chooses between the "shamt" and "shamtfp" keys; each gives 0 when absent.
	/// </summary>
	public int GetShippingAmount(bool flag)
	{
		if (!flag)
		{
			return SearchKeyInt("shamt");
		}
		return SearchKeyInt("shamtfp");
	}

	/// <summary>
	/// Adds the "ssfree" and "sspaid" values, each 0 when missing, so stored 3 and 2 give 5 and a
	/// missing key contributes nothing.
	/// </summary>
	public int GetTotalFreeRewards()
	{
		return GetSsfree() + GetSspaid();
	}

	/// <summary>
	/// Defaults to 0, so the flag reads false until an "fdofw" entry with value 1 is loaded. Most
	/// Is...Set helpers below that pass a default of 0 behave the same way.
	/// </summary>
	public bool IsFdofwSet()
	{
		return SearchKeyIntWithDefault("fdofw", 0) == 1;
	}

	/// <summary>
	/// Same scan as SearchKeyInt, but returns the raw "v" value as a string. A missing key gives an
	/// empty string, which the list and suffix helpers treat as "not configured".
	/// </summary>
	private string SearchKeyStr(string key)
	{
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["id"]).Equals(key))
				{
					return balanceData[i]["v"];
				}
			}
		}
		GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyStr() - could not find key:" + key);
		return "";
	}

	/// <summary>
	/// Reads the key as text and splits it with GameUtils.ParseIntArrayAlt on commas. It returns
	/// null when data is absent or the text is empty, and both purchase-slot helpers check for that
	/// null before indexing.
	/// </summary>
	private int[] SearchKeyIntArray(string balanceKey)
	{
		if (null != balanceData)
		{
			string text = SearchKeyStr(balanceKey);
			// SearchKeyStr already gives an empty string for an unknown key; this check turns that
			// into a null result instead of parsing nothing.
			if (text != null && text.Length != 0)
			{
				return GameUtils.ParseIntArrayAlt(text, ',');
			}
		}
		return null;
	}

	public int GetSp2Value(int id)
	{
		return SearchKeyInt("{sp2}" + id);
	}

	/// <summary>
	/// Works like SearchKeyIntWithDefault, but matches and reads different fields of each entry and
	/// returns the caller's default silently when nothing matches.
	/// </summary>
	private int SearchFoldedKeyInt(string key, int defaultValue)
	{
		if (null != balanceData)
		{
			// The loop starts at index 1, so the array's first entry is never matched by this
			// scanner.
			for (int i = 1; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["\n\n"]).Equals(key))
				{
					return balanceData[i][" folded='"].AsInt;
				}
			}
		}
		return defaultValue;
	}

	public int GetIahcValue(int index)
	{
		return SearchKeyInt("iahc" + index);
	}

	public bool IsFlvaSet()
	{
		return SearchKeyInt("flva") == 1;
	}

	public int GetScreenRewardAmount(int index)
	{
		return SearchSimulatedKeyInt("CLIENT.SCREEN.REWARD." + index);
	}

	public bool IsFdlptSet()
	{
		return SearchKeyIntWithDefault("fdlpt", 0) == 1;
	}

	public bool IsAnalogGlitchOverrideOff()
	{
		return SearchKeyIntWithDefault("analogglitch20ovr_2", 1) == 0;
	}

	public int GetPptfcm()
	{
		return SearchKeyIntWithDefault("pptfcm", 1);
	}

	/// <summary>
	/// Reads the float "asf0" once and then returns the cached copy. With no data it returns 1 and
	/// caches nothing, so the real value is read on the first call after data is set. A stored
	/// negative value is looked up again on every call.
	/// </summary>
	public float GetAsf0Scale()
	{
		if (null != balanceData)
		{
			if (cachedAsf0Scale < 0f)
			{
				cachedAsf0Scale = SearchKeyFloat("asf0");
			}
			return cachedAsf0Scale;
		}
		return 1f;
	}

	public int GetCleanCacheDesc()
	{
		return SearchFoldedKeyInt("cleancachedesc", 1);
	}

	public int GetSkpc()
	{
		return SearchKeyInt("skpc");
	}

	/// <summary>
	/// Looks up a simulated key built from the value; if building or scanning throws, the exception
	/// is logged and a second fixed simulated key is read instead.
	/// </summary>
	public int ReadSimulatedIntWithFallback(int value)
	{
		try
		{
			return SearchSimulatedKeyInt(": " + value);
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			return SearchSimulatedKeyInt(" ");
		}
	}

	public bool IsEncstEnabled()
	{
		return SearchKeyInt("encst") == 1;
	}

	public int GetUnkeyedInt()
	{
		return SearchKeyInt("");
	}

	public bool IsFdfrcSet()
	{
		return SearchKeyIntWithDefault("fdfrc", 0) == 1;
	}

	public bool IsFsdSet()
	{
		return SearchKeyInt("fsd") == 1;
	}

	public int GetPassInfoBtnTitleInt()
	{
		return SearchSimulatedKeyInt("passinfobtntitle");
	}

	public bool IsFdpptSet()
	{
		return SearchKeyIntWithDefault("fdppt", 0) == 1;
	}

	public bool IsLngfeEnabled()
	{
		return SearchKeyIntWithDefault("lngfe", 1) == 1;
	}

	public int GetWofcoic()
	{
		return SearchKeyInt("wofcoic");
	}

	public int GetAbpd3Value(int index)
	{
		return SearchSimulatedKeyInt("abpd3" + index);
	}

	/// <summary>
	/// Reads one position of a comma-separated int list stored under balanceKey. The position is
	/// the slot's enum value, plus 1 when useShift is set and the slot is one of those tested
	/// below. Example: a list yielding {5,6,7} with slot value 0 returns 5 unshifted and 6 shifted.
	/// Any position past the end, or a missing list, gives 0.
	/// </summary>
	public int GetPurchaseSlotValue(string balanceKey, GamePassBalanceKey slot, bool useShift)
	{
		int num = 0;
		if (useShift && ((int)slot == 0 || slot == GamePassBalanceKey.gpbpChoicesCount || slot == GamePassBalanceKey.gpbpStartDiscountHof || slot == GamePassBalanceKey.gpbpDiscountIncrementHof || slot == GamePassBalanceKey.gpbpEndDiscount))
		{
			num = 1;
		}
		int[] array = SearchKeyIntArray(balanceKey);
		// The bounds check covers the shifted position, so a one-element list read with the shift
		// gives 0 instead of throwing.
		if (array == null || (int)slot + num >= array.Length)
		{
			return 0;
		}
		return array[(int)slot + num];
	}

	public int GetExcst()
	{
		return SearchKeyIntWithDefault("excst", 0);
	}

	public bool IsFhvaSet()
	{
		return SearchKeyInt("fhva") == 1;
	}

	public int GetLacr()
	{
		return SearchKeyInt("lacr");
	}

	/// <summary>
	/// The stored "ssmint" value wins; 1800 is used only when the key or the data is absent.
	/// </summary>
	public int GetSsmInterval()
	{
		return SearchKeyIntWithDefault("ssmint", 1800);
	}

	/// <summary>
	/// If building the indexed key or scanning throws, the exception is logged and the un-indexed
	/// "hcfc" entry is read instead. The mfs, srt and ert helpers below follow the same two-step
	/// pattern.
	/// </summary>
	public int GetHcfcValue(int index)
	{
		try
		{
			return SearchKeyInt("hcfc" + index);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return SearchKeyInt("hcfc");
		}
	}

	public int GetSaveDataFallback()
	{
		return SearchKeyInt("NEWSAVE: Error: firstAnthologyStoryIndexCache.Instance.GetData() returned null. Retrieving persistent save data is impossible.");
	}

	public int GetPerSimulated()
	{
		return SearchSimulatedKeyInt("per");
	}

	public int GetMfsValue(int value)
	{
		try
		{
			return SearchKeyInt("mfs" + value);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return SearchKeyInt("mfs");
		}
	}

	public string GetPopupCardOptionsNextClickText()
	{
		return SearchKeyStr("OnPopupCardOptionsNextClick");
	}

	public int GetPreviewValue()
	{
		return SearchSimulatedKeyInt("preview");
	}

	public string GetFpsku()
	{
		return SearchKeyStr("fpsku");
	}

	public int GetApp42ErrorValue(int id)
	{
		return SearchSimulatedKeyInt("app42error" + id);
	}

	public bool HasPurchaseSlotMismatch(string balanceKey, GamePassBalanceKey slot)
	{
		if ((int)slot == 0 || slot == GamePassBalanceKey.gpbpChoicesCount || slot == GamePassBalanceKey.gpbpUndosCount || slot == GamePassBalanceKey.gpbpDiscountIncrement || slot == GamePassBalanceKey.gpbpStartDiscount)
		{
			int[] array = SearchKeyIntArray(balanceKey);
			if (array == null || (int)slot + 6 >= array.Length)
			{
				return false;
			}
			if (array[(int)slot] != array[(int)slot + 8])
			{
				return false;
			}
		}
		return false;
	}

	public float GetEnvironmentLayerScale()
	{
		if (null != balanceData)
		{
			if (cachedAsf0Scale < 23f)
			{
				cachedAsf0Scale = SearchKeyFloat("Error. ShowHideEnvironmentLayer(), environmentLayer ");
			}
			return cachedAsf0Scale;
		}
		return 1416f;
	}

	public int GetDotValue()
	{
		return SearchSimulatedKeyInt(".");
	}

	public int GetFreeDiamondsReward(int index)
	{
		if (null != balanceData)
		{
			return SearchRewardKeyArray("", index);
		}
		return 0;
	}

	public string GetGpskuWithSuffix(int suffix)
	{
		return SearchKeyStr("gpsku") + suffix;
	}

	public int GetBlankKeyIntByFlag(bool flag)
	{
		if (!flag)
		{
			return SearchKeyInt("");
		}
		return SearchKeyInt("");
	}

	public int GetIai()
	{
		return SearchKeyInt("iai");
	}

	public int GetAssetPackStatusInt(bool flag)
	{
		if (!flag)
		{
			return SearchSimulatedKeyInt("Asset pack has been SKIPPED according to on demand resources data:");
		}
		return SearchSimulatedKeyInt("fcnt");
	}

	public void SetBalanceData(SimpleJSON.JSONArray data)
	{
		balanceData = data;
	}

	public bool IsChevronFlagClear()
	{
		return SearchKeyIntWithDefault(">", 1) == 0;
	}

	public bool IsBlankFoldedZero()
	{
		return SearchFoldedKeyInt("", 0) == 0;
	}

	public int GetSai()
	{
		return SearchKeyInt("sai");
	}

	public bool IsFdmvaSet()
	{
		return SearchKeyInt("fdmva") == 1;
	}

	public int GetExcvt()
	{
		return SearchKeyIntWithDefault("excvt", 0);
	}

	public bool IsFdvpSet()
	{
		return SearchKeyInt("fdvp") == 1;
	}

	public bool IsFditaSet()
	{
		return SearchKeyIntWithDefault("fdita", 0) == 1;
	}

	public int GetNonParallelDownloadInt()
	{
		return SearchKeyInt("Starting non-parallel download:");
	}

	public int GetWofdcoi()
	{
		return SearchKeyInt("wofdcoi");
	}

	public int GetBlankKeyIntAlt()
	{
		return SearchKeyInt("");
	}

	public bool IsDashFlagSet()
	{
		return SearchKeyIntWithDefault("—", 0) == 1;
	}

	public int GetIndexSeparatorValue(bool flag)
	{
		if (!flag)
		{
			return SearchKeyInt(", index:");
		}
		return SearchKeyInt("*");
	}

	/// <summary>
	/// CardRarity.None short-circuits to -1 without a lookup. Any other rarity uses its enum value
	/// as the index into "sscsp", which must hold exactly 5 comma-separated entries; otherwise the
	/// result is -1.
	/// </summary>
	public int GetSpreadSscspValue(CardRarity rarity)
	{
		if (rarity == CardRarity.None)
		{
			return -1;
		}
		return SearchKeyArrayElementWithDefault("sscsp", (int)rarity, 5, -1);
	}

	/// <summary>
	/// With a pass, the key is "srt" followed by the pass type. A null pass, or an exception while
	/// building that key, falls back to the plain "srt" entry.
	/// </summary>
	public int GetSrtValue(PassProductInfo passInfo)
	{
		if (passInfo != null)
		{
			try
			{
				return SearchKeyInt("srt" + passInfo.PassType);
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
				return SearchKeyInt("srt");
			}
		}
		return SearchKeyInt("srt");
	}

	public string GetPassInfoBtnTitleText(int suffix)
	{
		return SearchKeyStr("passinfobtntitle") + suffix;
	}

	public int GetOwpgpValue(int level)
	{
		return SearchKeyIntWithDefault("owpgp" + level, 0);
	}

	public int GetSspaid()
	{
		return SearchKeyInt("sspaid");
	}

	public bool IsAlwaysEnabled()
	{
		return true;
	}

	/// <summary>
	/// Scans on a different pair of fields than SearchKeyInt. The result text starts out non-empty,
	/// so when no entry matches, that initial text is what gets parsed. Missing text gives 0; an
	/// empty parse or an index past the end gives 1, and each case is logged.
	/// </summary>
	private int SearchRewardKeyArray(string key, int index)
	{
		string text = "OnRewardFreeDiamondsClick";
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i][""]).Equals(key))
				{
					text = balanceData[i]["youreceived"];
					break;
				}
			}
		}
		if (text.Length == 0)
		{
			GameUtils.LogDebugTextIfEnabled("giving up: " + key);
			return 0;
		}
		int[] array = GameUtils.ParseIntArrayAlt(text, '\uFFD4');
		if (array == null || array.Length == 0)
		{
			GameUtils.LogDebugLineIfEnabled("OnConsumeEnergyException" + key);
			return 1;
		}
		if (index > array.Length - 1)
		{
			GameUtils.LogDebugTextIfEnabled("rsind" + key);
			return 1;
		}
		return array[index];
	}

	/// <summary>
	/// Creates the shared object on first call; Instance and Instance2 reach the same field, so
	/// data set through any of them is seen by all.
	/// </summary>
	public static GameBalance GetInstance()
	{
		if (instance == null)
		{
			instance = new GameBalance();
		}
		return instance;
	}

	/// <summary>
	/// Returns the element at index from a comma-separated "v" string, or defaultValue when the key
	/// is missing, the text is empty, the index is negative or too large, or the element does not
	/// parse. Example: "10, 20,30,40,50" with index 2 and expectedCount 5 gives 30 after trimming.
	/// With only four elements it gives the default.
	/// </summary>
	private int SearchKeyArrayElementWithDefault(string key, int index, int expectedCount, int defaultValue)
	{
		string text = "";
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["id"]).Equals(key))
				{
					text = balanceData[i]["v"];
					break;
				}
			}
		}
		// A negative index is rejected here because the later bounds check only guards the upper
		// end.
		if (text == null || text.Length == 0 || index < 0)
		{
			return defaultValue;
		}
		// StringSplitOptions.None keeps empty pieces, so "1,,3" counts as three elements; the
		// empty middle one fails TryParse and yields the default.
		string[] array = text.Split(new char[1] { ',' }, StringSplitOptions.None);
		// An expectedCount of zero or less skips the length check, so any element count is
		// accepted.
		if (expectedCount > 0 && array.Length != expectedCount)
		{
			GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyArrayElementWithDefault - " + key + " holds " + array.Length + " elements, " + expectedCount + " expected ('" + text + "')");
			return defaultValue;
		}
		if (index > array.Length - 1)
		{
			return defaultValue;
		}
		int result = default(int);
		if (!int.TryParse(array[index].Trim(), out result))
		{
			GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyArrayElementWithDefault - element " + index + " of " + key + " ('" + text + "') is empty or not a number");
			return defaultValue;
		}
		return result;
	}

	public string GetGpskuWithSuffix(string suffix)
	{
		return SearchKeyStr("gpsku") + suffix;
	}

	public int GetExcgpValue(int index)
	{
		return SearchKeyIntWithDefault("excgp" + index, 0);
	}

	public int GetExcdValue(int index)
	{
		return SearchKeyIntWithDefault("excd" + index, 14);
	}

	public float GetAWebScale()
	{
		if (null != balanceData)
		{
			return SearchKeyFloat("a_web");
		}
		return 593f;
	}

	public int GetFsofsValue(int id)
	{
		return SearchKeyInt("fsofs" + id);
	}

	public bool HasBalanceData()
	{
		return null != balanceData;
	}

	public int GetExctkValue(int index)
	{
		// Unlike the excgp and excd lookups, the fallback here is 1.
		return SearchKeyIntWithDefault("exctk" + index, 1);
	}

	public float GetAsf2Scale()
	{
		if (null != balanceData)
		{
			if (cachedAsf2Scale < 0f)
			{
				cachedAsf2Scale = SearchKeyFloat("asf2");
			}
			return cachedAsf2Scale;
		}
		return 1f;
	}

	public int GetSkippedCount()
	{
		return SearchSimulatedKeyInt(", skipped");
	}

	public void ReplaceBalanceData(SimpleJSON.JSONArray data)
	{
		balanceData = data;
	}

	public bool IsOciilSet()
	{
		return SearchKeyInt("ociil") == 1;
	}

	public int GetMnpd()
	{
		return SearchKeyInt("mnpd");
	}

	public int GetSsfree()
	{
		return SearchKeyInt("ssfree");
	}

	public bool IsDollarSimFlag()
	{
		return SearchSimulatedKeyInt("$") == 1;
	}

	public int GetLck()
	{
		return SearchKeyInt("lck");
	}

	public int GetPuffFolded()
	{
		return SearchFoldedKeyInt("puff", 0);
	}

	public bool IsEcfec2Set()
	{
		return SearchKeyInt("ecfec2") == 1;
	}

	public string GetCvskuById(int id)
	{
		return SearchKeyStr("cvsku") + id;
	}

	public bool IsBlankKeyOne()
	{
		return SearchKeyInt("") == 1;
	}

	public int GetAssetBundleProfileData2()
	{
		return SearchKeyInt("assetbundleprofiledata2");
	}

	public int GetBlankKeyIntThird()
	{
		return SearchKeyInt("");
	}

	public int GetSrtValue(int value)
	{
		try
		{
			return SearchKeyInt("srt" + value);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return SearchKeyInt("srt");
		}
	}

	public int GetYesFolded(int level)
	{
		return SearchFoldedKeyInt("yes" + level, 2);
	}

	public string GetSpskuById(int id)
	{
		return SearchKeyStr("spsku") + id;
	}

	/// <summary>
	/// The default is 25 for every tier except 3, which defaults to 2; a stored "owpu" plus tier
	/// entry always takes precedence. Example: tier 3 with no entry gives 2, tier 4 gives 25.
	/// </summary>
	public int GetOwpuValue(int tier)
	{
		int num = 25;
		if (3 == tier)
		{
			num = 2;
		}
		return SearchKeyIntWithDefault("owpu" + tier, num);
	}

	public bool IsRewardFirstEpisodeFolded()
	{
		return SearchFoldedKeyInt("OnRewardFirstEpisodeClick", 1) == 1;
	}

	public int GetSae()
	{
		return SearchKeyInt("sae");
	}

	public int GetMfsValue(PassProductInfo passInfo)
	{
		if (passInfo != null)
		{
			try
			{
				return SearchKeyInt("mfs" + passInfo.PassType);
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
				return SearchKeyInt("mfs");
			}
		}
		return SearchKeyInt("mfs");
	}

	public int GetAdsvcFolded()
	{
		return SearchFoldedKeyInt("adsvc", 0);
	}

	public bool IsFdsmSet()
	{
		return SearchKeyInt("fdsm") == 1;
	}

	public int GetCoddsm()
	{
		return SearchKeyInt("coddsm");
	}

	public int GetExcfe()
	{
		return SearchKeyIntWithDefault("excfe", 0);
	}

	public string GetSkskuById(int id)
	{
		return SearchKeyStr("sksku") + id;
	}

	public int GetErrorTitleText(bool flag)
	{
		if (!flag)
		{
			return SearchSimulatedKeyInt("errortitle");
		}
		return SearchSimulatedKeyInt("OnSceneStoryManagerPremiumChoiceAdsProviderAdFailed");
	}

	public int GetKeyWithSuffixC(string prefix)
	{
		return SearchKeyInt(prefix + "c");
	}

	public bool IsEpcbAndEnabled()
	{
		return SearchKeyInt("epcb") == 1 && IsAlwaysEnabled();
	}

	public int GetBulkd()
	{
		return SearchKeyInt("bulkd");
	}

	public string GetCuskuById(int id)
	{
		return SearchKeyStr("cusku") + id;
	}

	public int GetAindFolded()
	{
		return SearchFoldedKeyInt("aind", 1);
	}

	public int GetPurchaseSlotValueAlt(string balanceKey, GamePassBalanceKey slot, bool useShift)
	{
		int num = 0;
		if (useShift && ((int)slot == 0 || slot == GamePassBalanceKey.gpbpStartDiscount || slot == GamePassBalanceKey.gpbpEndDiscount || slot == GamePassBalanceKey.gpbpDiscountIncrement || slot == GamePassBalanceKey.gpbpUndosCount))
		{
			num = 5;
		}
		int[] array = SearchKeyIntArray(balanceKey);
		if (array == null || (int)slot + num >= array.Length)
		{
			return 1;
		}
		return array[(int)slot + num];
	}

	public int GetExcgk()
	{
		return SearchKeyIntWithDefault("excgk", 0);
	}

	public int GetParticlesErrorCode()
	{
		return SearchSimulatedKeyInt("Error. PlayParticlesForEnvironmentLayer(), environmentLayer ");
	}

	public int GetFubs()
	{
		return SearchKeyInt("fubs");
	}

	public int GetProfileNameTitleShortInt()
	{
		return SearchKeyIntWithDefault("profilenametitleshort", 0);
	}

	public int GetBlankKeyIntFourth()
	{
		return SearchKeyInt("");
	}

	public bool IsCardBreakSuccessBodyFolded()
	{
		return SearchFoldedKeyInt("cardbreaksuccessbody", 0) == 1;
	}

	public int GetOwpk()
	{
		return SearchKeyIntWithDefault("owpk", 100);
	}

	public bool IsForSeparatorZero()
	{
		return SearchKeyInt(" for ") == 0;
	}

	/// <summary>
	/// Returns the numeric suffix of productId after the stored "sksku" prefix, or -1. Example:
	/// with prefix "pack", "pack12" gives 12, while "pack-3" parses to -3 and is rejected.
	/// "other12" fails the prefix test and also gives -1.
	/// </summary>
	public int ParseSkskuSuffix(string productId)
	{
		try
		{
			string text = SearchKeyStr("sksku");
			// An empty prefix is refused here; without this check every product id would pass
			// StartsWith.
			if (productId == null || text == null || text.Length == 0 || !productId.StartsWith(text))
			{
				return -1;
			}
			int result = -1;
			// TryParse handles non-numeric and overflowing suffixes, and the result >= 0 test
			// drops signed negatives, so only whole non-negative numbers are returned.
			if (int.TryParse(productId.Substring(text.Length), out result) && result >= 0)
			{
				return result;
			}
			return -1;
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
		}
		return -1;
	}

	public int GetExcvf()
	{
		return SearchKeyIntWithDefault("excvf", 0);
	}

	public int GetFsofts()
	{
		return SearchKeyInt("fsofts");
	}

	public int GetIaeValue(int index)
	{
		return SearchKeyInt("iae" + index);
	}

	public int GetNeedMoreEnergyPopupFlag()
	{
		return SearchKeyIntWithDefault("OnNeedToShowNoMoreEnergyPopup", 0);
	}

	public int GetStoryValue(int index)
	{
		try
		{
			return SearchSimulatedKeyInt("story" + index);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return SearchKeyInt("digitalglitchovr");
		}
	}

	public bool IsFdemSet()
	{
		return SearchKeyIntWithDefault("fdem", 0) == 1;
	}

	public bool IsSssSet()
	{
		return SearchKeyInt("sss") == 1;
	}

	public int GetPerSimulatedAlt()
	{
		return SearchSimulatedKeyInt("per");
	}

	/// <summary>
	/// Same scan as SearchKeyInt, but it returns the caller's default silently instead of logging
	/// and returning 0. That lets flags default to on, for example IsLngfeEnabled and IsAcfeSet,
	/// whose default is 1.
	/// </summary>
	private int SearchKeyIntWithDefault(string key, int defaultValue)
	{
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["id"]).Equals(key))
				{
					return balanceData[i]["v"].AsInt;
				}
			}
		}
		return defaultValue;
	}

	public float GetAsf1Scale()
	{
		if (null != balanceData)
		{
			if (cachedAsf1Scale < 0f)
			{
				cachedAsf1Scale = SearchKeyFloat("asf1");
			}
			return cachedAsf1Scale;
		}
		return 1f;
	}

	/// <summary>
	/// Null-coalescing form of GetInstance that shares the same static field.
	/// </summary>
	public static GameBalance Instance => instance ?? (instance = new GameBalance());

	/// <summary>
	/// Matches the "sim" field and reads "bv" as an int. Note that it falls back to 1, not 0, so
	/// "== 1" checks on simulated keys read as true when the key is absent, and "== 0" checks read
	/// as false.
	/// </summary>
	private int SearchSimulatedKeyInt(string key)
	{
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["sim"]).Equals(key))
				{
					return balanceData[i]["bv"].AsInt;
				}
			}
		}
		GameUtils.LogDebugIfOn("sto" + key);
		return 1;
	}

	public bool IsAcfeSet()
	{
		return SearchKeyIntWithDefault("acfe", 1) == 1;
	}

	public int GetPlayerCharacterManagerError()
	{
		return SearchSimulatedKeyInt("PlayerCharacterManager.Update() - exception raised:");
	}

	public int GetFallbackInt(bool flag)
	{
		if (!flag)
		{
			return SearchSimulatedKeyInt("XXX");
		}
		return SearchKeyInt("no");
	}

	/// <summary>
	/// The default comes from Localization.StepOffsets at the same index when the index is in
	/// range, and is -1 otherwise. A stored "excpt" plus index entry overrides either. Example:
	/// index 2 with five offsets defaults to StepOffsets[2], and index 9 defaults to -1.
	/// </summary>
	public int GetExcptValue(int index)
	{
		int num = -1;
		if (index >= 0 && index < Localization.StepOffsets.Length)
		{
			num = Localization.StepOffsets[index];
		}
		return SearchKeyIntWithDefault("excpt" + index, num);
	}

	public int GetTotalSpentAndFree()
	{
		return GetNonParallelDownloadInt() + GetSspaid();
	}

	public string GetSocialDequeueFriendDeleteTitle()
	{
		return SearchKeyStr("socialdequeufrdeletetitle");
	}

	/// <summary>
	/// Only for the listed slots, this compares a list element with the one five positions later
	/// and reports true when both exist and differ. Example: {3,0,0,0,0,4} with slot value 0
	/// compares 3 with 4 and returns true. A short list or an unlisted slot returns false.
	/// </summary>
	public bool HasPurchaseSlotDiff(string balanceKey, GamePassBalanceKey slot)
	{
		if ((int)slot == 0 || slot == GamePassBalanceKey.gpbpStartDiscount || slot == GamePassBalanceKey.gpbpEndDiscount || slot == GamePassBalanceKey.gpbpDiscountIncrement || slot == GamePassBalanceKey.gpbpUndosCount)
		{
			int[] array = SearchKeyIntArray(balanceKey);
			if (array == null || (int)slot + 5 >= array.Length)
			{
				return false;
			}
			if (array[(int)slot] != array[(int)slot + 5])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With data loaded, this indexes the comma-separated "cbtosp" list through SearchKeyArray;
	/// without data it returns 1, matching that helper's own fallback.
	/// </summary>
	public int GetCbtospValue(int index)
	{
		if (null != balanceData)
		{
			return SearchKeyArray("cbtosp", index);
		}
		return 1;
	}

	public bool IsDddFolded()
	{
		return SearchFoldedKeyInt("DDD", 0) == 1;
	}

	public string GetOkById(int id)
	{
		return SearchKeyStr("ok") + id;
	}

	public float GetAnsdScale()
	{
		if (null != balanceData)
		{
			return SearchKeyFloat("ansd");
		}
		return 1f;
	}

	public bool IsFdvfxSet()
	{
		return SearchKeyIntWithDefault("fdvfx", 0) == 1;
	}

	public int GetVhsPauseValue(PassProductInfo passInfo)
	{
		if (passInfo != null)
		{
			try
			{
				return SearchSimulatedKeyInt("CLIENT.POSTEFFECTS.VHSPAUSE" + passInfo.PassType);
			}
			catch (Exception ex)
			{
				GameUtils.LogExceptionWithPrefix(ex);
				return SearchKeyInt("e1tr");
			}
		}
		return SearchSimulatedKeyInt("mdst");
	}

	public bool IsBlankKeyOneAlt()
	{
		return SearchKeyInt("") == 1;
	}

	/// <summary>
	/// The fallback comes from AppConfig.SixteenCount, and the same pattern with
	/// AppConfig.ThirtyTwoCount is used for "ccpoolkeep".
	/// </summary>
	public int GetCcpoolLimit()
	{
		return SearchKeyIntWithDefault("ccpool", AppConfig.SixteenCount);
	}

	public bool IsCdnErrorZero()
	{
		return SearchSimulatedKeyInt("cdnerror") == 0;
	}

	public bool IsAlwaysAvailable()
	{
		return true;
	}

	public int GetSpppi()
	{
		return SearchKeyInt("spppi");
	}

	public bool IsSettingsPopupNotifEnabled()
	{
		return SearchKeyInt("OnSettingsPopupCloseAndNeedToShowPostEnableNotif") == 1;
	}

	public bool IsFdnpaSet()
	{
		return SearchKeyIntWithDefault("fdnpa", 0) == 1;
	}

	public bool IsFdlseSet()
	{
		return SearchKeyIntWithDefault("fdlse", 0) == 1;
	}

	public int GetProfileItemFallbackCount()
	{
		return SearchKeyInt("ProfileItem.OnBackendGetPublicProfileProfileItemException() - Account.Instance.userPublicProfile is null, replacing with temp copy");
	}

	public bool IsEgssSet()
	{
		return SearchKeyInt("egss") == 1;
	}

	/// <summary>
	/// Finds the key's "v" text, parses it with ParseIntArrayAlt on commas and returns the element
	/// at index. A missing key, an empty parse or an index past the end each log a message and give
	/// 1. Example: "4,8,15" with index 1 gives 8, and with index 3 gives 1.
	/// </summary>
	private int SearchKeyArray(string key, int index)
	{
		string text = "";
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["id"]).Equals(key))
				{
					text = balanceData[i]["v"];
					break;
				}
			}
		}
		// Checked before parsing so a missing key is logged as "could not find" rather than as an
		// empty array.
		if (text.Length == 0)
		{
			GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyArray() - could not find key:" + key);
			return 1;
		}
		int[] array = GameUtils.ParseIntArrayAlt(text, ',');
		if (array == null || array.Length == 0)
		{
			GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyArray() - tempArray is null/length0 for key:" + key);
			return 1;
		}
		if (index > array.Length - 1)
		{
			GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyArray() - _arrayOffset param is out of tempArray bounds for key:" + key);
			return 1;
		}
		return array[index];
	}

	public int GetFacr()
	{
		return SearchKeyInt("facr");
	}

	public int GetErtValue(PassProductInfo passInfo)
	{
		if (passInfo != null)
		{
			try
			{
				return SearchKeyInt("ert" + passInfo.PassType);
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
				return SearchKeyInt("ert");
			}
		}
		return SearchKeyInt("ert");
	}

	public int GetConfirmTitleValue(int index)
	{
		try
		{
			return SearchSimulatedKeyInt("confirmtitle" + index);
		}
		catch (Exception ex)
		{
			GameUtils.LogExceptionWithPrefix(ex);
			return SearchKeyInt("");
		}
	}

	public int GetBlankKeyIntFifth()
	{
		return SearchKeyInt("");
	}

	public int GetErtValue(int value)
	{
		try
		{
			return SearchKeyInt("ert" + value);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return SearchKeyInt("ert");
		}
	}

	public int GetOwpgdValue(int level)
	{
		return SearchKeyIntWithDefault("owpgd" + level, 3);
	}

	/// <summary>
	/// Same fallback scheme as GetSrtValue(PassProductInfo), but for "hcfc": the pass type is
	/// appended when a pass is given, and the plain key is used on null or on an exception.
	/// </summary>
	public int GetHcfcValue(PassProductInfo passInfo)
	{
		if (passInfo != null)
		{
			try
			{
				return SearchKeyInt("hcfc" + passInfo.PassType);
			}
			catch (Exception ex)
			{
				GameUtils.LogException3(ex);
				return SearchKeyInt("hcfc");
			}
		}
		return SearchKeyInt("hcfc");
	}

	/// <summary>
	/// Reads two int entries whose keys embed the value and returns ten times their difference.
	/// Example: value 3 reads "wshcdshc3d" and "wshcdshc3f"; stored 7 and 4 give (7 - 4) * 10 = 30.
	/// Missing keys count as 0, and any exception makes the result 0.
	/// </summary>
	public int GetShcdDifference(int value)
	{
		int result;
		try
		{
			int num = SearchKeyInt("wshcd" + "shc" + value + "d");
			int num2 = num - SearchKeyInt("wshc" + "dshc" + value + "f");
			num = num2 * 10;
			result = num;
		}
		catch (Exception)
		{
			result = 0;
		}
		return result;
	}

	public int GetSbdgValue(int index)
	{
		return SearchKeyInt("sbdg" + index);
	}

	public bool IsFdlssSet()
	{
		return SearchKeyIntWithDefault("fdlss", 0) == 1;
	}

	/// <summary>
	/// The key suffix is whatever the selected language turns into as a string, so each language
	/// needs its own "sust" entry or the result is 0.
	/// </summary>
	public int GetSustForLanguage()
	{
		return SearchKeyInt("sust" + LanguageManager.Instance.GetSelectedLanguage());
	}

	public bool IsBlankKeySet()
	{
		return SearchKeyInt("") == 1;
	}

	public int GetAvtapValue(int index)
	{
		if (null != balanceData)
		{
			return SearchKeyArray("avtap", index);
		}
		return 1;
	}

	public bool IsDisabledFlag()
	{
		return false;
	}

	public bool IsScrollViewZero()
	{
		return SearchFoldedKeyInt("ScrollView0", 0) == 0;
	}

	public int GetCcpoolKeepLimit()
	{
		return SearchKeyIntWithDefault("ccpoolkeep", AppConfig.ThirtyTwoCount);
	}

	public bool IsFsoflSet(LanguageCode language)
	{
		return SearchKeyInt("fsofl" + language) == 1;
	}

	public int GetLtfcm()
	{
		return SearchKeyIntWithDefault("ltfcm", 1);
	}

	/// <summary>
	/// The default is 4 layers except tier 7, which defaults to 3, and a matching folded entry
	/// overrides either. Example: tier 7 with no entry gives 3.
	/// </summary>
	public int GetSketchLayersCount(int tier)
	{
		int num = 4;
		if (7 == tier)
		{
			num = 3;
		}
		return SearchFoldedKeyInt("sketchLayers" + tier, num);
	}

	public bool IsProfileIpLayrClongZero()
	{
		return SearchKeyInt("profileiplayrclong") == 0;
	}

	public string GetSsskuText()
	{
		return SearchKeyStr("sssku");
	}

	/// <summary>
	/// Float counterpart of SearchKeyInt; a missing key is logged and yields 1, which is also what
	/// the scale getters return when no data is loaded.
	/// </summary>
	private float SearchKeyFloat(string key)
	{
		if (null != balanceData)
		{
			for (int i = 0; i < balanceData.Count; i++)
			{
				if (((string)balanceData[i]["id"]).Equals(key))
				{
					return balanceData[i]["v"].AsFloat;
				}
			}
		}
		GameUtils.LogDebugIfOn("GeneralBalance.SearchKeyFloat() - could not find key:" + key);
		return 1f;
	}

	public bool IsFdnprSet()
	{
		return SearchKeyIntWithDefault("fdnpr", 0) == 1;
	}

	/// <summary>
	/// Tries the "+" plus value key and, if that throws, logs the exception and reads the
	/// "cdnerror" entry as the fallback.
	/// </summary>
	public int GetPlusValue(int value)
	{
		try
		{
			return SearchKeyInt("+" + value);
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			return SearchKeyInt("cdnerror");
		}
	}

	public string GetUnsettledSuffixText()
	{
		return SearchKeyStr("), unsettled ");
	}

	public bool IsEzcfSet()
	{
		return SearchKeyInt("ezcf") == 1;
	}

	public int GetCongratsTitleValue()
	{
		return SearchKeyInt("congratstitle");
	}

	public int GetLssmax()
	{
		return SearchKeyIntWithDefault("lssmax", 0);
	}

	public int GetOnLanguageChangeValue(int level)
	{
		return SearchKeyIntWithDefault("OnLanguageChange" + level, 0);
	}

	public int GetAcbValue(int index)
	{
		return SearchSimulatedKeyInt("acb" + index);
	}

	public bool IsCongratsTitleZero()
	{
		return SearchSimulatedKeyInt("congratstitle") == 0;
	}

	/// <summary>
	/// A second alias for Instance, so all three access paths share one object and its data.
	/// </summary>
	public static GameBalance Instance2 => Instance;
}
