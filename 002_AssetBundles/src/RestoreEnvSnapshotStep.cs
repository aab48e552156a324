/// <summary>
/// The step built from a $RESTOREENVSNAPSHOT line. Restores the environment from the snapshot taken by $TAKEENVSNAPSHOT.
/// It goes from start to done when advanced and never blocks.
/// </summary>
public class RestoreEnvSnapshotStep : InstantStep
{
    public RestoreEnvSnapshotStep(string line)
    {
        Type = CommandType.restoreEnvSnapshot;
    }
}
