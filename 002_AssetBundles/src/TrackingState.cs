/// <summary>
/// Holds a count and an index that starts at -1.
/// </summary>
public class TrackingState
{
    public int Count;
    public int Index = -1;
}
