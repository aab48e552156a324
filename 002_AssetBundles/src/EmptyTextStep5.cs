/// <summary>
/// The step built from a $RESTOREAVATARSNAPSHOT line. Restores the avatar from the snapshot taken by $TAKEAVATARSNAPSHOT.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class EmptyTextStep5 : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public EmptyTextStep5(string line)
    {
        Type = CommandType.restoreAvatarSnapshot;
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
