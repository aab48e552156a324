/// <summary>
/// liveOfferPass is pinned to 0, and the two card offers follow as 1 and 2.
/// </summary>
public enum LiveOfferKind
{
	liveOfferPass = 0,
	liveOfferCardsVolSale,
	liveOfferCardsVolChances
}
