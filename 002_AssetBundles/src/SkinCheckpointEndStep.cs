/// <summary>
/// The step built from a $SKINCHECKPOINTEND line. Closes a skin checkpoint section; the checkpoint id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class SkinCheckpointEndStep : InstantStep
{
    public string CheckpointId = "";

    public SkinCheckpointEndStep(string line)
    {
        Type = CommandType.skinCheckpointEnd;
        if (line.Contains("id("))
        {
            CheckpointId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }
}
