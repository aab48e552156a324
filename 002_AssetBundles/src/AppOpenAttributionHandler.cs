using System.Collections.Generic;

/// <summary>
/// The step built from a $NPCPROPENABLE line. Shows NPC props; the prop ids come from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class AppOpenAttributionHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public List<string> PropIds = new List<string>();

    public AppOpenAttributionHandler(string line)
    {
        Type = CommandType.npcPropEnable;
        if (line.Contains("id("))
        {
            PropIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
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
