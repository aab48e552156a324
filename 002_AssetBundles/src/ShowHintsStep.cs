/// <summary>
/// A hint-showing cutscene step that moves from start to done, never blocks, and reports the
/// current enum value as its state name.
/// </summary>
public class ShowHintsStep : CutsceneStep
{
    public enum StepState
    {
        start,
        done
    }

    public StepState CurrentStep;

    public override void Advance(int steps = 1)
    {
        // Changes nothing once done, so Advance(1) from start reaches done and later calls do
        // nothing.
        if (!IsDone()) CurrentStep = (StepState)((int)CurrentStep + steps);
    }

    public override string GetStateName()
    {
        return CurrentStep.ToString();
    }

    public override bool IsDone()
    {
        return CurrentStep == StepState.done;
    }

    public override bool IsAtTarget()
    {
        return (int)CurrentStep == target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public ShowHintsStep(string data)
    {
        Type = CommandType.showHints;
    }
}
