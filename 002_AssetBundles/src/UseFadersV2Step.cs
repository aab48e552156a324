/*
 * Non-blocking cutscene step that moves a two-value fader phase forward and reports the phase
 * name, whether it is done, and whether its integer value matches a target.
 */
using System;

public class UseFadersV2Step : CutsceneStep
{
	public override bool IsAtTarget()
	{
		return (int)this.CurrentPhase == target2;
	}

	public override bool IsDone()
	{
		return this.CurrentPhase == UseFadersV2Step.FaderPhase.done;
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public UseFadersV2Step(string name)
	{
		this.Type = CutsceneStep.CommandType.useFadersV2;
	}

	public override string GetStateName()
	{
		return this.CurrentPhase.ToString();
	}

	public override void Advance(int steps = 1)
	{
		if (!this.IsDone())
		{
			// Adds steps to the enum's integer value, so from start one step reaches done; once at
			// done, later calls change nothing.
			this.CurrentPhase += steps;
		}
	}

	public enum FaderPhase
	{
		start,
		done
	}

	public FaderPhase CurrentPhase;
}
