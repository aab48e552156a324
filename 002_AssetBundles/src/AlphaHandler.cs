/// <summary>
/// The step built from a $RESTOREENVSNAPSHOT line. Restores the environment from the snapshot taken by $TAKEENVSNAPSHOT.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class AlphaHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public AlphaHandler(string line)
    {
        Type = CommandType.restoreEnvSnapshot;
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
