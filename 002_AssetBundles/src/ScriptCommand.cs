/*
 * Parses one layer-hide script line into fade, timing, audio and shake settings, then moves
 * through a two-state progress from start to done as it is advanced. Each setting is read only
 * when its keyword appears in the line. Settings that are absent keep their field defaults, such
 * as -1 for Delay and ShakeAmount and a starting alpha of 1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ScriptCommand : CutsceneStep
{
    public enum ProgressState { start, done }
    public ProgressState Status;

    public float AlphaTarget;
    public float Duration;
    public List<string> TargetIds = new List<string>();
    public float AlphaStart = 1;
    public float Delay = -1;
    public bool SfxLoop;
    public bool MusicLoop;
    public string MusicName = "";
    public string AmbienceName = "";
    public string SfxName = "";
    public float ShakeAmount = -1;
    public bool Persistent;
    public override bool IsAtTarget()
    {
        // Compares the numeric state (start is 0, done is 1) with target2 from the base step.
        return (int)Status == target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    /// <summary>
    /// Adds steps to the enum value only while the command is not done; a single step from start
    /// reaches done.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (IsDone() == false)
        {
            Status += steps;
        }
    }

    public override bool IsDone()
    {
        return Status == ProgressState.done;
    }

    public override string GetStateName()
    {
        // Concatenating with an empty string yields the enum member name, e.g. "start".
        return Status + "";
    }

    public ScriptCommand(string line)
    {
        Type = CommandType.layerHide;
        if (line.Contains("id("))
        {
            // Every id(...) value becomes a target; without id( the list stays empty.
            TargetIds = LocalizationTextParser.SplitList(line, "id(", ')', true);
        }
        if (line.Contains("alpha"))
        {
            // The first alpha value sets the start and the second sets the target; e.g. alpha(1,0)
            // fades from 1 to 0, and a single value leaves the target at 0.
            var alphaValues = LocalizationTextParser.SplitList(line, "alpha(", ')', true);
            if (alphaValues.Count > 0)
            {
                AlphaStart = float.Parse(alphaValues[0], CultureInfo.InvariantCulture);
            }
            if (alphaValues.Count > 1)
            {
                AlphaTarget = float.Parse(alphaValues[1], CultureInfo.InvariantCulture);
            }
        }
        if (line.Contains("time"))
        {
            // The duration is scaled by the debug speed multiplier; e.g. time(2) with a multiplier
            // of 0.5 gives 1.
            Duration = LocalizationTextParser.ParseFirstFloat(line, "time(", ')', true);
            Duration *= AppManager.Instance.debugSettings.GetSpeedMultiplier(1f);
        }
        // delay takes precedence, and wait is read only when delay is absent; either one is scaled
        // like the duration.
        if (line.Contains("delay"))
        {
            Delay = LocalizationTextParser.ParseFirstFloat(line, "delay(", ')', true);
            Delay *= AppManager.Instance.debugSettings.GetSpeedMultiplier(1f);
        }
        else if (line.Contains("wait"))
        {
            Delay = LocalizationTextParser.ParseFirstFloat(line, "wait(", ')', true);
            Delay *= AppManager.Instance.debugSettings.GetSpeedMultiplier(1f);
        }
        if (line.Contains("amb"))
        {
            AmbienceName = LocalizationTextParser.ExtractValueAfter(line, "amb(", ')', true);
        }
        if (line.Contains("mus"))
        {
            MusicName = LocalizationTextParser.ExtractValueAfter(line, "mus(", ')', true);
        }
        if (line.Contains("musloop"))
        {
            // The loop and persistence flags become true only for the value 1, and any other
            // number leaves them false.
            MusicLoop = LocalizationTextParser.ParseFirstInt(line, "musloop(", ')', true) == 1;
        }
        if (line.Contains("shakescreen"))
        {
            ShakeAmount = LocalizationTextParser.ParseFirstFloat(line, "shakescreen(", ')', true);
        }
        if (line.Contains("persistent"))
        {
            Persistent = LocalizationTextParser.ParseFirstInt(line, "persistent(", ')', true) == 1;
        }
        if (line.Contains("sfx"))
        {
            SfxName = LocalizationTextParser.ExtractValueAfter(line, "sfx(", ')', true);
        }
        if (line.Contains("sfxloop"))
        {
            SfxLoop = LocalizationTextParser.ParseFirstInt(line, "sfxloop(", ')', true) == 1;
        }
    }
}
