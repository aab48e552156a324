/// <summary>
/// Three selection states; idle is 0 and therefore the default.
/// </summary>
public enum SelectionState
{
	idle,
	selected,
	unavailable
}
