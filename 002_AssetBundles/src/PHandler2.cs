/// <summary>
/// The step built from a $USETRANSLATIONV2 line. Switches the chapter to the second translation format.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class PHandler2 : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public PHandler2(string line)
    {
        Type = CommandType.useTranslationV2;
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
