/*
 * Holds a story-script step that records a skin id from id(...) and a variable name from set(...)
 * in its command text. It moves once from start to done and never blocks the script.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SkinAppliedStep : CutsceneStep
{
    public enum SkinAppliedStepState
    {
        start = 0,
        done
    }

    public SkinAppliedStepState State;
    public override bool IsBlocking()
    {
	return false;
    }

    public override void Advance(int s = 1)
    {
        if (!IsDone())
        {
            State = (SkinAppliedStepState) ((int) State + s);
        }
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override bool IsDone()
    {
        return State == SkinAppliedStepState.done;
    }

    public string SkinId = "";
    public string SetTarget5 = "";

    public SkinAppliedStep(string fullCommand)
    {
        Type = CutsceneStep.CommandType.skinApplied;

        SkinId = LocalizationTextParser.ExtractValueAfter(fullCommand, "id(", ')', true);
        // A missing or empty id() is logged and stored as an empty string, so SkinId is never null
        // after construction.
        if (SkinId == null || SkinId.Length == 0)
        {
            GameUtils.LogDebugIfEnabled("StoryStepSkinApplied - empty id(), the variable will be set to false: " + fullCommand);
            SkinId = "";
        }

        SetTarget5 = LocalizationTextParser.ExtractValueAfter(fullCommand, "set(", ')', true);
    }

    public override bool IsAtTarget()
    {
        return (int) State == target2;
    }
}
