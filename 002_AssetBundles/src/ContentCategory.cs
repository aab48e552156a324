/// <summary>
/// Avatar is pinned to 0, and Char, Story and Card follow as 1 to 3.
/// </summary>
public enum ContentCategory
{
	Avatar = 0,
	Char,
	Story,
	Card
}
