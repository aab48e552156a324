/// <summary>
/// Holds a primary and a secondary text label with no behaviour of its own.
/// </summary>
public class ActivatorLabels
{
    public string PrimaryLabel = "";

    public string SecondaryLabel = "";
}
