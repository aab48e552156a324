/// <summary>
/// A non-blocking delay step whose constructor reads its length from the command's time(...) value,
/// scaled by a debug multiplier, and whose Advance moves its state from start to done.
/// </summary>
public class TimedWait : CutsceneStep
{
	public enum WaitState
	{
		start,
		done
	}

	public TimedWait.WaitState currentState;

	public float duration;

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsDone()
	{
		return this.currentState == TimedWait.WaitState.done;
	}

	public TimedWait(string command)
	{
		this.Type = CutsceneStep.CommandType.delay;
        duration = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
        duration *= AppManager.Instance.debugSettings.GetDelayMultiplier(1f);
    }

	public override bool IsAtTarget()
	{
		// Compares the state's ordinal with target2, so a target2 of 1 means done.
		return (int)this.currentState == this.target2;
	}

	public override string GetStateName()
	{
		return this.currentState.ToString();
	}

	public override void Advance(int steps = 1)
	{
		if (!this.IsDone())
		{
			// Steps add to the enum ordinal, so one step from start (0) gives done (1).
			this.currentState = (TimedWait.WaitState)((int)this.currentState + steps);
		}
	}
}
