/*
 * The choice step of a one-to-many choice: the line's Ink choices as rows, the choice meta that
 * the preceding $CHOICEMETAONETOMANY line gave, and the index of the choice the player took.
 * It moves through the same states as StoryChoiceList.
 */
using System.Collections.Generic;
using Ink.Runtime;

public class ChoiceContext : CutsceneStep
{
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
	/// Index of the choice taken; -1 until one is taken.
	/// </summary>
	private int checkpoint = -1;

	public List<StoryRowReader> ChoiceTexts = new List<StoryRowReader>();

	public StoryChoiceMeta Meta;

	public ChoiceState State;

	public ChoiceContext(List<Choice> choices)
	{
		Type = CommandType.choiceExtendedOneToMany;
		for (int i = 0; i < choices.Count; i++)
		{
			StoryRowReader row = new StoryRowReader();
			row.SourceChoice = choices[i];
			row.Rows = LocalizationTextParser.SplitLanguageText(choices[i].text, false);
			row.StripColonPrefix();
			ChoiceTexts.Add(row);
		}
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			State = (ChoiceState)((int)State + steps);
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

	public override bool IsAtTarget()
	{
		return (int)State == target2;
	}

	public override string GetStateName()
	{
		return State.ToString();
	}

	public override int GetCheckpoint()
	{
		return checkpoint;
	}

	public override void OnCheckpointReached(int checkpointIndex)
	{
		checkpoint = checkpointIndex;
	}
}
