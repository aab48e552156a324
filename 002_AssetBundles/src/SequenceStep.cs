/*
 * A two-phase cutscene step that Advance moves from start to done. It never blocks, and its
 * constructor only sets the command type, ignoring the command text.
 */
using System;
using UnityEngine;

public class SequenceStep : CutsceneStep
{
	public SequenceStep.StepPhase State;

	public override string GetStateName()
	{
		return this.State.ToString();
	}

	public override void Advance(int amount = 1)
	{
		if (!this.IsDone())
		{
			this.State = (SequenceStep.StepPhase)(this.State + amount);
		}
	}

	public override bool IsDone()
	{
		return this.State == SequenceStep.StepPhase.done;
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

	public SequenceStep(string command)
	{
		this.Type = CutsceneStep.CommandType.useMappingV2;
	}

	public enum StepPhase
	{
		start,
		done
	}
}
