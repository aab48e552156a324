/*
 * A chat cutscene step that reads its display options from a script command when built, then runs
 * from start to done through Advance. Options it doesn't find keep the field defaults.
 * LocalizedLine02 later turns the stored per-language title into text for the current language.
 */
using System;
using System.Collections.Generic;

public class ChatMetaStep : CutsceneStep
{
	public string LocalizedLine02()
	{
		// A null array, a null entry or an empty title for the selected language falls back to the
		// placeholder below.
		bool flag = this.localizedTitles != null && this.localizedTitles[(int)LanguageManager.Instance.GetSelectedLanguage()] != null && this.localizedTitles[(int)LanguageManager.Instance.GetSelectedLanguage()].Length > 0;
		string result;
		if (flag)
		{
			// The pilcrow payload is extracted first, then full-width punctuation is normalized,
			// then markup tokens are replaced.
			result = LocalizationTextParser.ReplaceMarkupTokens(LocalizationTextParser.NormalizeFullWidthPunctuation(LocalizationTextParser.ExtractPilcrowPayload(this.localizedTitles[(int)LanguageManager.Instance.GetSelectedLanguage()])));
		}
		else
		{
			result = "string_not_found";
		}
		return result;
	}

	public override void Advance(int amount = 1)
	{
		if (!this.IsDone())
		{
			this.State = (ChatMetaStep.MessagePhase)(this.State + amount);
		}
	}

	public override bool IsAtTarget()
	{
		return (int)this.State == this.target2;
	}

	public override bool IsDone()
	{
		return this.State == ChatMetaStep.MessagePhase.done;
	}

	public ChatMetaStep(string command)
	{
		this.Type = CutsceneStep.CommandType.chatMeta;
		this.Source = command;
		// Each option is found by substring presence, so its value is parsed whenever the key's
		// name appears anywhere in the command.
		if (command.Contains("title"))
		{
			this.localizedTitles = LocalizationTextParser.SplitLanguageText(LocalizationTextParser.ExtractValueAfter(command, "title(", ')', false), false);
		}
		if (command.Contains("speed"))
		{
			this.Speed = StoryChatManager.StringToChatMessageInputSpeed(LocalizationTextParser.ExtractValueAfter(command, "speed(", ')', true));
			// Any parsed speed other than the enum's default value becomes fast, so Speed ends up
			// either that default or fast.
			if (this.Speed != default(TransitionSpeed))
			{
				this.Speed = TransitionSpeed.fast;
			}
		}
		if (command.Contains("showtimestamps"))
		{
			// A flag is true only when the first integer in its parentheses is exactly 1, so 0 or
			// 2 gives false.
			this.ShowTimestamps = (LocalizationTextParser.ParseFirstInt(command, "showtimestamps(", ')', true) == 1);
		}
		if (command.Contains("playericon"))
		{
			this.PlayerIcon = LocalizationTextParser.ExtractValueAfter(command, "playericon(", ')', true);
		}
		if (command.Contains("systemicon"))
		{
			this.SystemIcon = LocalizationTextParser.ExtractValueAfter(command, "systemicon(", ')', true);
		}
		if (command.Contains("shownames"))
		{
			this.ShowNames = (LocalizationTextParser.ParseFirstInt(command, "shownames(", ')', true) == 1);
		}
		if (command.Contains("isautomatic"))
		{
			this.IsAutomatic = (LocalizationTextParser.ParseFirstInt(command, "isautomatic(", ')', true) == 1);
		}
		if (command.Contains("sessionassets"))
		{
			this.SessionAssets = LocalizationTextParser.SplitList(command, "sessionassets(", ')', true);
		}
		if (command.Contains("isoffscreen"))
		{
			this.IsOffscreen = (LocalizationTextParser.ParseFirstInt(command, "isoffscreen(", ')', true) == 1);
		}
	}

	public override string GetStateName()
	{
		return this.State.ToString();
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public ChatMetaStep.MessagePhase State;

	public bool ShowTimestamps;

	public bool ShowNames;

	public TransitionSpeed Speed = TransitionSpeed.normal;

	public string PlayerIcon = "";

	public string SystemIcon = "";

	/// <summary>
	/// This defaults to true, so a step without isautomatic(...) plays automatically.
	/// </summary>
	public bool IsAutomatic = true;

	public List<string> SessionAssets = new List<string>();

	public bool IsOffscreen;

	public string Source = "";

	/// <summary>
	/// The array is indexed by the selected language's integer value and is filled only when the
	/// command contains title.
	/// </summary>
	private string[] localizedTitles;

	public enum MessagePhase
	{
		start,
		done
	}
}
