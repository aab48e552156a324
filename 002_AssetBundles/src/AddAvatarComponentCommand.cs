using System.Collections.Generic;

/// <summary>
/// The step built from a ADDAVATARCOMPONENT line. Adds avatar components; the component ids come from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class AddAvatarComponentCommand : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public List<string> ComponentIds = new List<string>();

    public AddAvatarComponentCommand(string line)
    {
        Type = CommandType.addAvatarComponent;
        if (line.Contains("id("))
        {
            ComponentIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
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
