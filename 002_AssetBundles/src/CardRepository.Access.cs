/*
 * Offer checks the story pieces ask CardRepository for.
 */
public static partial class CardRepository
{
	/// <summary>
	/// A valid offer is owned once its slot is among the account's bought looks (the lounge adds
	/// a look's slot there when its unlock succeeds).
	/// </summary>
	public static bool IsOwned(ShopOfferRules offer)
	{
		return IsValidOffer(offer) && Account.Instance2.IsBanned2(offer.OwnedCount);
	}

	public static bool HKHJIFCGNPM(ShopOfferRules offer) { return IsOwned(offer); }

	public static bool IsListedInShopMode(ShopOfferRules offer) { return IsOfferVisible(offer); }
}
