/// <summary>
/// Idle is 0 and therefore the default; Success is last, after Failed.
/// </summary>
public enum LoadState
{
    Idle,
    Progress,
    NotInitialized,
    Failed,
    Success
}
