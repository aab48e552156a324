/*
 * Holds a story-script fade step, parsed from its command text into a fade time, a color, a music
 * name, a sound effect name and a loop flag. The time defaults to 1 and is then multiplied by the
 * debug speed factor: time(2) under a factor of 0.5 gives 1. The step has only fadeOut and done
 * states and never blocks the script.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EnvironmentFadeStep : CutsceneStep
{
    public enum EnvironmentFadeStepState
    {
        fadeOut = 0,
        done
    }

    public EnvironmentFadeStepState State;

    public bool IsEnabled;
    public bool SfxLoop;

    public override bool IsAtTarget()
    {
        return (int) State == target2;
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override void Advance(int s = 1)
    {
        if (!IsDone())
        {
            State = (EnvironmentFadeStepState) ((int) State + s);
        }
    }

    public override bool IsBlocking()
    {
        return false;
    }
	
	public string FadeColor = "black";
    public string MusicName = "";
    public string SfxName = "";
    public float FadeTime = 1f;

    public EnvironmentFadeStep(string fullCommand)
    {
        Type = CutsceneStep.CommandType.environmentFadeDst;
        if (fullCommand.Contains("time"))
        {
            FadeTime = LocalizationTextParser.ParseFirstFloat(fullCommand, "time(", ')', true);
        }

        //apply speed factor. If you have 2x speed, the time will be shorter
        FadeTime *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);

        // Contains is a plain substring test, so a command with only sfxloop(...) also enters this
        // branch.
        if (fullCommand.Contains("sfx"))
        {
            SfxName = LocalizationTextParser.ExtractValueAfter(fullCommand, "sfx(", ')', true);
        }

        if (fullCommand.Contains("sfxloop"))
        {
            // Only the value 1 turns looping on; any other number leaves it false.
            SfxLoop = LocalizationTextParser.ParseFirstInt(fullCommand, "sfxloop(", ')', true) == 1;
        }

        if (fullCommand.Contains("mus"))
        {
            MusicName = LocalizationTextParser.ExtractValueAfter(fullCommand, "mus(", ')', true);
        }

        // fade(...) takes precedence over color(...). Only the first item of the parsed list is
        // kept, and an empty list leaves the default black in place.
        if (fullCommand.Contains("fade"))
        {
            var definitions = LocalizationTextParser.SplitList(fullCommand, "fade(", ')', true);
            if (definitions.Count > 0)
            {
                FadeColor = definitions[0];
            }
        }
        else if (fullCommand.Contains("color"))
        {
            var definitions = LocalizationTextParser.SplitList(fullCommand, "color(", ')', true);
            if (definitions.Count > 0)
            {
                FadeColor = definitions[0];
            }
        }
        else
        {
            FadeColor = "black";
        }
    }

    public override bool IsDone()
    {
        return State == EnvironmentFadeStepState.done;
    }
}
