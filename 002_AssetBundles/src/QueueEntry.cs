/*
 * One queued story step of ChoiceTextRouter. It wraps the CutsceneStep built from a script line,
 * answers the state checks by asking that step, and lets a caller move the step on either at once
 * or after a delay. A delayed move waits until Update has used up the delay; Release drops a move
 * that is still waiting, so a released entry never changes its step again.
 */
using UnityEngine;

public class QueueEntry
{
    private CutsceneStep step;

    /// <summary>
    /// Seconds left before the waiting move is applied; negative while nothing waits.
    /// </summary>
    private float pendingDelay = -1f;

    /// <summary>
    /// Amount the waiting move passes to the step's Advance.
    /// </summary>
    private int pendingAmount;

    private bool released;

    public QueueEntry(CutsceneStep step)
    {
        this.step = step;
    }

    public CutsceneStep GetStep()
    {
        return step;
    }

    public bool IsDone()
    {
        return step.IsDone();
    }

    public bool IsAtTarget()
    {
        return step.IsAtTarget();
    }

    public bool IsBlocking()
    {
        return step.IsBlocking();
    }

    /// <summary>
    /// Moves the step on by amount. A delay of zero or less applies the move now; otherwise it
    /// waits for Update, and a newer call replaces a move still waiting.
    /// </summary>
    public void Advance(float delay, int amount)
    {
        if (released)
        {
            return;
        }
        if (delay <= 0f)
        {
            pendingDelay = -1f;
            step.Advance(amount);
            return;
        }
        pendingDelay = delay;
        pendingAmount = amount;
    }

    /// <summary>
    /// Counts down a waiting move by the frame time and applies it once the delay is used up.
    /// </summary>
    public void Update()
    {
        if (released || pendingDelay < 0f)
        {
            return;
        }
        pendingDelay -= Time.deltaTime;
        if (pendingDelay <= 0f)
        {
            pendingDelay = -1f;
            step.Advance(pendingAmount);
        }
    }

    /// <summary>
    /// Drops any waiting move and stops this entry from moving its step again.
    /// </summary>
    public void Release()
    {
        pendingDelay = -1f;
        released = true;
    }

    /// <summary>
    /// Moves the step on by one at once, as when a shown item is tapped away.
    /// </summary>
    public void Dismiss()
    {
        Advance(0f, 1);
    }

    public StoryStepEnvironmentSet GetEnvironmentSet()
    {
        return step as StoryStepEnvironmentSet;
    }

    public AvatarSetupStep GetAvatarLoadout()
    {
        return step as AvatarSetupStep;
    }

    public NoteShowStep GetBubble()
    {
        return step as NoteShowStep;
    }

    public AchievementCommand GetAchievementCommand()
    {
        return step as AchievementCommand;
    }

    /// <summary>
    /// The on-demand resources checkpoint step (the checkpoint index it reached).
    /// </summary>
    public AssetLoadStep GetAssetLoadStep()
    {
        return step as AssetLoadStep;
    }

    /// <summary>
    /// The $READINPUT step (the variable the typed text goes to and its number format).
    /// </summary>
    public ReadInputStep GetInputSettings()
    {
        return step as ReadInputStep;
    }
}
