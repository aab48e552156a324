/// <summary>
/// A cutscene step of type useAnimV2 that ignores its command string and only tracks a two-state
/// progress, start then done, without blocking the cutscene. Advance has no effect once the step is
/// done.
/// </summary>
public class AnimationV2Task : CutsceneStep
{
    public AnimationV2Task(string command) {
        Type = CutsceneStep.CommandType.useAnimV2;
    }

    public enum AnimationV2TaskState { start, done }
    public AnimationV2TaskState State;

    public override string GetStateName()
    {
        return State.ToString();
    }
    public override bool IsAtTarget()
    {
        // Compares the state's number with the inherited target2.
        return (int)State == target2;
    }
    public override bool IsDone()
    {
        return State == AnimationV2TaskState.done;
    }
    public override bool IsBlocking()
    {
        return false;
    }
    public override void Advance(int steps = 1)
    {
        if (!IsDone()) State += steps;
    }
}
