/// <summary>
/// Revoked is 0, so the default value is Revoked, not NotFound.
/// </summary>
public enum AuthorizationState
{
    Revoked,
    Authorized,
    NotFound
}
