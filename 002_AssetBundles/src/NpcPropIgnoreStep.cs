/*
 * Turns a script line into a non-blocking npcPropIgnore step holding the ids from its id(...)
 * segments; it moves once from start to done, and IsAtTarget compares that state with target2.
 */
using System.Collections.Generic;
using UnityEngine;

public class NpcPropIgnoreStep : CutsceneStep
{
	public StepState currentState = StepState.start;

	public List<string> targetIds = new List<string>();

	public NpcPropIgnoreStep(string line)
	{
		Type = CommandType.npcPropIgnore;
		targetIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
	}

	public override void Advance(int steps = 1)
	{
		// Once the step is done, further Advance calls are ignored; from start, one step gives
		// done.
		if (!IsDone())
		{
			currentState = (StepState)System.Math.Min((int)currentState + steps, (int)StepState.done);
		}
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsDone()
	{
		return currentState == StepState.done;
	}

	public override string GetStateName()
	{
		return currentState.ToString();
	}

	public override bool IsAtTarget()
	{
		return currentState == (StepState)target2;
	}

	public enum StepState
	{
		start = 0,
		done = 1
	}
}
