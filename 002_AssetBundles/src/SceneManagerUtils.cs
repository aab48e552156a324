/*
 * Tracks the names of loaded scenes in a component that survives scene changes, and answers
 * whether a named scene is loaded. The static Instance getter finds the component in the scene on
 * first use and caches it, and OnDestroy clears that cache. While the component is enabled, it
 * listens to SceneManager events: each load moves the scene's name to the end of the list and
 * passes the scene to AssetBundleTags.TagSceneWithBundle, and each unload removes the name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


// Functions as a singleton (most useful for unity scripts that don't inherit monobehaviour)
// must have an active script component of this type in your scene
public class SceneManagerUtils : MonoBehaviour
{
    public static SceneManagerUtils Instance
    {
        get
        {
            if (!instance)
            {
                // Runs when the cache is empty or its object was destroyed, because Unity's bool
                // test treats destroyed objects as false.
                instance = FindObjectOfType(typeof(SceneManagerUtils)) as SceneManagerUtils;
                if (!instance)
                {
                    GameUtils.LogDebugIfOn("There needs to be one active SceneManagerUtils script on a GameObject in your scene.");
                }
            }

            // Can be null if no active component exists, so callers must check.
            return instance;
        }
    }
    private static SceneManagerUtils instance;


    private void Awake()
    {
        // Keeps the object alive across scene loads so tracking continues.
        DontDestroyOnLoad(gameObject);
    }

    private void OnDestroy()
    {
        // Only the cached instance clears the static field, so destroying a duplicate leaves it
        // intact.
        if (instance == this)
        {
            instance = null;
        }
    }

    // ----------------------------scene loaded handling---------------------------------
    private List<string> scenes = new List<string>(5);


    /// <summary>
    /// Uses exact, case-sensitive string matching.
    /// </summary>
    public bool SceneLoaded(string sceneName)
    {

        for (int i = 0; i < scenes.Count; i++)
        {
            if (scenes[i].Equals(sceneName))
            {
                return true;
            }
        }
        return false;

    }
    private void OnEnable()
    {
        SceneManager.sceneLoaded += SceneLoadedStarted;
        SceneManager.sceneUnloaded += SceneUnloadedStarted;
    }
    private void OnDisable()
    {
        SceneManager.sceneLoaded -= SceneLoadedStarted;
        SceneManager.sceneUnloaded -= SceneUnloadedStarted;
    }

    private void SceneLoadedStarted(Scene loadedScene, LoadSceneMode mode)
    {


        // Copies the list without the loaded name, then appends it, so names never repeat and the
        // latest load is last: [A,B] loading A gives [B,A].
        List<string> tempScenes = new List<string>(5);

        int count = scenes.Count;

        for (int i = 0; i < count; i++)
        {
            if (!scenes[i].Equals(loadedScene.name))
            {
                tempScenes.Add(scenes[i]);
            }
        }

        tempScenes.Add(loadedScene.name);

        scenes = tempScenes;

        AssetBundles.AssetBundleTags.TagSceneWithBundle(loadedScene);

    }
    private void SceneUnloadedStarted(Scene loadedScene)
    {


        // Drops every entry matching the unloaded name; a name not in the list leaves it
        // unchanged.
        List<string> tempScenes = new List<string>(5);

        int count = scenes.Count;

        for (int i = 0; i < count; i++)
        {
            if (!scenes[i].Equals(loadedScene.name))
            {
                tempScenes.Add(scenes[i]);
            }
        }

        scenes = tempScenes;

    }
}
