/*
 * The names other parts use for ShopOfferRules' parsers and checks. The currency parsers follow
 * ParseCurrencyCodeFromShopCur with the accepted range their name gives (Range0To8 takes 0 to 8,
 * Range1 takes 0 to 1, plain ParseCurrencyCode the same 0 to 3); the timestamp parsers are
 * ParseUtcTimestampToUnix (0 for blank or bad input). The instance members read SortOrder (the
 * sind cell, the scene index whose premium choice history is asked for), Headline and IconPath
 * (the cid and varCondition variable names) and, as CardRepository.GetLooks does, the discounted
 * price, the discount rate, the expiry and the sku check.
 */
public partial class ShopOfferRules
{
	public int PremiumChoiceId
	{
		get { return SortOrder; }
	}

	/// <summary>The variable a chosen look sets (the cid cell, held in Headline).</summary>
	public string VariableName
	{
		get { return Headline; }
	}

	/// <summary>The variable the look's condition reads (the varCondition cell, held in IconPath).</summary>
	public string ConditionVariableName
	{
		get { return IconPath; }
	}

	/// <summary>Same parse as ParseCurrencyCodeFromShopCur, accepting min to max.</summary>
	private static CurrencyType ParseCurrencyCodeInRange(string raw, int min, int max)
	{
		if (raw == null || raw.Replace(" ", "").Length == 0)
		{
			return CurrencyType.None;
		}
		int result = -1;
		if (!int.TryParse(raw.Replace(" ", ""), out result) || result < min || result > max)
		{
			GameUtils.LogDebugIfEnabled("LoveInterestLoungeMapping - unknown shopcur '" + raw + "', treated as undefined");
			return CurrencyType.None;
		}
		return (CurrencyType)result;
	}

	public static CurrencyType ParseCurrencyCode(string raw)
	{
		return ParseCurrencyCodeFromShopCur(raw);
	}

	public static CurrencyType ParseCurrencyCodeRange1(string raw)
	{
		return ParseCurrencyCodeInRange(raw, 0, 1);
	}

	public static CurrencyType ParseCurrencyCodeRange0To4(string raw)
	{
		return ParseCurrencyCodeInRange(raw, 0, 4);
	}

	public static CurrencyType ParseCurrencyCodeRange0To4B(string raw)
	{
		return ParseCurrencyCodeInRange(raw, 0, 4);
	}

	public static CurrencyType ParseCurrencyCodeRange0To7(string raw)
	{
		return ParseCurrencyCodeInRange(raw, 0, 7);
	}

	public static CurrencyType ParseCurrencyCodeRange0To7B(string raw)
	{
		return ParseCurrencyCodeInRange(raw, 0, 7);
	}

	public static CurrencyType ParseCurrencyCodeRange0To8(string raw)
	{
		return ParseCurrencyCodeInRange(raw, 0, 8);
	}

	public static long ParseTimestampWithFallbackA(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	public static long ParseTimestampWithFallbackB(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	public static long ParseTimestampWithFallbackC(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	public static long ParseTimestampWithFallbackD(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	public static long ParseTimestampWithFallbackF(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	public static long ParseTimestampWithFallbackG(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	public static long ParseTimestampWithFallbackH(string value, string source)
	{
		return ParseUtcTimestampToUnix(value, source);
	}

	/// <summary>True once a set expiry has passed (the offer can no longer be bought).</summary>
	public bool IsActiveAt(long now)
	{
		return IsBeforeEndStrictC(now);
	}

	/// <summary>Same expiry check as IsActiveAt.</summary>
	public bool PCLFOLJBJFF(long now)
	{
		return IsBeforeEndStrictC(now);
	}

	/// <summary>A look with a store sku alongside its currency price.</summary>
	public bool IsCompleted()
	{
		return HasPriceCodeSpecialOne();
	}
}
