/*
 * A cutscene step that shows a list of story choices and moves through display states until done.
 * Each choice becomes a row reader, built from runtime choice text or as empty placeholders. Hint
 * metadata can later set each row's active index, and rows can be trimmed from the end.
 */
using System.Collections.Generic;
using Ink.Runtime;

public class StoryChoiceList : CutsceneStep
{
	/// <summary>
	/// Member order is the step sequence, because Advance adds to the integer value.
	/// </summary>
	public enum ChoiceState
	{
		show,
		showChoice,
		waitForInput,
		executeChoice,
		fadeIn,
		fadeOut,
		hide,
		done
	}

	/// <summary>
	/// Stays -1 until OnCheckpointReached stores an index.
	/// </summary>
	private int checkpoint = -1;

	public List<StoryRowReader> Choices = new List<StoryRowReader>();

	public StoryStepChoiceMeta ChoiceSource;

	public ChoiceState State;

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			// For example, from show with steps 2 the state becomes waitForInput.
			State = (ChoiceState)((int)State + steps);
		}
	}

	public StoryChoiceList(List<Choice> choices)
	{
		Type = CommandType.choiceExtended;
		Choices = new List<StoryRowReader>();
		for (int i = 0; i < choices.Count; i++)
		{
			StoryRowReader row = new StoryRowReader();
			row.SourceChoice = choices[i];
			row.Rows = LocalizationTextParser.SplitLanguageText(choices[i].text, false);
			row.StripColonPrefix();
			Choices.Add(row);
		}
	}

	public override bool IsBlocking()
	{
		return State == ChoiceState.waitForInput;
	}

	public override bool IsDone()
	{
		return State == ChoiceState.done;
	}

	public override int GetCheckpoint()
	{
		return checkpoint;
	}

	public override string GetStateName()
	{
		return State.ToString();
	}

	public override void OnCheckpointReached(int checkpointIndex)
	{
		checkpoint = checkpointIndex;
	}

	public void UpdateAllChoiceLabelsRaw()
	{
		if (BaseCount == 0)
		{
			return;
		}
		try
		{
			if (ChoiceSource != null)
			{
				for (int i = 0; i < Choices.Count; i++)
				{
					// Choices without a matching hint keep their current ActiveIndex.
					if (i < ChoiceSource.Hints.Count)
					{
						Choices[i].ActiveIndex = LocalizationTextParser.HintNameToIndex(ChoiceSource.Hints[i]);
					}
				}
			}
		}
		catch (System.Exception e)
		{
			// Exceptions are logged and not rethrown, so rows updated before the failure keep
			// their new index.
			GameUtils.LogException3(e);
		}
	}

	public override bool IsAtTarget()
	{
		return (int)State == target2;
	}

	public void RemoveTrailingExtendedChoices(int count)
	{
		if (count > 0)
		{
			// With 5 choices and count 2, indices 3 and 4 are removed; a count not below
			// Choices.Count removes nothing.
			if (Choices.Count > count)
			{
				Choices.RemoveRange(Choices.Count - count, count);
			}
		}
		else
		{
			GameUtils.LogDebugIfOn("StoryStepChoiceExtended.RemoveChoiceAtEnd - _choicesToRemove is <= 0.");
		}
	}

	public StoryChoiceList(int choiceCount)
	{
		Type = CommandType.choiceExtended;
		Choices = new List<StoryRowReader>();
		for (int i = 0; i < choiceCount; i++)
		{
			StoryRowReader item = new StoryRowReader
			{
				SourceChoice = null,
				Rows = null
			};
			Choices.Add(item);
		}
	}
}
