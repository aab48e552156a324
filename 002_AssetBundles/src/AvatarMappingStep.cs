/// <summary>
/// A cutscene step of type addMappingInfo that parses a source path, a destination path and an
/// optional skip flag from its definition text, and completes after a single advance. The
/// constructor reads the src( and dst( values and then lets from( and to( override them.
/// Destinations in certain avatar categories are further decoded with a NoneCode-based suffix. The
/// step never blocks the cutscene, and its progress is the MappingState value, which IsDone and
/// IsAtTarget compare against.
/// </summary>
public class AvatarMappingStep : CutsceneStep
{
    public enum MappingState
    {
        start,
        done
    }

    public override bool IsDone()
    {
        return State == MappingState.done;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public bool SkipIfMissing;

    public MappingState State;

    /// <summary>
    /// Adds the step count to the enum value. From start (0), the default single step gives done
    /// (1), and later calls change nothing.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            State += steps;
        }
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public string SourcePath = "";

    public string DestinationPath = "";

    public AvatarMappingStep(string definition)
    {
        Type = CommandType.addMappingInfo;
        SourcePath = LocalizationTextParser.ExtractValueAfter(definition, "src(", ')', true);
        DestinationPath = LocalizationTextParser.ExtractValueAfter(definition, "dst(", ')', true);

        // from( and to( are read after src( and dst(, so when both forms appear the later ones
        // win.
        if (definition.Contains("from("))
        {
            SourcePath = LocalizationTextParser.ExtractValueAfter(definition, "from(", ')', true);
        }

        if (definition.Contains("to("))
        {
            DestinationPath = LocalizationTextParser.ExtractValueAfter(definition, "to(", ')', true);
        }

        if (definition.Contains("ifmissing"))
        {
            // Only a parsed value of exactly 1 sets the flag; any other number leaves it false.
            SkipIfMissing = LocalizationTextParser.ParseFirstInt(definition, "ifmissing(", ')', true) == 1;
        }

        // Destinations containing char are left as written. For the listed categories, a NoneCode
        // of 0 decodes with an empty suffix and a NoneCode of 3 decodes with +3.
        if (!DestinationPath.Contains("char"))
        {
            if (DestinationPath.Contains("overlay") || DestinationPath.Contains("face") || DestinationPath.Contains("makeup") || DestinationPath.Contains("trinket") || DestinationPath.Contains("hair") || DestinationPath.Contains("body") || DestinationPath.Contains("clothes"))
            {
                if (NoneCode >= 0)
                {
                    string suffix = "";
                    if (NoneCode > 0)
                    {
                        suffix = "+" + NoneCode;
                    }

                    DestinationPath = LocalizationTextParser.DecodeValue(DestinationPath, suffix);
                }
            }
        }
    }

    /// <summary>
    /// Compares the numeric state, 0 for start and 1 for done, with target2.
    /// </summary>
    public override bool IsAtTarget()
    {
        if ((int)State == target2)
        {
            return true;
        }
        return false;
    }
}
