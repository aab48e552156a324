/// <summary>
/// A non-blocking cutscene step that moves from start to done. Advance adds the step count to the
/// stage's number and does nothing once done is reached. IsAtTarget compares that number with
/// target2, and the stage name is reported as its enum text.
/// </summary>
public class UseEmotionsV2Step : CutsceneStep
{
    public UseEmotionsV2Step.Stage currentStage;

    public UseEmotionsV2Step(string data)
    {
        base.Type = CutsceneStep.CommandType.useEmotionsV2;
    }

    public enum Stage
    {
        start,
        done
    }

    public override bool IsAtTarget()
    {
        return (int)this.currentStage == this.target2;
    }

    public override bool IsDone()
    {
        return this.currentStage == UseEmotionsV2Step.Stage.done;
    }

    public override void Advance(int steps = 1)
    {
        if (!this.IsDone())
        {
            this.currentStage = (UseEmotionsV2Step.Stage)((int)this.currentStage + steps);
        }
    }

    public override string GetStateName()
    {
        return this.currentStage.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }
}
