/// <summary>
/// A non-blocking cutscene step of type hideAds. Its command text carries no parameters, and it
/// moves from start to done through Advance.
/// </summary>
public class HideAdsStep : CutsceneStep
{
    public HideAdsStepState State;

    public HideAdsStep(string commandText)
    {
        Type = CommandType.hideAds;
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    /// <summary>
    /// From start (0), one Advance() reaches done (1), and the IsDone guard then stops any further
    /// change.
    /// </summary>
    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            State += amount;
        }
    }

    public override bool IsDone()
    {
        return State == HideAdsStepState.done;
    }

    /// <summary>
    /// target2 is inherited from CutsceneStep and is compared with the numeric state.
    /// </summary>
    public override bool IsAtTarget()
    {
        return (int)State == target2;
    }

    public enum HideAdsStepState
    {
        start,
        done
    }
}
