/*
 * Other names the profile pieces use for CardCarousel's lookups and loaders; each calls the one it
 * stands for.
 */
public partial class CardCarousel
{
	public IncrementSettings FindStatEntry(int cardId) { return FindStatById(cardId); }
	public IncrementSettings FindStatByIdThird(int cardId) { return FindStatByIdBis(cardId); }
	public bool IsCardUnlocked(int cardId) { return IsCardCollected(cardId); }
	public void LoadCardsFiltered(CardsFilter filter, int cardId = -1, int groupId = -1) { LoadCards(filter, cardId, groupId); }
	public void LoadCardsFromDb(CardsFilter filter, int cardId = -1, int groupId = -1) { LoadCards(filter, cardId, groupId); }
	public void RecalculateAllStats() { RefreshAllCounts(); }
	public void ResetCardStats() { RefreshAllCounts(); }
	public void SelectCardByIdAlt(int cardId) { SelectCardByIdBis(cardId); }
	public void SelectCardFromList(int cardId) { SelectCardById(cardId); }
}
