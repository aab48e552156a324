/*
 * Wraps an asset bundle download that starts on construction and reports completion through
 * IsReady2. While the request runs, IsReady2 also watches for stalls. Each poll adds frame time to
 * counters that are compared against limits from AsyncLoadEnumerator. Passing a first limit aborts
 * the request, and passing a later limit marks it failed. The package named Common uses its own
 * limits, which widen after each abort. Load then records the error or wraps the bundle, and for
 * Common it picks a texture quality.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using AssetBundles;
using Debug = UnityEngine.Debug;
using System.Runtime.CompilerServices;

namespace AssetBundles
{
    public class AssetBundleWebRequestOperation : AssetBundleOperation
    {
        UnityWebRequest m_request;
        AsyncOperation m_operation;
        string m_url;
        /// <summary>
        /// 0 while running, 1 once Abort has been called, and 2 once the grace period after that
        /// abort has also passed and Error is set.
        /// </summary>
        int m_abortFlag;
        bool m_isCommon;

        protected override bool IsReady2
        {
            get {
                bool isDone = (m_operation == null || m_operation.isDone || !string.IsNullOrEmpty(m_request.error));
                // Download timeout and bandwidth check.
                if (!isDone)
                {
                    // ProgressEnd holds the progress from the previous poll and is updated only
                    // after both counters.
                    float progressDelta = Mathf.Abs(m_request.downloadProgress - ProgressEnd);
                    // ProgressStart sums seconds with no data received and resets once any
                    // arrives. ProgressStep sums seconds with progress below 1 and unchanged since
                    // the last poll.
                    if (m_request.downloadProgress < 0.00001f)
                        ProgressStart += Time.deltaTime;
                    else
                        ProgressStart = 0;
                    if (m_request.downloadProgress < 1f && progressDelta < 0.00001f)
                        ProgressStep += Time.deltaTime;
                    else
                        ProgressStep = 0;
                    ProgressEnd = m_request.downloadProgress;

                    // With, say, QuickWaitSeconds 5 and MinWaitSeconds 2, seven seconds with no
                    // data aborts the request once. If it is still not done by 7 +
                    // BriefWaitSeconds, it fails.
                    if (m_isCommon && GameBalance.Instance.IsEcfec2Set())
                    {
                        if (ProgressTimer >= AsyncLoadEnumerator.LongWaitSeconds + AsyncLoadEnumerator.MinWaitSeconds ||
                            ProgressStep >= AsyncLoadEnumerator.MidWaitSeconds + AsyncLoadEnumerator.MinWaitSeconds ||
                            ProgressStart >= AsyncLoadEnumerator.QuickWaitSeconds + AsyncLoadEnumerator.MinWaitSeconds)
                        {
                            if (m_abortFlag == 0)
                            {
                                m_abortFlag = 1;
                                // Raising the shared MinWaitSeconds widens every later Common
                                // limit, so each retry waits longer than the one before.
                                AsyncLoadEnumerator.MinWaitSeconds += AsyncLoadEnumerator.ShortWaitSeconds;
                                AsyncLoadEnumerator.IsCancelled = true;
                                AsyncLoadEnumerator.RetryCount++;
                                m_request.Abort();
                                return isDone;
                            }
                        }
                        if (ProgressTimer >= AsyncLoadEnumerator.LongWaitSeconds + AsyncLoadEnumerator.MinWaitSeconds + AsyncLoadEnumerator.BriefWaitSeconds ||
                             ProgressStep >= AsyncLoadEnumerator.MidWaitSeconds + AsyncLoadEnumerator.MinWaitSeconds + AsyncLoadEnumerator.BriefWaitSeconds ||
                             ProgressStart >= AsyncLoadEnumerator.QuickWaitSeconds + AsyncLoadEnumerator.MinWaitSeconds + AsyncLoadEnumerator.BriefWaitSeconds)
                        {
                            // Only an operation that has already aborted can fail here, so this
                            // second limit works as a grace period after Abort.
                            if (m_abortFlag > 0)
                            {
                                m_abortFlag = 2;
                                Error = "m_abortFlag = 2";
                                isDone = true;
                            }
                        }
                    }
                    else
                    {
                        // Load sets IsPaused when a non-Common download fails, which makes every
                        // other running non-Common download abort on its next poll.
                        if (ProgressTimer >= AsyncLoadEnumerator.MaxFrameBudget ||
                            ProgressStep >= AsyncLoadEnumerator.TargetFrameCount ||
                            AsyncLoadEnumerator.IsPaused)
                        {
                            if (m_abortFlag == 0)
                            {
                                m_abortFlag = 1;
                                m_request.Abort();
                                return isDone;
                            }
                        }
                        if (ProgressTimer >= AsyncLoadEnumerator.MaxFrameBudget + AsyncLoadEnumerator.PausedFrameCount ||
                            ProgressStep >= AsyncLoadEnumerator.TargetFrameCount + AsyncLoadEnumerator.PausedFrameCount)
                        {
                            if (m_abortFlag > 0)
                            {
                                m_abortFlag = 2;
                                Error = "m_abortFlag = 2";
                                isDone = true;
                            }
                        }
                    }
                }

                return isDone;
            }
        }

        public override bool IsReady()
        {
            return false;
        }

        public override string GetBundleName()
        {
            return m_url;
        }

        public AssetBundleWebRequestOperation(string bundleName, UnityWebRequest request) :
            base(bundleName)
        {
            // Load casts the handler to DownloadHandlerAssetBundle, so any other handler is
            // rejected along with null.
            if (request == null || !(request.downloadHandler is DownloadHandlerAssetBundle))
            {
                throw new ArgumentNullException("request");
            }

            m_url = request.url;
            m_request = request;
            m_operation = request.SendWebRequest();
            // An exact, case-sensitive match with the enum name selects the Common limits and the
            // quality step.
            if (bundleName.Equals(AnthologyKind.Common.ToString()))
            {
                m_isCommon = true;
            }
        }

        public override string GetLoadingText()
        {
            return GetBundleName();
        }

        protected override void Load()
        {
            // After a flag-2 failure, keep the timeout message instead of the error the aborted
            // request reports.
            if (m_abortFlag != 2)
            {
                Error = m_request.error;
            }

            // Clearing m_operation makes IsReady2 report done at once, without touching the
            // disposed request.
            if (!string.IsNullOrEmpty(Error))
            {
                m_request.Dispose();
                m_request = null;
                m_operation = null;
                if (!m_isCommon)
                {
                    AsyncLoadEnumerator.IsPaused = true;
                }
                return;
            }

            if (m_isCommon && GameBalance.Instance.IsEncstEnabled())
            {
                // Faster arrival gives better quality: a ProgressTimer of 0.6 falls in [0.25, 1)
                // and gives high, while 5 gives low.
                if (ProgressTimer < 0.25f)
                {
                    AsyncLoadEnumerator.CurrentStatus = TextureQuality.ultra;
                }
                else if (ProgressTimer < 1f)
                {
                    AsyncLoadEnumerator.CurrentStatus = TextureQuality.high;
                }
                else if (ProgressTimer < 3f)
                {
                    AsyncLoadEnumerator.CurrentStatus = TextureQuality.mid;
                }
                else
                {
                    AsyncLoadEnumerator.CurrentStatus = TextureQuality.low;
                }

                AsyncLoadEnumerator.IsInitialized = true;
            }

            // Data that did not form an asset bundle yields null, which becomes an error instead
            // of a handle.
            AssetBundle bundle = (m_request.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
            if (bundle == null)
            {
                Error = string.Format("{0} is not a valid asset bundle.", BundleName);
            }
            else
            {
                Bundle = new AssetBundleHandle(bundle);
            }

            m_request.Dispose();
            m_request = null;
            m_operation = null;
        }
    }
}
