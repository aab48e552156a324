/// <summary>
/// Speed of a chat message's entry, parsed from a chat command's speed(...) option.
/// normal comes first and is the default.
/// </summary>
public enum TransitionSpeed
{
	normal,
	slow,
	fast,
	offscreen
}
