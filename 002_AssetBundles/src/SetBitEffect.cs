/// <summary>
/// Non-blocking cutscene step that takes an element index from its command text and finishes after
/// one advance.
/// </summary>
public class SetBitEffect : CutsceneStep
{
    /// <summary>
    /// Stays -1 when the command has no index part.
    /// </summary>
    public int ElementIndex = -1;
    public SetBitState CurrentState;

    public SetBitEffect(string command)
    {
        Type = CommandType.setBit;

        if (command.Contains("index"))
            ElementIndex = LocalizationTextParser.ParseFirstInt(command, "index(", ')', true);
    }

    public enum SetBitState
    {
        start = 0,
        done = 1,
    }

    public override bool IsDone()
    {
        return (CurrentState == SetBitState.done);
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
            CurrentState = (SetBitState)((int)CurrentState + steps);
        }
    }
}
