/*
 * A two-phase cutscene step that Advance moves from start to done. It never blocks, and its
 * constructor only sets the command type, ignoring the command text.
 */
using System;
using UnityEngine;

public class UseMappingV2Step : CutsceneStep
{
	public UseMappingV2Step.StepPhase State;

	public override string GetStateName()
	{
		return this.State.ToString();
	}

	public override void Advance(int amount = 1)
	{
		if (!this.IsDone())
		{
			this.State = (UseMappingV2Step.StepPhase)(this.State + amount);
		}
	}

	public override bool IsDone()
	{
		return this.State == UseMappingV2Step.StepPhase.done;
	}

	public override bool IsAtTarget()
	{
		// Compares the phase's integer value (start 0, done 1) with target2 from the base class.
		return (int)this.State == this.target2;
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public UseMappingV2Step(string command)
	{
		this.Type = CutsceneStep.CommandType.useMappingV2;
	}

	public enum StepPhase
	{
		start,
		done
	}
}
