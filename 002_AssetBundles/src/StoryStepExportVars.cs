/*
 * A non-blocking cutscene step that reads the names and types of variables to export from its
 * command text. It then moves through the start, export and done states.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryStepExportVars : CutsceneStep
{
	public enum ExportState
	{
		start,
		export,
		done
	}

	public List<string> variableNames = new List<string>();
	public List<string> variableTypes = new List<string>();

	public StoryStepExportVars.ExportState currentState;

	public override bool IsDone()
	{
		return currentState == ExportState.done;
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// This adds steps to the enum's ordinal, so Advance(2) from start reaches done.
			currentState = currentState + steps;
		}
	}

	public override string GetStateName()
	{
		return currentState.ToString();
	}

	public StoryStepExportVars(string data)
	{
		Type = CutsceneStep.CommandType.exportVars;
		variableNames = LocalizationTextParser.SplitList(data, "name(", ')', true);
		variableTypes = LocalizationTextParser.SplitList(data, "type(", ')', true);
		// A count mismatch is only logged, and the step is still built.
		if (variableNames.Count != variableTypes.Count)
		{
			GameUtils.LogDebugIfOn("StoryStepExportVars - variable name and type count is different.");
		}
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override bool IsAtTarget()
	{
		// Compares the state's ordinal (start 0, export 1, done 2) with target2.
		return (int)currentState == target2;
	}
}
