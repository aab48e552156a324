/// <summary>
/// Shared constants, imported with using static.
/// </summary>
public static class Constants
{
}
