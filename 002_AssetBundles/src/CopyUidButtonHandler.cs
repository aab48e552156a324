/// <summary>
/// The step built from a $SKINCHECKPOINTEND line. Closes a skin checkpoint section; the checkpoint id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class CopyUidButtonHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string CheckpointId = "";

    public CopyUidButtonHandler(string line)
    {
        Type = CommandType.skinCheckpointEnd;
        if (line.Contains("id("))
        {
            CheckpointId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
