/*
 * Defines three cutscene steps, each moving through a two-value state enum from start to done, and
 * none of them blocks. Advance adds addIndex to the enum's integer value unless the step is
 * already done. IsAtTarget compares that integer with target2, and GetStateName returns the enum
 * member's name. Each constructor sets the step's command type, and two of them also read an id or
 * a duration from the command text.
 */
using System.Linq;
using UnityEngine;

public class UseEnvmoveV2Step : CutsceneStep
{
    public enum EnvironmentStepState
    {
        start,
        done
    }

    public EnvironmentStepState currentState = EnvironmentStepState.start;


    /// <summary>
    /// With the default addIndex of 1, start (0) becomes done (1), and any later call returns
    /// early, so the state stays done.
    /// </summary>
    public override void Advance(int addIndex = 1)
    {
        if (IsDone()) return;
        currentState = (EnvironmentStepState)((int)currentState + addIndex);
    }

    public override string GetStateName()
    {
        return currentState.ToString();
    }

    public override bool IsAtTarget()
    {
        return (int)currentState == target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override bool IsDone()
    {
        return currentState == EnvironmentStepState.done;
    }

    /// <summary>
    /// The command text is not read here; only the type is set.
    /// </summary>
    public UseEnvmoveV2Step(string command)
    {
        this.Type = CutsceneStep.CommandType.useEnvmoveV2;
    }
}


public class InvokeAvatarExtensionStep : CutsceneStep
{
    public string Identifier = "";

    public enum TimedStepState
    {
        start,
        done
    }

    public TimedStepState currentState = TimedStepState.start;

    public float Duration;

    public override bool IsAtTarget()
    {
        return (int)currentState == target2;
    }

    public override string GetStateName()
    {
        return currentState.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int addIndex = 1)
    {
        if (IsDone()) return;
        currentState = (TimedStepState)((int)currentState + addIndex);
    }

    public InvokeAvatarExtensionStep(string command)
    {
        this.Type = CutsceneStep.CommandType.invokeAvatarExtension;
        // Identifier takes the text after "id(" up to the next ')'.
        Identifier = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        // If the text has no "time", Duration keeps its default of 0; the check is case-sensitive.
        if (command.Contains("time"))
        {
            Duration = LocalizationTextParser.ParseFirstFloat(command, "time(", ')', true);
        }
    }

    public override bool IsDone()
    {
        return currentState == TimedStepState.done;
    }
}


public class CheckpointStep : CutsceneStep
{
    public enum CheckpointStepState
    {
        start,
        done
    }

    public CheckpointStepState currentState = CheckpointStepState.start;

    public int CheckpointId = -1;

    public CheckpointStep(string command)
    {
        this.Type = CutsceneStep.CommandType.skinCheckpointStart;
        // Reads the first integer after "id(" and always overwrites the -1 default.
        CheckpointId = LocalizationTextParser.ParseFirstInt(command, "id(", ')', true);
    }

    public override bool IsDone()
    {
        return currentState == CheckpointStepState.done;
    }

    public override bool IsAtTarget()
    {
        return (int)currentState == target2;
    }

    public override string GetStateName()
    {
        return currentState.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int addIndex = 1)
    {
        if (IsDone()) return;
        currentState = (CheckpointStepState)((int)currentState + addIndex);
    }
}
