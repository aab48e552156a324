/// <summary>
/// Whether AssetsManager is running a download run.
/// </summary>
public enum WorkerState
{
    Idle,
    Busy
}
