/*
 * Tracks a non-blocking fade-in cutscene step that moves from start to done as it is advanced. Its
 * duration is the float parsed from the command's time(...) text, multiplied by a value from the
 * debug settings.
 */
using System;



using UnityEngine;

using UnityEngine.UI;





using DG.Tweening;

using TMPro;


public class NpcFadeInStep : CutsceneStep {

	public enum StepState {
		start,
		done
	}

	public StepState state;

	public float Duration = 1f;

	public NpcFadeInStep(string command)
	{
		Type = CutsceneStep.CommandType.npcFadeIn;
		if (command.Contains("time("))
		{
			Duration = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
		}
		Duration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
	}

	public override string GetStateName()
	{
		return state.ToString();
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsAtTarget()
	{
		return state == ((StepState)target2);
	}

	/// <summary>
	/// Adds the step count to the enum's underlying value, and does nothing once the state is done.
	/// </summary>
	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			state = state + steps;
		}
	}

	public override bool IsDone()
	{
		return state == StepState.done;
	}
}
