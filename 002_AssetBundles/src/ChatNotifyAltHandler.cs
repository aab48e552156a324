/// <summary>
/// The step built from a $IGNORECHOICE line. Marks one choice of the next player line as ignored: the index from id(n) is kept in the shared
/// choiceIndex, which the next choice list reads and then resets to -1.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class ChatNotifyAltHandler : CutsceneStep
{
    public enum StepStage
    {
        start,
        done
    }

    public StepStage Stage;

    /// <summary>
    /// Index of the choice the next choice list marks; -1 when none.
    /// </summary>
    public static int choiceIndex = -1;

    public ChatNotifyAltHandler(string line)
    {
        Type = CommandType.ignoreChoice;
        if (line.Contains("id("))
        {
            choiceIndex = LocalizationTextParser.ParseFirstInt(line, "id(", ')', true);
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
