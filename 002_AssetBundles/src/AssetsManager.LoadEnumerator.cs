/*
 * Runs the load of one asset bundle as a hand-built coroutine. The first MoveNext counts the load
 * as active on the owning AssetsManager, starts the bundle request there and yields it. The next
 * step reads the loaded asset and files it into the owner's lists or fields, chosen by
 * _operation.Kind. Every exit after the switch takes one off Owner.loadedCount again, so that
 * counter tracks loads still in flight. Required kinds set Owner.bundleState to Failed on error
 * and do not advance loadingProgress; optional kinds log, advance progress and carry on. Most
 * kinds unload their bundle once the asset is taken out, but keep-alive packs are recorded as
 * persistent instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class AssetsManager : MonoBehaviour
{
    private sealed partial class AssetBundleLoadEnumerator : IEnumerator<object>, IEnumerator, IDisposable
    {
        /// <summary>
        /// Iterator step written by hand. State 0 is the first call, 1 is the resume after the
        /// request coroutine has finished, and -1 or any other value means done. Returning true
        /// hands current to Unity to wait on; returning false ends the coroutine. The dispatch
        /// after the switch runs at most once for each enumerator.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    // The state drops to -1 before any work, so if something below throws, a later
                    // MoveNext lands in the default branch and returns false rather than counting
                    // or processing the same load twice.
                    state = -1;
                    // Marks this load as active. Every path that reaches the dispatch below
                    // subtracts one again, so with three bundles in flight the counter reads 3 and
                    // falls back to 0 as each one finishes, succeeds or fails.
                    Owner.loadedCount = Owner.loadedCount + 1;
                    GameUtils.LogDebugIfEnabledFlag("assetBundleLoadOperationActiveCoroutines:" + Owner.loadedCount);
                    // With no request there is nothing to wait for. The break drops straight into
                    // the dispatch in this same call, where each kind's null check treats the
                    // missing request as a failed load.
                    if (_request != null)
                    {
                        // The request runs as a coroutine on the owning MonoBehaviour, and the
                        // returned Coroutine is yielded as current, so Unity resumes this
                        // enumerator only after the request has finished.
                        current = Owner.StartCoroutine(_request);
                        // Resuming with state 1 skips the start-up work and the counter increment,
                        // and goes straight to processing the finished request.
                        state = 1;
                        return true;
                    }

                    break;
                case 1:
                    // The enumerator is marked finished before the finished request is processed,
                    // so a further call returns false without running the dispatch a second time.
                    state = -1;
                    break;
                // Calls after completion end the coroutine at once and leave the owner's counters
                // and collections untouched.
                default:
                    return false;
            }

            // Dispatch on the operation's kind. Every branch ends the coroutine: it records the
            // result, adjusts loadingProgress where that kind does, takes one off loadedCount and
            // returns false. Only one branch ever runs for a given operation.
            if (_operation.Kind == AssetBundleKind.AssetBundleAvatarPack)
            {
                // Required bundle. A missing request or an errored one marks the whole load as
                // Failed. Progress is not advanced and no unload call is made, so this bundle's
                // step is never counted in loadingProgress.
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                // Appends to the owner's list, so each avatar pack bundle loaded adds one more
                // entry rather than replacing earlier ones.
                Owner.avatarPackAssets.Add(_request.GetAsset<AssetAvatarPack>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                // The bundle is unloaded once its asset is in the owner's list, with false passed
                // as the unload flag. The list keeps its reference to the extracted asset.
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Keep-alive packs are a required kind handled like the others on failure, but on
            // success the bundle is not unloaded.
            if (_operation.Kind == AssetBundleKind.AssetBundleKeepAlivePack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.keepAlivePackAssets.Add(_request.GetAsset<AssetKeepAlivePack>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                // Instead of an unload call, the bundle name is added to persistentBundleNames, so
                // this bundle stays loaded after this step and its name is on record.
                Owner.persistentBundleNames.Add(_assetBundleName);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required anthology previews. On success they are split into two lists by
            // _operation.IsActive.
            if (_operation.Kind == AssetBundleKind.AssetBundleAnthologyPreview2)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                // Mini previews have RebuildBlurOobFirst1 called on them before they are stored,
                // so entries read from anthologyPreview2AssetsMini have already been through that
                // call. Full-size previews are stored exactly as loaded.
                if (_operation.IsActive)
                {
                    AssetAnthologyPreview2 ditemp = _request.GetAsset<AssetAnthologyPreview2>();
                    ditemp.RebuildBlurOobFirst1();
                    Owner.anthologyPreview2AssetsMini.Add(ditemp);
                }
                else
                {
                    Owner.anthologyPreview2Assets.Add(_request.GetAsset<AssetAnthologyPreview2>());
                }

                // Both the mini and the full-size path share this progress, log and unload tail.
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required icons pack, following the avatar-pack pattern but filing into
            // iconsPackAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleIconsPack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.iconsPackAssets.Add(_request.GetAsset<AssetIconsPack>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required profile pack. It is always stored, and it is also registered with the
            // profile data when that is possible.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfilePack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                AssetProfilePack temptemp = _request.GetAsset<AssetProfilePack>();
                Owner.profilePackAssets.Add(temptemp);
                // Registration needs both profileDataAsset and lobbyDataAsset to be loaded
                // already. If this pack completes before either of them, it still goes into
                // profilePackAssets but is not registered here, so the order in which these
                // bundles finish changes the outcome. The max anthology index passed is whatever
                // the lobby data holds at this moment.
                if (null != Owner.profileDataAsset && null != Owner.lobbyDataAsset)
                {
                    Owner.profileDataAsset.RegisterProfilePackF(temptemp,
                        Owner.lobbyDataAsset.maxAnthologyIndex);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required live event content, appended to liveEventContentAssets with the usual
            // progress, log and unload steps.
            if (_operation.Kind == AssetBundleKind.AssetBundleLiveEventContent)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.liveEventContentAssets.Add(_request.GetAsset<AssetLiveEventContent>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required collectable card bundle, appended to collectableCardAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleCollectableCard)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.collectableCardAssets.Add(_request.GetAsset<AssetCollectableCard>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required live offer content, appended to liveOfferContentAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleLiveOfferContent)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.liveOfferContentAssets.Add(_request.GetAsset<AssetLiveOfferContent>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required sketch thumbnail bundle, appended to sketchThumbnailAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleSketchThumbnail)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.sketchThumbnailAssets.Add(_request.GetAsset<AssetSketchThumbnail>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required sketch actors bundle, appended to sketchActorsAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleSketchActors)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.sketchActorsAssets.Add(_request.GetAsset<AssetSketchActors>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional kind: a frame container may be absent or broken without failing the overall
            // load.
            if (_operation.Kind == AssetBundleKind.AssetBundleFrameContainer)
            {
                // A failed optional bundle still advances loadingProgress, so its step is counted
                // as a success would be, and bundleState is left as it was. No unload call is made
                // on this path.
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional frame container bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                // Extraction is guarded, so an exception from GetAsset or from the index
                // correction is logged, and the branch still advances progress and unloads the
                // bundle below.
                try
                {
                    AssetFrameContainer framecontainerasset =
                        _request.GetAsset<AssetFrameContainer>();
                    if (null != framecontainerasset)
                    {
                        // The operation's bundle index wins over the index stored in the asset.
                        // For example, an asset saved with index 2 that arrives through the
                        // operation for index 5 is logged and rewritten to 5, so the stored entry
                        // carries the bundle's index.
                        if (framecontainerasset.index != _operation.Row)
                        {
                            GameUtils.LogDebugIfEnabled("Frame container asset index mismatch, correcting " +
                                            framecontainerasset.index + " to bundle index:" +
                                            _operation.Row);
                            framecontainerasset.index = _operation.Row;
                        }

                        // Only non-null assets reach the list; the Add is the last step in the
                        // try, so a throw before it leaves frameContainerAssets unchanged.
                        Owner.frameContainerAssets.Add(framecontainerasset);
                    }
                    else
                    {
                        // A null asset is only logged. Nothing is added, yet progress still
                        // advances and the bundle is still unloaded below.
                        GameUtils.LogDebugIfEnabled("Frame container bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception)
                {
                    // The exception is logged and swallowed, so the load goes on as if this asset
                    // were simply absent.
                    GameUtils.LogException3(delegateexception);
                }

                // Reached after success, a null asset or a caught exception alike, so an optional
                // bundle that loaded always counts one progress step.
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional public profile theme. It follows the frame-container pattern: failure is
            // tolerated, the index is corrected to the bundle's, and the asset goes into
            // publicProfileThemeAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundlePublicProfileTheme)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional public profile theme bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetPublicProfileTheme profilethemeasset =
                        _request.GetAsset<AssetPublicProfileTheme>();
                    if (null != profilethemeasset)
                    {
                        // The mismatch check works as for frame containers: the asset's stored
                        // index is overwritten with _operation.Row before the asset is
                        // kept.
                        if (profilethemeasset.index != _operation.Row)
                        {
                            GameUtils.LogDebugIfEnabled("Public profile theme asset index mismatch, correcting " +
                                            profilethemeasset.index + " to bundle index:" +
                                            _operation.Row);
                            profilethemeasset.index = _operation.Row;
                        }

                        Owner.publicProfileThemeAssets.Add(profilethemeasset);
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Public profile theme bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception1)
                {
                    GameUtils.LogException3(delegateexception1);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional single-asset kind. It fills one field instead of appending to a list.
            if (_operation.Kind == AssetBundleKind.AssetBundleLobbyData2)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional lobby data 2 bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetLobbyData2 lobbydata2asset = _request.GetAsset<AssetLobbyData2>();
                    if (null != lobbydata2asset)
                    {
                        // A loaded asset replaces any earlier lobbyDataAsset2. A null or throwing
                        // extraction leaves whatever value was there before.
                        Owner.lobbyDataAsset2 = lobbydata2asset;
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Lobby data 2 bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception2)
                {
                    // After this is logged, the branch still counts progress and unloads, the same
                    // as a successful load.
                    GameUtils.LogException3(delegateexception2);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional profile data 6. Like lobby data 2, it sets a single field and tolerates
            // failure without marking the load as Failed.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileData6)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional profile data 6 bundle (live profile theme thumbnails) failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetProfileData6 profiledata6asset = _request.GetAsset<AssetProfileData6>();
                    if (null != profiledata6asset)
                    {
                        // Overwrites any earlier profileDataAsset6. A null result keeps the old
                        // value.
                        Owner.profileDataAsset6 = profiledata6asset;
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Profile data 6 bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception3)
                {
                    GameUtils.LogException3(delegateexception3);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional theme previews follow the same tolerant, index-correcting pattern as public
            // profile themes, filing into publicProfileThemePreviewAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundlePublicProfileThemePreview)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional public profile theme preview bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetPublicProfileThemePreview profilethemepreviewasset = _request.GetAsset<AssetPublicProfileThemePreview>();
                    if (null != profilethemepreviewasset)
                    {
                        // As with the other indexed kinds, the bundle's index replaces a differing
                        // stored index, with the old and new values logged first.
                        if (profilethemepreviewasset.index != _operation.Row)
                        {
                            GameUtils.LogDebugIfEnabled("Public profile theme preview asset index mismatch, correcting " +
                                            profilethemepreviewasset.index + " to bundle index:" +
                                            _operation.Row);
                            profilethemepreviewasset.index = _operation.Row;
                        }

                        Owner.publicProfileThemePreviewAssets.Add(profilethemepreviewasset);
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Public profile theme preview bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception4)
                {
                    GameUtils.LogException3(delegateexception4);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required live profile theme, appended to liveProfileThemesAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleLiveProfileTheme)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.liveProfileThemesAssets.Add(_request.GetAsset<AssetLiveProfileTheme>());
                // Bumps a counter once for each theme added, so after three theme bundles it has
                // grown by three. Its value changes whenever this list grows.
                Owner.liveProfileThemesVersion = Owner.liveProfileThemesVersion + 1;
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional custom effects bundle, handled with the same index correction and exception
            // guard as frame containers.
            if (_operation.Kind == AssetBundleKind.AssetBundleCustomEffects)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional custom effects bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetCustomEffects customeffectsasset =
                        _request.GetAsset<AssetCustomEffects>();
                    if (null != customeffectsasset)
                    {
                        // A differing stored index is logged and replaced by the operation's
                        // bundleIndex before the asset is appended.
                        if (customeffectsasset.index != _operation.Row)
                        {
                            GameUtils.LogDebugIfEnabled("Custom effects asset index mismatch, correcting " +
                                            customeffectsasset.index + " to bundle index:" +
                                            _operation.Row);
                            customeffectsasset.index = _operation.Row;
                        }

                        Owner.customEffectsAssets.Add(customeffectsasset);
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Custom effects bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception5)
                {
                    GameUtils.LogException3(delegateexception5);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional NPC animation pack, tolerant of failure and corrected to the bundle's
            // index.
            if (_operation.Kind == AssetBundleKind.AssetBundleNpcAnimationPack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional npc animation bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetStoryNpcAnimation npcanimationasset =
                        _request.GetAsset<AssetStoryNpcAnimation>();
                    if (null != npcanimationasset)
                    {
                        if (npcanimationasset.index != _operation.Row)
                        {
                            GameUtils.LogDebugIfEnabled("Npc animation asset index mismatch, correcting " +
                                            npcanimationasset.index + " to bundle index:" +
                                            _operation.Row);
                            npcanimationasset.index = _operation.Row;
                        }

                        // The trimming call runs after the index fix and before the asset is
                        // stored, so every entry added to storyNpcAnimationAssets here has been
                        // through it.
                        npcanimationasset.TrimNpcIdAndPropertyAtFirstSpace();
                        Owner.storyNpcAnimationAssets.Add(npcanimationasset);
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Npc animation bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception6)
                {
                    GameUtils.LogException3(delegateexception6);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Optional item animation pack, handled like the NPC animation pack but with its own
            // processing call and list.
            if (_operation.Kind == AssetBundleKind.AssetBundleItemAnimationPack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfEnabled("Optional item animation bundle failed to load, continuing without it:" +
                                    _assetBundleName);
                    Owner.loadingProgress.AddStageA(1);
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                try
                {
                    AssetStoryItemAnimation itemanimationasset =
                        _request.GetAsset<AssetStoryItemAnimation>();
                    if (null != itemanimationasset)
                    {
                        if (itemanimationasset.index != _operation.Row)
                        {
                            GameUtils.LogDebugIfEnabled("Item animation asset index mismatch, correcting " +
                                            itemanimationasset.index + " to bundle index:" +
                                            _operation.Row);
                            itemanimationasset.index = _operation.Row;
                        }

                        // Runs on each item animation asset before it is stored, so every entry
                        // added to storyItemAnimationAssets here has already been cut.
                        itemanimationasset.CutItemIdAtFirstSpace();
                        Owner.storyItemAnimationAssets.Add(itemanimationasset);
                    }
                    else
                    {
                        GameUtils.LogDebugIfEnabled("Item animation bundle loaded but its asset is missing or mis-named:" +
                                        _assetBundleName);
                    }
                }
                catch (Exception delegateexception7)
                {
                    GameUtils.LogException3(delegateexception7);
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required custom fader bundle, appended to customFaderAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleCustomFader)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.customFaderAssets.Add(_request.GetAsset<AssetCustomFader>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required lobby data. It fills a single field, so a second load replaces the first.
            if (_operation.Kind == AssetBundleKind.AssetBundleLobbyData)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                // Profile-pack registration above reads this field, so profile packs that
                // completed before this assignment were stored without being registered.
                Owner.lobbyDataAsset = _request.GetAsset<AssetLobbyData>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required sketches data, which replaces any earlier sketchesDataAsset.
            if (_operation.Kind == AssetBundleKind.AssetBundleSketchesData)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.sketchesDataAsset = _request.GetAsset<AssetSketchesData>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required profile data, which replaces any earlier profileDataAsset.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileData)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                // Profile-pack registration also needs this field to be set, so it shares the
                // ordering rule described for lobby data.
                Owner.profileDataAsset = _request.GetAsset<AssetProfileData>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required profile data 2, stored in a single field and replacing any earlier value.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileData2)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.profileDataAsset2 = _request.GetAsset<AssetProfileData2>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required profile data 3, stored in a single field and replacing any earlier value.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileData3)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.profileDataAsset3 = _request.GetAsset<AssetProfileData3>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required profile data 4, stored in a single field and replacing any earlier value.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileData4)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.profileDataAsset4 = _request.GetAsset<AssetProfileData4>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required profile data 5, stored in a single field and replacing any earlier value.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileData5)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.profileDataAsset5 = _request.GetAsset<AssetProfileData5>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required localized profile data, stored in a single field and replacing any earlier
            // value.
            if (_operation.Kind == AssetBundleKind.AssetBundleProfileDataLocalized)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.profileDataLocalizedAsset =
                    _request.GetAsset<AssetProfileDataLocalized>();
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required headers pack. Besides storing the pack, it spreads its anthologies and
            // story headers into the owner's collections through the owner's add methods.
            if (_operation.Kind == AssetBundleKind.AssetBundleHeadersPack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.headersPackAsset = _request.GetAsset<AssetHeadersPack>();
                for (int dindex = 0;
                    dindex < Owner.headersPackAsset.anthologiesList.Count;
                    dindex++)
                {
                    // Null slots in the anthology list are skipped, so a partly empty list loads
                    // without error.
                    if (null != Owner.headersPackAsset.anthologiesList[dindex])
                    {
                        AssetAnthology anthologyasset = Owner.headersPackAsset.anthologiesList[dindex];
                        // The first story is cached for every non-null anthology, including the
                        // ones the language check below leaves out.
                        AssetLookup.CacheFirstStory(anthologyasset);
                        // Only anthologies available in the currently selected language are added;
                        // the language is passed by its ToString name. An anthology not offered in
                        // that language is still cached but never reaches AddAnthologyAsset.
                        if (anthologyasset.IsLanguageSupported(LanguageManager.Instance.GetSelectedLanguage()
                                .ToString()))
                        {
                            Owner.AddAnthologyAsset(anthologyasset);
                        }
                    }
                }

                // Story headers are added without any language filter; only null entries are
                // skipped.
                for (int dcount = 0;
                    dcount < Owner.headersPackAsset.storyHeadersList.Count;
                    dcount++)
                {
                    if (null != Owner.headersPackAsset.storyHeadersList[dcount])
                    {
                        Owner.AddStoryHeaderAsset(Owner.headersPackAsset.storyHeadersList[dcount]);
                    }
                }

                // Here the log comes before the progress increment, unlike the other branches;
                // neither call depends on the other.
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                Owner.loadingProgress.AddStageA(1);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Second required headers pack. It gets the same processing as the first but is stored
            // in headersPackAsset2, and its anthologies and story headers go through the same
            // owner add methods and language check.
            if (_operation.Kind == AssetBundleKind.AssetBundleHeadersPack2)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                // Replaces any earlier headersPackAsset2; the loops below read from this field,
                // not from the request.
                Owner.headersPackAsset2 = _request.GetAsset<AssetHeadersPack2>();
                for (int dindex2 = 0;
                    dindex2 < Owner.headersPackAsset2.anthologiesList.Count;
                    dindex2++)
                {
                    if (null != Owner.headersPackAsset2.anthologiesList[dindex2])
                    {
                        AssetAnthology anthologyasset2 =
                            Owner.headersPackAsset2.anthologiesList[dindex2];
                        AssetLookup.CacheFirstStory(anthologyasset2);
                        if (anthologyasset2.IsLanguageSupported(LanguageManager.Instance
                                .GetSelectedLanguage()
                                .ToString()))
                        {
                            Owner.AddAnthologyAsset(anthologyasset2);
                        }
                    }
                }

                for (int dcount2 = 0;
                    dcount2 < Owner.headersPackAsset2.storyHeadersList.Count;
                    dcount2++)
                {
                    if (null != Owner.headersPackAsset2.storyHeadersList[dcount2])
                    {
                        Owner.AddStoryHeaderAsset(Owner.headersPackAsset2.storyHeadersList[dcount2]);
                    }
                }

                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                Owner.loadingProgress.AddStageA(1);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required avatar extension pack, appended to avatarExtensionPackAssets.
            if (_operation.Kind == AssetBundleKind.AssetBundleAvatarExtensionPack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.avatarExtensionPackAssets.Add(_request.GetAsset<AssetAvatarExtensionPack>());
                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Required text pack, whose contents are handed to the localization lookup one text
            // asset at a time.
            if (_operation.Kind == AssetBundleKind.AssetBundleTextPack)
            {
                if (_request == null || _request.IsReady())
                {
                    GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                    Owner.bundleState = LoadState.Failed;
                    Owner.loadedCount = Owner.loadedCount - 1;
                    return false;
                }

                Owner.textPackAsset = _request.GetAsset<AssetTextPack>();
                // Every text asset in every collection is passed with its collection's nameHint.
                // For example, collections holding three and one text assets give four calls, the
                // first three sharing the first hint. An empty collection gives no calls.
                for (int dindex3 = 0;
                    dindex3 < Owner.textPackAsset.textAssetsCollection.Count;
                    dindex3++)
                {
                    for (int count02 = 0;
                        count02 < Owner.textPackAsset.textAssetsCollection[dindex3].textAssets.Count;
                        count02++)
                    {
                        AssetLookup.LoadLocalizationAsset(
                            Owner.textPackAsset.textAssetsCollection[dindex3].nameHint,
                            Owner.textPackAsset.textAssetsCollection[dindex3].textAssets[count02]);
                    }
                }

                Owner.loadingProgress.AddStageA(1);
                GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
                AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
                Owner.loadedCount = Owner.loadedCount - 1;
                return false;
            }

            // Kinds without a branch end up here. The miss is logged as critical, but bundleState
            // is not set to Failed, progress is not advanced and no unload call is made.
            GameUtils.LogDebugIfOn("Critical error, type not implemented in ProcessAssetBundleLoadAssetOperationRequest():" +
                            _operation.Kind);
            // Even for an unhandled kind, the active-load counter is balanced so it still drops
            // back when this load ends.
            Owner.loadedCount = Owner.loadedCount - 1;
            return false;
        }
    }
}
