/// <summary>
/// UI colour themes. bright (0) uses the base art; dark loads sprites with its name as prefix.
/// </summary>
public enum ThemeVariant
{
    bright,
    dark
}
