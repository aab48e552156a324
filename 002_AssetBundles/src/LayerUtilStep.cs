/*
 * Parses one script line into a non-blocking layerUtil step. Each keyword found in the line (show,
 * hide, time, delay or wait, amb, mus, musloop, shakescreen, persistent, sfx, sfxloop) fills its
 * field, and absent keywords leave the defaults. Advance moves the step from start to done, and
 * IsAtTarget compares that state with target2.
 */
using System.Collections.Generic;

public class LayerUtilStep : CutsceneStep
{
	public StepState currentState = StepState.start;

	public float Duration;

	public bool SfxLoop;

	public bool MusicLoop;

	public bool Persistent;

	public override bool IsBlocking()
	{
		return false;
	}

	public override string GetStateName()
	{
		return currentState.ToString();
	}

	public override void Advance(int steps = 1)
	{
		if (!IsDone())
		{
			currentState = (StepState)System.Math.Min((int)currentState + steps, (int)StepState.done);
		}
	}

	public override bool IsDone()
	{
		return currentState == StepState.done;
	}

	public List<string> ShowImages = new List<string>();

	public List<string> HideImages = new List<string>();

	/// <summary>
	/// Stays -1 when the line has neither delay nor wait.
	/// </summary>
	public float Delay = -1f;

	public string Music = "";

	public string Ambience = "";

	public string Sfx = "";

	public float ShakeScreen = -1f;

	public LayerUtilStep(string line)
	{
		Type = CommandType.layerUtil;
		if (line.Contains("show("))
		{
			ShowImages = LocalizationTextParser.SplitList(line, "show(", ')', true);
		}
		if (line.Contains("hide("))
		{
			HideImages = LocalizationTextParser.SplitList(line, "hide(", ')', true);
		}
		if (line.Contains("time"))
		{
			// Time and delay values are scaled by the debug time multiplier; if it returned 0.5,
			// time(2) would give 1. ShakeScreen is not scaled.
			Duration = LocalizationTextParser.ParseFirstFloat(line, "time(", ')', true);
			Duration *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
		}
		// Delay takes precedence over wait, so wait is read only when delay is absent.
		if (line.Contains("delay"))
		{
			Delay = LocalizationTextParser.ParseFirstFloat(line, "delay(", ')', true);
			Delay *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
		}
		else if (line.Contains("wait"))
		{
			Delay = LocalizationTextParser.ParseFirstFloat(line, "wait(", ')', true);
			Delay *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
		}
		if (line.Contains("amb"))
		{
			Ambience = LocalizationTextParser.ExtractValueAfter(line, "amb(", ')', true);
		}
		// Contains("mus") also matches musloop, so this branch runs for musloop lines too; Music
		// is still read from a mus( segment.
		if (line.Contains("mus"))
		{
			Music = LocalizationTextParser.ExtractValueAfter(line, "mus(", ')', true);
		}
		if (line.Contains("musloop"))
		{
			// Only the integer 1 turns looping on; any other value leaves it false.
			MusicLoop = LocalizationTextParser.ParseFirstInt(line, "musloop(", ')', true) == 1;
		}
		if (line.Contains("shakescreen"))
		{
			ShakeScreen = LocalizationTextParser.ParseFirstFloat(line, "shakescreen(", ')', true);
		}
		if (line.Contains("persistent"))
		{
			Persistent = LocalizationTextParser.ParseFirstInt(line, "persistent(", ')', true) == 1;
		}
		if (line.Contains("sfx"))
		{
			Sfx = LocalizationTextParser.ExtractValueAfter(line, "sfx(", ')', true);
		}
		if (line.Contains("sfxloop"))
		{
			SfxLoop = LocalizationTextParser.ParseFirstInt(line, "sfxloop(", ')', true) == 1;
		}
	}

	public override bool IsAtTarget()
	{
		return currentState == (StepState)target2;
	}

	public enum StepState
	{
		start = 0,
		done = 1
	}
}
