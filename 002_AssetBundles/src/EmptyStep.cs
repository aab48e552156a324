/// <summary>
/// A cutscene step whose state moves through start, waitForInput and done. Advance adds the step
/// count to the enum value and does nothing once the step is done, so Advance(2) from start lands
/// on done. The step blocks only while waiting for input, and IsAtTarget compares the state's
/// integer value with target2.
/// </summary>
public class EmptyStep : CutsceneStep {
    public EmptyStep.StepState state;
    public EmptyStep(string name) {
        Type = CutsceneStep.CommandType.emptyStep;
    }
    public override void Advance(int steps = 1) {
        if (!IsDone()) {
            state = (EmptyStep.StepState)System.Math.Min((int)state + steps, (int)EmptyStep.StepState.done);
        }
    }
    public override bool IsDone() {
        return state == EmptyStep.StepState.done;
    }
    public override bool IsBlocking() {
        return state == EmptyStep.StepState.waitForInput;
    }
    public override string GetStateName() {
        return state.ToString();
    }
    public override bool IsAtTarget() {
        return (int)state == target2;
    }
    public enum StepState {
        start,
        waitForInput,
        done
    }
}
