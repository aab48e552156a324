/// <summary>
/// The step built from a $CHOICEEXECUTED line. Tests whether a choice was already taken; the choice id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class ChoiceExecutedCommand : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string ChoiceId = "";

    public ChoiceExecutedCommand(string line)
    {
        Type = CommandType.choiceExecuted;
        if (line.Contains("id("))
        {
            ChoiceId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
