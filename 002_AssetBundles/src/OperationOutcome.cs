/// <summary>
/// Three outcomes; none is 0 and therefore the default.
/// </summary>
public enum OperationOutcome
{
    none,
    success,
    exception,
}
