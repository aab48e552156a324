/// <summary>
/// Non-blocking cutscene step that reads a shake duration and an optional, possibly looping, sound
/// effect from its command text, then finishes after one advance.
/// </summary>
public class ShakeScreenEffect : CutsceneStep
{
    public ShakeScreenState CurrentState;
    public float Duration = 1f;
    public string SfxName = "";
    public bool LoopSfx = false;

    public ShakeScreenEffect(string command)
    {
        Type = CommandType.shakeScreen;
        Duration = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
        // The parsed time is scaled by the debug time multiplier, so AppManager.Instance must
        // exist when the step is built.
        Duration *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
        if (command.Contains("sfx"))
            SfxName = LocalizationTextParser.ExtractValueAfter(command, "sfx(", ')', true);
        // LoopSfx becomes true only when the sfxloop value parses to exactly 1 and otherwise stays
        // false.
        if (command.Contains("sfxloop"))
            LoopSfx = LocalizationTextParser.ParseFirstInt(command, "sfxloop(", ')', true) == 1;
    }

    public enum ShakeScreenState
    {
        start = 0,
        done = 1,
    }

    public override bool IsAtTarget()
    {
        return (int)CurrentState == target2;
    }

    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentState = (ShakeScreenState)((int)CurrentState + steps);
        }
    }

    public override bool IsDone()
    {
        return (CurrentState == ShakeScreenState.done);
    }
}
