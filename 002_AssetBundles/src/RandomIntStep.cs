/*
 * Holds a story-script step that reads a minimum, a maximum and a target variable name from its
 * command text, for example min(1) max(6) set(roll). It never blocks the script and moves once
 * from start to done.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RandomIntStep : CutsceneStep
{
    public enum RandomIntStepState
    {
        start = 0,
        done
    }

    public int MinValue; //min
    public int MaxValue; //max

    public RandomIntStepState State;


    public override bool IsAtTarget()
    {
        // target2 comes from CutsceneStep and is compared with the state's integer value, which is
        // 0 for start and 1 for done.
        return (int) State == target2;
    }

    public override string GetStateName()
    {
        return State.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsDone()
    {
        return State == RandomIntStepState.done;
    }

    /// <summary>
    /// Adds s to the state's integer value; once the state is done, further calls are ignored.
    /// </summary>
    public override void Advance(int s = 1)
    {
        if (!IsDone())
        {
            State = (RandomIntStepState) ((int) State + s);
        }
    }

    public string SetTarget2 = "";


    public RandomIntStep(string fullCommand)
    {
        Type = CutsceneStep.CommandType.getRandomInt;

        //min( X );

        MinValue = LocalizationTextParser.ParseFirstInt(fullCommand, "min(", ')', true);
        MaxValue = LocalizationTextParser.ParseFirstInt(fullCommand, "max(", ')', true);

        SetTarget2 = LocalizationTextParser.ExtractValueAfter(fullCommand, "set(", ')', true);
    }
}
