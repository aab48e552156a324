/// <summary>
/// Holds one compile-time string constant, which the compiler copies into every place that uses it.
/// </summary>
public static class ConstantStrings
{
    public const string EncodedBlob = "PLAY_GAMES_ID_PLACEHOLDER";
}
