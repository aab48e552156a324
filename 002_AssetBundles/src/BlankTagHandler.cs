/// <summary>
/// The step built from a $GETVAR line. Reads a story variable; its name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class BlankTagHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string VariableName = "";

    public BlankTagHandler(string line)
    {
        Type = CommandType.getVar;
        if (line.Contains("id("))
        {
            VariableName = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
