/*
 * Builds a cutscene step from command text by reading an optional id(...) and time(...), then
 * scaling the duration by the debug settings factor. Advance then moves the step's state from
 * start to done.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class StopMusicStep : CutsceneStep
{
	public enum WaitState
	{ start, done }

	public StopMusicStep(string command)
	{
		Type = CutsceneStep.CommandType.stopMusic;

		if (command.Contains("id"))
		{
			ObjectId = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
		}

		if (command.Contains("time"))
		{
			DurationSeconds = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
		}

		// Applied even when no time(...) is given, so the default of 2 is scaled too: a factor of
		// 0.5 gives 1 second.
		DurationSeconds *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
	}


	public override bool IsAtTarget() => (int)CurrentState == target2;


	public override bool IsBlocking() => false;


	public override bool IsDone() => CurrentState == WaitState.done;


	/// <summary>
	/// Adds steps to the enum value, so one call from start (0) reaches done (1).
	/// </summary>
	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			CurrentState += steps;
		}
	}


	public override string GetStateName() => CurrentState.ToString();


	public WaitState CurrentState;
	public string    ObjectId        = "";
	public float     DurationSeconds = 2f;
}
