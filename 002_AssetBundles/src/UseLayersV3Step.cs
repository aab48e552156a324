/// <summary>
/// Cutscene step with two stages that never blocks and counts as done once CurrentStage reaches
/// done.
/// </summary>
public class UseLayersV3Step : CutsceneStep
{
	public enum ProgressStage
	{
		start = 0,
		done = 1
	}

	public ProgressStage CurrentStage;

	public UseLayersV3Step(string data)
	{
		Type = CommandType.useLayersV3;
	}

	public override string GetStateName()
	{
		return CurrentStage.ToString();
	}

	public override bool IsAtTarget()
	{
		// Compares the stage's integer value with target2 from the base class, so start matches 0
		// and done matches 1.
		return (int)CurrentStage == target2;
	}

	public override bool IsDone()
	{
		return CurrentStage == ProgressStage.done;
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// Adds steps to the enum's integer value without stopping at done.
			CurrentStage = (ProgressStage)((int)CurrentStage + steps);
		}
	}
}
