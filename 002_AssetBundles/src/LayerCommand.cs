/*
 * A non-blocking cutscene step with two states. It ignores its command text apart from fixing its
 * type, and goes from start to done through Advance.
 */
using System;

public class LayerCommand : CutsceneStep
{
    public enum LayerState
    {
        start,
        done,
    }

    public LayerState CurrentState;

    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    public override bool IsDone()
    {
        return CurrentState == LayerState.done;
    }

    /// <summary>
    /// One step from start reaches done, and after that Advance has no effect.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentState = (LayerState)((int)CurrentState + steps);
        }
    }

    public override bool IsAtTarget()
    {
        return (int)CurrentState == target2;
    }

    public LayerCommand(string commandText)
    {
        Type = CommandType.useLayersV2;
    }

    public override bool IsBlocking()
    {
        return false;
    }
}
