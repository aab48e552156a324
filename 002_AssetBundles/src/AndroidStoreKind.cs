/// <summary>
/// Three Android store choices numbered 0 to 2; the first is the default.
/// </summary>
public enum AndroidStoreKind
{
    AndroidStoreGoogle,
    AndroidStoreXiaomi,
    AndroidStoreAmazon,
}
