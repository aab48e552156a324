/*
 * Names a bundle of the depot: its bundle name, the path of the asset it holds, and the key under
 * which what it brings is remembered.
 */
namespace AssetBundles
{
    public class AssetBundleEntry
    {
        public string Name;
        public string Hash;
        public string Url;
    }
}
