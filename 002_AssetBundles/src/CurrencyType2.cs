/// <summary>
/// Resources the shop can be filtered to. Current and Primary name the first one, the default.
/// </summary>
public enum CurrencyType2
{
    energy,
    hardCurrency,
    Current = energy,
    Primary = energy
}
