/*
 * Finishes the loading coroutines for downloaded bundles: each request is run to completion, then
 * the bundle kind picks a branch that either records a failure or takes the bundle's view manager
 * out of its freshly loaded scene, hides it, optionally calls its DontDestroyOnLoad, parents it
 * and merges that scene into the active one. Both coroutines share loadedCount, which goes up on
 * entry and down on every exit path, so it equals the number of these coroutines still running.
 * Failures set the shared bundleState to LoadState.Failed, and each success calls
 * loadingProgress.AddStageA. Splash, avatar and lounge managers accumulate in lists, while
 * purchasing, cutscene and sketch managers overwrite a single field each.
 */
using AssetBundles;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class AssetsManager : MonoBehaviour
{
	/// <summary>
	/// Processes the asset bundle load level operation request.
	/// </summary>
	/// <returns>The asset bundle load level operation request.</returns>
	IEnumerator ProcessAssetBundleLoadLevelAsyncRequest(AsyncLoadEnumerator _request, GridCell _operation, string _assetBundleName, string _sceneName)
	{
		// Counted before the first yield so the count includes this load from the moment the
		// coroutine starts; every branch below must decrement it exactly once before yield break,
		// or loadedCount stays above zero.
		loadedCount++;
		GameUtils.LogDebugIfEnabledFlag("assetBundleLoadOperationActiveCoroutines:" + loadedCount);

		// Yield coroutine if needed.
		if (_request != null)
			yield return StartCoroutine(_request);
		
		// If this is started on a non preloaded asset bundle, need to check.
		if (_operation.Kind == AssetBundleKind.AssetBundlePurchasingView)
		{
			// A null request, or one for which IsReady() returns true, takes the failure path; the
			// same test opens every branch in both coroutines.
			if (_request == null || _request.IsReady())
			{
				GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
				// Any single failed bundle sets the shared bundleState to Failed, and nothing in
				// these coroutines sets it back on a later success.
				bundleState = LoadState.Failed;
				
				loadedCount--;
				yield break;
			}

			// Reports this bundle to loadingProgress with the argument 1; the preload coroutine
			// passes 4 instead.
			loadingProgress.AddStageA(1);
			
			GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

            // FindObjectOfType returns only active instances, so the search must run before
            // SetActive(false); hiding the result also keeps a later load of the same kind from
            // finding this instance again. The field is overwritten, so only the most recent
            // purchasing view is kept.
            purchasingViewManager = UnityEngine.Object.FindObjectOfType<PurchasingViewManager>();
            purchasingViewManager.gameObject.SetActive(false);

            // Only operations whose IsSelected is true get the manager's DontDestroyOnLoad call.
            if (_operation.IsSelected)
                purchasingViewManager.DontDestroyOnLoad();

            // With worldPositionStays false, the view keeps its local position, rotation and scale
            // relative to the new parent instead of its world pose.
            if (null != _operation.View)
                purchasingViewManager.gameObject.transform.SetParent(_operation.View.transform, false);

            AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
			// Polls once per frame until SceneManagerUtils.Instance reports the scene loaded;
			// while it does not, this coroutine and its share of loadedCount stay pending.
			while (!SceneManagerUtils.Instance.SceneLoaded(_sceneName))
				yield return null;

            // MergeScenes moves every root object of the bundle scene into the active scene and
            // then removes the source scene, so GetSceneByName must still resolve the name at this
            // point.
            SceneManager.MergeScenes(SceneManager.GetSceneByName(_sceneName), SceneManager.GetActiveScene());
            loadedCount--;
            yield break;
		}
		
		// If this is started on a non preloaded asset bundle, need to check.
		if (_operation.Kind == AssetBundleKind.AssetBundleCutsceneView)
		{
			if (_request == null || _request.IsReady())
			{
				GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
				bundleState = LoadState.Failed;
				
				loadedCount--;
				yield break;
			}

			loadingProgress.AddStageA(1);
			
			GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);
			
            // Same steps as the purchasing branch; the instance found here replaces any earlier
            // cutsceneViewManager.
            cutsceneViewManager = UnityEngine.Object.FindObjectOfType<CutsceneViewManager>();
            cutsceneViewManager.gameObject.SetActive(false);

            if (_operation.IsSelected)
                cutsceneViewManager.DontDestroyOnLoad();

            if (null != _operation.View)
                cutsceneViewManager.gameObject.transform.SetParent(_operation.View.transform, false);

            AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
			while (!SceneManagerUtils.Instance.SceneLoaded(_sceneName))
				yield return null;

            SceneManager.MergeScenes(SceneManager.GetSceneByName(_sceneName), SceneManager.GetActiveScene());
            loadedCount--;
            yield break;
		}
		
		// If this is started on a non preloaded asset bundle, need to check.
		if (_operation.Kind == AssetBundleKind.AssetBundleSketchView)
		{
			if (_request == null || _request.IsReady())
			{
				GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
				bundleState = LoadState.Failed;
				
				loadedCount--;
				yield break;
			}

			loadingProgress.AddStageA(1);
			
			GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

            // Same steps again for the sketch view; a later sketch load overwrites
            // sketchViewManager.
            sketchViewManager = UnityEngine.Object.FindObjectOfType<SketchViewManager>();
            sketchViewManager.gameObject.SetActive(false);

            if (_operation.IsSelected)
                sketchViewManager.DontDestroyOnLoad();

            if (null != _operation.View)
                sketchViewManager.gameObject.transform.SetParent(_operation.View.transform, false);

            AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
			while (!SceneManagerUtils.Instance.SceneLoaded(_sceneName))
				yield return null;

            SceneManager.MergeScenes(SceneManager.GetSceneByName(_sceneName), SceneManager.GetActiveScene());
            loadedCount--;
            yield break;
		}

        if (_operation.Kind == AssetBundleKind.AssetBundleAnthologyReward)
        {
            if (_request == null || _request.IsReady())
            {
                GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                bundleState = LoadState.Failed;

                loadedCount--;
                yield break;
            }

            loadingProgress.AddStageA(1);

            GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

            // Reward bundles have no view to find and no scene to merge, and the bundle is not
            // unloaded; its name is recorded in persistentBundleNames instead.
            persistentBundleNames.Add(_assetBundleName);
            
            loadedCount--;
            yield break;
        }

        if (_operation.Kind == AssetBundleKind.AssetBundleStorySplash)
        {
            if (_request == null || _request.IsReady())
            {
                GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                bundleState = LoadState.Failed;

                loadedCount--;
                yield break;
            }

            loadingProgress.AddStageA(1);

            GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

            // Several splash bundles can coexist: each manager is hidden right after it is found,
            // so the next splash load's search reaches the newer instance.
            StorySplashManager _manager = FindObjectOfType<StorySplashManager>();

            _manager.gameObject.SetActive(false);

            if (_operation.IsSelected)
                _manager.DontDestroyOnLoad();

            // Appended whether or not the operation is selected, so the list holds every splash
            // manager loaded through this path.
            storySplashManagers.Add(_manager);

            if (null != _operation.View)
                _manager.gameObject.transform.SetParent(_operation.View.transform, false);

            AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
            while (!SceneManagerUtils.Instance.SceneLoaded(_sceneName))
                yield return null;

            SceneManager.MergeScenes(SceneManager.GetSceneByName(_sceneName), SceneManager.GetActiveScene());
            loadedCount--;
            yield break;
        }

        if (_operation.Kind == AssetBundleKind.AssetBundleAnthologyAvatar)
        {
            if (_request == null || _request.IsReady())
            {
                GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                bundleState = LoadState.Failed;

                loadedCount--;
                yield break;
            }

            loadingProgress.AddStageA(1);

            GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

            // Avatar bundles follow the splash pattern, collecting every manager in
            // sceneAvatarManagers.
            SceneAvatarManager _manager = FindObjectOfType<SceneAvatarManager>();

            _manager.gameObject.SetActive(false);

            if (_operation.IsSelected)
                _manager.DontDestroyOnLoad();

            sceneAvatarManagers.Add(_manager);

            if (null != _operation.View)
                _manager.gameObject.transform.SetParent(_operation.View.transform, false);

            AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
            while (!SceneManagerUtils.Instance.SceneLoaded(_sceneName))
                yield return null;

            SceneManager.MergeScenes(SceneManager.GetSceneByName(_sceneName), SceneManager.GetActiveScene());
            loadedCount--;
            yield break;
        }

        if (_operation.Kind == AssetBundleKind.AssetBundleAnthologyLounge)
        {
            if (_request == null || _request.IsReady())
            {
                GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
                bundleState = LoadState.Failed;

                loadedCount--;
                yield break;
            }

            loadingProgress.AddStageA(1);

            GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

            // Lounge bundles follow the same pattern, collecting every manager in
            // sceneLoungeManagers.
            SceneLoungeManager _manager = FindObjectOfType<SceneLoungeManager>();

            _manager.gameObject.SetActive(false);

            if (_operation.IsSelected)
                _manager.DontDestroyOnLoad();

            sceneLoungeManagers.Add(_manager);

            if (null != _operation.View)
                _manager.gameObject.transform.SetParent(_operation.View.transform, false);

            AssetBundleManager.UnloadAssetBundle(_assetBundleName, false);
            while (!SceneManagerUtils.Instance.SceneLoaded(_sceneName))
                yield return null;

            SceneManager.MergeScenes(SceneManager.GetSceneByName(_sceneName), SceneManager.GetActiveScene());
            loadedCount--;
            yield break;
        }

		// Any other kind only logs and balances the counter; unlike a load failure it leaves
		// bundleState unchanged and does not call loadingProgress.
		GameUtils.LogDebugIfOn("Critical error, type not implemented in ProcessAssetBundleLoadLevelAsyncRequest():" + _operation.Kind.ToString());
		loadedCount--;
		
		yield break;
	}

	// If asset bundle has not been preloaded, should raise a critical error.
	IEnumerator ProcessAssetBundlePreloadOperationRequest(AsyncLoadEnumerator _request, GridCell _operation, string _assetBundleName)
	{
		// Uses the same loadedCount as the level coroutine, so preloads and scene loads are
		// counted together.
		loadedCount++;
		GameUtils.LogDebugIfEnabledFlag("assetBundleLoadOperationActiveCoroutines:" + loadedCount);

		// Yield coroutine if needed.
		if (_request != null)
			yield return StartCoroutine(_request);

		// Only story asset packs are handled here: no view is searched for, no scene is merged and
		// the bundle is left loaded.
		if (_operation.Kind == AssetBundleKind.AssetBundleStoryAssetPack)
        {
			if (_request == null || _request.IsReady())
			{
				GameUtils.LogDebugIfOn("Critical error, could not load asset bundle:" + _assetBundleName);
				bundleState = LoadState.Failed;
				
				loadedCount--;
				yield break;
			}

			// Passes 4 to loadingProgress, rather than the 1 used by every branch of the scene
			// coroutine.
			loadingProgress.AddStageA(4);
			
			GameUtils.LogDebugIfEnabledFlag("Loaded asset bundle:" + _assetBundleName);

			// Don't unload it, when user scene show this bundle again it will be loaded because not imported.
			
			loadedCount--;
			yield break;
		}

		GameUtils.LogDebugIfOn("Critical error, type not implemented in ProcessAssetBundlePreloadOperationRequest():" + _operation.Kind.ToString());
		// Unhandled kinds log and decrement; reaching the end of the method ends the iterator just
		// as yield break would.
		loadedCount--;
	}
}
