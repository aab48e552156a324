/*
 * Turns one JSON entry from server data into a store offer with reward counters and two names,
 * then serves language-dependent text from it. ReadThirdSet must run first, because the other
 * methods only read the fields it fills. The language selected in LanguageManager picks the shown
 * name. Together with a positive parsed PriceText, it also decides whether the price label is in
 * roubles or dollars.
 */
using System.Globalization;
using SimpleJSON;
using UnityEngine.Purchasing;

[System.Serializable]
internal class DeviceIDs
{
    public string type;
    public string value;
}

public partial class ProductInfo
{
	public string ProductId;

	public ProductType ProductType;

	public SafeCounter Hearts;

	public SafeCounter Energy;

	public SafeCounter Coins;

	public SafeCounter Gems;

	public SafeCounter Stars;

	public SafeCounter Tickets;

	public SafeCounter Keys;

	public SafeCounter Tokens;

	public SafeCounter Shards;

	private string nameRu;

	private string nameEn;

	public string Suffix;

	public string Extra;

	public string PriceText;

	public string ChooseLocalizedText01()
	{
		if (LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru)
		{
			return nameRu;
		}
		return nameEn;
	}

	public static ProductType ProductTypeFromCode(int code)
	{
		if (code == 0)
		{
			return ProductType.Consumable;
		}
		if (code == 1)
		{
			return ProductType.NonConsumable;
		}
		if (code == 2)
		{
			return ProductType.Subscription;
		}
		GameUtils.LogDebugIfOn("StringToProductType() unknown value.");
		// Any code other than 0, 1 or 2, for example 3, falls back to Consumable after the debug
		// log.
		return ProductType.Consumable;
	}

	public bool HasPositivePrice()
	{
		float price;
		// Invariant culture makes "49.5" parse with a dot whatever the device locale, while null,
		// unparsable text or zero all give false.
		return float.TryParse(PriceText, NumberStyles.Float, CultureInfo.InvariantCulture, out price) && price > 0f;
	}

	public bool HasPositivePriceInRussian()
	{
		return HasPositivePrice() && IsRussianLanguageSelectedB();
	}

	public void ReadThirdSet(JSONObject json)
	{
		ProductId = (string)json["pid"];
		ProductType = ProductTypeFromCode(json["t"].AsInt);
		Hearts = new SafeCounter(json["h"].AsInt);
		Energy = new SafeCounter(json["e"].AsInt);
		Coins = new SafeCounter(json["w"].AsInt);
		Gems = new SafeCounter(json["s"].AsInt);
		Stars = new SafeCounter(json["o"].AsInt);
		Tickets = new SafeCounter(json["a"].AsInt);
		Keys = new SafeCounter(json["d"].AsInt);
		Tokens = new SafeCounter(json["i"].AsInt);
		Shards = new SafeCounter(json["ii"].AsInt);
		// Both names start as the "u" value, so an entry without "uen" shows the same name in
		// either language.
		nameRu = (nameEn = (string)json["u"]);
		if (json["uen"] != null)
		{
			nameEn = (string)json["uen"];
		}
		Suffix = (string)json["dp"];
		Extra = (string)json["dps"];
		PriceText = (string)json["dpr"];
	}

	public string FormatPriceLabel()
	{
		if (CanShowCoverCard())
		{
			return BuildRubLabel();
		}
		// The dollar label takes Suffix, not PriceText, so Suffix "0.99" gives "USD 0.99".
		return "USD " + Suffix;
	}

	public string BuildRubLabel()
	{
		return PriceText + " Руб.";
	}

	public static bool IsRussianLanguageSelectedB()
	{
		return LanguageManager.Instance.GetSelectedLanguage() == LanguageCode.ru;
	}

	public bool CanShowCoverCard()
	{
		return HasPositivePrice() && IsRussianLanguageSelectedB();
	}
}
