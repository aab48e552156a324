/*
 * A cutscene step of type avatarLock that moves through two phases, start then done, and never
 * blocks.
 */
using System;

public class AvatarLockStep : CutsceneStep
{
    public StepPhase CurrentPhase;

   public override bool IsAtTarget()
    {
        return (int)CurrentPhase == target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int steps = 1)
    {
        if(!IsDone())
        {
            // Example: from start (0), Advance() adds 1 to reach done (1); once done, further
            // calls change nothing.
            CurrentPhase = (StepPhase)((int)CurrentPhase + steps);
        }
    }

    public AvatarLockStep(string JsonContents)
    {
        Type = CutsceneStep.CommandType.avatarLock;
    }

    public override string GetStateName()
    {
        return CurrentPhase.ToString();
    }

    public override bool IsDone()
    {
        return CurrentPhase == StepPhase.done;
    }

    public enum StepPhase
    {
        start = 0,
        done = 1,
    }
}
