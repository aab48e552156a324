/*
 * Builds a non-blocking ambient-sound step from a command string by reading its id and an optional
 * time limit, then moves from start to done as the cutscene advances it.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayAmbientStep : CutsceneStep
{
	public enum StepState
	{
		start,
		done
	}

	public StepState state;

	public string stepId = "";

	/// <summary>
	/// Stays -1 when the command contains no time value.
	/// </summary>
	public float timeLimit = -1f;

	public PlayAmbientStep(string command)
	{
		Type = CommandType.playAmbient;
		stepId = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
		if (command.Contains("time"))
		{
			timeLimit = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
			// Scales the parsed limit by the factor returned from the debug settings.
			timeLimit *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
		}
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			state = (StepState)((int)state + steps);
		}
	}

	public override string GetStateName()
	{
		return state.ToString();
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsDone()
	{
		return state == StepState.done;
	}

	public override bool IsAtTarget()
	{
		return (int)state == target2;
	}
}
