/// <summary>
/// A non-blocking cutscene step that hides the dialog and goes from start to done as Advance is
/// called; it counts as at target when its phase number equals target2.
/// </summary>
public class DelayDialogStep : CutsceneStep
{
    public enum Phase
    {
        start = 0,
        done = 1,
    }
    public Phase State;
    public float Delay;
    public override bool IsAtTarget()
    {
        return (int)State == (int)target2;
    }
    public override string GetStateName()
    {
        return State.ToString();
    }
    public override bool IsDone()
    {
        return State == DelayDialogStep.Phase.done;
    }
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            State = (DelayDialogStep.Phase)(State + steps);
        }
    }
    public override bool IsBlocking() { return false; }
    public DelayDialogStep(string command)
    {
        Type = CommandType.npcHideDialog;
        // Delay stays 0 unless the command contains "delay"; its value is read after "delay(" up
        // to ')'.
        if (command.Contains("delay"))
        {
            Delay = LocalizationTextParser.ParseFirstFloat(command, "delay(", ')', true);
        }
    }
}
