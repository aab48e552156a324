/*
 * The rest of AssetsManager's hand-written coroutines: the fields, constructors and IEnumerator
 * plumbing of AssetBundleLoadIterator (its MoveNext and LoadQueue are in AssetsManager.LoadIterator.cs) and of
 * AssetBundleLoadEnumerator (its MoveNext is in AssetsManager.LoadEnumerator.cs), the routine that runs the
 * download queue, and Start, which runs StartState.
 */
using AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class AssetsManager
{
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine; StartState pins the manager, takes the
    /// UrlPingManager and runs CleanCacheRoutine once.
    /// </summary>
    IEnumerator Start()
    {
        return new StartState(0) { manager = this };
    }

    /// <summary>
    /// Walks the download queue once (AssetBundleLoadIterator.LoadQueue); DownloadRunRoutine
    /// waits on it.
    /// </summary>
    IEnumerator ProcessPendingDownloadsRoutine()
    {
        return new AssetBundleLoadIterator(0) { owner = this };
    }

    private sealed partial class AssetBundleLoadIterator
    {
        private int state;
        private object current;
        public AssetsManager owner;

        // The state LoadQueue keeps across its yields: the queue index being handled, the pack
        // index being merged, the names built for the current entry and its request handles.
        private int retryCount;
        private int failureCount;
        private string bundleName;
        private string variant;
        private string sourceUrl;
        private string lastError;
        private AsyncLoadEnumerator bundleState;
        private AssetLoaderBase loadHandle;

        public AssetBundleLoadIterator(int state)
        {
            this.state = state;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        void IDisposable.Dispose()
        {
        }
    }

    private sealed partial class AssetBundleLoadEnumerator
    {
        private int state;
        private object current;
        public AssetsManager Owner;
        public GridCell _operation;
        public AssetLoaderBase _request;
        public string _assetBundleName;

        public AssetBundleLoadEnumerator(int state)
        {
            this.state = state;
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        object IEnumerator.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }

        void IDisposable.Dispose()
        {
        }
    }
}
