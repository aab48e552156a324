/// <summary>
/// The first member is 0 and the default; Missing is last at 3, after High.
/// </summary>
public enum RiskLevel
{
    Safe,
    Low,
    High,
    Missing
}
