/// <summary>
/// none is 0 and the default; auto is 1 and user is 2.
/// </summary>
public enum SaveSource
{
    none,
    auto,
    user
};
