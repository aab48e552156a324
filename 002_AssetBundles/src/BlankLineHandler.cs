/// <summary>
/// The step built from a $DISABLEAVATAREXTENSION line. Turns an avatar extension off; the extension name comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class BlankLineHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string ExtensionId = "";

    public BlankLineHandler(string line)
    {
        Type = CommandType.disableAvatarExtension;
        if (line.Contains("id("))
        {
            ExtensionId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
