/*
 * Tracks a useVideoV2 cutscene step from start to done; Advance moves it forward, and the sequence
 * never waits on it.
 */
using System;
using UnityEngine;

public class UseVideoV2Step : CutsceneStep
{
    public StepState CurrentState;
    public UseVideoV2Step(string name)
    {
        Type = CommandType.useVideoV2;
    }

    public override void Advance(int steps = 1)
    {
        // Once done, further Advance calls leave the state unchanged.
        if (!IsDone())
        {
            // Adds to the enum's underlying value, so one step from start (0) gives done (1).
            CurrentState = CurrentState + steps;
        }
    }

    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsDone()
    {
        return CurrentState == StepState.done;
    }

    public override bool IsAtTarget()
    {
        return CurrentState == (StepState)target2;
    }
    public enum StepState
    {
        start,
        done
    }
}
