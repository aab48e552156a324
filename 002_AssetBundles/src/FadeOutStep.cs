/*
 * Turns a command string into the timings of an npcFadeOut step: the number inside time(...)
 * becomes duration, and the number inside delay(...) becomes delayDuration, each scaled by the
 * debug time multiplier. The step never blocks, and Advance moves its FadeOutState forward until
 * it reaches done.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FadeOutStep : CutsceneStep
{
    public enum FadeOutState
    {
        start = 0,
        fadeOutDone = 1,
        delayBeforeDone = 2,
        done = 3
    }

    public FadeOutState state;
    public float duration = 1f;
    public float delayDuration = 0f;

    public override bool IsDone()
    {
        return state == FadeOutState.done;
    }

    public FadeOutStep(string param)
    {
        Type = CommandType.npcFadeOut;

        if (param.Contains("time("))
        {
            duration = LocalizationTextParser.ParseFirstFloat(param, "time(", ')', true);
        }
        duration *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);

        // Contains matches "delay" anywhere in the string; when it is absent, delayDuration stays
        // 0.
        if (param.Contains("delay"))
        {
            delayDuration = LocalizationTextParser.ParseFirstFloat(param, "delay(", ')', true);
            delayDuration *= AppManager.Instance.debugSettings.GetTimeMultiplier(1f);
        }
    }

    public override string GetStateName()
    {
        return state.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int amount = 1)
    {
        if (!IsDone())
        {
            // Adds to the enum's underlying int, so from start, Advance(1) gives fadeOutDone and
            // Advance(3) gives done.
            state += amount;
        }
    }

    public override bool IsAtTarget()
    {
        return (int)state == target2;
    }
}
