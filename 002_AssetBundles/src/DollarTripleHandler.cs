/// <summary>
/// The step built from a $IMPORTSETTINGS line. Imports settings from another story; the source id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class DollarTripleHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string SourceId = "";

    public DollarTripleHandler(string line)
    {
        Type = CommandType.importSettings;
        if (line.Contains("id("))
        {
            SourceId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
    }

    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            Stage += steps;
        }
    }

    public override bool IsDone()
    {
        return Stage == StepStage.done;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsAtTarget()
    {
        return (int)Stage == target2;
    }

    public override string GetStateName()
    {
        return Stage.ToString();
    }
}
