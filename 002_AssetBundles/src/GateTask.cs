/*
 * Two non-blocking cutscene steps read their settings from a script string when constructed, then
 * move through a two-value enum from start to done. The timed step reads an id and a duration, and
 * scales the duration by the debug setting. The session step reads a list of session names.
 * Advance adds steps to the enum's integer value, and IsAtTarget compares that integer with
 * target2.
 */
using System.Collections.Generic;
using UnityEngine;

public class StopSfxStep : CutsceneStep
{
    public StopSfxStep.Stage CurrentStage;
    public enum Stage
    {
        start,
        done
    }

    public override string GetStateName() => CurrentStage.ToString();
    public override bool IsAtTarget() => (int)CurrentStage == target2;
    public override bool IsBlocking() => false;

    public string TargetId = "";
    public float Duration = 2.0f;

    public StopSfxStep(string script)
    {
        Type = CutsceneStep.CommandType.stopSfx;
        if (script.Contains("id")) TargetId = LocalizationTextParser.ExtractValueAfter(script, "id(", ')', true);
        if (script.Contains("time")) Duration = LocalizationTextParser.ParseFirstFloat(script, "time(", ')', true);
        // The scaling runs after parsing, so the 2-second default is also scaled when the script
        // has no time( entry.
        Duration *= AppManager.Instance.debugSettings.GetDurationMultiplier(1f);
    }

    public override void Advance(int steps = 1)
    {
        // Once at done, later calls leave the stage unchanged.
        if (IsDone()) return;
        CurrentStage = (StopSfxStep.Stage)Mathf.Min((int)CurrentStage + steps, (int)StopSfxStep.Stage.done);
    }

    public override bool IsDone() => CurrentStage == StopSfxStep.Stage.done;
}

public class ChatDiscardStep : CutsceneStep
{
    public ChatDiscardStep.Phase CurrentPhase;
    public enum Phase
    {
        start,
        done
    }

    public List<string> SessionNames = new List<string>();

    public ChatDiscardStep(string script)
    {
        Type = CutsceneStep.CommandType.chatDiscard;
        // This replaces the empty default list with whatever SplitList returns for the session(
        // entry.
        SessionNames = LocalizationTextParser.SplitList(script, "session(", ')', true);
    }

    public override string GetStateName() => CurrentPhase.ToString();
    public override bool IsAtTarget() => (int)CurrentPhase == target2;
    public override bool IsDone() => CurrentPhase == ChatDiscardStep.Phase.done;
    public override bool IsBlocking() => false;
    public override void Advance(int steps = 1)
    {
        // Once at done, later calls leave the phase unchanged.
        if (IsDone()) return;
        CurrentPhase = (ChatDiscardStep.Phase)Mathf.Min((int)CurrentPhase + steps, (int)ChatDiscardStep.Phase.done);
    }
}
