/// <summary>
/// The step built from a $PREPAREVIDEO line. Prepares a video layer ahead of use; the layer id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class PrepareVideoStep : InstantStep
{
    public string VideoId = "";

    public PrepareVideoStep(string line)
    {
        Type = CommandType.prepareVideo;
        if (line.Contains("id("))
        {
            VideoId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
