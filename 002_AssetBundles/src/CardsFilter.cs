/*
 * Which cards CardCarousel.LoadCards lists: all cards, or only the collected ones.
 */
public enum CardsFilter
{
	cardsFilterNone,
	cardsFilterCollected
}
