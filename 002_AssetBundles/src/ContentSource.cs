/// <summary>
/// Two content sources; client is 0 and therefore the default.
/// </summary>
public enum ContentSource
{
    client,
    assetBundles
}
