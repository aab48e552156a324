/// <summary>
/// UI colour themes. dark (0) uses the base art; bright loads sprites with its name as prefix.
/// </summary>
public enum ThemeVariant
{
    dark,
    bright
}
