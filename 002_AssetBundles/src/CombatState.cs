/// <summary>
/// Three states; playing is 0 and therefore the default.
/// </summary>
public enum CombatState
{
    playing,
    killing,
    wasted
}
