/*
 * Turns a cutscene command string into fade settings, then tracks the step through fade-in,
 * fade-out and done stages. The runner compares the stage against target2 and advances it, and the
 * step never blocks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using UnityEngine.SceneManagement;

public class ScreenFadeCommand : CutsceneStep
{
    public enum FadeStage
    {
        fadeIn,
        fadeOut,
        done
    }

    public FadeStage CurrentStage;
    public bool LoopSfx;
    public bool IsActive;

    public override bool IsAtTarget()
    {
        // The stage's enum ordinal (fadeIn 0, fadeOut 1, done 2) is compared with target2.
        return (int)CurrentStage == target2;
    }

    public override string GetStateName()
    {
        return CurrentStage.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public float Duration = 1;
    public string FadeColor = "black";
    public string Music = "";
    public string Sfx = "";

    public ScreenFadeCommand(string r)
    {
        Type = CutsceneStep.CommandType.environmentFade;
        // Each setting is parsed only when its keyword appears in the string; otherwise the field
        // default is kept, e.g. Duration stays 1.
        if (r.Contains("time"))
        {
            Duration = LocalizationTextParser.ParseFirstFloat(r, "time(", ')', true);
        }

        // Scaling runs after parsing, so it changes both parsed and default durations.
        Duration *= AppManager.Instance.debugSettings.TimeScale(1);

        if (r.Contains("sfx"))
        {
            Sfx = LocalizationTextParser.ExtractValueAfter(r, "sfx(", ')', true);
        }

        if (r.Contains("sfxloop"))
        {
            LoopSfx = LocalizationTextParser.ParseFirstInt(r, "sfxloop(", ')', true) == 1;
        }

        if (r.Contains("mus"))
        {
            Music = LocalizationTextParser.ExtractValueAfter(r, "mus(", ')', true);
        }

        // A fade( entry takes precedence over color( and only its first list item is used; a
        // string with neither sets the colour to black.
        if (r.Contains("fade"))
        {
            List<string> fade = LocalizationTextParser.SplitList(r, "fade(", ')', true);
            if (fade.Count > 0)
            {
                FadeColor = fade[0];
            }
        }
        else if (r.Contains("color"))
        {
            List<string> fade = LocalizationTextParser.SplitList(r, "color(", ')', true);
            if (fade.Count > 0)
            {
                FadeColor = fade[0];
            }
        }
        else
        {
            FadeColor = "black";
        }
    }

    public override void Advance(int add = 1)
    {
        // Once done, further calls leave the stage unchanged.
        if (!IsDone())
            CurrentStage += add;
    }

    public override bool IsDone()
    {
        return CurrentStage == FadeStage.done;
    }
}
