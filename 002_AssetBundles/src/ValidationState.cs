/// <summary>
/// Idle is 0 and the default; the validation outcomes follow ValidateInProgress.
/// </summary>
public enum ValidationState
{
    Idle,
    ValidateInProgress,
    ValidateException,
    ValidateSuccess,
    ValidateFailed
}
