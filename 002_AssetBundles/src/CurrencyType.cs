/// <summary>
/// None is -1, so the default value 0 is specialCurrency0; iapOnly is 3.
/// </summary>
public enum CurrencyType
{
	None = -1,

	specialCurrency0,
	specialCurrency1,
	specialCurrency2,

	iapOnly,
}
