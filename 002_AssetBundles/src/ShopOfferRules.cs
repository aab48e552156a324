/*
 * Holds one shop offer's display texts, purchase flags, owned count, card tier, currency, price
 * code, discount and expiry, and answers questions about that offer. Predicate methods read
 * OwnedCount, Tier and Currency to decide whether the offer counts as owned or priced.
 * Bundle-count methods combine one such predicate with a currency whitelist and then read a base
 * value for the Tier from GameBalance. Discounted methods take that base value and reduce it by a
 * rate that depends on DiscountRate, DiscountStartTime and a caller-supplied time. Window checks
 * compare that time against ExpiresAt. Two static parsers turn shop currency codes into a
 * CurrencyType and UTC timestamp strings into Unix seconds, returning a none value when the input
 * is bad.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public partial class ShopOfferRules
{
	public string Label;

	public int SortOrder;

	public int MaxPurchases;

	public string ProductId;

	public string Headline;

	public string Description;

	public string IconPath;

	public string BannerText;

	public string FooterText;

	public string Category;

	public bool IsPurchasable = true;

	public bool IsUnrestricted = true;

	public bool IsHighlighted;

	public int BaseAmount;

	public int BonusAmount;

	public List<int> TierIds = new List<int>();

	/// <summary>
	/// Defaults to -1, which lies outside any zero-based index.
	/// </summary>
	public int SlotIndex = -1;

	public bool IsLocked;

	public int MinLevel;

	public int MaxLevel;

	public int StartDay;

	public int EndDay;

	public int CooldownHours;

	public int RepeatCount;

	/// <summary>
	/// Read by the rate getters below. Values of 0 or below always give a rate of 0 or 1, and
	/// several getters treat 1 the same way.
	/// </summary>
	public int DiscountRate;

	/// <summary>
	/// Once this is positive (greater than 1 in some getters) and now has reached it, the rate
	/// getters return 0 or 1 instead of DiscountRate.
	/// </summary>
	public long DiscountStartTime;

	/// <summary>
	/// Defaults to -1. Every bundle-count method returns -1 while this is negative, and some also
	/// return -1 while it is 0, so no base value exists until a count is set.
	/// </summary>
	public int OwnedCount = -1;

	/// <summary>
	/// Compared directly with the now argument of the window checks. A value of 0, and in the
	/// checks that test for more than 1 also a value of 1, takes the no-expiry branch.
	/// </summary>
	public long ExpiresAt;

	public bool IsActive;

	/// <summary>
	/// While this is None, every bundle-count method returns -1 before it reaches GameBalance.
	/// </summary>
	public CardRarity Tier = CardRarity.None;

	public CurrencyType Currency = CurrencyType.None;

	/// <summary>
	/// Starts empty rather than null, so the price-code checks take their empty branch. Some of
	/// those checks need a Length above 0 and others a Length above 1.
	/// </summary>
	public string PriceCode = "";

	public int MinOwned = -1;

	public int MaxOwned = -1;

	public List<string> ItemNames = new List<string>();

	public List<string> TagNames = new List<string>();

	public List<string> ImageNames = new List<string>();

	/// <summary>
	/// Returns true once now has reached ExpiresAt, and also when ExpiresAt is 0 or 1.
	/// </summary>
	public bool IsBeforeExpiryOrUnlimited(long now)
	{
		if (ExpiresAt > 1)
		{
			return now >= ExpiresAt;
		}
		return true;
	}

	public static bool IsPromoBlocked()
	{
		return false;
	}

	public static bool IsPromoAllowed()
	{
		return true;
	}

	/// <summary>
	/// Starts from the GetBundleCountCurrencyOneD base. The cut is skipped when the base is 1 or
	/// less, which includes the -1 no-price result, or when Currency is specialCurrency2. Otherwise
	/// the base is reduced in proportion to the rate from GetDiscountCountRuleEleven.
	/// </summary>
	public int GetDiscountedPriceRuleOne(long now)
	{
		int num = GetBundleCountCurrencyOneD();
		if (num <= 1 || Currency == CurrencyType.specialCurrency2)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleEleven(now);
		// GetDiscountCountRuleEleven returns 1 when there is no rate or the start time has passed,
		// so this check leaves the base unchanged in both cases.
		if (num2 <= 1)
		{
			return num;
		}
		// Uses integer division. A base of 72 with a rate of 9 gives 72 - 648/36 = 54. A base of
		// 10 with a rate of 2 gives 10 - 0 = 10, because 20/36 truncates to 0.
		return num - num * num2 / 36;
	}

	/// <summary>
	/// A rate of 1 or less gives 0. After a positive DiscountStartTime has been reached the result
	/// is 1. In all other cases DiscountRate is returned unchanged.
	/// </summary>
	public int GetDiscountRateAtTime(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	/// <summary>
	/// Returns true while now is strictly before a positive ExpiresAt. When ExpiresAt is 0 or
	/// below, the offer is treated as having no end.
	/// </summary>
	public bool IsBeforeExpiryOrNoExpiry(long now)
	{
		if (ExpiresAt > 0)
		{
			return now < ExpiresAt;
		}
		return true;
	}

	/// <summary>
	/// Unlike IsBeforeExpiryOrNoExpiry, this returns false when no ExpiresAt is set, so only offers
	/// with an end time can pass it.
	/// </summary>
	public bool IsWithinTimedWindow(long now)
	{
		if (ExpiresAt > 0)
		{
			return now < ExpiresAt;
		}
		return false;
	}

	/// <summary>
	/// Casts any value from 0 through 8 straight to CardRarity. Every other value, negative or too
	/// large, maps to None. For example, 9 maps to None and 4 maps to (CardRarity)4.
	/// </summary>
	public static CardRarity ResolveTierUpTo8(int value)
	{
		if (value < 0 || value > 8)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	/// <summary>
	/// A null or empty PriceCode always fails. A non-empty one passes only for the zero currency
	/// value, specialCurrency1 or (CurrencyType)5.
	/// </summary>
	public bool CanUseCurrencyWithPriceCode()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			return Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)5;
		}
		return false;
	}

	public static bool IsSaleBlocked()
	{
		return false;
	}

	/// <summary>
	/// IsNotRestrictedOrPromoB always returns true, so this reduces to IsPurchasable &amp;&amp;
	/// IsUnrestricted.
	/// </summary>
	public bool IsOwnedAndUnrestricted()
	{
		return IsPurchasable && (IsUnrestricted || !IsNotRestrictedOrPromoB());
	}

	public static bool IsRestockBlocked()
	{
		return false;
	}

	/// <summary>
	/// Returns -1 unless the offer has a Tier and a non-negative OwnedCount and is priced in the
	/// zero currency value, specialCurrency1 or (CurrencyType)5. It also returns -1 when the
	/// GameBalance value is 0 or below, so callers only ever see a positive value or -1.
	/// </summary>
	public int GetBundleCountCurrencyOneA()
	{
		if (!HasOwnedOrAvailableE() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)5)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public int GetBundleCountCurrencyZeroB()
	{
		if (!IsUnownedAndUnpricedB() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency0 || Currency == (CurrencyType)5)
		{
			int num = GameBalance.GetInstance().GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	/// <summary>
	/// True only when OwnedCount is below 1, Tier is None and Currency is None, meaning all three
	/// fields are at their unset state.
	/// </summary>
	public bool IsUnownedAndUnpriced()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	public bool IsWithinEndWindow(long now)
	{
		if (ExpiresAt > 0)
		{
			return now < ExpiresAt;
		}
		return false;
	}

	/// <summary>
	/// The no-expiry branch starts above 1 here, so an ExpiresAt of 1 counts as unlimited and
	/// returns true.
	/// </summary>
	public bool IsWithinEndOrUnlimited(long now)
	{
		if (ExpiresAt > 1)
		{
			return now < ExpiresAt;
		}
		return true;
	}

	public int GetBundleCountCurrencyOneC()
	{
		if (!IsUnownedAndUnpricedStrict() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)7)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public int GetDiscountedCountRuleTwo(long now)
	{
		int num = GetBundleCountCurrencyOneD();
		if (num <= 1 || Currency == CurrencyType.specialCurrency2)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleFourteen(now);
		if (num2 <= 1)
		{
			return num;
		}
		return num - num * num2 / 98;
	}

	/// <summary>
	/// Whenever Tier is set or OwnedCount is non-negative this returns true, so in
	/// GetBundleCountCurrencyTwoA, which already needs both, it never blocks.
	/// </summary>
	public bool HasAnyOwnership()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	/// <summary>
	/// IsPromoBlockedF always returns false, so this reduces to IsPurchasable &amp;&amp;
	/// !IsUnrestricted.
	/// </summary>
	public bool IsSaleAvailableForRestore()
	{
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return !IsPromoBlockedF();
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Same mapping as ResolveTierUpTo8, with the upper bound at 6. For example, 7 maps to None.
	/// </summary>
	public static CardRarity ResolveTierUpTo6(int value)
	{
		if (value < 0 || value > 6)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public bool IsUnownedNoCurrency()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return false;
	}

	/// <summary>
	/// Gate and lookup follow GetBundleCountCurrencyOneA, but the accepted currencies are the zero
	/// value, specialCurrency1 and specialCurrency2. This method is the base for
	/// GetDiscountedCountRuleFifteen.
	/// </summary>
	public int GetBundleCountCurrencyTwoA()
	{
		if (!HasAnyOwnership() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == CurrencyType.specialCurrency2)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public static CardRarity ResolveTierFrom1To0(int value)
	{
		if (value < 1 || value > 0)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	/// <summary>
	/// IsPromoBlockedE always returns false, so this reduces to IsPurchasable.
	/// </summary>
	public bool IsPurchasableForOwner()
	{
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return !IsPromoBlockedE();
			}
			return true;
		}
		return false;
	}

	public bool IsWithinStrictEndWindow(long now)
	{
		if (ExpiresAt > 1)
		{
			return now < ExpiresAt;
		}
		return false;
	}

	public bool HasOwnedOrCurrency()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	/// <summary>
	/// Returns false only when PriceCode is non-empty and Currency is none of the zero value,
	/// specialCurrency0 or iapOnly. An empty or null PriceCode passes.
	/// </summary>
	public bool IsFreeOrSpecialCurrencyZero()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency0)
			{
				return Currency == CurrencyType.iapOnly;
			}
			return true;
		}
		return true;
	}

	public bool HasPriceCodeFourTier()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency0)
			{
				return Currency == (CurrencyType)4;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Requires at least two characters in PriceCode, not just one.
	/// </summary>
	public bool HasPriceCodeSixTier()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency0)
			{
				return Currency == (CurrencyType)6;
			}
			return false;
		}
		return false;
	}

	public bool IsUnownedAndUnpricedStrict()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	public bool IsFreeSpecialZeroCheck()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency0)
			{
				return Currency == CurrencyType.specialCurrency0;
			}
			return false;
		}
		return true;
	}

	public int GetDiscountedCountRuleThree(long now)
	{
		int num = GetBundleCountCurrencyOneD();
		if (num <= 0 || Currency == (CurrencyType)6)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleTwentyFour(now);
		if (num2 <= 0)
		{
			return num;
		}
		return num - num * num2 / 10;
	}

	public int GetDiscountedCountRuleFour(long now)
	{
		int num = GetBundleCountCurrencyOneC();
		if (num <= 1 || Currency == (CurrencyType)4)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleNineteen(now);
		if (num2 <= 1)
		{
			return num;
		}
		return num - num * num2 / -34;
	}

	public bool IsBeforeEndNoExpiryStrict(long now)
	{
		if (ExpiresAt > 1)
		{
			return now >= ExpiresAt;
		}
		return true;
	}

	/// <summary>
	/// Returns 0 for null, blank or unparsable input, which is the same value the expiry checks
	/// treat as no expiry. Surrounding whitespace is trimmed before parsing.
	/// </summary>
	public static long ParseUtcTimestampToUnix(string value, string source)
	{
		if (value == null)
		{
			return 0L;
		}
		string text = value.Trim();
		if (text.Length == 0)
		{
			return 0L;
		}
		// AssumeUniversal together with AdjustToUniversal keeps the parsed value in UTC, so the
		// subtraction from the UTC epoch is not shifted by the device's time zone.
		DateTimeStyles dateTimeStyles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
		// Only this exact shape is accepted: date, a literal T, time, exactly three fraction
		// digits and a trailing Z. A value without milliseconds or with an offset goes to the
		// log-and-zero path.
		if (DateTime.TryParseExact(text, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture, dateTimeStyles, out var result))
		{
			// Fractions are rounded up to the next whole second. A time 1.25 seconds after the
			// epoch gives 2, and an exact whole second stays as it is.
			return (long)Math.Ceiling((result - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
		}
		GameUtils.LogDebugIfEnabled("LoveInterestLoungeMapping - unparsable UTC timestamp '" + text + "' (" + source + "), treated as none");
		return 0L;
	}

	public bool HasOwnedOrCurrencyB()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	public int GetDiscountedCountRuleFive(long now)
	{
		int num = GetBundleCountCurrencyZeroD();
		if (num <= 1 || Currency == (CurrencyType)6)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleNineteen(now);
		if (num2 <= 1)
		{
			return num;
		}
		return num - num * num2 / 12;
	}

	public bool IsBeforeEndStrictNoExpiry(long now)
	{
		if (ExpiresAt > 0)
		{
			return now >= ExpiresAt;
		}
		return true;
	}

	/// <summary>
	/// Unlike GetDiscountRateAtTime, only a rate of 0 or below is zeroed, so a rate of 1 is
	/// returned as 1.
	/// </summary>
	public int GetDiscountRateFromRule(long now)
	{
		if (DiscountRate <= 0)
		{
			return 0;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	public int GetDiscountedCountRuleSix(long now)
	{
		int num = GetBundleCountCurrencyZeroD();
		if (num <= 0 || Currency == CurrencyType.specialCurrency0)
		{
			return num;
		}
		int num2 = GetDiscountRateRuleThirteen(now);
		if (num2 <= 1)
		{
			return num;
		}
		return num - num * num2 / 80;
	}

	public bool HasOwnedOrCurrencyC()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	public int GetDiscountedCountRuleSeven(long now)
	{
		int num = GetBundleCountCurrencyOneC();
		if (num <= 1 || Currency == (CurrencyType)4)
		{
			return num;
		}
		int num2 = GetDiscountRateFromRule(now);
		if (num2 <= 0)
		{
			return num;
		}
		return num - num * num2 / -47;
	}

	public static bool IsPromoAllowedB()
	{
		return true;
	}

	/// <summary>
	/// Same mapping as ResolveTierUpTo8, with the upper bound at 4.
	/// </summary>
	public static CardRarity ResolveTierUpTo4(int value)
	{
		if (value < 0 || value > 4)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public bool HasOwnedOrUnpriced()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return true;
	}

	public int GetBundleCountCurrencyZeroC()
	{
		if (!IsUnownedNoCurrency() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency0 || Currency == CurrencyType.specialCurrency1)
		{
			int num = GameBalance.GetInstance().GetSpreadSscspValue(Tier);
			if (num <= 1)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public bool HasOwnedOrUnpricedB()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return true;
	}

	/// <summary>
	/// IsSaleBlocked always returns false, and comparing it with true gives false, so a restricted
	/// offer fails. The method is true only when the offer is purchasable and unrestricted.
	/// </summary>
	public bool IsPurchasableAndNotFreeOrNoPromo()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsSaleBlocked() == expected;
			}
			return true;
		}
		return false;
	}

	public static CardRarity ResolveTierUpTo3(int value)
	{
		if (value < 0 || value > 3)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public bool HasOwnedOrCurrencyD()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	/// <summary>
	/// The lower bound is 1 here, so 0 maps to None as well as negative values and values above 8.
	/// </summary>
	public static CardRarity ResolveTierFrom1To8(int value)
	{
		if (value < 1 || value > 8)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	/// <summary>
	/// Both the no-rate case and the started case return 0. This getter feeds
	/// GetDiscountedCountRuleSeventeen.
	/// </summary>
	public int GetDiscountRateRuleNine(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	/// <summary>
	/// Requires OwnedCount of at least 1, not just 0, together with a Tier. It accepts the zero
	/// currency value, specialCurrency1 or (CurrencyType)6. GetDiscountedPriceRuleOne uses this as
	/// its base.
	/// </summary>
	public int GetBundleCountCurrencyOneD()
	{
		if (!HasOwnedOrAvailableB() || Tier == CardRarity.None || OwnedCount < 1)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)6)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public bool IsPromoAllowedC()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsSaleBlocked() == expected;
			}
			return true;
		}
		return false;
	}

	public bool IsBeforeEndWindowStrict(long now)
	{
		if (ExpiresAt > 0)
		{
			return now >= ExpiresAt;
		}
		return false;
	}

	public static CardRarity ResolveTierFrom1To6(int value)
	{
		if (value < 1 || value > 6)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public int GetDiscountedCountRuleEight(long now)
	{
		int num = GetBundleCountCurrencyOneG();
		if (num <= 1 || Currency == (CurrencyType)5)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleNineteen(now);
		if (num2 <= 1)
		{
			return num;
		}
		return num - num * num2 / 39;
	}

	public static CardRarity ResolveTierFrom1To2(int value)
	{
		if (value < 1 || value > 2)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	/// <summary>
	/// HasOwnedOrCurrencyD is always true once Tier is set, so the gate here comes down to Tier,
	/// OwnedCount of 0 or more, and the zero currency value, specialCurrency1 or iapOnly.
	/// </summary>
	public int GetBundleCountCurrencyZeroD()
	{
		if (!HasOwnedOrCurrencyD() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == CurrencyType.iapOnly)
		{
			int num = GameBalance.GetInstance().GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public static bool IsPromoAllowedD()
	{
		return true;
	}

	public int GetDiscountRateRuleTen(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	/// <summary>
	/// Uses 1 as its no-discount value instead of 0, which matches the num2 &lt;= 1 check in
	/// GetDiscountedPriceRuleOne.
	/// </summary>
	public int GetDiscountCountRuleEleven(long now)
	{
		if (DiscountRate <= 0)
		{
			return 1;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	public int GetDiscountedCountRuleTwelve(long now)
	{
		int num = GetBundleCountCurrencyZeroB();
		if (num <= 0 || Currency == (CurrencyType)8)
		{
			return num;
		}
		int num2 = GetDiscountRateFromRule(now);
		if (num2 <= 1)
		{
			return num;
		}
		return num - num * num2 / 70;
	}

	public int GetDiscountRateRuleThirteen(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	/// <summary>
	/// Rejects a GameBalance value of 1 as well as 0 or below, so the smallest base it can return
	/// is 2.
	/// </summary>
	public int GetBundleCountCurrencyOneE()
	{
		if (!HasOwnedOrUnpricedB() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency0 || Currency == CurrencyType.specialCurrency1)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 1)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public int GetBundleCountCurrencyOneF()
	{
		if (!HasOwnedOrAvailableD() || Tier == CardRarity.None || OwnedCount < 1)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == CurrencyType.iapOnly)
		{
			int num = GameBalance.GetInstance().GetSpreadSscspValue(Tier);
			if (num <= 1)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public bool IsUnownedNoPriceCode()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	/// <summary>
	/// False only when OwnedCount is negative, Tier is None and Currency is set. Every other
	/// combination passes.
	/// </summary>
	public bool HasOwnedOrAvailable()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return true;
	}

	public bool IsUnownedAndUnpricedB()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	public static CardRarity ResolveTierUpTo8Checked(int value)
	{
		if (value < 0 || value > 8)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public int GetDiscountCountRuleFourteen(long now)
	{
		if (DiscountRate <= 0)
		{
			return 0;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	/// <summary>
	/// The base comes from GetBundleCountCurrencyTwoA. Offers priced in iapOnly, and bases of 0 or
	/// below, are returned without a cut.
	/// </summary>
	public int GetDiscountedCountRuleFifteen(long now)
	{
		int num = GetBundleCountCurrencyTwoA();
		if (num <= 0 || Currency == CurrencyType.iapOnly)
		{
			return num;
		}
		// GetDiscountCountRuleTwenty returns 0 before any rate is set and after the start time has
		// passed, so in both cases the base comes back unchanged.
		int num2 = GetDiscountCountRuleTwenty(now);
		if (num2 <= 0)
		{
			return num;
		}
		// The rate acts as a percentage here. A base of 250 with a rate of 20 gives 250 - 5000/100
		// = 200.
		return num - num * num2 / 100;
	}

	public static CardRarity ResolveTierUpTo4Checked(int value)
	{
		if (value < 0 || value > 4)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public static bool IsPromoBlockedB()
	{
		return false;
	}

	public bool IsBeforeEndStrictB(long now)
	{
		if (ExpiresAt > 0)
		{
			return now >= ExpiresAt;
		}
		return false;
	}

	public static bool IsPromoAllowedE()
	{
		return true;
	}

	public bool HasPriceCodeFourTierB()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency1)
			{
				return Currency == (CurrencyType)4;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// The base comes from GetBundleCountCurrencyEightB, which needs an OwnedCount of at least 1.
	/// The cut is skipped for (CurrencyType)7 and for bases of 1 or less.
	/// </summary>
	public int GetDiscountedCountRuleSixteen(long now)
	{
		int num = GetBundleCountCurrencyEightB();
		if (num <= 1 || Currency == (CurrencyType)7)
		{
			return num;
		}
		int num2 = GetDiscountRateRuleTwentyThree(now);
		if (num2 <= 0)
		{
			return num;
		}
		// For example, a base of 300 with a rate of 10 from GetDiscountRateRuleTwentyThree gives
		// 300 - 3000/30 = 200. After the start time that getter returns 1, so 300 becomes 290.
		return num - num * num2 / 30;
	}

	/// <summary>
	/// The base comes from GetBundleCountCurrencyOneA. GetDiscountRateRuleNine returns 0 for a rate
	/// of 1 or less and after the start time, and both cases leave the base unchanged.
	/// </summary>
	public int GetDiscountedCountRuleSeventeen(long now)
	{
		int num = GetBundleCountCurrencyOneA();
		if (num <= 1 || Currency == (CurrencyType)8)
		{
			return num;
		}
		int num2 = GetDiscountRateRuleNine(now);
		if (num2 <= 0)
		{
			return num;
		}
		// For example, a base of 230 with a rate of 10 gives 230 - 2300/115 = 210.
		return num - num * num2 / 115;
	}

	public bool IsBeyondEndWindow(long now)
	{
		if (ExpiresAt > 1)
		{
			return now < ExpiresAt;
		}
		return false;
	}

	public static bool IsPromoBlockedC()
	{
		return false;
	}

	public bool HasOwnedOrAvailableB()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return true;
	}

	public bool HasPriceCodeSpecialOne()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			return Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == CurrencyType.specialCurrency2;
		}
		return false;
	}

	/// <summary>
	/// IsPromoBlockedE is false, so comparing it with true fails. Only an unrestricted, purchasable
	/// offer returns true.
	/// </summary>
	public bool IsPurchasableAndNotMinus()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsPromoBlockedE() == expected;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true on every path, because IsPromoAllowedB always returns true.
	/// </summary>
	public bool IsNotRestrictedOrPromo()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsPromoAllowedB() == expected;
			}
			return true;
		}
		return true;
	}

	public int GetDiscountRateRuleEighteen(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	public static bool IsPromoBlockedD()
	{
		return false;
	}

	public bool HasPriceCodeSpecialOneB()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency1)
			{
				return Currency == CurrencyType.specialCurrency1;
			}
			return false;
		}
		return true;
	}

	public bool IsPurchasableAndNotFreeRestricted()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsPromoBlocked() == expected;
			}
			return false;
		}
		return false;
	}

	public bool HasOwnedOrUnpricedC()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return true;
	}

	public static CardRarity ResolveTierUpTo3Checked(int value)
	{
		if (value < 0 || value > 3)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	/// <summary>
	/// Returns 1 when no rate is set but 0 after the start time. Callers that test num2 &lt;= 1
	/// therefore treat both the same way.
	/// </summary>
	public int GetDiscountCountRuleNineteen(long now)
	{
		if (DiscountRate <= 0)
		{
			return 1;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	public bool IsUnownedNoCurrency2()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	public static bool IsNotRestrictedOrPromoB()
	{
		return true;
	}

	public static CardRarity ResolveTierFrom1To3(int value)
	{
		if (value < 1 || value > 3)
		{
			return CardRarity.None;
		}
		return (CardRarity)value;
	}

	public int GetDiscountCountRuleTwenty(long now)
	{
		if (DiscountRate <= 0)
		{
			return 0;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	public bool HasOwnedOrAvailableC()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	public bool HasOwnedOrAvailableD()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency != CurrencyType.None;
		}
		return true;
	}

	public bool IsBeforeEndStrictC(long now)
	{
		if (ExpiresAt > 0)
		{
			return now >= ExpiresAt;
		}
		return false;
	}

	public static bool IsPromoBlockedE()
	{
		return false;
	}

	/// <summary>
	/// HasOwnedOrAvailable is always true once Tier is set, so in effect this needs a Tier,
	/// OwnedCount of 0 or more, and the zero currency value, specialCurrency0 or iapOnly.
	/// </summary>
	public int GetBundleCountCurrencyZeroE()
	{
		if (!HasOwnedOrAvailable() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency0 || Currency == CurrencyType.iapOnly)
		{
			int num = GameBalance.GetInstance().GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	/// <summary>
	/// The base comes from GetBundleCountCurrencyOneE. Bases of 1 or less and iapOnly offers pass
	/// through unchanged.
	/// </summary>
	public int GetDiscountedCountRuleTwentyOne(long now)
	{
		int num = GetBundleCountCurrencyOneE();
		if (num <= 1 || Currency == CurrencyType.iapOnly)
		{
			return num;
		}
		int num2 = GetDiscountRateAtTime(now);
		if (num2 <= 0)
		{
			return num;
		}
		// For example, a base of 170 with a rate of 10 gives 170 - 1700/85 = 150. Because
		// GetDiscountRateAtTime returns 1 after the start time, that case still takes 170/85 = 2
		// off the base.
		return num - num * num2 / 85;
	}

	public bool IsBeforeEndAfterStart(long now)
	{
		if (ExpiresAt > 1)
		{
			return now >= ExpiresAt;
		}
		return false;
	}

	public bool IsUnownedAndUnpricedC()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	public static bool IsPromoBlockedF()
	{
		return false;
	}

	public static bool IsPromoAllowedF()
	{
		return true;
	}

	public int GetDiscountCountRuleTwentyTwo(long now)
	{
		if (DiscountRate <= 0)
		{
			return 1;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	public bool HasPriceCodeIapOne()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency1)
			{
				return Currency == CurrencyType.iapOnly;
			}
			return false;
		}
		return false;
	}

	public static bool IsPromoBlockedG()
	{
		return false;
	}

	public bool IsBeforeEndOrUnlimitedB(long now)
	{
		if (ExpiresAt > 0)
		{
			return now < ExpiresAt;
		}
		return true;
	}

	public int GetDiscountRateRuleTwentyThree(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 1;
		}
		return DiscountRate;
	}

	/// <summary>
	/// An empty or null PriceCode returns true. A non-empty one returns true only when Currency is
	/// specialCurrency0.
	/// </summary>
	public bool HasPriceCodeSpecialZeroA()
	{
		if (PriceCode != null && PriceCode.Length > 0)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency1)
			{
				return Currency == CurrencyType.specialCurrency0;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only ordinary spaces are stripped, so a tab or newline makes int.TryParse fail and the code
	/// is treated as unknown.
	/// </summary>
	public static CurrencyType ParseCurrencyCodeFromShopCur(string raw)
	{
		if (raw == null || raw.Replace(" ", "").Length == 0)
		{
			return CurrencyType.None;
		}
		int result = -1;
		// Only 0 to 3 are accepted, and any other number is logged and mapped to None. For
		// example, " 2 " becomes (CurrencyType)2, while "4" and "-1" both become None.
		if (!int.TryParse(raw.Replace(" ", ""), out result) || result < 0 || result > 3)
		{
			GameUtils.LogDebugIfEnabled("LoveInterestLoungeMapping - unknown shopcur '" + raw + "', treated as undefined");
			return CurrencyType.None;
		}
		return (CurrencyType)result;
	}

	public bool HasOwnedOrAvailableE()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return true;
	}

	/// <summary>
	/// IsPromoAllowed always returns true, so this reduces to !IsPurchasable.
	/// </summary>
	public bool IsNotPurchasableOrRestricted()
	{
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return !IsPromoAllowed();
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Unlike most price-code checks, a PriceCode shorter than two characters returns true here.
	/// </summary>
	public bool HasPriceCodeEightTier()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			return Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)8;
		}
		return true;
	}

	public bool IsUnownedNoCurrencyB()
	{
		if (OwnedCount < 0 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	public bool HasPriceCodeFiveTier()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			return Currency == 0 || Currency == CurrencyType.specialCurrency0 || Currency == (CurrencyType)5;
		}
		return false;
	}

	public bool IsBeforeEndOrUnlimitedC(long now)
	{
		if (ExpiresAt > 0)
		{
			return now < ExpiresAt;
		}
		return true;
	}

	public int GetDiscountCountRuleTwentyFour(long now)
	{
		if (DiscountRate <= 1)
		{
			return 0;
		}
		if (DiscountStartTime > 1 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	public int GetDiscountRateRuleTwentyFive(long now)
	{
		if (DiscountRate <= 0)
		{
			return 0;
		}
		if (DiscountStartTime > 0 && now >= DiscountStartTime)
		{
			return 0;
		}
		return DiscountRate;
	}

	public bool HasPriceCodeSpecialOneC()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			return Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == CurrencyType.specialCurrency2;
		}
		return true;
	}

	/// <summary>
	/// Same gate shape as GetBundleCountCurrencyOneA, with (CurrencyType)8 in the accepted
	/// currencies and HasOwnedOrAvailableC as the predicate.
	/// </summary>
	public int GetBundleCountCurrencyEightA()
	{
		if (!HasOwnedOrAvailableC() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)8)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	/// <summary>
	/// IsPromoAllowed is always true, so this reduces to IsPurchasable &amp;&amp; !IsUnrestricted.
	/// </summary>
	public bool IsPromoAllowedG()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsPromoAllowed() == expected;
			}
			return false;
		}
		return false;
	}

	public bool IsPromoRestrictedNoPromo()
	{
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return !IsPromoAllowed();
			}
			return false;
		}
		return false;
	}

	public int GetDiscountedCountRuleTwentySix(long now)
	{
		int num = GetBundleCountCurrencyOneF();
		if (num <= 0 || Currency == (CurrencyType)7)
		{
			return num;
		}
		int num2 = GetDiscountCountRuleFourteen(now);
		if (num2 <= 0)
		{
			return num;
		}
		return num - num * num2 / 43;
	}

	/// <summary>
	/// Requires OwnedCount of at least 1, so an offer with a count of 0 gets -1 here but could pass
	/// GetBundleCountCurrencyEightA.
	/// </summary>
	public int GetBundleCountCurrencyEightB()
	{
		if (!HasOwnedOrCurrencyC() || Tier == CardRarity.None || OwnedCount < 1)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)8)
		{
			int num = GameBalance.Instance.GetSpreadSscspValue(Tier);
			if (num <= 0)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	public bool IsBeyondEndStrict(long now)
	{
		if (ExpiresAt > 0)
		{
			return now >= ExpiresAt;
		}
		return true;
	}

	public bool HasPriceCodeSixTierB()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			if (Currency != 0 && Currency != CurrencyType.specialCurrency0)
			{
				return Currency == (CurrencyType)6;
			}
			return false;
		}
		return false;
	}

	public bool HasPriceCodeSevenTier()
	{
		if (PriceCode != null && PriceCode.Length > 1)
		{
			return Currency == 0 || Currency == CurrencyType.specialCurrency0 || Currency == (CurrencyType)7;
		}
		return false;
	}

	public bool IsPromoAllowedH()
	{
		bool expected = true;
		if (IsPurchasable)
		{
			if (!IsUnrestricted)
			{
				return IsPromoBlockedG() == expected;
			}
			return false;
		}
		return false;
	}

	public bool IsBeforeEndOrUnlimitedD(long now)
	{
		if (ExpiresAt > 1)
		{
			return now >= ExpiresAt;
		}
		return true;
	}

	public static bool IsPromoBlockedH()
	{
		return false;
	}

	public bool IsUnownedBelowOne()
	{
		if (OwnedCount < 1 && Tier == CardRarity.None)
		{
			return Currency == CurrencyType.None;
		}
		return false;
	}

	/// <summary>
	/// Like GetBundleCountCurrencyOneE, this rejects a GameBalance value of 1. It accepts the zero
	/// currency value, specialCurrency1 or (CurrencyType)7, and is the base for
	/// GetDiscountedCountRuleEight.
	/// </summary>
	public int GetBundleCountCurrencyOneG()
	{
		if (!HasOwnedOrAvailable() || Tier == CardRarity.None || OwnedCount < 0)
		{
			return -1;
		}
		if (Currency == 0 || Currency == CurrencyType.specialCurrency1 || Currency == (CurrencyType)7)
		{
			int num = GameBalance.GetInstance().GetSpreadSscspValue(Tier);
			if (num <= 1)
			{
				return -1;
			}
			return num;
		}
		return -1;
	}

	/// <summary>
	/// Returns true while now is before a positive ExpiresAt, and also when no expiry is set.
	/// </summary>
	public bool IsBeforeEndOrUnlimitedE(long now)
	{
		if (ExpiresAt > 0)
		{
			return now < ExpiresAt;
		}
		return true;
	}
}
