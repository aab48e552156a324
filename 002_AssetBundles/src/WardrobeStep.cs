/*
 * Parses a comma-separated list of integer wardrobe ids from a command string into a non-blocking
 * step that moves from start to done when advanced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WardrobeStep : CutsceneStep
{
	public enum WardrobeStepState
	{
		start,
		done
	}

	public WardrobeStepState state;

	public List<int> wardrobeIds = new List<int>();

	public WardrobeStep(string command)
	{
		Type = CommandType.setWardrobeMeta;
		try
		{
			string text = LocalizationTextParser.ExtractValueAfter(command, "mixlis(", ')', true);
			if (text != null && text.Length > 0)
			{
				string[] array = text.Split(',');
				foreach (string text2 in array)
				{
					// Entries that don't parse are skipped, so "3, x,5" yields 3 and 5.
					if (int.TryParse(text2.Trim(), out var result))
					{
						wardrobeIds.Add(result);
					}
				}
			}
		}
		catch (Exception ex)
		{
			GameUtils.LogException3(ex);
			// Clearing drops any ids added before the failure.
			wardrobeIds.Clear();
		}
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// One call from start (0) with the default step of 1 gives done (1).
			state = (WardrobeStepState)((int)state + steps);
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

	public override bool IsAtTarget()
	{
		return (int)state == target2;
	}

	public override bool IsDone()
	{
		return state == WardrobeStepState.done;
	}
}
