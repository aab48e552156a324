/// <summary>
/// The step built from a $SETPOV line. Sets the point-of-view character; the character id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class SetPovStep : InstantStep
{
    public string CharacterId = "";

    public SetPovStep(string line)
    {
        Type = CommandType.setPov;
        if (line.Contains("id("))
        {
            CharacterId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
