/*
 * Unity calls Awake, OnEnable, then Start, so the cover appears before the delayed load begins and
 * the resizing comes after that. The load replaces the current scene and holds activation until
 * loading reaches its final stage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneStartManager : MonoBehaviour
{
    /// <summary>
    /// Static, so it stays true across scene loads once Start has run; nothing here resets it.
    /// </summary>
    public static bool sceneStartHit = false;

    // Wait briefly, then load the restart scene
    private IEnumerator RestartSceneRoutine()
    {
        // Wait for 0.25 seconds 
        yield return new WaitForSeconds(0.25f);

        // Load the restart scene (not additively)
        yield return SceneLoadRoutine("SceneRestart", false);
    }

    // Generic coroutine to load a scene asynchronously
    private IEnumerator SceneLoadRoutine(string sceneName, bool isAdditive)
    {
        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(sceneName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);

        // Prevent the scene from being activated immediately
        asyncOperation.allowSceneActivation = false;

        // Wait for the scene to load
        while (!asyncOperation.isDone)
        {
            // Check if the progress is approximately 1
            float progress = Mathf.Clamp01(asyncOperation.progress / 0.9f);
            // Unity stops progress at 0.9 while activation is held, so dividing by 0.9 maps that
            // to 1; without switching activation on, isDone would never become true.
            if (Mathf.Approximately(progress, 1f))
            {
                // Allow the scene to be activated
                asyncOperation.allowSceneActivation = true;
            }

            // Wait for the next frame before checking again
            yield return null;
        }
    }

    private void Start()
    {
        int screenMargin = 80;

        // Adjust screen resolution based on height
        if (Screen.currentResolution.height < 1920 + screenMargin * 2)
        {
            // Screens shorter than 2080 pixels get a scaled frame: a height of 1080 gives 0.95 ×
            // 1000 = 950 tall and 534 wide, keeping 9:16.
            float proportion = 0.95f * (Screen.currentResolution.height - screenMargin);
            Screen.SetResolution((int)(proportion / 1920f * 1080f), (int)proportion, false);
        }
        else
        {
            Screen.SetResolution(1080, 1920, false);
        }

        // Mark scene start as hit
        sceneStartHit = true;
    }

    private void OnEnable()
    {
        StartCoroutine(RestartSceneRoutine());
    }

    private void Awake()
    {
        LoadingEnvironmentManager.ShowCoverIfRegistered();
    }
}
