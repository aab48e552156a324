/*
 * Parses a stop-ambient cutscene line into a non-blocking two-step command. An optional time(...)
 * value, scaled by a debug multiplier, sets Duration.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class StopAmbientStep : CutsceneStep
{ 
    public TimedStepState State; // step 
    /// <summary>
    /// Stays -1 when the line contains no "time".
    /// </summary>
    public float Duration = -1;

    public StopAmbientStep(string line) {
        Type = CommandType.stopAmbient;
        if (line.Contains("time")) {
            Duration = LocalizationTextParser.ParseFirstFloat(line, "time(", ')', true);
            // Scaled after parsing: for example, time(2) with a multiplier of 0.5 gives 1.
            Duration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
        }
    }

    public enum TimedStepState
    {  // base progression 
        start = 0,
        done = 1,
    }
    public override void Advance(int steps = 1)
    {
        if (IsDone() == false)
        {
            State += steps;// progress step 
        }
    }
    public override bool IsAtTarget() {
        return (int)State == target2;
    }
    public override bool IsBlocking() {
        return false;
    }
    public override string GetStateName() {
        return ""+State;
    }

    public override bool IsDone() {
        return State == TimedStepState.done;
    }

}
