/// <summary>
/// A non-blocking cutscene step that reads an optional fade time and target volume from time(...)
/// and volume(...). The time, whether parsed or default, is scaled by a debug multiplier. The step
/// moves from start to done through Advance.
/// </summary>
public class FadeMusicStep : CutsceneStep
{
    /// <summary>
    /// Used when the command has no time(...).
    /// </summary>
    public float FadeTime = 2f;
    /// <summary>
    /// Used when the command has no volume(...).
    /// </summary>
    public float Volume = 1f;
    public FadeStepState State;

    public FadeMusicStep(string commandText)
    {
        Type = CommandType.fadeMusic;
        // This is a substring test, so any occurrence of "time" triggers parsing of time(...).
        if (commandText.Contains("time"))
        {
            FadeTime = LocalizationTextParser.ParseFirstFloat(commandText, "time(", ')', true);
        }
        // The multiplier also applies to the default: a default of 2 with a multiplier of 0.5
        // gives 1.
        FadeTime *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
        if (commandText.Contains("volume"))
        {
            Volume = LocalizationTextParser.ParseFirstFloat(commandText, "volume(", ')', true);
        }
    }

    public override bool IsDone()
    {
        return State == FadeStepState.done;
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            State += amount;
        }
    }

    public override bool IsAtTarget()
    {
        return (int)State == target2;
    }

    public enum FadeStepState
    {
        start,
        done
    }
}
