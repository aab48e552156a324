/// <summary>
/// Pause step whose length is read from the step text and scaled by a debug time factor; it never
/// blocks, and each Advance moves its state from start toward done.
/// </summary>
public class ChatDelayStep : CutsceneStep
{
	public WaitState state;
	public float duration;
	public override bool IsAtTarget()
	{
		// Compares the enum's integer value, where start is 0 and done is 1.
		return (int)state == target2;
	}

	public ChatDelayStep(string text)
	{
		Type = CommandType.chatDelay;
		duration = LocalizationTextParser.ParseFirstFloat(text, "time(", ')', true);
		duration *= AppManager.Instance.debugSettings.GetTimeScale(1f);
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override string GetStateName()
	{
		return state.ToString();
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// Steps add directly to the enum value, so one step from start gives done.
			state = (WaitState)((int)state + steps);
		}
	}

	public override bool IsDone()
	{
		return state == WaitState.done;
	}

	public enum WaitState
	{
		start,
		done
	}
}
