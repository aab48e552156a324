/// <summary>
/// Two environments; Development is 0 and therefore the default.
/// </summary>
public enum BuildEnvironment
{
    Development,
    Production
}
