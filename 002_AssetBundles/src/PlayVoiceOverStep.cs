/// <summary>
/// Builds a non-blocking voice-over step from a command string by parsing an id and optional time
/// and delay values. It then holds a two-value state that callers advance and compare against a
/// target.
/// </summary>
public class PlayVoiceOverStep : CutsceneStep
{
    public enum StepState
    {
        start,
        done
    }

    public StepState CurrentState;

    public override bool IsBlocking()
    {
        return false;
    }

    public string Id6 = "";

    /// <summary>
    /// Time and Delay stay -1 when the command lacks that keyword; otherwise they are the parsed
    /// value times the debug multiplier, so time(2) at multiplier 0.5 gives 1.
    /// </summary>
    public float Time = -1;
    public float Delay = -1;
    public PlayVoiceOverStep(string command)
    {
        Type = CommandType.playVoiceOver;
        Id6 = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        if (command.Contains("time"))
        {
            Time = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
            Time *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
        }
        if (command.Contains("delay"))
        {
            Delay = LocalizationTextParser.ParseFirstFloat(command, "delay(", ')', true);
            Delay *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
        }
    }

    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    public override bool IsDone()
    {
        return CurrentState == StepState.done;
    }
    public override void Advance(int steps = 1)
    {
        // Adds steps to the state's ordinal; once the state is done, further calls change nothing.
        if (!IsDone())
            CurrentState += steps;
    }
    public override bool IsAtTarget()
    {
        // Compares the ordinal, where start is 0 and done is 1, with target2.
        return (int)CurrentState == target2;
    }
}
