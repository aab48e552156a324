/*
 * Presents a story sketch: it takes the environments, layers, story assets, audio and video
 * containers out of the scene's asset-pack objects, then shows, positions and animates the
 * environment that the current frame record names. Show runs in a fixed order: it collects the
 * pack contents, shows the environment and snaps it to its start position, starts the audio, then
 * fades out and pans toward the frame's secondary alignment. Hide fades the screen in and, once it
 * is covered, CommonFaderShowHide closes the view and dispatches onSketchViewLeft. m_IsHiding
 * links the two paths: Hide sets it so it runs only once, and Show clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SketchViewManager : MonoBehaviour
{
    // The fifth part of the key anchor in BackendOperationsManager.LoadPK; its value is not in the
    // project, so it holds the same placeholder as SketchStore.EncodedBlob.
    public static readonly string encodedBlob = "ENCODED_BLOB_PLACEHOLDER";

	public GameObject content;
    public GameObject environmentsBackPivot;
    public GameObject environmentsFrontPivot;
    public GameObject sharedLayersFrontPivot;
    public ImageEffectsSelector imageEffects;
    public Camera videoPlaybackCamera;

    /// <summary>
    /// Filled by GetComponentsOnEnvironmentsForRemoval and cleared only in OnDestroy, so each Show
    /// call adds whatever pack objects exist at that moment to these lists.
    /// </summary>
    List<StoryEnvironmentManager> environmentsBackList = new List<StoryEnvironmentManager>();
	List<StoryEnvironmentManager> environmentsFrontList = new List<StoryEnvironmentManager>();
	List<StoryEnvironmentLayerManager> environmentsLayersList = new List<StoryEnvironmentLayerManager>();
	List<AssetStoryItem> storyItemsAssets = new List<AssetStoryItem>();
	List<AssetStoryNpc> storyNpcAssets = new List<AssetStoryNpc>();

    /// <summary>
    /// Holds the chapterInk of the last pack, in FindObjectsOfType order, whose chapterInk is not
    /// null.
    /// </summary>
    TextAsset chapterInk = null;

    RectTransform environmentsBackRectTransform;
    RectTransform environmentsFrontRectTransform;

    /// <summary>
    /// Set by Hide so repeated hide requests, such as both video events firing, start only one
    /// fade. Cleared again at the start of Show.
    /// </summary>
    bool m_IsHiding = false;
    /// <summary>
    /// Kept so OnDestroy can stop the pan coroutine if it is still running.
    /// </summary>
    Coroutine loadSketchDataCoroutine = null;

    /// <summary>
    /// Event name dispatched after the view has been closed behind the fader.
    /// </summary>
    public const string onSketchViewLeft = "OnSketchViewLeft";

    /// <summary>
    /// Frame records for the current sketch, set by Show from SketchRegistry.FindFrames.
    /// CurrentBgParticlesPanSketchData reads them through bgParticlesPanSketchIndex.
    /// </summary>
    List<TextEntryRecord> bgParticlesPanSketches;
    int bgParticlesPanSketchIndex = 0;

    int m_AnthologyIndex = 0;
    AnthologySave2 m_SceneData = null;


    /// <summary>
    /// Video layer events can close the view only while this component is enabled. OnDisable
    /// unsubscribes, so deactivating the object in CommonFaderShowHide also stops these events.
    /// </summary>
    void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnVideoLayerAutoHide", OnVideoLayerAutoHide);
        EventDispatcher.Instance.Subscribe("OnVideoLayerPlaybackEndsSoon", OnVideoLayerPlaybackEndsSoon);
    }

    void OnDisable()
    {       
        EventDispatcher.Instance.UnsubscribeC("OnVideoLayerAutoHide", OnVideoLayerAutoHide);
        EventDispatcher.Instance.UnsubscribeC("OnVideoLayerPlaybackEndsSoon", OnVideoLayerPlaybackEndsSoon);
    }

    /// <summary>
    /// Stops the pan coroutine, drops the collected references and kills any DOTween tweens whose
    /// target is one of the two pivot RectTransforms.
    /// </summary>
    void OnDestroy()
    {
        if (null != loadSketchDataCoroutine)
        {
            StopCoroutine(loadSketchDataCoroutine);
        }
        loadSketchDataCoroutine = null;
        bgParticlesPanSketches = null;
        m_SceneData = null;

        environmentsBackList.Clear();
		environmentsFrontList.Clear();
		environmentsLayersList.Clear();
		storyItemsAssets.Clear();
		storyNpcAssets.Clear();

        chapterInk = null;

        DOTween.Kill(environmentsBackRectTransform);
        DOTween.Kill(environmentsFrontRectTransform);
    }


    /// <summary>
    /// Caches the RectTransforms of both pivots once. OnDestroy needs them as the targets of
    /// DOTween.Kill.
    /// </summary>
    void Awake()
    {
        environmentsBackRectTransform = environmentsBackPivot.GetComponent<RectTransform>();
        environmentsFrontRectTransform = environmentsFrontPivot.GetComponent<RectTransform>();
    }

    void DoHideProfileOptionsMenu()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
        
    }


    // parentGameObject can be null
    public void SetParent(GameObject parentGameObject)
    {
        if (null != parentGameObject)
        {
            this.gameObject.transform.SetParent(parentGameObject.transform, false);
        }
        else
        {
            this.gameObject.transform.SetParent(null, false);
        }
    }


    public void DontDestroyOnLoad()
    {
        GameObject.DontDestroyOnLoad(gameObject);
    }


    // parentGameObject can be null
    public void AttachToParentOrRoot(GameObject parentGameObject)
    {
        if (null != parentGameObject)
        {
            this.gameObject.transform.SetParent(parentGameObject.transform, false);
        }
        else
        {
            this.gameObject.transform.SetParent(null, true);
        }
    }


    // parentGameObject can be null
    public void AttachToParentOrRootWorld(GameObject parentGameObject)
    {
        if (null != parentGameObject)
        {
            this.gameObject.transform.SetParent(parentGameObject.transform, false);
        }
        else
        {
            this.gameObject.transform.SetParent(null, true);
        }
    }


    /// <summary>
    /// A video that is about to end uses the longer path, Hide(true), with 1.5 second audio and
    /// fader durations.
    /// </summary>
    void OnVideoLayerPlaybackEndsSoon()
    {
        Hide(true);
    }

    /// <summary>
    /// An auto-hiding video layer uses Hide(false), with 0.5 second audio fades and the fader's
    /// default FadeIn duration.
    /// </summary>
    void OnVideoLayerAutoHide()
    {
        Hide(false);
    }


    /// <summary>
    /// Pulls the content out of every SceneStoryAssetPackManager that FindObjectsOfType returns,
    /// then destroys that pack object. Back and front environments are moved under their pivots.
    /// Layers are moved under sharedLayersFrontPivot only when isShared is true and that pivot is
    /// set; other layers stay where they are. Items and NPCs are only recorded. Null entries are
    /// logged and skipped. Environments and shared layers are reparented before Destroy, so they
    /// survive when the pack object goes; anything still under the pack is destroyed with it.
    /// </summary>
    void GetComponentsOnEnvironmentsForRemoval()
    {
        SceneStoryAssetPackManager[] sketchAssetPackManager = FindObjectsOfType(typeof(SceneStoryAssetPackManager)) as SceneStoryAssetPackManager[];
        for (int i = 0; i < sketchAssetPackManager.Length; i++)
        {
            for (int j = 0; j < sketchAssetPackManager[i].environmentsBackList.Count; j++)
            {
                if (null != sketchAssetPackManager[i].environmentsBackList[j])
                {
                    sketchAssetPackManager[i].environmentsBackList[j].transform.SetParent(environmentsBackPivot.transform, false);
                    environmentsBackList.Add(sketchAssetPackManager[i].environmentsBackList[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsBackList[j] is null!");
                }
            }

            for (int j = 0; j < sketchAssetPackManager[i].environmentsFrontList.Count; j++)
            {
                if (null != sketchAssetPackManager[i].environmentsFrontList[j])
                {
                    sketchAssetPackManager[i].environmentsFrontList[j].transform.SetParent(environmentsFrontPivot.transform, false);
                    environmentsFrontList.Add(sketchAssetPackManager[i].environmentsFrontList[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsFrontList[j] is null!");
                }
            }

            for (int j = 0; j < sketchAssetPackManager[i].environmentsLayersList.Count; j++)
            {
                if (null != sketchAssetPackManager[i].environmentsLayersList[j])
                {
                    environmentsLayersList.Add(sketchAssetPackManager[i].environmentsLayersList[j]);

                    if ((null != this.sharedLayersFrontPivot) && (sketchAssetPackManager[i].environmentsLayersList[j].isShared))
                    {
                        sketchAssetPackManager[i].environmentsLayersList[j].transform.SetParent(this.sharedLayersFrontPivot.transform, false);
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsFrontList[j] is null!");
                }
            }

            for (int j = 0; j < sketchAssetPackManager[i].storyItemsAssets.Count; j++)
            {
                if (null != sketchAssetPackManager[i].storyItemsAssets[j])
                {
                    storyItemsAssets.Add(sketchAssetPackManager[i].storyItemsAssets[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].storyItemsAssets[j] is null!");
                }
            }

            for (int j = 0; j < sketchAssetPackManager[i].storyNpcAssets.Count; j++)
            {
                if (null != sketchAssetPackManager[i].storyNpcAssets[j])
                {
                    storyNpcAssets.Add(sketchAssetPackManager[i].storyNpcAssets[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].storyNpcAssets[j] is null!");
                }
            }

            if (sketchAssetPackManager[i].chapterInk != null)
            {
                chapterInk = sketchAssetPackManager[i].chapterInk;
            }

			// Destroy is deferred to the end of the frame. The lists above hold the collected
			// components from now on.
			GameObject.Destroy(sketchAssetPackManager[i].gameObject);
		}
	}


    /// <summary>
    /// Moves each AudioContainer whose name ends with "Bundles" under content, keeping its local
    /// values. Deactivating content in CommonFaderShowHide then deactivates these containers as
    /// well.
    /// </summary>
    void GetAudioLayersOnEnvironmentsForRemoval()
    {
        AudioContainer[] audioContainers = FindObjectsOfType(typeof(AudioContainer)) as AudioContainer[];
        for (int i = 0; i < audioContainers.Length; i++)
        {
            if (audioContainers[i].name.EndsWith("Bundles"))
            {
                audioContainers[i].transform.SetParent(content.transform, false);
            }
        }
    }


    /// <summary>
    /// Same selection and reparenting as the audio pass, applied to VideoContainer objects.
    /// </summary>
    void GetVideoLayersOnEnvironmentsForRemoval()
    {
        VideoContainer[] videoContainers = FindObjectsOfType(typeof(VideoContainer)) as VideoContainer[];
        for (int i = 0; i < videoContainers.Length; i++)
        {
            if (videoContainers[i].name.EndsWith("Bundles"))
            {
                videoContainers[i].transform.SetParent(content.transform, false);
            }
        }
    }


    // Used internally and called externally to hide the view
    public void Hide(bool skipWaitingFadeOut = false)
    {
        // Only the first call after Show does anything. Later calls return until Show clears the
        // flag again.
        if (m_IsHiding)
        {
            return;
        }
        m_IsHiding = true;

        if (skipWaitingFadeOut)
        {
            AudioManager.SharedInstance.KillMusic("", 1.5f);
            AudioManager.SharedInstance.KillSfx("", 1.5f);
            // The view is only taken down in CommonFaderShowHide, which runs as the callback once
            // this fade-in has finished.
            CommonUserInterface.Instance.GetFader().FadeIn(1.5f, CommonFaderShowHide);
        }
        else
        {
            AudioManager.SharedInstance.KillMusic("", 0.5f);
            AudioManager.SharedInstance.KillSfx("", 0.5f);
            CommonUserInterface.Instance.GetFader().FadeIn(CommonFaderShowHide);
        }
    }


    /// <summary>
    /// Runs when the fader has covered the screen. It pops screenSketch only if it is the top
    /// screen, deactivates content and then this object, fades the fader out again and dispatches
    /// onSketchViewLeft. Deactivating this object also stops its running coroutines and, through
    /// OnDisable, its event subscriptions.
    /// </summary>
    void CommonFaderShowHide()
    {
        ScreenStack.PopIfTopOnly(UiScreenId.screenSketch);
        content.SetActive(false);
        this.gameObject.SetActive(false);
        CommonUserInterface.Instance.GetFader().FadeOut(null);
        EventDispatcher.Instance.Dispatch(onSketchViewLeft, 0f);
    }


    /// <summary>
    /// Shows one environment and hides all others. An exact name match comes first. Next, the first
    /// back environment whose mappings list contains the name is shown under its own name. For
    /// example, "forest2" with no object of that name, and a back environment "forest" that maps
    /// "forest2", shows "forest". If nothing matches, the view falls back to "default". Exceptions
    /// from the mapping search are logged and also lead to the fallback.
    /// </summary>
    void ShowEnvironment(string environmentName)
    {
        HideAllEnvironments();

        if (ActivateEnvironmentWithName(environmentName))
        {
            return;
        }

        try
        {
            foreach (StoryEnvironmentManager backEnvironment in environmentsBackList)
            {
                bool mappingFound = false;
                foreach (string mapping in backEnvironment.mappings)
                {
                    if (mapping.Equals(environmentName))
                    {
                        mappingFound = true;
                        break;
                    }
                }
                if (!mappingFound)
                {
                    continue;
                }

                GameUtils.LogDebugIfEnabled("Environment " + environmentName + " not found, replacing with " + backEnvironment.name);
                // From here on environmentName holds the replacement name, so the error log below
                // and the "default" check both see it.
                environmentName = backEnvironment.name;
                HideAllEnvironments();
                // The activation search starts from the back list and stops at the first back
                // environment with this name, which is at the latest this environment itself. So
                // the first matching mapping decides the result.
                if (ActivateEnvironmentWithName(environmentName))
                {
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        GameUtils.LogDebugIfOn("Error. ShowEnvironment(), environment " + environmentName + " not found.");
        // The check on the name stops the recursion: a failed ShowEnvironment("default") logs and
        // returns without calling itself again.
        if (!environmentName.Equals("default"))
        {
            ShowEnvironment("default");
        }
    }


    /// <summary>
    /// Deactivates every active back and front environment. Layers are left as they are.
    /// </summary>
    void HideAllEnvironments()
    {
        foreach (StoryEnvironmentManager backEnvironment in environmentsBackList)
        {
            if (backEnvironment.gameObject.activeSelf)
            {
                backEnvironment.gameObject.SetActive(false);
            }
        }
        foreach (StoryEnvironmentManager frontEnvironment in environmentsFrontList)
        {
            if (frontEnvironment.gameObject.activeSelf)
            {
                frontEnvironment.gameObject.SetActive(false);
            }
        }
    }


    // Activates the first front and the first back environment with that name, true if a back one was found
    bool ActivateEnvironmentWithName(string environmentName)
    {
        foreach (StoryEnvironmentManager frontEnvironment in environmentsFrontList)
        {
            if (frontEnvironment.gameObject.name.Equals(environmentName))
            {
                frontEnvironment.OptimizeParticleSystems();
                frontEnvironment.gameObject.SetActive(true);
                break;
            }
        }
        foreach (StoryEnvironmentManager backEnvironment in environmentsBackList)
        {
            if (backEnvironment.gameObject.name.Equals(environmentName))
            {
                backEnvironment.OptimizeParticleSystems();
                backEnvironment.gameObject.SetActive(true);
                return true;
            }
        }
        return false;
    }


    // Show/hide environment layer
    void ShowHideEnvironmentLayer(string environmentLayerName, float delay, float speed, float tweenDelay, bool show, bool showVideoIfPossible)
    {
        bool environmentLayerFound = false;

        bool containsstuff = false;
        string environmentLayerNameToCheck = environmentLayerName;
        if (environmentLayerNameToCheck.Contains("*"))
        {
            containsstuff = true;
            environmentLayerNameToCheck = environmentLayerNameToCheck.Replace("*", "");
        }

        for (int i = 0; i < environmentsLayersList.Count; i++)
        {
            if(!containsstuff)
            {
                if(environmentsLayersList[i].gameObject.name.Equals(environmentLayerNameToCheck))
                {
                    environmentLayerFound = true;
                    if (show)
                    {
                        environmentsLayersList[i].Show(delay, speed, tweenDelay, videoPlaybackCamera, showVideoIfPossible);
                    }
                    else
                    {
                        environmentsLayersList[i].Hide(delay, speed, tweenDelay);
                    }
                }
            }
            else
            {
                if(environmentsLayersList[i].gameObject.name.Contains(environmentLayerNameToCheck))
                {
                    environmentLayerFound = true;
                    if(show)
                    {
                        environmentsLayersList[i].Show(delay, speed, tweenDelay, videoPlaybackCamera, showVideoIfPossible);
                    }
                    else
                    {
                        environmentsLayersList[i].Hide(delay, speed, tweenDelay);
                    }
                }
            }
        }
        // If nothing matched, a video layer can be created on demand. This needs a show request
        // whose name contains "layervideo", a videoPlaybackCamera, and both platform and balance
        // checks to pass.
        if (!environmentLayerFound)
        {
            try
            {
                if(show && environmentLayerNameToCheck.Contains("layervideo")
                    && null != this.videoPlaybackCamera
                    && PlatformChecks.IsAlwaysReady() && !GameBalance.Instance.IsFdvpSet())
                {
                    // Derives names for the new layer. "loop" is removed from the name, and the
                    // environment name is the text before the first "layer". Example:
                    // "forestlayervideoloop" becomes the layer "forestlayervideo" in the
                    // environment "forest". The "layervideo" check above ensures "layer" is
                    // present, so the Substring call has a valid end.
                    environmentLayerNameToCheck = environmentLayerNameToCheck.Replace("loop", "");
                    string environmentNameToUse = environmentLayerNameToCheck.Substring(0, environmentLayerNameToCheck.IndexOf("layer"));
                    GameObject newVideoLayerGameObject = null;
                    for (int i = 0; i < environmentsFrontList.Count; i++)
                    {
                        if(environmentsFrontList[i].gameObject.name.Equals(environmentNameToUse))
                        {
                            // The new layer object starts inactive, with a CanvasGroup and an
                            // on-demand checkpoint index copied from its environment. It goes on
                            // the UIEnvironmentsFront layer, and the same is done for back
                            // environments below. Front environments are searched before back
                            // ones.
                            newVideoLayerGameObject = new GameObject(environmentLayerNameToCheck);
                            newVideoLayerGameObject.SetActive(false);
                            newVideoLayerGameObject.transform.SetParent(environmentsFrontList[i].gameObject.transform, false);
                            newVideoLayerGameObject.AddComponent<CanvasGroup>();
                            newVideoLayerGameObject.layer = LayerMask.NameToLayer("UIEnvironmentsFront");
                            StoryEnvironmentLayerManager storyEnvironmentLayerManager = newVideoLayerGameObject.AddComponent<StoryEnvironmentLayerManager>();
                            storyEnvironmentLayerManager.SetOnDemandResourcesCheckpointIndex(environmentsFrontList[i].GetOnDemandResourcesCheckpointIndex());
                            // The layer stays in the list, so later calls with the same name find
                            // it in the first pass and create nothing.
                            environmentsLayersList.Add(storyEnvironmentLayerManager);
                            break;
                        }
                    }
                    if (null == newVideoLayerGameObject)
                    {
                        for (int i = 0; i < environmentsBackList.Count; i++)
                        {
                            if(environmentsBackList[i].gameObject.name.Equals(environmentNameToUse))
                            {
                                newVideoLayerGameObject = new GameObject(environmentLayerNameToCheck);
                            newVideoLayerGameObject.SetActive(false);
                                newVideoLayerGameObject.transform.SetParent(environmentsBackList[i].gameObject.transform, false);
                                newVideoLayerGameObject.AddComponent<CanvasGroup>();
                                newVideoLayerGameObject.layer = LayerMask.NameToLayer("UIEnvironmentsFront");
                            StoryEnvironmentLayerManager storyEnvironmentLayerManager = newVideoLayerGameObject.AddComponent<StoryEnvironmentLayerManager>();
                            storyEnvironmentLayerManager.SetOnDemandResourcesCheckpointIndex(environmentsBackList[i].GetOnDemandResourcesCheckpointIndex());
                            environmentsLayersList.Add(storyEnvironmentLayerManager);
                                break;
                            }
                        }
                    }
                    // Repeats the first pass with the stripped name, so a request ending in "loop"
                    // now finds the layer named without "loop".
                    if (null != newVideoLayerGameObject)
                    {
                        for (int i = 0; i < environmentsLayersList.Count; i++)
                        {
                            if(!containsstuff)
                            {
                                if(environmentsLayersList[i].gameObject.name.Equals(environmentLayerNameToCheck))
                                {
                                    environmentLayerFound = true;
                                    if(show)
                                    {
                                        environmentsLayersList[i].Show(delay, speed, tweenDelay, videoPlaybackCamera, showVideoIfPossible);
                                    }
                                    else
                                    {
                                        environmentsLayersList[i].Hide(delay, speed, tweenDelay);
                                    }
                                }
                            }
                            else
                            {
                                if(environmentsLayersList[i].gameObject.name.Contains(environmentLayerNameToCheck))
                                {
                                    environmentLayerFound = true;
                                    if(show)
                                    {
                                        environmentsLayersList[i].Show(delay, speed, tweenDelay, videoPlaybackCamera, showVideoIfPossible);
                                    }
                                    else
                                    {
                                        environmentsLayersList[i].Hide(delay, speed, tweenDelay);
                                    }
                                }
                            }
                        }
                    }
                    if(!environmentLayerFound)
                    {
                        GameUtils.LogDebugIfOn("Error. ShowHideEnvironmentLayer(), environmentLayer " + environmentLayerNameToCheck + " not found.");
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("Error. ShowHideEnvironmentLayer(), environmentLayer " + environmentLayerNameToCheck + " not found.");
                }
            }
            catch (Exception ex)
			{
                GameUtils.LogException3(ex);
			}
		}
	}


	// Move environment horizontally
	float MoveEnvironment(string environmentName, ScreenSide horizontalPosition, TextSpeed horizontalSpeed, Ease easeType)
	{
        for (int i = 0; i < environmentsFrontList.Count; i++)
		{
			if(environmentsFrontList[i].gameObject.name.Equals(environmentName))
			{
				environmentsFrontList[i].SetPosition(horizontalPosition, horizontalSpeed, easeType);
			}
		}
        for (int i = 0; i < environmentsBackList.Count; i++)
        {
            if (environmentsBackList[i].gameObject.name.Equals(environmentName))
            {
                return environmentsBackList[i].SetPosition(horizontalPosition, horizontalSpeed, easeType);
            }
        }
		GameUtils.LogDebugIfOn("Error. MoveEnvironment(), environment " + environmentName + " not found.");
		return 0;
	}


	// Move environment vertically
	float MoveEnvironmentVertical(string environmentName, VerticalPosition verticalPosition, TextSpeed verticalSpeed, Ease easeType)
	{
        for (int i = 0; i < environmentsFrontList.Count; i++)
		{
			if(environmentsFrontList[i].gameObject.name.Equals(environmentName))
			{
				environmentsFrontList[i].SetPositionVertical(verticalPosition, verticalSpeed, easeType);
			}
		}
        for (int i = 0; i < environmentsBackList.Count; i++)
        {
            if (environmentsBackList[i].gameObject.name.Equals(environmentName))
            {
                return environmentsBackList[i].SetPositionVertical(verticalPosition, verticalSpeed, easeType);
            }
        }
		GameUtils.LogDebugIfOn("Error. MoveEnvironmentVertical(), environment " + environmentName + " not found.");
		return 0;
	}


    /// <summary>
    /// Uses the same name matching as ShowHideEnvironmentLayer: "*" switches to substring matching,
    /// and every matching layer plays its particles.
    /// </summary>
    void PlayParticlesForEnvironmentLayer(string environmentLayerName)
    {
        bool environmentLayerFound = false;

        bool containsstuff = false;
        string environmentLayerNameToCheck = environmentLayerName;
        if (environmentLayerNameToCheck.Contains("*"))
        {
            containsstuff = true;
            environmentLayerNameToCheck = environmentLayerNameToCheck.Replace("*", "");
        }

        for (int i = 0; i < environmentsLayersList.Count; i++)
        {
            if (!containsstuff)
            {
                if (environmentsLayersList[i].gameObject.name.Equals(environmentLayerNameToCheck))
                {
                    environmentLayerFound = true;
                    environmentsLayersList[i].PlayParticles();
                }
            }
            else
            {
                if (environmentsLayersList[i].gameObject.name.Contains(environmentLayerNameToCheck))
                {
                    environmentLayerFound = true;
                    environmentsLayersList[i].PlayParticles();
                }
            }
        }
        if (!environmentLayerFound)
        {
            GameUtils.LogDebugIfOn("Error. PlayParticlesForEnvironmentLayer(), environmentLayer " + environmentLayerNameToCheck + " not found.");
        }
    }


    /// <summary>
    /// PlayerPrefs "post" counts as 1 when the key is missing, so effects are on by default.
    /// Effects are enabled only when the stored value is exactly 1 and
    /// DisplayTuning.IsAlwaysEnabled() also returns true. Example: a stored 0 or 2 turns effects
    /// off.
    /// </summary>
    bool OptionsImageEffectsAreEnabled()
    {
        int profileSceneDebugOptions = 0;
        if (PlayerPrefs.HasKey("post"))
        {
            profileSceneDebugOptions = PlayerPrefs.GetInt("post");
        }
        else
        {
            profileSceneDebugOptions = 1;
        }

        return ((1 == profileSceneDebugOptions) && DisplayTuning.IsAlwaysEnabled());
    }


    /// <summary>
    /// Returns the frame at bgParticlesPanSketchIndex, falls back to the first frame when the index
    /// is past the end, and returns null when no list has been set.
    /// </summary>
    TextEntryRecord CurrentBgParticlesPanSketchData()
    {
        if (null != bgParticlesPanSketches)
        {
            if (bgParticlesPanSketchIndex < bgParticlesPanSketches.Count)
            {
                return bgParticlesPanSketches[bgParticlesPanSketchIndex];
            }
            return bgParticlesPanSketches[0];
        }
        return null;
    }


	/// <summary>
	/// Entry point. It records the request and clears m_IsHiding so a later Hide works again. It
	/// then collects the pack content before ShowEnvironment reads the lists, and starts the audio
	/// and fade coroutine last.
	/// </summary>
	public void Show(int anthologyIndex, AnthologySave2 sceneData)
	{
        m_AnthologyIndex = anthologyIndex;
        m_SceneData = sceneData;
        bgParticlesPanSketches = SketchRegistry.FindFrames(anthologyIndex, sceneData);
        m_IsHiding = false;

        ScreenStack.PushScreen(UiScreenId.screenSketch);
        this.gameObject.SetActive(true);
        content.SetActive(true);     

        // The layer system version is set before any layer is collected or shown.
        StoryEnvironmentLayerManager.SetLayersSystemVersion(3);
        
        GetComponentsOnEnvironmentsForRemoval();		
        GetAudioLayersOnEnvironmentsForRemoval();
        GetVideoLayersOnEnvironmentsForRemoval();
        
        ShowEnvironment(CurrentBgParticlesPanSketchData().FirstLabel);
        // Centered alignments need no move. Other start positions are applied with
        // TextSpeed.immediate, so the environment begins the pan from its primary position.
        if (CurrentBgParticlesPanSketchData().PrimaryHorizontalAlignment != ScreenSide.center)
        {
            MoveEnvironment(CurrentBgParticlesPanSketchData().FirstLabel, CurrentBgParticlesPanSketchData().PrimaryHorizontalAlignment, TextSpeed.immediate, DG.Tweening.Ease.InOutSine);
        }
        if(CurrentBgParticlesPanSketchData().PrimaryVerticalAlignment != VerticalPosition.center)
        {
            MoveEnvironmentVertical(CurrentBgParticlesPanSketchData().FirstLabel, CurrentBgParticlesPanSketchData().PrimaryVerticalAlignment, TextSpeed.immediate, DG.Tweening.Ease.InOutSine);
        }

        float sleepTime = 0;
        ApplyImageEffectAccordingToBgParticlesPanSketch();
        DoHideProfileOptionsMenu();

        // With sleepTime 0, WaitForSeconds still holds the coroutine until a later frame, so audio
        // starts after Show has returned.
        StartCoroutine(PlayAudioAndDoTransition(sleepTime));

        FirebaseAnalyticsManager.Instance.LogEvent
        (
            false,
            TelemetryEventCode.socActiv.ToString(),
            ClientEventCode.socCut.ToString(),
            AnalyticsEventId.socCutView.ToString(),
            false,
            false
        );
    }


    /// <summary>
    /// Shows every image effect whose tag matches the empty string, or hides them all, based on
    /// OptionsImageEffectsAreEnabled. Nothing happens when imageEffects is not set.
    /// </summary>
    void ApplyImageEffectAccordingToBgParticlesPanSketch()
    {
        if (OptionsImageEffectsAreEnabled())
        {
            if (null != imageEffects)
            {
                imageEffects.ShowAllEffectsWithTag("");
            }
        }
        else
        {
            if (null != imageEffects)
            {
                imageEffects.HideAllEffects();
            }
        }
    }


    IEnumerator PlayAudioAndDoTransition(float sleepTime)
    {
        yield return new WaitForSeconds(sleepTime);

        // A non-empty SecondLabel is used as a music id and a non-empty Tag as a one-shot sound
        // effect. Empty strings skip that sound.
        if (CurrentBgParticlesPanSketchData().SecondLabel.Length > 0)
        {
            string forcePlayMusicId = CurrentBgParticlesPanSketchData().SecondLabel;
            AudioManager.SharedInstance.PlayMusic(forcePlayMusicId, true, 1.0f, false);
        }
        if (CurrentBgParticlesPanSketchData().Tag.Length > 0)
        {
            AudioManager.SharedInstance.PlaySfxNoLoop(CurrentBgParticlesPanSketchData().Tag, false, -1f, -1f);
        }

        CheckForDebugLag(false);
        // The pan starts only once this fade-out finishes, through the
        // LoadSketchDataBgParticleTransition callback.
        CommonUserInterface.Instance.GetFader().FadeOut(LoadSketchDataBgParticleTransition);
    }


    void LoadSketchDataBgParticleTransition()
    {
        // The handle is stored so OnDestroy can stop the pan if the view is destroyed during it.
        loadSketchDataCoroutine = StartCoroutine(LoadSketchDataBgParticle());
    }


    /// <summary>
    /// Pans the current environment from its primary to its secondary alignment, first
    /// horizontally, then vertically. The vertical move starts only after waiting for the
    /// horizontal tween duration returned by MoveEnvironment. That wait is 0 when no horizontal
    /// move is needed or no back environment matched. The vertical tween is started and not waited
    /// on, so the coroutine ends right after starting it.
    /// </summary>
    IEnumerator LoadSketchDataBgParticle()
    {
        // Horizontal pan
        float timeForMoveMiddle = 0;

        if (CurrentBgParticlesPanSketchData().PrimaryHorizontalAlignment != CurrentBgParticlesPanSketchData().SecondaryHorizontalAlignment)
        {
            timeForMoveMiddle = MoveEnvironment(CurrentBgParticlesPanSketchData().FirstLabel, CurrentBgParticlesPanSketchData().SecondaryHorizontalAlignment, TextSpeed.slower, DG.Tweening.Ease.InOutSine);
        }

        yield return new WaitForSeconds(timeForMoveMiddle);

        // Vertical pan
        if (CurrentBgParticlesPanSketchData().PrimaryVerticalAlignment != CurrentBgParticlesPanSketchData().SecondaryVerticalAlignment)
        {
            MoveEnvironmentVertical(CurrentBgParticlesPanSketchData().FirstLabel, CurrentBgParticlesPanSketchData().SecondaryVerticalAlignment, TextSpeed.slower, DG.Tweening.Ease.InOutSine);
        }
    }


    bool CheckForDebugLag(bool isFinish)
    {
        return false;
    }
}
