/// <summary>
/// The step built from a $INCSTAT line. Raises a player stat; the stat name comes from id(...) and the amount from val(...).
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class OfferwallHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    public string StatId = "";
    public int Amount;

    public OfferwallHandler(string line)
    {
        Type = CommandType.incStat;
        if (line.Contains("id("))
        {
            StatId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
        if (line.Contains("val("))
        {
            Amount = LocalizationTextParser.ParseFirstInt(line, "val(", ')', true);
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
