/// <summary>
/// none is 0 and the default; popups is 1 and views is 2.
/// </summary>
public enum UiResetScope
{
    none,
    popups,
    views
}
