/// <summary>
/// The step built from a $RESTOREAVATARSNAPSHOT line. Restores the avatar from the snapshot taken by $TAKEAVATARSNAPSHOT.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class EmptyTextStep5 : InstantStep
{
    public EmptyTextStep5(string line)
    {
        Type = CommandType.restoreAvatarSnapshot;
    }
}
