/// <summary>
/// A cutscene step with two states, start and done. It never blocks. Advance moves currentStage
/// forward by amount only while it is not done. IsDone is true once the state is done. IsAtTarget
/// compares the state's integer value with target2.
/// </summary>
public class DummyStep : CutsceneStep
{
    public enum StageState
    {
        start,
        done
    }
    public DummyStep.StageState currentStage;
	public DummyStep(string name)
    {
        Type = CutsceneStep.CommandType.dummy;
    }
    public override bool IsBlocking()
    {
        return false;
    }
    public override bool IsDone()
    {
        return this.currentStage == DummyStep.StageState.done;
    }
    public override void Advance(int amount = 1)
    {
        if (!this.IsDone())
        {
            this.currentStage = (DummyStep.StageState)System.Math.Min((int)this.currentStage + amount, (int)DummyStep.StageState.done);
        }
    }
    public override bool IsAtTarget()
    {
        return (int)this.currentStage == this.target2;
    }
    public override string GetStateName()
    {
        return this.currentStage.ToString();
    }
}
