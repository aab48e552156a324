/// <summary>
/// Holds a score, empty title and description, and Position starting at -1.
/// </summary>
public class LookupRecord
{
    public int Score;

    public int Position = -1;

    public string Title = "";

    public string Description = "";
}
