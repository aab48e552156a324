/// <summary>
/// Plain data bag of labels, flags and counters with no behaviour. Most fields default to zero,
/// false or null, while the slot, cursor and anchor ints start at -1 and both enums start at None.
/// </summary>
public class SessionState
{
	public string PrimaryLabel;

	public string SecondaryLabel;

	public string Description;

	public string Identifier;

	public bool IsActive;

	public int Level;

	public int Score;

	public bool IsLocked;

	public int Priority;

	public int Quantity;

	public bool IsVisible;

	public int Rank;

	public int Index;

	public int Total;

	public bool IsEnabled;

	public ShopOfferRules Mode;

	public bool IsReady;

	/// <summary>
	/// Starts at -1 rather than the default zero, like TargetSlot, Cursor and Anchor.
	/// </summary>
	public int SelectedSlot = -1;

	public int TargetSlot = -1;

	public CardRarity Kind = CardRarity.None;

	public CurrencyType Category = CurrencyType.None;

	public int Cursor = -1;

	public string Notes = "";

	public int Anchor = -1;
}
