/*
 * Shows the stored loading theme (see LoadingEnvironmentCache) as the backdrop of a boot. At the
 * first scene ShowCoverIfRegistered counts a boot that died on the theme and, when a theme is
 * still selected, puts up the cover object. TryBegin, at the restart scene, picks a cached theme,
 * writes the attempt record, loads its bundle chain from the disk cache (the recorded cache files,
 * or the cache API when those cannot be used) and loads the theme's scene additively; its root
 * objects move under the cover object, which lives across scene loads, and the stored layers are
 * shown and hidden. The lobby ends it with DestroyIfAlive or WipeOutAndDestroy once it is up:
 * the scene objects and bundles are released and the attempt record is erased, which marks the
 * boot as finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class LoadingEnvironmentManager : MonoBehaviour
{
	const string LogPrefix = "[LoadingEnv] ";

	private static LoadingEnvironmentManager current;

	private LoadingEnvironmentRegistryEntry entry;
	private readonly List<AssetBundle> heldBundles = new List<AssetBundle>();
	private Transform overlay;
	private CanvasGroup overlayGroup;
	private bool sceneLoadIssued;
	private bool finished;

	/// <summary>
	/// First scene: a boot that died on the stored theme is counted (and may park it); while a
	/// theme is still selected the cover object is put up to receive it.
	/// </summary>
	public static void ShowCoverIfRegistered()
	{
		try
		{
			LoadingEnvironmentCache.RecordUncleanExitOnStart();
			LoadingEnvironmentCache.TryEnterLiteModeFromFlag();
			if (LoadingEnvironmentCache.HasActiveEntry())
			{
				GetOrCreate();
			}
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
		}
	}

	/// <summary>
	/// Restart scene: picks a cached theme and starts loading it. With no usable theme (none
	/// stored or selected, lite mode, switched off by the balance) any cover is removed.
	/// </summary>
	public static void TryBegin()
	{
		try
		{
			if (LoadingEnvironmentCache.TryEnterLiteModeFromFlag() || LoadingEnvironmentCache.IsDisabledByBalance() ||
				!LoadingEnvironmentCache.HasActiveEntry())
			{
				DestroyIfAlive();
				return;
			}
			if (current != null && current.entry != null)
			{
				// Already showing a theme from an earlier boot of this run.
				return;
			}
			LoadingEnvironmentRegistryEntry picked = LoadingEnvironmentCache.PickReadyEntry(LoadedBundleNames());
			if (picked == null)
			{
				GameUtils.LogDebugIfEnabledFlag(LogPrefix + "no cached theme ready, boot without it");
				DestroyIfAlive();
				return;
			}
			LoadingEnvironmentCache.EnsureCacheRecorded(picked);
			LoadingEnvironmentCache.SetAttemptMarker(picked);
			LoadingEnvironmentManager manager = GetOrCreate();
			manager.entry = picked;
			manager.StartCoroutine(manager.LoadTheme());
		}
		catch (Exception e)
		{
			GameUtils.LogException3(e);
			DestroyIfAlive();
		}
	}

	/// <summary>
	/// Yields until the theme's scene load has been issued, no theme is loading any more, or
	/// timeout seconds (real time) have passed.
	/// </summary>
	public static IEnumerator WaitUntilSceneLoadIssued(float timeout)
	{
		float endTime = Time.realtimeSinceStartup + timeout;
		while (current != null && current.entry != null && !current.sceneLoadIssued && !current.finished &&
			Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
	}

	public static bool IsAlive()
	{
		return current != null;
	}

	/// <summary>
	/// Ends the boot on the theme: releases the scene objects and the bundles and erases the
	/// attempt record.
	/// </summary>
	public static void DestroyIfAlive()
	{
		if (current == null)
		{
			return;
		}
		LoadingEnvironmentManager manager = current;
		current = null;
		manager.Release();
		Destroy(manager.gameObject);
	}

	/// <summary>
	/// Waits delay seconds, fades the whole backdrop out over duration seconds, then destroys it.
	/// </summary>
	public static void WipeOutAndDestroy(float delay, float duration)
	{
		if (current == null)
		{
			return;
		}
		current.StartCoroutine(current.WipeOut(delay, duration));
	}

	/// <summary>
	/// Moves a scene element onto the cover so it stays visible above the backdrop; it is removed
	/// together with the cover.
	/// </summary>
	public static void AdoptOverlayElement(RectTransform element)
	{
		if (current == null || element == null)
		{
			return;
		}
		element.SetParent(current.overlay, false);
	}

	/// <summary>
	/// Names of the bundles the backdrop holds loaded, for the asset loader's conflict log.
	/// </summary>
	public static string DescribeHeldBundles()
	{
		if (current == null || current.heldBundles.Count == 0)
		{
			return "loading environment holds no bundles";
		}
		var names = new List<string>();
		for (int i = 0; i < current.heldBundles.Count; i++)
		{
			if (current.heldBundles[i] != null)
			{
				names.Add(current.heldBundles[i].name);
			}
		}
		return "loading environment holds: " + string.Join(", ", names);
	}

	private static LoadingEnvironmentManager GetOrCreate()
	{
		if (current != null)
		{
			return current;
		}
		var root = new GameObject("LoadingEnvironment");
		DontDestroyOnLoad(root);
		current = root.AddComponent<LoadingEnvironmentManager>();
		var overlayObject = new GameObject("LoadingEnvironmentOverlay", typeof(RectTransform));
		overlayObject.transform.SetParent(root.transform, false);
		Canvas canvas = overlayObject.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = short.MaxValue;
		current.overlay = overlayObject.transform;
		current.overlayGroup = root.AddComponent<CanvasGroup>();
		return current;
	}

	private static List<string> LoadedBundleNames()
	{
		var names = new List<string>();
		foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles())
		{
			names.Add(bundle.name);
		}
		return names;
	}

	private IEnumerator LoadTheme()
	{
		List<string> loaded = LoadedBundleNames();
		bool direct = LoadingEnvironmentCache.IsEntryAvailable(entry, loaded);
		for (int i = 0; i < entry.chainNames.Count; i++)
		{
			if (loaded.Contains(entry.chainNames[i]))
			{
				continue;
			}
			AssetBundle bundle = null;
			if (direct)
			{
				bundle = AssetBundle.LoadFromFile(entry.chainFiles[i]);
				if (bundle == null)
				{
					LoadingEnvironmentCache.RecordDirectFailure(entry);
					direct = false;
				}
			}
			if (bundle == null)
			{
				Hash128 hash = Hash128.Parse(entry.chainHashes[i]);
				using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(entry.chainUrls[i], hash, 0))
				{
					yield return request.SendWebRequest();
					if (request.result == UnityWebRequest.Result.Success)
					{
						bundle = DownloadHandlerAssetBundle.GetContent(request);
					}
				}
			}
			if (bundle == null)
			{
				GameUtils.LogDebugIfEnabledFlag(LogPrefix + "bundle " + entry.chainNames[i] + " of " + entry.envId + " could not be read from the cache");
				finished = true;
				DestroyIfAlive();
				yield break;
			}
			heldBundles.Add(bundle);
		}

		AsyncOperation load = SceneManager.LoadSceneAsync(entry.sceneName, LoadSceneMode.Additive);
		sceneLoadIssued = true;
		if (load == null)
		{
			finished = true;
			DestroyIfAlive();
			yield break;
		}
		yield return load;

		Scene scene = SceneManager.GetSceneByName(entry.sceneName);
		if (scene.IsValid())
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				root.transform.SetParent(transform, false);
				ApplyLayers(root.transform);
			}
			SceneManager.UnloadSceneAsync(scene);
		}
		overlay.SetAsLastSibling();
		LoadingEnvironmentCache.MarkChainUsed(entry);
		finished = true;
		GameUtils.LogDebugIfEnabledFlag(LogPrefix + "showing " + entry.envId);
	}

	/// <summary>
	/// Shows the stored layersShow and hides the stored layersHide objects, found by name anywhere
	/// under the node.
	/// </summary>
	private void ApplyLayers(Transform node)
	{
		if (entry.layersShow.Contains(node.name))
		{
			node.gameObject.SetActive(true);
		}
		else if (entry.layersHide.Contains(node.name))
		{
			node.gameObject.SetActive(false);
		}
		for (int i = 0; i < node.childCount; i++)
		{
			ApplyLayers(node.GetChild(i));
		}
	}

	private IEnumerator WipeOut(float delay, float duration)
	{
		yield return new WaitForSecondsRealtime(delay);
		float start = Time.realtimeSinceStartup;
		while (duration > 0f && Time.realtimeSinceStartup - start < duration)
		{
			overlayGroup.alpha = 1f - (Time.realtimeSinceStartup - start) / duration;
			yield return null;
		}
		overlayGroup.alpha = 0f;
		if (current == this)
		{
			DestroyIfAlive();
		}
	}

	private void Release()
	{
		StopAllCoroutines();
		for (int i = 0; i < heldBundles.Count; i++)
		{
			if (heldBundles[i] != null)
			{
				heldBundles[i].Unload(true);
			}
		}
		heldBundles.Clear();
		if (entry != null)
		{
			LoadingEnvironmentCache.ClearAttemptIfMatches(entry);
		}
	}

	private void OnDestroy()
	{
		if (current == this)
		{
			current = null;
			Release();
		}
	}
}
