/// <summary>
/// The step built from a $SETFADERFX line. Sets the fader effect; its name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class BlankMarkHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string EffectId = "";

    public BlankMarkHandler(string line)
    {
        Type = CommandType.setFaderFx;
        if (line.Contains("id("))
        {
            EffectId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
