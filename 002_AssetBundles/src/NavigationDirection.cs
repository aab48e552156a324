/// <summary>
/// Which way a browse step moves: none, to the previous entry, stay on the current one, or to the
/// next entry.
/// </summary>
public enum NavigationDirection
{
    none,
    prev,
    current,
    next
}
