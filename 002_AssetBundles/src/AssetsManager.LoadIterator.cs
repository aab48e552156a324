/*
 * Runs a download queue as a single Unity coroutine: MoveNext steps LoadQueue, which walks the
 * owner's downloadQueue in order and, for each entry Kind, either counts an asset that is already
 * present or builds a bundle name and starts a load. Marked entries run as detached routines while
 * loadedCount stays under ComputeMaxRunningLoadOperations; the rest wait for running loads to
 * drain and then run to completion. The owner's bundleState is the shared outcome, read before and
 * after each serial load and set to Success only at the end. Story and activate entries merge
 * preloaded add-on pack scenes after tagging their objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class AssetsManager : MonoBehaviour
{
    private sealed partial class AssetBundleLoadIterator : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// Holds the LoadQueue enumerator that MoveNext steps through. It is created on the first
        /// call and cleared once LoadQueue has ended; after that MoveNext keeps returning false,
        /// because state is left at -1.
        /// </summary>
        private IEnumerator steps;

        /// <summary>
        /// Drives LoadQueue one step per call so that Unity can run this object as a coroutine and
        /// wait on whatever each step yields. A state of 0 means not yet started, 1 means suspended
        /// after a yield, and a negative value means finished or in the middle of a step.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            // Only the first call creates the LoadQueue enumerator. An iterator body does not
            // start until its first MoveNext, so no queue work happens before the coroutine is
            // first stepped.
            if (state == 0)
            {
                steps = LoadQueue();
            }
            else if (state < 0 || steps == null)
            {
                // A finished sequence ends the iteration without touching LoadQueue. So does a
                // call that arrives while a step is still running, because state is -1 at that
                // point.
                return false;
            }
            // The step is marked as running before the call into LoadQueue. If LoadQueue throws,
            // state stays negative, so any later call returns false instead of resuming a half-run
            // sequence.
            state = -1;
            // Runs LoadQueue up to its next yield. The yielded value is null to wait one frame, a
            // WaitForSeconds, or a Coroutine to wait for a nested routine, and Unity waits on it
            // before stepping again.
            if (steps.MoveNext())
            {
                current = steps.Current;
                // Only a step that produced a value puts the iterator back into the resumable
                // state.
                state = 1;
                return true;
            }
            // LoadQueue has returned or hit a yield break, so the enumerator is released. For
            // callers, the outcome is whatever the owner's bundleState was left as.
            steps = null;
            return false;
        }

        /// <summary>
        /// Processes the owner's downloadQueue once, front to back, choosing a branch by each
        /// entry's Kind. Nothing is returned: the result is left in the owner's bundleState as
        /// NotInitialized, Failed or Success, and every early exit is a yield break that keeps
        /// whichever of those was set.
        /// </summary>
        private IEnumerator LoadQueue()
        {
            // owner is the AssetsManager this iterator works for. The queue, the running count
            // loadedCount, the progress tracker and the shared bundleState all live on it, and the
            // detached routines started below see the same members.
            AssetsManager assetsManager = owner;
            // Progress is set before the clean-state wait, so anything polling bundleState sees
            // the load as under way from the first step.
            assetsManager.bundleState = LoadState.Progress;
            // extraSteps adds weight for story add-on packs, so the total is known before any
            // entry is handled.
            int extraSteps = 0;
            for (int k = 0; k < assetsManager.downloadQueue.Count; k++)
            {
                // Each StoryAssetPack entry adds four steps on top of the one step every entry
                // counts for. Example: a queue with a story entry, two StoryAssetPack entries and
                // one icons entry has 4 entries plus 2 × 4 extra steps, a total of 12.
                if (assetsManager.downloadQueue[k].Kind == AssetBundleKind.AssetBundleStoryAssetPack)
                {
                    extraSteps += 4;
                }
            }
            // The total is fixed here, once. Later code only advances it, one step at a time: from
            // the skip branches, from the story and activate branches, and from each pack merge.
            assetsManager.loadingProgress.InitSegmentsD(assetsManager.downloadQueue.Count + extraSteps);
            assetsManager.bundleState = LoadState.Progress;
            // The queue only proceeds from a clean owner state. If this first check fails, the
            // queue waits exactly once and then checks again below.
            if (!assetsManager.IsCleanStateCheck())
            {
                // With no pending update, the wait is the owner's CleanCacheRoutine run as a
                // nested coroutine. Yielding the Coroutine object suspends this queue until that
                // routine ends.
                if (!assetsManager.hasPendingUpdate)
                {
                    yield return assetsManager.StartCoroutine(assetsManager.CleanCacheRoutine());
                }
                else
                {
                    // With a pending update, the queue instead sleeps for a fixed time, using the
                    // owner's downloadProgress as the number of seconds.
                    yield return new WaitForSeconds(assetsManager.downloadProgress);
                }
            }

            // There is no second wait. If the owner is still not clean after the single wait
            // above, the whole queue is abandoned.
            if (!assetsManager.IsCleanStateCheck())
            {
                GameUtils.LogDebugIfOn("Critical error, AssetsManager not initialized.");
                // NotInitialized, rather than Failed, tells callers that nothing was loaded; no
                // queue entry has been looked at yet.
                assetsManager.bundleState = LoadState.NotInitialized;
                yield break;
            }
            // This cleanup runs before the per-entry destroys and before any presence check in the
            // loop, so HasAssetBundleAsset below sees the state left after it.
            assetsManager.CleanseAssetBundleAssets();
            // This pass covers the whole queue before the loading loop starts. A destroy requested
            // by a late entry therefore still happens before an early entry is checked or loaded.
            for (int i = 0; i < assetsManager.downloadQueue.Count; i++)
            {
                if (assetsManager.downloadQueue[i].IsSelected)
                {
                    // An entry that asks for DestroyBeforeLoad has the assets of its Kind
                    // destroyed through the owner. The entry itself is still processed normally in
                    // the loop below.
                    assetsManager.DestroyAssetBundleAssets(assetsManager.downloadQueue[i].Kind, -1);
                }
            }
            // Builds four variant labels of the form tier-language-tag. The selected language
            // comes before English, and within each language the texture format tag comes before
            // the default tag. They are assigned before the loop issues its first load request, so
            // every request in this pass is made with them in place.
            AssetBundles.AssetBundleManager.ActiveVariants = new string[]
            {
                string.Format("{0}-{1}-{2}", DisplayTuning.GetResolutionTierLabel(), LanguageManager.Instance.GetSelectedLanguage().ToString(), DisplayTuning.GetTextureFormatTag()),
                string.Format("{0}-{1}-{2}", DisplayTuning.GetResolutionTierLabel(), LanguageManager.Instance.GetSelectedLanguage().ToString(), DisplayTuning.GetDefaultTag()),
                string.Format("{0}-{1}-{2}", DisplayTuning.GetResolutionTierLabel(), LanguageCode.en.ToString(), DisplayTuning.GetTextureFormatTag()),
                string.Format("{0}-{1}-{2}", DisplayTuning.GetResolutionTierLabel(), LanguageCode.en.ToString(), DisplayTuning.GetDefaultTag())
            };
            // Uses the same four language and tag pairs in the same order, but puts the sd texture
            // quality name where ActiveVariants has the resolution tier label, so the two arrays
            // line up entry by entry.
            AssetBundles.AssetBundleManager.FallbackVariants = new string[]
            {
                string.Format("{0}-{1}-{2}", TextureQuality.sd.ToString(), LanguageManager.Instance.GetSelectedLanguage().ToString(), DisplayTuning.GetTextureFormatTag()),
                string.Format("{0}-{1}-{2}", TextureQuality.sd.ToString(), LanguageManager.Instance.GetSelectedLanguage().ToString(), DisplayTuning.GetDefaultTag()),
                string.Format("{0}-{1}-{2}", TextureQuality.sd.ToString(), LanguageCode.en.ToString(), DisplayTuning.GetTextureFormatTag()),
                string.Format("{0}-{1}-{2}", TextureQuality.sd.ToString(), LanguageCode.en.ToString(), DisplayTuning.GetDefaultTag())
            };

            // retryCount is the index of the entry being handled, and the queue's Count is read
            // again at every test. An entry whose Kind matches none of the branches below is
            // passed over with no load and no progress step.
            for (retryCount = 0; retryCount < assetsManager.downloadQueue.Count; retryCount++)
            {
                // Checked before every entry because loads started in parallel are not waited on
                // and may have ended with the owner marked Failed. Once Failed is seen, no new
                // load is started.
                if (assetsManager.bundleState == LoadState.Failed)
                {
                    GameUtils.LogDebugIfOn("Breaking from download operation loop, current operation state is AssetBundleLoadingOperationState.Failed.");
                    // Ends the queue at once and leaves Failed in place for the caller; loads
                    // already running in parallel are not stopped here.
                    yield break;
                }
                // Preview entries are the only asset kind whose presence check and bundle name
                // depend on IsMiniVersion. A mini copy and a full copy of the same Id are
                // therefore tracked and loaded apart.
                if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleAnthologyPreview2)
                {
                    // Passes the entry's IsMiniVersion as the third argument, where every other
                    // asset kind in this loop passes false. An entry found present costs no
                    // download and only advances progress.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleAnthologyPreview2, assetsManager.downloadQueue[retryCount].Row, assetsManager.downloadQueue[retryCount].IsActive))
                    {
                        // bundleName is shared by every branch and keeps its value between
                        // entries. Here it starts as the kind's base name for the entry's Id and
                        // may gain a mini or low-end tag below.
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleAnthologyPreview2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The mini tag is tested first, so a mini entry never gets the low-end
                        // tag, even when its IsLowEnd is also set.
                        if (assetsManager.downloadQueue[retryCount].IsActive)
                        {
                            // A tag must sit before any trailing Variant text. Example, writing N
                            // for the base name, V for the Variant text and M for the MiniVersion
                            // text: N becomes NM by the append, and NV becomes NMV by the Replace
                            // below.
                            if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                            {
                                bundleName += TextFormatter.GetBundleName(AssetBundleKind.MiniVersion, -1, -1, -1);
                            }
                            else
                            {
                                // Inserts M directly ahead of V, so V stays the last part of the
                                // name and the tagged bundle keeps the same variant ending.
                                bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), TextFormatter.GetBundleName(AssetBundleKind.MiniVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                            }
                        }
                        else
                        {
                            // For a full-size entry only, IsLowEnd adds the LowEndVersion text by
                            // the same rule. With neither flag set, the base name is used
                            // unchanged.
                            if (assetsManager.downloadQueue[retryCount].IsDirty)
                            {
                                if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                                {
                                    bundleName += TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1);
                                }
                                else
                                {
                                    // Example, writing L for the LowEndVersion text: NV becomes
                                    // NLV here, while a name without the Variant ending, N,
                                    // becomes NL through the append above.
                                    bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                                }
                            }
                        }
                        // The asset name is built from the AssetGroup counterpart of the kind and
                        // the plain Id, so it carries none of the tags just added to bundleName.
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetAnthologyPreview2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The load request is made before the parallel or serial decision, and
                        // both paths hand this same handle to DownloadBundleRoutine. It uses the
                        // Common group name paired with 0 and expects an AssetAnthologyPreview2.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetAnthologyPreview2));
                        // Runs in parallel only when the entry is marked startDownloadAndProceed
                        // and loadedCount is under ComputeMaxRunningLoadOperations at this moment.
                        // Example: with a limit of 3 and loadedCount at 3, a marked entry still
                        // takes the serial path; at 2 it starts alongside the others.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            // Not yielded, so the loop goes straight on to the next entry. The
                            // routine receives the entry, handle and name as arguments, so
                            // reassigning loadHandle and bundleName for the next entry does not
                            // change what it loads.
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            // A serial load first waits, one frame at a time, until loadedCount is
                            // zero, so it never overlaps a parallel load begun earlier. If the
                            // count never drops to zero, the queue stays here.
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            // Read after the wait because a parallel load that ended during it may
                            // have set Failed. The queue then stops before starting another
                            // download.
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            // Yielding the Coroutine returned by StartCoroutine suspends the queue
                            // until DownloadBundleRoutine has finished with this entry.
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            // The routine reports back only through the owner's bundleState, so
                            // this read is the serial path's only way to notice that this entry
                            // failed.
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        // A present entry still advances one step, which keeps the count of
                        // advanced steps in line with the total fixed at the start.
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleCollectableCard)
                {
                    // From here on, most asset kinds check presence by kind and Id with false as
                    // the third argument, so no mini copy is ever considered for them.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleCollectableCard, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        // No size or variant tags are added for cards; the TextFormatter name is
                        // used exactly as returned.
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleCollectableCard, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetCollectableCard, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Requested under the Common group with 0 and typed as
                        // AssetCollectableCard. The handle goes to the same DownloadBundleRoutine
                        // as every other asset kind.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetCollectableCard));
                        // No dependency test for this kind: only the entry's Action and the
                        // running count decide whether it runs in parallel.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            // Unlike the parallel path, this path waits for the card's routine to
                            // end before the next entry is looked at, so later entries see its
                            // result in bundleState.
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleLiveOfferContent)
                {
                    // A live offer entry found present is not reloaded. This branch compares no
                    // versions; it checks only presence by kind and Id.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleLiveOfferContent, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleLiveOfferContent, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetLiveOfferContent, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Loaded as AssetLiveOfferContent from the untagged bundle name, under the
                        // Common group with 0.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetLiveOfferContent));
                        // A startDownloadAndProceed entry that fails this test only because the
                        // running limit is reached is still loaded, just serially, after every
                        // running load has drained.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            // The drain waits for all running loads, not just for one slot to free
                            // up, so a serial entry can wait for several unrelated downloads.
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleSketchThumbnail)
                {
                    // Thumbnails have no mini version; only IsLowEnd changes their bundle name.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleSketchThumbnail, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleSketchThumbnail, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Low-end entries get the LowEndVersion tag by the same before-Variant
                        // rule as the preview branch.
                        if (assetsManager.downloadQueue[retryCount].IsDirty)
                        {
                            if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                            {
                                bundleName += TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1);
                            }
                            else
                            {
                                bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                            }
                        }
                        // The asset name ignores IsLowEnd, so both sizes of the same thumbnail are
                        // read under one asset name from differently named bundles.
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetSketchThumbnail, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetSketchThumbnail));
                        // The decision is made per entry as it is reached, so parallel and serial
                        // entries can interleave. A serial entry here waits for earlier parallel
                        // ones, and later marked entries can start in parallel again after it.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleSketchActors)
                {
                    // Sketch actor bundles follow the thumbnail pattern: presence by kind and Id,
                    // then an optional low-end tag.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleSketchActors, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleSketchActors, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Example, with N, L and V as above: a low-end entry turns N into NL and
                        // NV into NLV, while a full entry keeps N or NV.
                        if (assetsManager.downloadQueue[retryCount].IsDirty)
                        {
                            if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                            {
                                bundleName += TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1);
                            }
                            else
                            {
                                bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                            }
                        }
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetSketchActors, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Requested under the Common group with 0 and typed as AssetSketchActors,
                        // using the possibly tagged bundle name.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetSketchActors));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            // This drain also covers parallel loads started for other kinds,
                            // because every branch shares the same loadedCount.
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleFrameContainer)
                {
                    // Frame containers follow the plain pattern: no tags, the Common group, and no
                    // dependency test.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleFrameContainer, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleFrameContainer, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetFrameContainer, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The new handle replaces whatever loadHandle held for an earlier entry; a
                        // routine started earlier already holds its own reference.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetFrameContainer));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            // A failed frame container ends the whole queue, and no entry after it
                            // is processed.
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundlePublicProfileTheme)
                {
                    // Public and live profile themes are separate kinds, so each is checked and
                    // loaded on its own Id.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundlePublicProfileTheme, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundlePublicProfileTheme, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetPublicProfileTheme, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetPublicProfileTheme, under the Common group with 0.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetPublicProfileTheme));
                        // Eligible for parallel loading without any dependency test, like every
                        // kind ahead of lobby data.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleLiveProfileTheme)
                {
                    // The live theme follows the same plain pattern. Its presence is tested
                    // against its own kind, so a public theme with the same Id that is already
                    // present does not count.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleLiveProfileTheme, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleLiveProfileTheme, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetLiveProfileTheme, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetLiveProfileTheme.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetLiveProfileTheme));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                // While waiting here the queue yields null every frame, so other
                                // coroutines, including the parallel loads, keep running.
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleCustomFader)
                {
                    // Custom faders follow the plain pattern, with AssetGroup.AssetCustomFader for
                    // the asset name and AssetCustomFader as the type.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleCustomFader, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleCustomFader, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetCustomFader, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetCustomFader));
                        // This test does not consult the Failed flag; that flag was read at the
                        // top of this iteration.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleCustomEffects)
                {
                    // Custom effects follow the plain pattern, typed as AssetCustomEffects under
                    // the Common group with 0.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleCustomEffects, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleCustomEffects, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetCustomEffects, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetCustomEffects));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleLiveEventContent)
                {
                    // Live event content is the one asset kind whose bundle name can take the
                    // entry's VariantSuffix, with or without the low-end tag.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleLiveEventContent, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleLiveEventContent, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // A VariantSuffix counts only when it is non-null and non-empty; otherwise
                        // the branch falls back to the low-end handling alone.
                        if (assetsManager.downloadQueue[retryCount].Label != null && assetsManager.downloadQueue[retryCount].Label.Length > 0)
                        {
                            // With no trailing Variant text, the suffix and then the low-end tag
                            // are appended. Example, writing S for the VariantSuffix: a low-end
                            // entry turns N into NSL, a full one into NS.
                            if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                            {
                                if (assetsManager.downloadQueue[retryCount].IsDirty)
                                {
                                    bundleName = bundleName + assetsManager.downloadQueue[retryCount].Label + TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1);
                                }
                                else
                                {
                                    bundleName += assetsManager.downloadQueue[retryCount].Label;
                                }
                            }
                            else
                            {
                                // With a trailing Variant text, the same pieces go in front of it:
                                // a low-end entry turns NV into NSLV, a full one into NSV.
                                if (assetsManager.downloadQueue[retryCount].IsDirty)
                                {
                                    bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), assetsManager.downloadQueue[retryCount].Label + TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                                }
                                else
                                {
                                    bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), assetsManager.downloadQueue[retryCount].Label + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                                }
                            }
                        }
                        else
                        {
                            // Without a suffix, this is the thumbnail rule: only a low-end entry
                            // changes, from N to NL or from NV to NLV, and a full entry keeps the
                            // base name.
                            if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                            {
                                if (assetsManager.downloadQueue[retryCount].IsDirty)
                                {
                                    bundleName += TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1);
                                }
                            }
                            else
                            {
                                if (assetsManager.downloadQueue[retryCount].IsDirty)
                                {
                                    bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                                }
                            }
                        }
                        // The asset name is built from the Id alone, so every suffix and size of
                        // the same event content shares one asset name.
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetLiveEventContent, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Requested as AssetLiveEventContent under the Common group with 0, using
                        // the tagged bundle name.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetLiveEventContent));
                        // This is the last kind handled without a dependency test; from lobby data
                        // onward, most kinds also need their dependencies loaded to run in
                        // parallel.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleLobbyData)
                {
                    // Lobby data uses the plain naming, with no tags.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleLobbyData, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleLobbyData, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetLobbyData, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetLobbyData, under the Common group with 0.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetLobbyData));
                        // Parallel loading here also needs DependenciesLoadedExceptOwnVariant to
                        // be true for the bundle in group 0. If any dependency is not loaded yet,
                        // the entry loads serially even when it is marked and a slot is free.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            // The serial path does not check the dependencies again; the load
                            // request made above is simply run to completion after the drain.
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleLobbyData2)
                {
                    // The second lobby data kind is handled exactly like the first, with its own
                    // kind, its own group and the AssetLobbyData2 type.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleLobbyData2, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleLobbyData2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetLobbyData2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetLobbyData2));
                        // Example: a marked entry, loadedCount 1 under a limit of 3, but a
                        // dependency not yet loaded. The test fails, and the entry waits for all
                        // running loads to finish first.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileData6)
                {
                    // Each profile data kind is a distinct kind, checked and named on its own, so
                    // each has to be queued separately.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileData6, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileData6, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileData6, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetProfileData6.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileData6));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundlePublicProfileThemePreview)
                {
                    // Theme previews are a separate kind from the public theme itself, so a theme
                    // that is already present does not satisfy this check.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundlePublicProfileThemePreview, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundlePublicProfileThemePreview, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetPublicProfileThemePreview, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetPublicProfileThemePreview, under the Common group with 0.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetPublicProfileThemePreview));
                        // Unlike the public theme branch, the preview also needs its dependencies
                        // loaded before it can go parallel.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleSketchesData)
                {
                    // Sketches data follows the plain pattern with the dependency test. Unlike
                    // sketch thumbnails and actors, it has no low-end handling.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleSketchesData, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleSketchesData, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetSketchesData, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetSketchesData.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetSketchesData));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileData)
                {
                    // Plain profile data: an untagged name, the Common group with 0, and the
                    // dependency test for parallel loading.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileData, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileData, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileData, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileData));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            // A failure in this routine stops the queue here, before any later
                            // profile kind is reached.
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileData2)
                {
                    // Handled like the other profile data kinds, with the AssetProfileData2 group
                    // and type.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileData2, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileData2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileData2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileData2));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            // The serial path polls loadedCount even when no parallel load was
                            // ever started; the count is then zero and the wait ends at once.
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileData3)
                {
                    // Same pattern, with AssetProfileData3.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileData3, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileData3, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileData3, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileData3));
                        // The dependency test uses group 0, matching the Common group under which
                        // the load request above was made.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileData4)
                {
                    // Same pattern, with AssetProfileData4.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileData4, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileData4, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileData4, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileData4));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileData5)
                {
                    // Same pattern, with AssetProfileData5.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileData5, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileData5, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileData5, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileData5));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfileDataLocalized)
                {
                    // No language value is passed to this check or to the name builders here. In
                    // this method, the selected language appears only in the variant labels set
                    // before the loop.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfileDataLocalized, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfileDataLocalized, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfileDataLocalized, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetProfileDataLocalized, under the Common group with 0.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfileDataLocalized));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleHeadersPack)
                {
                    // Headers packs follow the plain pattern with the dependency test.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleHeadersPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleHeadersPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetHeadersPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetHeadersPack.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetHeadersPack));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleHeadersPack2)
                {
                    // The second headers kind, with its own kind, its own group and the
                    // AssetHeadersPack2 type.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleHeadersPack2, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleHeadersPack2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetHeadersPack2, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetHeadersPack2));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleAvatarPack)
                {
                    // Avatar packs are the first kind loaded under the owner's bundleGroup instead
                    // of the Common group.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleAvatarPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleAvatarPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetAvatarPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The group name is bundleGroup.ToString() and the number is
                        // (int)bundleGroup, so both follow whatever group the owner holds when
                        // this line runs.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, assetsManager.bundleGroup.ToString(), (int)assetsManager.bundleGroup, assetName, typeof(AssetAvatarPack));
                        // The dependency test uses the same (int)bundleGroup, which keeps it
                        // consistent with the group of the load request.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, (int)assetsManager.bundleGroup))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleNpcAnimationPack)
                {
                    // NPC animation packs follow the avatar pack pattern under bundleGroup.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleNpcAnimationPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleNpcAnimationPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetNpcAnimationPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The requested type is AssetStoryNpcAnimation, which differs in name from
                        // the AssetGroup used to build the asset name.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, assetsManager.bundleGroup.ToString(), (int)assetsManager.bundleGroup, assetName, typeof(AssetStoryNpcAnimation));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, (int)assetsManager.bundleGroup))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleItemAnimationPack)
                {
                    // Item animation packs match the NPC branch, under bundleGroup.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleItemAnimationPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleItemAnimationPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetItemAnimationPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetStoryItemAnimation.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, assetsManager.bundleGroup.ToString(), (int)assetsManager.bundleGroup, assetName, typeof(AssetStoryItemAnimation));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, (int)assetsManager.bundleGroup))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleKeepAlivePack)
                {
                    // KeepAlivePack entries go back to the Common group with 0, with the
                    // dependency test.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleKeepAlivePack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleKeepAlivePack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetKeepAlivePack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetKeepAlivePack.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetKeepAlivePack));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleIconsPack)
                {
                    // Icons packs use the Common group with 0.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleIconsPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleIconsPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetIconsPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetIconsPack));
                        // Unlike the kinds just before them, icons packs have no dependency test;
                        // only Action and the running count decide.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleProfilePack)
                {
                    // Profile packs, like icons packs, skip the dependency test.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleProfilePack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleProfilePack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetProfilePack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetProfilePack.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetProfilePack));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations())
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleAvatarExtensionPack)
                {
                    // Avatar extension packs load under bundleGroup, like avatar packs.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleAvatarExtensionPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleAvatarExtensionPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetAvatarExtensionPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The group name and number both come from bundleGroup, and the dependency
                        // test below uses the same number.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, assetsManager.bundleGroup.ToString(), (int)assetsManager.bundleGroup, assetName, typeof(AssetAvatarExtensionPack));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, (int)assetsManager.bundleGroup))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleTextPack)
                {
                    // Text packs use the Common group with 0 and need their dependencies loaded to
                    // go parallel.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleTextPack, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleTextPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        string assetName = TextFormatter.GetAssetName(AssetGroup.AssetTextPack, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Typed as AssetTextPack.
                        loadHandle = AssetBundles.AssetBundleManager.LoadAssetAsync(bundleName, AnthologyKind.Common.ToString(), 0, assetName, typeof(AssetTextPack));
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.DownloadBundleRoutine(assetsManager.downloadQueue[retryCount], loadHandle, bundleName));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundlePurchasingView)
                {
                    // From here, the view kinds load a scene rather than an asset, and their
                    // handle goes to LoadSceneBundleRoutine instead of DownloadBundleRoutine.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundlePurchasingView, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundlePurchasingView, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // variant is shared across branches and keeps its value between entries.
                        // Here it holds the scene name built from ScenePurchasingView and the Id,
                        // and it is passed to the routine alongside the bundle name.
                        variant = TextFormatter.GetAssetName(AssetGroup.ScenePurchasingView, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Unqualified bundleState is a different member from the owner's
                        // bundleState: it holds this scene request handle, while the owner's
                        // member holds the LoadState outcome.
                        bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, true, true);
                        // Scene views also need their dependencies loaded, in group 0, to run in
                        // parallel.
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            // A serial scene load suspends the queue until LoadSceneBundleRoutine
                            // ends for this bundle and scene name.
                            yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleCutsceneView)
                {
                    // Cutscene views follow the purchasing view pattern, with SceneCutsceneView
                    // for the scene name.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleCutsceneView, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleCutsceneView, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        variant = TextFormatter.GetAssetName(AssetGroup.SceneCutsceneView, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Both flags passed with the scene request are true, as for the other view
                        // kinds; only the reward and story branches pass different values.
                        bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, true, true);
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleSketchView)
                {
                    // Sketch views follow the same scene pattern, with SceneSketchView.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleSketchView, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleSketchView, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        variant = TextFormatter.GetAssetName(AssetGroup.SceneSketchView, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, true, true);
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleAnthologyReward)
                {
                    // Reward entries have no presence check, so they are requested every time they
                    // are queued. Their names use the entry's SubId as well as its Id.
                    bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleAnthologyReward, assetsManager.downloadQueue[retryCount].Row, assetsManager.downloadQueue[retryCount].Column, -1);
                    variant = TextFormatter.GetAssetName(AssetGroup.SceneAnthologyReward, assetsManager.downloadQueue[retryCount].Row, assetsManager.downloadQueue[retryCount].Column, -1);
                    // Both flags are false here, unlike the other view kinds, which pass true for
                    // both.
                    bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, false, false);
                    // With no skip case, this branch never advances progress on its own.
                    if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                    {
                        GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                        assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                        while (assetsManager.loadedCount > 0)
                        {
                            yield return null;
                        }
                        if (assetsManager.bundleState == LoadState.Failed)
                        {
                            GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                            yield break;
                        }
                        yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        if (assetsManager.bundleState == LoadState.Failed)
                        {
                            yield break;
                        }
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleStory)
                {
                    // The story entry loads the main scene and then merges add-on pack scenes into
                    // it, always serially and without a presence check.
                    bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleStory, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                    // variant holds the story scene name; it is used both to wait for the scene
                    // and as the merge target below.
                    variant = TextFormatter.GetAssetName(AssetGroup.SceneStory, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                    // Every story entry drains running loads first, whatever its Action, so packs
                    // preloaded in parallel earlier in the queue have finished before their scenes
                    // are merged.
                    while (assetsManager.loadedCount > 0)
                    {
                        yield return null;
                    }
                    // A failure among the drained loads stops the queue before the story scene is
                    // requested.
                    if (assetsManager.bundleState == LoadState.Failed)
                    {
                        GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                        yield break;
                    }
                    // Requested under the owner's bundleGroup; the handle is kept in the
                    // unqualified bundleState.
                    bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, assetsManager.bundleGroup.ToString(), (int)assetsManager.bundleGroup, variant, false, true);
                    if (bundleState != null)
                    {
                        // The handle is run as a nested coroutine through its IEnumerator form, so
                        // the queue resumes only once the request has ended.
                        yield return assetsManager.StartCoroutine((IEnumerator)bundleState);
                    }
                    // A null handle, or one whose IsReady reports a failure, is a hard failure. The story
                    // branch is the one place in the loop that sets Failed itself.
                    if (bundleState == null || bundleState.IsReady())
                    {
                        GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + bundleName);
                        assetsManager.bundleState = LoadState.Failed;
                        yield break;
                    }
                    // The step for the story entry itself is counted only after a successful load.
                    assetsManager.loadingProgress.AddStageA(1);
                    GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + bundleName);
                    // UnloadAssetBundle is called with false right after the request succeeds,
                    // before the wait for the scene below.
                    AssetBundles.AssetBundleManager.UnloadAssetBundle(bundleName, false);
                    // Polls SceneManagerUtils each frame until the story scene is reported loaded;
                    // the merges below need it to exist as their target.
                    while (!SceneManagerUtils.Instance.SceneLoaded(variant))
                    {
                        yield return null;
                    }
                    // Scans the whole queue for StoryAssetPack entries, not just the entries after
                    // this one; failureCount is the index of the pack entry being merged.
                    for (failureCount = 0; failureCount < assetsManager.downloadQueue.Count; failureCount++)
                    {
                        if (assetsManager.downloadQueue[failureCount].Kind != AssetBundleKind.AssetBundleStoryAssetPack)
                        {
                            continue;
                        }
                        // In this branch, sourceUrl holds the pack's bundle name and lastError its
                        // scene name, both built from the pack entry's Id and SubId.
                        sourceUrl = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleStoryAssetPack, assetsManager.downloadQueue[failureCount].Row, assetsManager.downloadQueue[failureCount].Column, -1);
                        lastError = TextFormatter.GetAssetName(AssetGroup.SceneStoryAssetPack, assetsManager.downloadQueue[failureCount].Row, assetsManager.downloadQueue[failureCount].Column, -1);
                        // Only packs whose bundle is loaded now are merged. A pack entry placed
                        // after the story entry in the queue has not been preloaded yet, so it is
                        // logged and skipped here.
                        if (AssetBundles.AssetBundleManager.IsAssetBundleLoaded(sourceUrl))
                        {
                            // The pack scene is loaded additively so the story scene stays open.
                            // The call is not awaited directly; the loop below polls instead.
                            SceneManager.LoadSceneAsync(lastError, LoadSceneMode.Additive);
                            while (!SceneManagerUtils.Instance.SceneLoaded(lastError))
                            {
                                yield return null;
                            }
                            // Pack managers are found across all loaded scenes and filtered by
                            // scene name, so only those from the pack just loaded receive the
                            // entry's checkpoint index and its bundle name and group.
                            SceneStoryAssetPackManager[] array = UnityEngine.Object.FindObjectsOfType(typeof(SceneStoryAssetPackManager)) as SceneStoryAssetPackManager[];
                            for (int m = 0; m < array.Length; m++)
                            {
                                if (array[m].gameObject.scene.name.Equals(lastError))
                                {
                                    array[m].SetOnDemandResourcesCheckpointIndex(assetsManager.downloadQueue[failureCount].weight);
                                    array[m].SaveSceneAndAssetBundleName(sourceUrl, (int)assetsManager.bundleGroup);
                                }
                            }
                            // Audio containers in the pack scene record the pack bundle name and
                            // group in the same way.
                            AudioContainer[] array2 = UnityEngine.Object.FindObjectsOfType(typeof(AudioContainer)) as AudioContainer[];
                            foreach (AudioContainer audioContainer in array2)
                            {
                                if (audioContainer.gameObject.scene.name.Equals(lastError))
                                {
                                    audioContainer.SaveSceneAndAssetBundleName(sourceUrl, (int)assetsManager.bundleGroup);
                                }
                            }
                            // Video containers do the same. All three tagging passes must run
                            // before the merge: afterward these objects belong to the story scene,
                            // and the scene name filter would no longer pick them out.
                            VideoContainer[] array3 = UnityEngine.Object.FindObjectsOfType(typeof(VideoContainer)) as VideoContainer[];
                            foreach (VideoContainer videoContainer in array3)
                            {
                                if (videoContainer.gameObject.scene.name.Equals(lastError))
                                {
                                    videoContainer.SaveSceneAndAssetBundleName(sourceUrl, (int)assetsManager.bundleGroup);
                                }
                            }
                            // MergeScenes moves every object of the pack scene into the story
                            // scene and removes the emptied pack scene.
                            SceneManager.MergeScenes(SceneManager.GetSceneByName(lastError), SceneManager.GetSceneByName(variant));
                            // Counts one step per merged pack; packs skipped because their bundle
                            // was not loaded count nothing here.
                            assetsManager.loadingProgress.AddStageA(1);
                            // A pack not marked KeepLoaded has its bundle unloaded at once,
                            // passing the entry's IsDeferred, and is not recorded anywhere.
                            if (!assetsManager.downloadQueue[failureCount].IsVisible)
                            {
                                AssetBundles.AssetBundleManager.UnloadAssetBundle(sourceUrl, assetsManager.downloadQueue[failureCount].IsPinned);
                                continue;
                            }
                            // A kept pack is recorded by bundle name in one of the owner's two
                            // persistent lists, chosen by IsDeferred.
                            if (assetsManager.downloadQueue[failureCount].IsPinned)
                            {
                                assetsManager.persistentBundleNamesDeferred.Add(sourceUrl);
                            }
                            else
                            {
                                assetsManager.persistentBundleNames.Add(sourceUrl);
                            }
                        }
                        else
                        {
                            // A missing pack is only logged; the queue carries on and does not set
                            // Failed.
                            GameUtils.LogDebugIfOn("Trying to load AssetBundleStoryAssetPack, but there is no bundle loaded:" + sourceUrl);
                        }
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleStoryAssetPackActivate)
                {
                    // An activate entry merges pack scenes into whatever scene is active, without
                    // loading a story scene first. Like the story entry, it drains running loads
                    // before starting.
                    while (assetsManager.loadedCount > 0)
                    {
                        yield return null;
                    }
                    if (assetsManager.bundleState == LoadState.Failed)
                    {
                        GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                        yield break;
                    }
                    // The activate entry's own step is counted before any merge, even when no pack
                    // bundle turns out to be loaded.
                    assetsManager.loadingProgress.AddStageA(1);
                    GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + AssetBundleKind.AssetBundleStoryAssetPackActivate.ToString());
                    // Runs the same whole-queue scan for StoryAssetPack entries as the story
                    // branch, again indexed by failureCount.
                    for (failureCount = 0; failureCount < assetsManager.downloadQueue.Count; failureCount++)
                    {
                        if (assetsManager.downloadQueue[failureCount].Kind != AssetBundleKind.AssetBundleStoryAssetPack)
                        {
                            continue;
                        }
                        // Here the two names swap roles: lastError holds the pack's bundle name
                        // and sourceUrl its scene name.
                        lastError = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleStoryAssetPack, assetsManager.downloadQueue[failureCount].Row, assetsManager.downloadQueue[failureCount].Column, -1);
                        sourceUrl = TextFormatter.GetAssetName(AssetGroup.SceneStoryAssetPack, assetsManager.downloadQueue[failureCount].Row, assetsManager.downloadQueue[failureCount].Column, -1);
                        // A pack queued after this activate entry has not been preloaded yet and
                        // is skipped with a log message.
                        if (AssetBundles.AssetBundleManager.IsAssetBundleLoaded(lastError))
                        {
                            SceneManager.LoadSceneAsync(sourceUrl, LoadSceneMode.Additive);
                            while (!SceneManagerUtils.Instance.SceneLoaded(sourceUrl))
                            {
                                yield return null;
                            }
                            // Tagging works as in the story branch and must finish before the
                            // merge, for the same reason.
                            SceneStoryAssetPackManager[] array = UnityEngine.Object.FindObjectsOfType(typeof(SceneStoryAssetPackManager)) as SceneStoryAssetPackManager[];
                            for (int i = 0; i < array.Length; i++)
                            {
                                if (array[i].gameObject.scene.name.Equals(sourceUrl))
                                {
                                    array[i].SetOnDemandResourcesCheckpointIndex(assetsManager.downloadQueue[failureCount].weight);
                                    array[i].SaveSceneAndAssetBundleName(lastError, (int)assetsManager.bundleGroup);
                                }
                            }
                            AudioContainer[] array2 = UnityEngine.Object.FindObjectsOfType(typeof(AudioContainer)) as AudioContainer[];
                            foreach (AudioContainer audioContainer in array2)
                            {
                                if (audioContainer.gameObject.scene.name.Equals(sourceUrl))
                                {
                                    audioContainer.SaveSceneAndAssetBundleName(lastError, (int)assetsManager.bundleGroup);
                                }
                            }
                            VideoContainer[] array3 = UnityEngine.Object.FindObjectsOfType(typeof(VideoContainer)) as VideoContainer[];
                            foreach (VideoContainer videoContainer in array3)
                            {
                                if (videoContainer.gameObject.scene.name.Equals(sourceUrl))
                                {
                                    videoContainer.SaveSceneAndAssetBundleName(lastError, (int)assetsManager.bundleGroup);
                                }
                            }
                            // The merge target is the scene active at this moment, not a story
                            // scene named by this entry.
                            SceneManager.MergeScenes(SceneManager.GetSceneByName(sourceUrl), SceneManager.GetActiveScene());
                            assetsManager.loadingProgress.AddStageA(1);
                            // A pack is unloaded or kept exactly as in the story branch, by
                            // KeepLoaded and IsDeferred.
                            if (!assetsManager.downloadQueue[failureCount].IsVisible)
                            {
                                AssetBundles.AssetBundleManager.UnloadAssetBundle(lastError, assetsManager.downloadQueue[failureCount].IsPinned);
                                continue;
                            }
                            if (assetsManager.downloadQueue[failureCount].IsPinned)
                            {
                                assetsManager.persistentBundleNamesDeferred.Add(lastError);
                            }
                            else
                            {
                                assetsManager.persistentBundleNames.Add(lastError);
                            }
                        }
                        else
                        {
                            GameUtils.LogDebugIfOn("Trying to load AssetBundleStoryAssetPack, but there is no bundle loaded:" + lastError);
                        }
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleStoryAssetPack)
                {
                    // A pack entry only preloads its bundle here; a story or activate entry merges
                    // its scene later. To be merged by those entries, a pack has to be queued
                    // before them.
                    bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleStoryAssetPack, assetsManager.downloadQueue[retryCount].Row, assetsManager.downloadQueue[retryCount].Column, -1);
                    // PreloadAssetBundle is called under bundleGroup with the entry's IsDeferred.
                    // There is no presence check, so a pack is requested each time it is queued.
                    bundleState = AssetBundles.AssetBundleManager.PreloadAssetBundle(bundleName, assetsManager.bundleGroup.ToString(), (int)assetsManager.bundleGroup, assetsManager.downloadQueue[retryCount].IsPinned);
                    // Goes parallel only if the dependency test passes in bundleGroup, the same
                    // group used for the preload.
                    if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, (int)assetsManager.bundleGroup))
                    {
                        GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                        // The pack is handed to LoadAssetBundle rather than DownloadBundleRoutine,
                        // and runs as a detached routine.
                        assetsManager.StartCoroutine(assetsManager.LoadAssetBundle(assetsManager.downloadQueue[retryCount], bundleState, bundleName));
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                        while (assetsManager.loadedCount > 0)
                        {
                            yield return null;
                        }
                        if (assetsManager.bundleState == LoadState.Failed)
                        {
                            GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                            yield break;
                        }
                        // On the serial path, LoadAssetBundle runs to its end before the next
                        // entry is handled.
                        yield return assetsManager.StartCoroutine(assetsManager.LoadAssetBundle(assetsManager.downloadQueue[retryCount], bundleState, bundleName));
                        if (assetsManager.bundleState == LoadState.Failed)
                        {
                            yield break;
                        }
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleStorySplash)
                {
                    // Splash entries combine the low-end tag rule of the thumbnail branch with a
                    // scene load.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleStorySplash, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleStorySplash, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Example, with N, L and V as before: a low-end splash turns N into NL, or
                        // NV into NLV.
                        if (assetsManager.downloadQueue[retryCount].IsDirty)
                        {
                            if (!bundleName.EndsWith(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString()))
                            {
                                bundleName += TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1);
                            }
                            else
                            {
                                bundleName = bundleName.Replace(TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString(), TextFormatter.GetBundleName(AssetBundleKind.LowEndVersion, -1, -1, -1) + TextFormatter.GetBundleName(AssetBundleKind.Variant, -1, -1, -1).ToString());
                            }
                        }
                        // The scene name is built from the Id alone, so both sizes open the same
                        // scene name from differently named bundles.
                        variant = TextFormatter.GetAssetName(AssetGroup.SceneStorySplash, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // Requested under the Common group with 0 and with both flags true, like
                        // the view kinds.
                        bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, true, true);
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleAnthologyAvatar)
                {
                    // Anthology avatars load as scenes, checked by kind and Id, under the Common
                    // group.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleAnthologyAvatar, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleAnthologyAvatar, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        // The scene name comes from SceneAnthologyAvatar and the Id.
                        variant = TextFormatter.GetAssetName(AssetGroup.SceneAnthologyAvatar, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, true, true);
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
                else if (assetsManager.downloadQueue[retryCount].Kind == AssetBundleKind.AssetBundleAnthologyLounge)
                {
                    // Lounge entries take the same scene path as anthology avatars, with
                    // SceneAnthologyLounge.
                    if (!assetsManager.HasAssetBundleAsset(AssetBundleKind.AssetBundleAnthologyLounge, assetsManager.downloadQueue[retryCount].Row, false))
                    {
                        bundleName = TextFormatter.GetBundleName(AssetBundleKind.AssetBundleAnthologyLounge, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        variant = TextFormatter.GetAssetName(AssetGroup.SceneAnthologyLounge, assetsManager.downloadQueue[retryCount].Row, -1, -1);
                        bundleState = AssetBundles.AssetBundleManager.LoadLevelAsync(bundleName, AnthologyKind.Common.ToString(), 0, variant, true, true);
                        if (assetsManager.downloadQueue[retryCount].Tint == DownloadAction.startDownloadAndProceed && assetsManager.loadedCount < assetsManager.ComputeMaxRunningLoadOperations() && AssetBundles.AssetBundleManager.DependenciesLoadedExceptOwnVariant(bundleName, 0))
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting parallel download:" + bundleName);
                            // Once started in parallel, this routine keeps running after the
                            // branch returns to the loop.
                            assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                        }
                        else
                        {
                            GameUtils.LogDebugIfEnabledFlag("Starting non-parallel download:" + bundleName);
                            while (assetsManager.loadedCount > 0)
                            {
                                yield return null;
                            }
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                                yield break;
                            }
                            yield return assetsManager.StartCoroutine(assetsManager.LoadSceneBundleRoutine(assetsManager.downloadQueue[retryCount], bundleState, bundleName, variant));
                            if (assetsManager.bundleState == LoadState.Failed)
                            {
                                yield break;
                            }
                        }
                    }
                    else
                    {
                        assetsManager.loadingProgress.AddStageA(1);
                    }
                }
            }
            // This final check catches a Failed set after the last serial check, such as by a
            // parallel routine that ended while the last entries were handled.
            if (assetsManager.bundleState == LoadState.Failed)
            {
                GameUtils.LogDebugIfOn("Asset bundle load operation failed during parallel mode.");
                yield break;
            }
            // Success is set only when the loop ended without any branch leaving early and Failed
            // was not seen at this point.
            assetsManager.bundleState = LoadState.Success;
        }
    }
}
