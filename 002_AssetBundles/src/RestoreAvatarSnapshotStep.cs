/// <summary>
/// The step built from a $RESTOREAVATARSNAPSHOT line. Restores the avatar from the snapshot taken by $TAKEAVATARSNAPSHOT.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class RestoreAvatarSnapshotStep : InstantStep
{
    public RestoreAvatarSnapshotStep(string line)
    {
        Type = CommandType.restoreAvatarSnapshot;
    }
}
