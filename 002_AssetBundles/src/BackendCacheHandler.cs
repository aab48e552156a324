/// <summary>
/// The step built from a $SETPOV line. Sets the point-of-view character; the character id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class BackendCacheHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string CharacterId = "";

    public BackendCacheHandler(string line)
    {
        Type = CommandType.setPov;
        if (line.Contains("id("))
        {
            CharacterId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
