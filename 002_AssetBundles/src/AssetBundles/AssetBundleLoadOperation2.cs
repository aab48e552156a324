/*
 * Loads a Unity asset bundle from a file in the background; the constructor starts
 * LoadFromFileAsync at once and keeps the request. IsReady2 turns true when that request finishes.
 * Load then reads the bundle, records an error naming the bundle if it came back null, and
 * otherwise wraps it in an AssetBundleHandle.
 */
using UnityEngine;



namespace AssetBundles

{

    public class AssetBundleLoadOperation2 : AssetBundleOperation

    {

        private AssetBundleCreateRequest request;



        private string bundlePath;



        protected override bool IsReady2

        {

            get
            {

                if (request != null)

                {

                    return request.isDone;

                }

                // Load clears request after a successful load, so a completed operation keeps
                // reporting ready.
                return true;

            }

        }



        public override string GetLoadingText()

        {

            return GetBundleName();

        }



        public override string GetBundleName()

        {

            return bundlePath;

        }



        public AssetBundleLoadOperation2(string bundleName, string path, uint crc = 0u, ulong offset = 0uL)

            : base(bundleName)

        {

            request = AssetBundle.LoadFromFileAsync(path, crc, offset);

            bundlePath = path;

        }



        protected override void Load()

        {

            AssetBundle assetBundle = request.assetBundle;

            if (assetBundle == null)

            {

                Error = $"failed to load assetBundle {BundleName}.";

                return;

            }

            Bundle = new AssetBundleHandle(assetBundle);

            request = null;

        }



        public override bool IsReady()

        {

            return false;

        }

    }

}
