/// <summary>
/// The step built from a $PREPAREVIDEO line. Prepares a video layer ahead of use; the layer id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class LobbySearchStep : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string VideoId = "";

    public LobbySearchStep(string line)
    {
        Type = CommandType.prepareVideo;
        if (line.Contains("id("))
        {
            VideoId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
