/*
 * A non-blocking cutscene step of type takeEnvSnapshot whose Phase counts from start to done and
 * reports its number as the state name.
 */
using System;
using UnityEngine;

public class TakeEnvSnapshotStep : CutsceneStep
{
	public TakeEnvSnapshotStep(string name):base()
	{
		Type = CommandType.takeEnvSnapshot;
	}

	public override void Advance(int step = 1)
	{
		if(!IsDone())
		{
			Phase += step;
		}
	}

	public override string GetStateName()
	{
		return Phase.ToString();
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsDone()
	{
		return Phase == StepPhase.done;
	}

	public override bool IsAtTarget()
	{
		// Compares the phase number, 0 or 1, with target2.
		return (int)Phase == target2;
	}

	public enum StepPhase
	{
		start = 0,
		done = 1,
	}

	public StepPhase Phase = StepPhase.start;
}
