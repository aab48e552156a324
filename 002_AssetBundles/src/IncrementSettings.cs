/// <summary>
/// Plain data holder: text fields default to empty, numeric fields to zero, and Label and Curve to
/// null.
/// </summary>
public class IncrementSettings
{
    public string DisplayName = "";
    public string Description = "";
    public string Tooltip = "";
    public string Notes = "";
    public int Order;
    public string Label;
    public int MinValue;
    public int MaxValue;
    public int StepCount;
    public int Duration;
    public int Index;
    public LobbyStoryData Curve;
}
