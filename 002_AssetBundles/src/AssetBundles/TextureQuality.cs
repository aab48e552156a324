/*
 * How fast the connection was when the Common bundle arrived (AssetBundleWebRequestOperation);
 * unknown until measured. The value divides the number of parallel downloads (AssetsManager).
 */
namespace AssetBundles
{
    public enum TextureQuality
    {
        unknown,
        ultra,
        high,
        mid,
        low
    }
}
