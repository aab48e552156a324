/*
 * A scripted step that begins at start and moves toward done through Advance. It never blocks the
 * sequence, and it compares its state's number with target2 to report reaching its target.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class AdStep : CutsceneStep
{
    public StepState currentState;
    public override string GetStateName() {
        return currentState.ToString();
    }
    public override bool IsDone() {
        return currentState == StepState.done;
    }
    public override bool IsAtTarget() {
        return (int)currentState == target2;
    }
    public override bool IsBlocking() {
        return false;
    }
    public AdStep(string args) {
        Type = CommandType.showAds;
    }
    public override void Advance(int steps = 1) {
        if (!IsDone()) {
            currentState += steps;
        }
    }
    public enum StepState
    {
        start,
        done
    }
}
