/// <summary>
/// Holds two public text fields, each starting as an empty string rather than null.
/// </summary>
public class StringPair
{
    public string FirstText = "";

    public string SecondText = "";
}
