/*
 * Turns two kinds of story script lines into non-blocking cutscene steps: one reads a numeric
 * asset pack id, the other reads parallel lists of emotions and timings plus an optional id and
 * flags. Both steps move through a two-state machine, start then done, and report being at target
 * when their state number equals target2.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UncacheAssetPackStep : CutsceneStep
{
	public StepState CurrentState;

	public enum StepState
	{
		start,
		done
	}

	/// <summary>
	/// Starts at -1 and is then set from whatever the id(...) parse in the constructor returns.
	/// </summary>
	public int AssetPackId = -1;

	public UncacheAssetPackStep(string command)
	{
		Type = CommandType.uncacheAssetPack;
		AssetPackId = LocalizationTextParser.ParseFirstInt(command, "id(", ')', true);
	}

	public override bool IsAtTarget()
	{
		return (int)CurrentState == this.target2;
	}

	/// <summary>
	/// From start, Advance() adds 1 and reaches done; once done, further calls leave the state
	/// alone.
	/// </summary>
	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			CurrentState += steps;
		}
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override string GetStateName()
	{
		return CurrentState.ToString();
	}

	public override bool IsDone()
	{
		return CurrentState == StepState.done;
	}
}

public class EmotionLoopStartStep : CutsceneStep
{
	public StepState CurrentState;

	public enum StepState
	{
		start,
		done
	}

	public List<CharacterEmotion> Emotions = new List<CharacterEmotion>();

	public List<float> Timings = new List<float>();

	public string StepId = "";

	public List<string> Flags = new List<string>();

	public EmotionLoopStartStep(string command)
	{
		Type = CommandType.emotionLoopStart;
		List<string> list = new List<string>();
		// The emotion( form is tried first; a line written with emotions( does not contain
		// emotion( because an s sits before the bracket, so the second branch handles that form.
		if (command.Contains("emotion("))
		{
			list = LocalizationTextParser.SplitList(command, "emotion(", ')', true);
		}
		else if (command.Contains("emotions("))
		{
			list = LocalizationTextParser.SplitList(command, "emotions(", ')', true);
		}
		for (int i = 0; i < list.Count; i++)
		{
			Emotions.Add(AssetAvatarComponent.ParseFaceEmotionE(list[i]));
		}
		if (command.Contains("time"))
		{
			Timings = LocalizationTextParser.ParseFloatListSimple(command, "time(", ')', true);
		}
		// Emotions and Timings pair up by index; a mismatch, e.g. three emotions and two times, is
		// only logged and the step is still built.
		if (Emotions.Count != Timings.Count)
		{
			GameUtils.LogDebugIfOn("StoryStepEmotionLoopStart(): emotionList.Count != timingList.Count.");
		}
		if (command.Contains("id"))
		{
			StepId = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
		}
		if (command.Contains("flags("))
		{
			Flags = LocalizationTextParser.SplitList(command, "flags(", ')', true);
		}
	}

	public override bool IsBlocking()
	{
		return false;
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			CurrentState += steps;
		}
	}

	public override bool IsDone()
	{
		return CurrentState == StepState.done;
	}

	public override bool IsAtTarget()
	{
		return (int)CurrentState == this.target2;
	}

	public override string GetStateName()
	{
		return CurrentState.ToString();
	}
}
