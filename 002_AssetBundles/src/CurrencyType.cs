/// <summary>
/// None is -1, so the default value 0 is specialCurrency0; iapOnly is 3. The names after iapOnly are
/// the ones other parts use: hardCurrency and specialCurrencyBase for specialCurrency0, the rest for
/// iapOnly (the event currency the lounge counts as special besides the three others).
/// </summary>
public enum CurrencyType
{
	None = -1,

	specialCurrency0,
	specialCurrency1,
	specialCurrency2,

	iapOnly,

	hardCurrency = specialCurrency0,
	specialCurrencyBase = specialCurrency0,
	specialCurrencyEvent = iapOnly,
	simple = iapOnly,
	all = iapOnly,
	AssetBundleLegacy = iapOnly,
	NewUser = iapOnly,
}
