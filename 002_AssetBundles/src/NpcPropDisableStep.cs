/// <summary>
/// Parses the id(...) entries of a script line into IdValues at construction. Advance then moves
/// the step from start to done, and IsAtTarget compares the state's ordinal with target2.
/// </summary>
public class NpcPropDisableStep : CutsceneStep
{
	public enum StepState
	{
		start,
		done
	}

	/// <summary>
	/// Hides the base State, so GetStateName, IsAtTarget and IsDone read this enum.
	/// </summary>
	public new NpcPropDisableStep.StepState State;

	public override string GetStateName()
	{
		return State.ToString();
	}

	public override bool IsAtTarget()
	{
		return (int)State == target2;
	}

	public System.Collections.Generic.List<string> IdValues = new System.Collections.Generic.List<string>();

	public NpcPropDisableStep(string text)
	{
		Type = CutsceneStep.CommandType.npcPropDisable;
		IdValues = LocalizationTextParser.SplitList(text, "id(", ')', true);
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			State = (NpcPropDisableStep.StepState)((int)State + steps);
		}
	}

	public override bool IsDone()
	{
		return State == NpcPropDisableStep.StepState.done;
	}
}
