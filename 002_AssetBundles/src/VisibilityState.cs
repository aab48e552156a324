/// <summary>
/// Three visibility states; exposed is 0 and therefore the default.
/// </summary>
public enum VisibilityState
{
	exposed,
	exposable,
	hidden
}
