/// <summary>
/// A non-blocking cutscene step for an achievement command. The constructor takes an id and a set
/// target from the command text, and each Advance call moves the step from start toward done until
/// it is done.
/// </summary>
public class AchievementIsUnlockedStep : CutsceneStep
{
    public enum StepState
    {
        start,
        done
    }

    public StepState State;

    public string Id10 = "";
    public string SetTarget4 = "";

    public override bool IsDone()
    {
        return this.State == AchievementIsUnlockedStep.StepState.done;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int count = 1)
    {
        if (!this.IsDone())
        {
            // This adds to the enum value: with the default count of 1, start (0) becomes done
            // (1).
            this.State += count;
        }
    }

    public override string GetStateName()
    {
        return this.State.ToString();
    }

    public AchievementIsUnlockedStep(string command)
    {
        this.Type = CommandType.achievementIsUnlocked;
        if (command.Contains("id"))
        {
            this.Id10 = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        }
        if (command.Contains("set"))
        {
            this.SetTarget4 = LocalizationTextParser.ExtractValueAfter(command, "set(", ')', true);
        }
    }

    public override bool IsAtTarget()
    {
        return (int) this.State == this.target2;
    }
}
