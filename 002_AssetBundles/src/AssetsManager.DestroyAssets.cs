/*
 * Frees downloaded-pack content held by the AssetsManager component and controls its background
 * loading. DestroyAssetBundleAssets branches on the bundle kind. List-backed kinds drop one entry
 * matched by its index or sketch id, or clear the whole list. Single-asset kinds null their field,
 * and view or scene managers are destroyed as game objects. The private methods only build
 * enumerator objects bound to this component; CompletePendingPurchase sets shared fields and then
 * starts one of them as a coroutine, so those fields must be ready before it runs.
 * ForceQueuedAssetBundleChapterLifetime rewrites weights in the shared download queue, and Update
 * advances the loading progress tracker each frame.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using AssetBundles;

public partial class AssetsManager : MonoBehaviour
{
    /// <summary>
    /// A negative bundleIndex (the default -1) drops every entry of the kind; zero or more drops
    /// only the first entry whose index matches. Kinds backed by a single field or a view manager
    /// ignore bundleIndex. A kind that no branch handles changes nothing, but the loaded-bundle
    /// count is still logged at the end. Only the view and scene manager branches call Destroy;
    /// every other branch just drops references from lists or fields.
    /// </summary>
    public void DestroyAssetBundleAssets(AssetBundleKind assetType, int bundleIndex = -1)
    {
        // One loop counter is shared by every branch, and each loop resets it to zero before use.
        int i = 0;

        if (assetType == AssetBundleKind.AllBundles)
        {
            for (i = 0; i < (int)AssetBundleKind.Count; ++i)
            {
                DestroyAssetBundleAssets((AssetBundleKind)i, bundleIndex);
            }
            return;
        }

        // At most one branch runs per call, because each test compares against a different kind.
        if (assetType == AssetBundleKind.AssetBundleAnthologyPreview2)
        {
            for(i = 0; i < anthologyPreview2Assets.Count; ++i)
            {
                // With a negative bundleIndex every entry matches and is only logged here; the
                // Clear after the loop does the actual removal.
                if(bundleIndex < 0 || (bundleIndex >= 0 && anthologyPreview2Assets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + anthologyPreview2Assets[i].index.ToString());

                    // RemoveAt shifts later items down, so the loop breaks at once rather than
                    // continue over a changed list. Only the first match goes: with two entries of
                    // index 4 and bundleIndex 4, the second stays in the list.
                    if(bundleIndex >= 0)
                    {
                        anthologyPreview2Assets.RemoveAt(i);
                        break;
                    }
                }
            }

            // Whole-kind removal happens once, after the logging loop, so the loop never sees the
            // list shrink under it.
            if(bundleIndex < 0)
            {
                anthologyPreview2Assets.Clear();
            }

            // The mini preview list follows the same rules in the same call, so one preview index
            // removes its entry from both lists when each holds one.
            for(i = 0; i < anthologyPreview2AssetsMini.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && anthologyPreview2AssetsMini[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + anthologyPreview2AssetsMini[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        anthologyPreview2AssetsMini.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                anthologyPreview2AssetsMini.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleIconsPack)
        {
            // Icons follow the same one-or-all rules as the preview lists; an index not found
            // leaves the list unchanged.
            for(i = 0; i < iconsPackAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && iconsPackAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + iconsPackAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        iconsPackAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                iconsPackAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleProfilePack)
        {
            for(i = 0; i < profilePackAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && profilePackAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + profilePackAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        profilePackAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                profilePackAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleLiveEventContent)
        {
            for(i = 0; i < liveEventContentAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && liveEventContentAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + liveEventContentAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        liveEventContentAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                liveEventContentAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleCollectableCard)
        {
            for(i = 0; i < collectableCardAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && collectableCardAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + collectableCardAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        collectableCardAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                collectableCardAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleLiveOfferContent)
        {
            for(i = 0; i < liveOfferContentAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && liveOfferContentAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + liveOfferContentAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        liveOfferContentAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                liveOfferContentAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleSketchThumbnail)
        {
            for(i = 0; i < sketchThumbnailAssets.Count; ++i)
            {
                // Sketch lists are matched by sketchId rather than index, so for these kinds
                // bundleIndex carries a sketch id.
                if(bundleIndex < 0 || (bundleIndex >= 0 && sketchThumbnailAssets[i].sketchId == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + sketchThumbnailAssets[i].sketchId.ToString());

                    if(bundleIndex >= 0)
                    {
                        sketchThumbnailAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                sketchThumbnailAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleSketchActors)
        {
            for(i = 0; i < sketchActorsAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && sketchActorsAssets[i].sketchId == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + sketchActorsAssets[i].sketchId.ToString());

                    if(bundleIndex >= 0)
                    {
                        sketchActorsAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                sketchActorsAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleFrameContainer)
        {
            for(i = 0; i < frameContainerAssets.Count; ++i)
            {
                // Entries in this list may be null. A null entry never matches a specific index,
                // but in whole-kind mode it reaches the log and is dropped by the Clear below.
                if(bundleIndex < 0 || (bundleIndex >= 0 && (null != frameContainerAssets[i]) && frameContainerAssets[i].index == bundleIndex))
                {
                    // The log checks for null as well, because null entries reach this line in
                    // whole-kind mode; they are logged with index -1.
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + ((null != frameContainerAssets[i]) ? frameContainerAssets[i].index : -1).ToString());

                    if(bundleIndex >= 0)
                    {
                        frameContainerAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                frameContainerAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundlePublicProfileTheme)
        {
            for(i = 0; i < publicProfileThemeAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && (null != publicProfileThemeAssets[i]) && publicProfileThemeAssets[i].index == bundleIndex))
                {
                    // -1 is the value the log shows when the entry is null.
                    int index = -1;

                    if(null != publicProfileThemeAssets[i])
                    {
                        index = publicProfileThemeAssets[i].index;
                    }

                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + index.ToString());

                    if(bundleIndex >= 0)
                    {
                        publicProfileThemeAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                publicProfileThemeAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundlePublicProfileThemePreview)
        {
            for(i = 0; i < publicProfileThemePreviewAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && (null != publicProfileThemePreviewAssets[i]) && publicProfileThemePreviewAssets[i].index == bundleIndex))
                {
                    int index = -1;

                    if(null != publicProfileThemePreviewAssets[i])
                    {
                        index = publicProfileThemePreviewAssets[i].index;
                    }

                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + index.ToString());

                    if(bundleIndex >= 0)
                    {
                        publicProfileThemePreviewAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                publicProfileThemePreviewAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleLiveProfileTheme)
        {
            for(i = 0; i < liveProfileThemesAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && liveProfileThemesAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + liveProfileThemesAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        liveProfileThemesAssets.RemoveAt(i);
                        // The version rises only when an entry is actually removed. Removing an
                        // absent index leaves it unchanged, e.g. version 3 stays 3.
                        liveProfileThemesVersion++;
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                liveProfileThemesAssets.Clear();
                // Whole-kind removal bumps the version even when the list was already empty, e.g.
                // 3 becomes 4 after clearing an empty list.
                liveProfileThemesVersion++;
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleCustomEffects)
        {
            for(i = 0; i < customEffectsAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && customEffectsAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + customEffectsAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        customEffectsAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                customEffectsAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleNpcAnimationPack)
        {
            for(i = 0; i < storyNpcAnimationAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && storyNpcAnimationAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + storyNpcAnimationAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        storyNpcAnimationAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                storyNpcAnimationAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleItemAnimationPack)
        {
            for(i = 0; i < storyItemAnimationAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && storyItemAnimationAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + storyItemAnimationAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        storyItemAnimationAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                storyItemAnimationAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleCustomFader)
        {
            for(i = 0; i < customFaderAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && customFaderAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + customFaderAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        customFaderAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                customFaderAssets.Clear();
            }
        }
        
        else if (assetType == AssetBundleKind.AssetBundleLobbyData)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            // Single-asset kinds ignore bundleIndex and only drop the reference held in the field.
            lobbyDataAsset = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleLobbyData2)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            lobbyDataAsset2 = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleSketchesData)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
            sketchesDataAsset = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleProfileData3)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            profileDataAsset3 = null;
        }
        
        else if (assetType == AssetBundleKind.AssetBundleProfileData4)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
            profileDataAsset4 = null;
        }
        
        else if (assetType == AssetBundleKind.AssetBundleProfileData5)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            profileDataAsset5 = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleProfileData6)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
            profileDataAsset6 = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleProfileData2)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
            profileDataAsset2 = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleProfileData)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
            profileDataAsset = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleProfileDataLocalized)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
            profileDataLocalizedAsset = null;
        }
        
        else if (assetType == AssetBundleKind.AssetBundleHeadersPack)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            // Both header pack kinds clear the same storyHeaderAssets and anthologyAssets lists,
            // so destroying either one empties the headers used by both; only the pack field
            // differs.
            storyHeaderAssets.Clear();
            anthologyAssets.Clear();
            headersPackAsset = null;
        }
        
        else if (assetType == AssetBundleKind.AssetBundleHeadersPack2)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            storyHeaderAssets.Clear();
            anthologyAssets.Clear();
            headersPackAsset2 = null;
        }

        else if (assetType == AssetBundleKind.AssetBundleAvatarPack)
        {
            for(i = 0; i < avatarPackAssets.Count; ++i)
            {
                // Avatar entries keep their index inside header, so matching and logging go
                // through header.index.
                if(bundleIndex < 0 || (bundleIndex >= 0 && avatarPackAssets[i].header.index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + avatarPackAssets[i].header.index.ToString());

                    if(bundleIndex >= 0)
                    {
                        avatarPackAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                avatarPackAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleKeepAlivePack)
        {
            for(i = 0; i < keepAlivePackAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && keepAlivePackAssets[i].index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + keepAlivePackAssets[i].index.ToString());

                    if(bundleIndex >= 0)
                    {
                        keepAlivePackAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                keepAlivePackAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleAvatarExtensionPack)
        {
            for(i = 0; i < avatarExtensionPackAssets.Count; ++i)
            {
                if(bundleIndex < 0 || (bundleIndex >= 0 && avatarExtensionPackAssets[i].header.index == bundleIndex))
                {
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + avatarExtensionPackAssets[i].header.index.ToString());

                    if(bundleIndex >= 0)
                    {
                        avatarExtensionPackAssets.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                avatarExtensionPackAssets.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleTextPack)
        {
            GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());

            textPackAsset = null;
        }
        
        else if (assetType == AssetBundleKind.AssetBundlePurchasingView)
        {
            // The null check makes a repeat call do nothing. After the first call the field is
            // null, so nothing is destroyed or logged.
            if ((null != purchasingViewManager))
            {
                // SetParent(null) is called before Destroy, which Unity defers to the end of the
                // frame. The field is nulled right after, so code reading it later in the same
                // frame does not get the object being destroyed.
                purchasingViewManager.SetParent(null);

                Destroy(purchasingViewManager.gameObject);
                GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
                purchasingViewManager = null;
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleCutsceneView)
        {
            if ((null != cutsceneViewManager))
            {
                cutsceneViewManager.SetParent(null);
                Destroy(cutsceneViewManager.gameObject);
                GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
                cutsceneViewManager = null;
            }
        }
        
        else if (assetType == AssetBundleKind.AssetBundleSketchView)
        {
            if ((null != sketchViewManager))
            {
                sketchViewManager.SetParent(null);

                Destroy(sketchViewManager.gameObject);
                GameUtils.LogDebugIfEnabledFlag("Asset bundle assets destroyed:" + assetType.ToString());
                sketchViewManager = null;
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleStorySplash)
        {
            // Scene manager lists are walked by position, and the logged index is the list
            // position i, not a value stored on the manager.
            for(i = 0; i < storySplashManagers.Count; ++i)
            {
                // Null entries are skipped without a Destroy call; in whole-kind mode they are
                // still dropped by the Clear below.
                if(null != storySplashManagers[i])
                {
                    storySplashManagers[i].SetParent(null);
                    Destroy(storySplashManagers[i].gameObject);
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + i.ToString());

                    if(bundleIndex >= 0)
                    {
                        storySplashManagers.RemoveAt(i);
                        break;
                    }
                }
            }

            // Clear runs only after every non-null manager has been handed to Destroy, so the list
            // keeps no references to them.
            if(bundleIndex < 0)
            {
                storySplashManagers.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleAnthologyAvatar)
        {
            for(i = 0; i < sceneAvatarManagers.Count; ++i)
            {
                if(null != sceneAvatarManagers[i])
                {
                    sceneAvatarManagers[i].SetParent(null);
                    Destroy(sceneAvatarManagers[i].gameObject);
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + i.ToString());

                    if(bundleIndex >= 0)
                    {
                        sceneAvatarManagers.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                sceneAvatarManagers.Clear();
            }
        }

        else if (assetType == AssetBundleKind.AssetBundleAnthologyLounge)
        {
            for(i = 0; i < sceneLoungeManagers.Count; ++i)
            {
                if(null != sceneLoungeManagers[i])
                {
                    sceneLoungeManagers[i].SetParent(null);
                    Destroy(sceneLoungeManagers[i].gameObject);
                    GameUtils.LogDebugIfEnabledFlag(("Asset bundle assets destroyed:" + assetType.ToString()) + ", index:" + i.ToString());

                    if(bundleIndex >= 0)
                    {
                        sceneLoungeManagers.RemoveAt(i);
                        break;
                    }
                }
            }

            if(bundleIndex < 0)
            {
                sceneLoungeManagers.Clear();
            }
        }
        
        // Runs after every branch, including kinds that matched nothing, so each call adds one
        // count line to the log.
        AssetBundleManager.LogLoadedAssetBundlesCount();
    }
    
    /// <summary>
    /// Builds the enumerator without running it. The captured operation, request and bundle name
    /// are read only when it is advanced, for example by StartCoroutine.
    /// </summary>
    private IEnumerator LoadAssetBundle(GridCell _operation, AsyncLoadEnumerator _request, string _assetBundleName)
    {
        return ProcessAssetBundlePreloadOperationRequest(_request, _operation, _assetBundleName);
    }

    /// <summary>
    /// Each call returns a new enumerator bound to this component. Two coroutines started from it
    /// run side by side over the same shared fields.
    /// </summary>
    private IEnumerator ProcessPendingAssetBundles()
    {
        return DownloadRunRoutine();
    }

    /// <summary>
    /// Captures the success and failure event names; like the others, nothing happens until the
    /// enumerator is advanced.
    /// </summary>
    private IEnumerator LoadAssetBundleWithCallbacks(string _onSuccessEvent, string _onFailedEvent)
    {
        return FolderInitEnumerator(_onFailedEvent, _onSuccessEvent);
    }

    /// <summary>
    /// Returns an enumerator bound to this component. It reads the component's fields only while
    /// being advanced.
    /// </summary>
    private IEnumerator WaitForQueuedAssetBundles()
    {
        return DownloadFailureRoutine();
    }

    /// <summary>
    /// Only one run at a time. While bundleState is Progress the call logs and returns without
    /// changing any field. Otherwise it marks the worker busy, stores the event names and the
    /// silent flag in shared fields, and starts the processing coroutine.
    /// </summary>
    public void CompletePendingPurchase(string onSuccessEvent = null, string onFailedEvent = null, bool silent = false)
    {
        if (bundleState == LoadState.Progress)
        {
            GameUtils.LogDebugMessageIfEnabled("ias");
            return;
        }

        // All shared fields are set before StartCoroutine, because Unity runs a coroutine
        // synchronously up to its first yield inside that call. Setting them afterwards would
        // leave that first step reading the previous run's values.
        busyState = WorkerState.Busy;
        LogLoadingState("PurchaseManagerUnity.CompletePurchase(): _order is null, can happen when restoring purchases.");

        // localCachePath and downloadBaseUrl receive the success and failure event names here;
        // both are null when the caller passes none.
        localCachePath = onSuccessEvent;
        downloadBaseUrl = onFailedEvent;
        // IsSkipRequested is static, so it is shared by every AsyncLoadEnumerator. Resetting it
        // keeps a skip requested in an earlier run from carrying into this one.
        AsyncLoadEnumerator.IsSkipRequested = false;
        isPaused = true;
        firewallCheckPending = silent;
        // currentDepot gets a new random Base64 string on every call instead of keeping the
        // previous run's value.
        currentDepot = GameUtils.GenerateRandomBase64();
        StartCoroutine(ProcessPendingAssetBundles());
    }

    /// <summary>
    /// Scans the whole queue without stopping, so every entry with the same kind, chapter (Row) and
    /// line (Column) is changed, not only the first. An entry is rewritten only while its weight is
    /// zero or more. For two matching entries with weights 2 and -1, the first becomes -1 and is
    /// logged; the second is left alone and not logged. Entries that do not match keep their
    /// weight.
    /// </summary>
    public void ForceQueuedAssetBundleChapterLifetime(AssetBundleKind assetType, int chapterId, int lineId)
    {
        for (int i = 0; i < downloadQueue.Count; i++)
        {
            if (downloadQueue[i].Kind == assetType && downloadQueue[i].Row == chapterId && downloadQueue[i].Column == lineId && downloadQueue[i].weight >= 0)
            {
                // Setting the weight to -1 makes the entry fail the weight test on later calls, so
                // repeating the call for the same chapter and line changes nothing further.
                downloadQueue[i].weight = -1;
                GameUtils.LogDebugIfEnabled("Queued asset bundle promoted to chapter lifetime:" + chapterId.ToString() + "_" + lineId.ToString());
            }
        }
    }

    /// <summary>
    /// True only when isClean is false and cacheDirty is true. isClean false with cacheDirty true
    /// gives true; any other pair of values gives false.
    /// </summary>
    public bool CanLoadAssets()
    {
        return (!isClean) && (cacheDirty); 
    }

    /// <summary>
    /// Unity calls this once per frame while the component is enabled, so loadingProgress advances
    /// only on active frames and stops while the component or its object is disabled.
    /// </summary>
    void Update()
    {
        loadingProgress.TickFillResetA();
    }
}
