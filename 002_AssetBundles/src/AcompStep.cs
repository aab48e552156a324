/*
 * One line spoken by a non-player character. Built from an Ink line whose tags name the character
 * ("story..char.." tag), its entry and leave expressions and an optional "bubble" tag; the text
 * holds one "Name: text" pair per language marker. Progress lives in State, which Advance moves on.
 */
using System.Collections.Generic;

public class AcompStep : CutsceneStep
{
	public enum DialogueState
	{
		show,
		waitForEnvmove,
		showCharacter,
		waitForInput,
		hide,
		done
	}

	private string[] _texts;
	private string[] _titles;
	private int _index = -1;

	/// <summary>
	/// Asset id of the speaking character, the tag holding "story" and "char".
	/// </summary>
	public string NpcId;
	public string EnterEmotion;
	public string LeaveEmotion;
	public bool HasCustomBubble;
	public DialogueState State;

	public AcompStep(string text, List<string> tags)
	{
		Type = CommandType.dialogNonPlayerCharacter;
		if (tags.Contains("bubble"))
		{
			HasCustomBubble = true;
			tags.Remove("bubble");
		}
		List<string> lines = new List<string>(tags);
		NpcId = LocalizationTextParser.FindStoryCharLine(lines);
		lines.Remove(NpcId);
		EnterEmotion = LocalizationTextParser.TakeFirstExpressionFromLines(lines).ToString();
		LeaveEmotion = LocalizationTextParser.TakeFirstExpressionFromLines(lines).ToString();

		string[] languageTexts = LocalizationTextParser.SplitLanguageText(text, true);
		_texts = new string[32];
		_titles = new string[32];
		for (int i = 0; i < 32; i++)
		{
			string[] pair = LocalizationTextParser.SplitColonPair(LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(languageTexts[i]))));
			_texts[i] = pair[0].Replace("\\\"", "\"");
			_titles[i] = pair[1];
		}
		// A language with text but no name borrows the name of the first language that has one.
		for (int i = 0; i < 32; i++)
		{
			if (_titles[i].Length == 0 && _texts[i].Length != 0)
			{
				for (int j = 0; j < 32; j++)
				{
					if (_titles[j].Length != 0)
					{
						_titles[i] = _titles[j];
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The speaker's name in the selected language.
	/// </summary>
	public string GetTitleText()
	{
		return _titles[(int)LanguageManager.Instance.GetSelectedLanguage()];
	}

	/// <summary>
	/// The spoken text in the selected language.
	/// </summary>
	public string GetBodyText()
	{
		return _texts[(int)LanguageManager.Instance.GetSelectedLanguage()];
	}

	public override void Advance(int amount = 1)
	{
		if (!IsDone())
		{
			State = (DialogueState)System.Math.Min((int)State + amount, (int)DialogueState.done);
		}
	}

	public override bool IsBlocking()
	{
		return State == DialogueState.waitForInput;
	}

	public override bool IsDone()
	{
		return State == DialogueState.done;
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
		return _index;
	}

	public override void OnCheckpointReached(int index)
	{
		_index = index;
	}
}
