/// <summary>
/// Non-blocking avatar-unlock cutscene step that moves from start to done when advanced.
/// </summary>
public class AvatarUnlockEffect : CutsceneStep
{
    public AvatarUnlockState CurrentState;

    public AvatarUnlockEffect(string command)
    {
        Type = CommandType.avatarUnlock;
    }

    public enum AvatarUnlockState
    {
        start = 0,
        done = 1,
    }

    public override bool IsAtTarget()
    {
        // Compares the state's number, so a target2 of 0 matches start and 1 matches done.
        return (int)CurrentState == target2;
    }

    public override string GetStateName()
    {
        return CurrentState.ToString();
    }

    public override bool IsBlocking()
    {
        return false;
    }

    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentState = (AvatarUnlockState)((int)CurrentState + steps);
        }
    }

    public override bool IsDone()
    {
        return (CurrentState == AvatarUnlockState.done);
    }
}
