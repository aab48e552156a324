/// <summary>
/// The step built from a $NPCFROMAVATAR line. Makes an NPC from the player's avatar; the NPC asset id comes from id(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class BlankChoiceStep : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string NpcId = "";

    public BlankChoiceStep(string line)
    {
        Type = CommandType.npcFromAvatar;
        if (line.Contains("id("))
        {
            NpcId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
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
