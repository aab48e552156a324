using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class CutsceneViewManager : MonoBehaviour

{
    public const string onCutsceneViewLeft = "OnCutsceneViewLeft";
    public GameObject content;                          //Content that will be hidden/shown.
    public GameObject environmentsBackPivot;            //Pivot to where all back environments will be parented to.
    public GameObject environmentsFrontPivot;           //Pivot to where all front environments will be parented to.
    public GameObject sharedLayersFrontPivot;           //Pivot to where shared messages will be parented to.
    public ImageEffectsSelector imageEffects;			//Image effects manager.
    public Camera videoPlaybackCamera;                  //Camera for receiving video playback.
    public TextMeshProUGUI descriptionText;             //Reference to the cutscene description.
    public GameObject backButton;                       //Reference to the cutscene back button.
    public GameObject cardInfo;                         //Reference to the card info container.
    public Image rarityImage;                           //Reference to the rarity image.
    public TextMeshProUGUI cardTitle;						//Reference to the card title.
    public TextMeshProUGUI volumeTitle;						//Reference to the volume title.
    public TextMeshProUGUI cardCopiesTitle;					//Reference to the amount of copies the player has of a card.
    public TextMeshProUGUI giftCopiesTitle;					//Reference to the amount of gift copies the player has of a card.
    public GameObject giftCopies;						//Reference to the gift copies container.

    private List<StoryEnvironmentManager> frontEnvironments = new List<StoryEnvironmentManager>();      //List of front environments - environments that will be shown in front of player's avatar.
    private List<StoryEnvironmentManager> backEnvironments = new List<StoryEnvironmentManager>();       //List of back environments - environments that will be shown behind the player's avatar.
    private List<StoryEnvironmentLayerManager> environmentLayers = new List<StoryEnvironmentLayerManager>();   //List of environment layers.
    private List<AssetStoryItem>itemAssets = new List<AssetStoryItem>();                             //List of story item assets.
    private List<AssetStoryNpc>npcAssets = new List<AssetStoryNpc>();                                //List of story npc assets.
    
    TextAsset inkCommon;                                //Reference to the common ink file.
    RectTransform environmentsBackTransform;            //Needed for environment movement method.
    RectTransform environmentsFrontTransform;           //Needed for environment movement method.
    TextRecord cutsceneData;                            //The current cutscene data that was set from the calling method. This is set at the beginning of the Show() method and reset to null on destroy.
    bool isExiting;                                     //Set once the cutscene has started exiting.

    Coroutine environmentMoveCoroutine;

    void Awake()
    {
        environmentsBackTransform = environmentsBackPivot.GetComponent<RectTransform>();
        environmentsFrontTransform = environmentsFrontPivot.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        EventDispatcher.Instance.Subscribe("OnVideoLayerAutoHide", HideWithShortFade);
        EventDispatcher.Instance.Subscribe("OnVideoLayerPlaybackEndsSoon", HideWithLongFade);
    }

    void OnDisable()
    {
        EventDispatcher.Instance.UnsubscribeC("OnVideoLayerAutoHide", HideWithShortFade);
        EventDispatcher.Instance.UnsubscribeC("OnVideoLayerPlaybackEndsSoon", HideWithLongFade);
    }

    void OnDestroy()
    {
        if (null != environmentMoveCoroutine)
        {
            StopCoroutine(environmentMoveCoroutine);
        }
        environmentMoveCoroutine = null;

        cutsceneData = null;

        backEnvironments.Clear();
        frontEnvironments.Clear();
        environmentLayers.Clear();
        itemAssets.Clear();
        npcAssets.Clear();

        inkCommon = null;

        // Kill any environment movements.
        environmentsBackTransform.DOKill();
        environmentsFrontTransform.DOKill();
    }

    /// <summary>
    /// Collect references to environments, ink file and items and store them in appropriate lists.
    /// </summary>
    void CollectAndStoreReferences()
    {
        SceneStoryAssetPackManager[] storyAssetPackManager = FindObjectsOfType(typeof(SceneStoryAssetPackManager)) as SceneStoryAssetPackManager[];
        for (int i = 0; i < storyAssetPackManager.Length; i++)
        {
            for (int j = 0; j < storyAssetPackManager[i].environmentsBackList.Count; j++)
            {
                if (null != storyAssetPackManager[i].environmentsBackList[j])
                {
                    storyAssetPackManager[i].environmentsBackList[j].transform.SetParent(environmentsBackPivot.transform, false);
                    backEnvironments.Add(storyAssetPackManager[i].environmentsBackList[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsBackList[j] is null!");
                }
            }

            for (int j = 0; j < storyAssetPackManager[i].environmentsFrontList.Count; j++)
            {
                if (null != storyAssetPackManager[i].environmentsFrontList[j])
                {
                    storyAssetPackManager[i].environmentsFrontList[j].transform.SetParent(environmentsFrontPivot.transform, false);
                    frontEnvironments.Add(storyAssetPackManager[i].environmentsFrontList[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsFrontList[j] is null!");
                }
            }

            for (int j = 0; j < storyAssetPackManager[i].environmentsLayersList.Count; j++)
            {
                if (null != storyAssetPackManager[i].environmentsLayersList[j])
                {
                    environmentLayers.Add(storyAssetPackManager[i].environmentsLayersList[j]);

                    if (null != sharedLayersFrontPivot && storyAssetPackManager[i].environmentsLayersList[j].isShared)
                    {
                        storyAssetPackManager[i].environmentsLayersList[j].transform.SetParent(sharedLayersFrontPivot.transform, false);
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].environmentsFrontList[j] is null!");
                }
            }

            for (int j = 0; j < storyAssetPackManager[i].storyItemsAssets.Count; j++)
            {
                if (null != storyAssetPackManager[i].storyItemsAssets[j])
                {
                    itemAssets.Add(storyAssetPackManager[i].storyItemsAssets[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].storyItemsAssets[j] is null!");
                }
            }

            for (int j = 0; j < storyAssetPackManager[i].storyNpcAssets.Count; j++)
            {
                if (null != storyAssetPackManager[i].storyNpcAssets[j])
                {
                    npcAssets.Add(storyAssetPackManager[i].storyNpcAssets[j]);
                }
                else
                {
                    GameUtils.LogDebugIfOn("storyAssetPackManager[i].storyNpcAssets[j] is null!");
                }
            }

            if (null != storyAssetPackManager[i].chapterInk)
            {
                inkCommon = storyAssetPackManager[i].chapterInk;
            }

            Destroy(storyAssetPackManager[i].gameObject);
        }
    }

    /// <summary>
    /// Hides the cutscene. Music and sound effects fade out, then the screen fades in and the view is closed.
    /// </summary>
    /// <param name="longFade">Use the long fade duration.</param>
    public void Hide(bool longFade = false)
    {
        if (isExiting)
        {
            return;
        }

        isExiting = true;

        if (longFade)
        {
            AudioManager.SharedInstance.KillMusic("_2", 1.5f);
            AudioManager.SharedInstance.KillSfx("", 1.5f);
            CommonUserInterface.Instance.GetFader().FadeIn(1.5f, OnHideFadeCompleted);
        }
        else
        {
            AudioManager.SharedInstance.KillMusic("i", 0.5f);
            AudioManager.SharedInstance.KillSfx("q", 0.5f);
            CommonUserInterface.Instance.GetFader().FadeIn(OnHideFadeCompleted);
        }
    }

    void HideWithShortFade()
    {
        Hide(false);
    }

    void HideWithLongFade()
    {
        Hide(true);
    }

    /// <summary>
    /// Closes the cutscene screen and notifies listeners that the cutscene view was left.
    /// </summary>
    void OnHideFadeCompleted()
    {
        ScreenStack.PopIfTopOnly(UiScreenId.screenCutscene);

        content.SetActive(false);
        gameObject.SetActive(false);

        CommonUserInterface.Instance.GetFader().FadeOut(null);

        EventDispatcher.Instance.Dispatch(onCutsceneViewLeft, 0f);
    }

    /// <summary>
    /// Shows the about gift popup.
    /// </summary>
    public void OnGiftCopiesIconClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), 
            LocalizationManager2.Instance.GetLocalizedText("popupcardoptionsgiftcopyinfo"),
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupEnergyHint,
            0f,
            28);
    }

    /// <summary>
    /// Shows the about Collected copies popup.
    /// </summary>
    public void OnCollectedCopiesIconClick()
    {
        CommonUserInterface.Instance.ShowGenericPopup(
            LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), 
            LocalizationManager2.Instance.GetLocalizedText("popupcardoptionscollectedcopyinfo"),
            LocalizationManager2.Instance.GetLocalizedText("ok"),
            UiScreenId.popupEnergyHint,
            0f,
            28);
    }

    /// <summary>
    /// Shows the description and the back button.
    /// </summary>
    public void ShowDescAndButton()
    {
        descriptionText.gameObject.SetActive(true);
        backButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks this object as not destroyed on scene load.
    /// </summary>
    public void DontDestroyOnLoad()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Set the Parent of this Object to the GObject.
    /// </summary>
    public void SetParent(GameObject gObject)
    {
        if (null != gObject)
        {
            gameObject.transform.SetParent(gObject.transform, false);
        }
        else
        {
            gameObject.transform.SetParent(null, false);
        }
    }

    /// <summary>
    /// Shows cutscene with specified data.
    /// </summary>
    /// <param name="inCutsceneData">Story data for cutscene.</param>
    public void Show(TextRecord inCutsceneData)
    {
        isExiting = false;

        ScreenStack.PushScreen(UiScreenId.screenCutscene);

        gameObject.SetActive(true);
        content.SetActive(true);

        cutsceneData = inCutsceneData;
        StoryEnvironmentLayerManager.SetLayersSystemVersion(cutsceneData.SectionCount);

        CollectAndStoreReferences();                                // Collect and store references to environments and environment layers.
        MoveAudioContainersToContent();
        MoveVideoContainersToContent();

        // Set the cutscene view.
        ShowEnvironment(cutsceneData.Title);
        descriptionText.SetText("\"" + cutsceneData.Category + "\"", true);
        descriptionText.text = "\"" + cutsceneData.Category + "\"";
        // Move environment if needed.
        if (cutsceneData.HorizontalAlign != ScreenSide.center)
        {
            MoveEnvironment(cutsceneData.Title, cutsceneData.HorizontalAlign, TextSpeed.immediate, Ease.InOutSine);
        }
        // Move environment vertically if needed.
        if (cutsceneData.HorizontalMode != VerticalPosition.center)
        {
            MoveEnvironmentVertical(cutsceneData.Title, cutsceneData.HorizontalMode, TextSpeed.immediate, Ease.InOutSine);
        }
        // Handle videos, if video playback enabled.
        float delay = 0.0f;
        if (cutsceneData.SectionCount >= 2 && null != videoPlaybackCamera && PlatformChecks.IsAlwaysReady() && !GameBalance.Instance.IsFdvpSet())
        {
            for (int i = 0; i < cutsceneData.Tags.Count; i++)
            {
                if (cutsceneData.Tags[i].Contains("layervideo"))
                {
                    ShowHideEnvironmentLayer(cutsceneData.Tags[i], 0, 0, 0, true, true);
                    delay = PlatformChecks.GetTierScale();
                }
            }
        }
        if (delay > 0.0f)
        {
            Debug.Log("Video: preparation delay:" + delay.ToString());
        }
        ShowEffects();

        // Close popups.
        ClosePopups();

        // Any cutscene delays.
        if (delay > 0.0f)
        {
            StartCoroutine(DelayedHideRoutine(delay));
        }
        else
        {
            PlayMusicSFX();
            ShowEnvironmentLayers(false);
            CommonUserInterface.Instance.GetFader().FadeOut(StartEnvironmentMove);
        }

        StartCoroutine(CardRevealRoutine());

        FirebaseAnalyticsManager.Instance.LogEvent(false, TelemetryEventCode.socActiv.ToString(), ClientEventCode.socCut.ToString(), AnalyticsEventId.socCutView.ToString(), false, false);
    }

    /// <summary>
    /// Moves audio containers from asset bundles into the cutscene content.
    /// </summary>
    void MoveAudioContainersToContent()
    {
        AudioContainer[] audioContainer =
            FindObjectsOfType(typeof(AudioContainer)) as AudioContainer[];
        for (int i = 0; i < audioContainer.Length; i++)
        {
            if (audioContainer[i].name.EndsWith("Bundles"))
            {
                audioContainer[i].transform.SetParent(content.transform, false);
            }
        }
    }

    /// <summary>
    /// Moves video containers from asset bundles into the cutscene content.
    /// </summary>
    void MoveVideoContainersToContent()
    {
        VideoContainer[] videoContainer =
            FindObjectsOfType(typeof(VideoContainer)) as VideoContainer[];
        for (int i = 0; i < videoContainer.Length; i++)
        {
            if (videoContainer[i].name.EndsWith("Bundles"))
            {
                videoContainer[i].transform.SetParent(content.transform, false);
            }
        }
    }

    /// <summary>
    /// Show effects.
    /// </summary>
    void ShowEffects()
    {
        if (CheckIfCutsceneEffectsAreEnabled())
        {
            if (null != imageEffects)
            {
                imageEffects.ShowAllEffectsWithTag("passrenewsinshort");
            }
        }
        else if (null != imageEffects)
        {
            imageEffects.HideAllEffects();
        }
    }

    /// <summary>
    /// Check if Cutscene Effects are enabled.
    /// </summary>
    /// <returns><c>true</c>, if cutscene effects are enabled, <c>false</c> otherwise.</returns>
    bool CheckIfCutsceneEffectsAreEnabled()
    {
        int state = 0;
        if (PlayerPrefs.HasKey("post"))
        {
            state = PlayerPrefs.GetInt("post");
        }
        else
        {
            state = 1;
        }


        return (state == 1 && DisplayTuning.IsAlwaysEnabled());
    }

    /// <summary>
    /// Closes popups without buttons.
    /// </summary>
    void ClosePopups()
    {
        CommonUserInterface.Instance.HideGenericPopupNoButtons();
    }

    /// <summary>
    /// Plays music and sound effect if specified.
    /// </summary>
    void PlayMusicSFX()
    {
        if (cutsceneData.Label.Length > 0)
        {
            AudioManager.SharedInstance.PlayMusic(cutsceneData.Label, true, 1f, false);
        }

        if (cutsceneData.Source.Length > 0)
        {
            AudioManager.SharedInstance.PlaySfxNoLoop(cutsceneData.Source, false, -1f, -1f);
        }
    }

    /// <summary>
    /// Starts moving the environment to its end position.
    /// </summary>
    void StartEnvironmentMove()
    {
        environmentMoveCoroutine = StartCoroutine(EnvironmentMoveRoutine());
    }

    /// <summary>
    /// Shows and hides environment layers as listed in the cutscene data, or only plays their particles.
    /// </summary>
    /// <returns><c>true</c>, if a video layer was shown.</returns>
    bool ShowEnvironmentLayers(bool playParticlesOnly)
    {
        bool videoLayerShown = false;

        if (!playParticlesOnly)
        {
            if (cutsceneData.SectionCount >= 2)
            {
                // Disable listed layers first, then enable the others.
                for (int i = 0; i < cutsceneData.Items.Count; i++)
                {
                    ShowHideEnvironmentLayer(cutsceneData.Items[i], 0, 0, 0, false, false);
                }

                for (int i = 0; i < cutsceneData.Tags.Count; i++)
                {
                    if (cutsceneData.Tags[i].Contains("layervideo"))
                    {
                        videoLayerShown = true;
                    }

                    ShowHideEnvironmentLayer(cutsceneData.Tags[i], 1, 1, 0, true, false);
                }
            }
            else
            {
                // Enable listed layers first, then disable the others.
                for (int i = 0; i < cutsceneData.Tags.Count; i++)
                {
                    if (cutsceneData.Tags[i].Contains("layervideo"))
                    {
                        videoLayerShown = true;
                    }

                    ShowHideEnvironmentLayer(cutsceneData.Tags[i], 1, 1, 0, true, false);
                }

                for (int i = 0; i < cutsceneData.Items.Count; i++)
                {
                    ShowHideEnvironmentLayer(cutsceneData.Items[i], 0, 0, 0, false, false);
                }
            }
        }
        else if (cutsceneData.SectionCount >= 2)
        {
            for (int i = 0; i < cutsceneData.Tags.Count; i++)
            {
                PlayParticlesForEnvironmentLayer(cutsceneData.Tags[i]);
            }
        }

        return videoLayerShown;
    }

    /// <summary>
    /// Show the specified environment and hide the rest of them.
    /// </summary>
    void ShowEnvironment(string environmentName)
    {
        for (int i = 0; i < backEnvironments.Count; i++)
        {
            if (backEnvironments[i].gameObject.activeSelf)
            {
                backEnvironments[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.activeSelf)
            {
                frontEnvironments[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.name.Equals(environmentName))
            {
                frontEnvironments[i].OptimizeParticleSystems();
                frontEnvironments[i].gameObject.SetActive(true);
                break;
            }
        }

        for (int i = 0; i < backEnvironments.Count; i++)
        {
            if (backEnvironments[i].gameObject.name.Equals(environmentName))
            {
                backEnvironments[i].OptimizeParticleSystems();
                backEnvironments[i].gameObject.SetActive(true);
                return;
            }
        }

        // We are here because we haven't found the appropriate environment. Try to match through mappings, if any.
        try
        {
            for (int i = 0; i < backEnvironments.Count; i++)
            {
                for (int j = 0; j < backEnvironments[i].mappings.Count; j++)
                {
                    if (backEnvironments[i].mappings[j].Equals(environmentName))
                    {
                        GameUtils.LogDebugIfEnabled("Environment " + environmentName + " not found, replacing with " + backEnvironments[i].name);

                        environmentName = backEnvironments[i].name;

                        for (int k = 0; k < backEnvironments.Count; k++)
                        {
                            if (backEnvironments[k].gameObject.activeSelf)
                            {
                                backEnvironments[k].gameObject.SetActive(false);
                            }
                        }

                        for (int k = 0; k < frontEnvironments.Count; k++)
                        {
                            if (frontEnvironments[k].gameObject.activeSelf)
                            {
                                frontEnvironments[k].gameObject.SetActive(false);
                            }
                        }

                        for (int k = 0; k < frontEnvironments.Count; k++)
                        {
                            if (frontEnvironments[k].gameObject.name.Equals(environmentName))
                            {
                                frontEnvironments[k].OptimizeParticleSystems();
                                frontEnvironments[k].gameObject.SetActive(true);
                                break;
                            }
                        }

                        for (int k = 0; k < backEnvironments.Count; k++)
                        {
                            if (backEnvironments[k].gameObject.name.Equals(environmentName))
                            {
                                backEnvironments[k].OptimizeParticleSystems();
                                backEnvironments[k].gameObject.SetActive(true);
                                return;
                            }
                        }

                        break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        GameUtils.LogDebugIfOn("Error. ShowEnvironment(), environment " + environmentName + " not found.");

        // We are here because we haven't found the appropriate environment.
        if (!environmentName.Equals("default"))
        {
            // If there's no environment with a name 'environmentName', we will try to find other 'default' environment and display it.
            ShowEnvironment("default");
        }
    }

    /// <summary>
    /// Move the environment specified with other parameters.
    /// </summary>
    /// <returns>Time it will take to accomplish the operation.</returns>
    /// <param name="environment">Environment.</param>
    /// <param name="position">Position.</param>
    /// <param name="speed">Speed.</param>
    /// <param name="method">Method.</param>
    float MoveEnvironment(string environment, ScreenSide position, TextSpeed speed, Ease method)
    {
        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.name.Equals(environment))
            {
                frontEnvironments[i].SetPosition(position, speed, method);
            }
        }

        for (int i = 0; i < backEnvironments.Count; i++)
        {
            if (backEnvironments[i].gameObject.name.Equals(environment))
            {
                return backEnvironments[i].SetPosition(position, speed, method);
            }
        }

        GameUtils.LogDebugIfOn("Error. MoveEnvironment(), environment " + environment + " not found.");

        return 0.0f;
    }

    /// <summary>
    /// Move the environment specified with other parameters vertically.
    /// </summary>
    /// <returns>Time it will take to accomplish the operation.</returns>
    /// <param name="environment">Environment.</param>
    /// <param name="position">Position.</param>
    /// <param name="speed">Speed.</param>
    /// <param name="method">Method.</param>
    float MoveEnvironmentVertical(string environment, VerticalPosition position, TextSpeed speed, Ease method)
    {
        for (int i = 0; i < frontEnvironments.Count; i++)
        {
            if (frontEnvironments[i].gameObject.name.Equals(environment))
            {
                frontEnvironments[i].SetPositionVertical(position, speed, method);
            }
        }

        for (int i = 0; i < backEnvironments.Count; i++)
        {
            if (backEnvironments[i].gameObject.name.Equals(environment))
            {
                return backEnvironments[i].SetPositionVertical(position, speed, method);
            }
        }

        GameUtils.LogDebugIfOn("Error. MoveEnvironmentVertical(), environment " + environment + " not found.");

        return 0.0f;
    }

    /// <summary>
    /// Shows or hides the specified environment layer. A name containing '*' is matched partially.
    /// </summary>
    void ShowHideEnvironmentLayer(string environmentLayerName, float xMove, float yMove, float scale, bool show, bool videoSeamless)
    {
        bool found = false;
        bool matchPartially = false;
        string environmentLayerNameAsigned = environmentLayerName;

        if (environmentLayerNameAsigned.Contains("*"))
        {
            matchPartially = true;

            environmentLayerNameAsigned = environmentLayerNameAsigned.Replace("*", "");
        }

        for (int i = 0; i < environmentLayers.Count; i++)
        {
            if (!matchPartially)
            {
                if (environmentLayers[i].gameObject.name.Equals(environmentLayerNameAsigned))
                {
                    found = true;

                    if (show)
                    {
                        environmentLayers[i].Show(xMove, yMove, scale, videoPlaybackCamera, videoSeamless);
                    }
                    else
                    {
                        environmentLayers[i].Hide(xMove, yMove, scale);
                    }
                }
            }
            else
            {
                if (environmentLayers[i].gameObject.name.Contains(environmentLayerNameAsigned))
                {
                    found = true;

                    if (show)
                    {
                        environmentLayers[i].Show(xMove, yMove, scale, videoPlaybackCamera, videoSeamless);
                    }
                    else
                    {
                        environmentLayers[i].Hide(xMove, yMove, scale);
                    }
                }
            }
        }

        if (!found)
        {
            try
            {
                // We haven't found directly, but being here means there is a chance that we have multiple full screen video layers. We attempt to create a temporary, dynamic layer, which will
                // be destroyed when cutscene is destroyed.
                if (show && environmentLayerNameAsigned.Contains("layervideo") && cutsceneData.SectionCount >= 2 && null != videoPlaybackCamera && PlatformChecks.IsAlwaysReady() && !GameBalance.Instance.IsFdvpSet())
                {
                    // We need to add the extended environment layer.
                    environmentLayerNameAsigned = environmentLayerNameAsigned.Replace("loop", "");

                    string environmentName = environmentLayerNameAsigned.Substring(0, environmentLayerNameAsigned.IndexOf("layer"));
                    GameObject layerObject = null;

                    for (int i = 0; i < frontEnvironments.Count; i++)
                    {
                        if (frontEnvironments[i].gameObject.name.Equals(environmentName))
                        {
                            layerObject = new GameObject(environmentLayerNameAsigned);
                            layerObject.SetActive(false);
                            layerObject.transform.SetParent(frontEnvironments[i].gameObject.transform, false);
                            layerObject.AddComponent<CanvasGroup>();
                            layerObject.layer = LayerMask.NameToLayer("UIEnvironmentsFront");
                            StoryEnvironmentLayerManager storyEnvironmentLayerManager = layerObject.AddComponent<StoryEnvironmentLayerManager>();
                            storyEnvironmentLayerManager.SetOnDemandResourcesCheckpointIndex(frontEnvironments[i].GetOnDemandResourcesCheckpointIndex());
                            environmentLayers.Add(storyEnvironmentLayerManager);

                            break;
                        }
                    }

                    if (null == layerObject)
                    {
                        for (int i = 0; i < backEnvironments.Count; i++)
                        {
                            if (backEnvironments[i].gameObject.name.Equals(environmentName))
                            {
                                layerObject = new GameObject(environmentLayerNameAsigned);
                                layerObject.SetActive(false);
                                layerObject.transform.SetParent(backEnvironments[i].gameObject.transform, false);
                                layerObject.AddComponent<CanvasGroup>();
                                layerObject.layer = LayerMask.NameToLayer("UIEnvironmentsFront");
                                StoryEnvironmentLayerManager storyEnvironmentLayerManager = layerObject.AddComponent<StoryEnvironmentLayerManager>();
                                storyEnvironmentLayerManager.SetOnDemandResourcesCheckpointIndex(backEnvironments[i].GetOnDemandResourcesCheckpointIndex());
                                environmentLayers.Add(storyEnvironmentLayerManager);

                                break;
                            }
                        }
                    }

                    if (null != layerObject)
                    {
                        for (int i = 0; i < environmentLayers.Count; i++)
                        {
                            if (!matchPartially)
                            {
                                if (environmentLayers[i].gameObject.name.Equals(environmentLayerNameAsigned))
                                {
                                    found = true;

                                    if (show)
                                    {
                                        environmentLayers[i].Show(xMove, yMove, scale, videoPlaybackCamera, videoSeamless);
                                    }
                                    else
                                    {
                                        environmentLayers[i].Hide(xMove, yMove, scale);
                                    }
                                }
                            }
                            else
                            {
                                if (environmentLayers[i].gameObject.name.Contains(environmentLayerNameAsigned))
                                {
                                    found = true;

                                    if (show)
                                    {
                                        environmentLayers[i].Show(xMove, yMove, scale, videoPlaybackCamera, videoSeamless);
                                    }
                                    else
                                    {
                                        environmentLayers[i].Hide(xMove, yMove, scale);
                                    }
                                }
                            }
                        }
                    }

                    if (!found)
                    {
                        GameUtils.LogDebugIfOn("Error. ShowHideEnvironmentLayer(), environmentLayer " + environmentLayerNameAsigned + " not found.");
                    }
                }
                else
                {
                    GameUtils.LogDebugIfOn("Error. ShowHideEnvironmentLayer(), environmentLayer " + environmentLayerNameAsigned + " not found.");
                }
            }
            catch (Exception ex)
            {
                GameUtils.LogException3(ex);
            }
        }
    }

    /// <summary>
    /// Play particles attached to the environment layer object specified. A name containing '*' is matched partially.
    /// </summary>
    void PlayParticlesForEnvironmentLayer(string environmentLayerName)
    {
        bool found = false;
        bool matchPartially = false;

        if (environmentLayerName.Contains("*"))
        {
            matchPartially = true;
            environmentLayerName = environmentLayerName.Replace("*", "");
        }

        for (int i = 0; i < environmentLayers.Count; i++)
        {
            if (!matchPartially)
            {
                if (environmentLayers[i].gameObject.name.Equals(environmentLayerName))
                {
                    found = true;
                    environmentLayers[i].PlayParticles();
                }
            }
            else
            {
                if (environmentLayers[i].gameObject.name.Contains(environmentLayerName))
                {
                    found = true;
                    environmentLayers[i].PlayParticles();
                }
            }
        }

        if (!found)
        {
            GameUtils.LogDebugIfOn("Error. PlayParticlesForEnvironmentLayer(), environmentLayer " + environmentLayerName + " not found.");
        }
    }

    /// <summary>
    /// Shows the description, the card info and the back button one after another, then fades the description and card info out.
    /// </summary>
    IEnumerator CardRevealRoutine()
    {
        yield return new WaitForSeconds(3f);

        descriptionText.gameObject.SetActive(true);
        if (null != cardInfo)
        {
            if (cutsceneData.Placement == null)
            {
                cardInfo.gameObject.SetActive(false);
            }
            else
            {
                cardInfo.gameObject.SetActive(true);
                rarityImage.sprite = AssetsManager.Instance2.lobbyDataAsset.GetRaritySprite(JsonRecordTable.Instance.ReadRarityInt(cutsceneData.Placement.id));
                rarityImage.SetNativeSize();
                cardTitle.text = "\"" + JsonRecordTable.Instance.LocalizedCardsTitle(cutsceneData.Placement.id) + "\"";
                cardTitle.SetText("\"" + JsonRecordTable.Instance.LocalizedCardsTitle(cutsceneData.Placement.id) + "\"", true);
                volumeTitle.text = JsonRecordTable.Instance.FormatSequenceLabel(cutsceneData.Placement.id) ?? "";
                volumeTitle.SetText(JsonRecordTable.Instance.FormatSequenceLabel(cutsceneData.Placement.id) ?? "", true);
                cardCopiesTitle.text = cutsceneData.Placement.copies.ToString() ?? "";
                cardCopiesTitle.SetText(cutsceneData.Placement.copies.ToString() ?? "", true);
                giftCopiesTitle.text = cutsceneData.Placement.giftCopies.ToString() ?? "";
                giftCopiesTitle.SetText(cutsceneData.Placement.giftCopies.ToString() ?? "", true);
                if (cutsceneData.Placement.giftCopies == 0)
                {
                    giftCopies.SetActive(false);
                }
                else
                {
                    giftCopies.SetActive(true);
                }                

                LayoutRebuilder.ForceRebuildLayoutImmediate(cardInfo.GetComponent<RectTransform>());                
            }
                        
        }

        if (cutsceneData.Placement == null)
        {
            yield return new WaitForSeconds(3f);
            backButton.gameObject.SetActive(true);
            yield return new WaitForSeconds(3f);
        }
        else
        {
            yield return new WaitForSeconds(3f);
            backButton.gameObject.SetActive(true);
            yield return new WaitForSeconds(9f);
        }

        descriptionText.GetComponent<AnimationCanvasGroupAlpha>().SetDirection(true);
        descriptionText.GetComponent<AnimationCanvasGroupAlpha>().PlayAnimation(false);
        if (null != cardInfo && cutsceneData.Placement != null)
        {
            cardInfo.GetComponent<AnimationCanvasGroupAlpha>().SetDirection(true);
            cardInfo.GetComponent<AnimationCanvasGroupAlpha>().PlayAnimation(false);
        }
    }

    /// <summary>
    /// Waits for the video preparation, then plays audio, shows the layers and fades the screen out.
    /// </summary>
    IEnumerator DelayedHideRoutine(float resumeInSeconds)
    {
        yield return new WaitForSeconds(resumeInSeconds);

        PlayMusicSFX();
        ShowEnvironmentLayers(false);
        CommonUserInterface.Instance.GetFader().FadeOut(StartEnvironmentMove);
    }

    /// <summary>
    /// Moves the environment to its end position, first horizontally, then vertically.
    /// </summary>
    IEnumerator EnvironmentMoveRoutine()
    {
        float duration = 0f;
        if (cutsceneData.HorizontalAlign != cutsceneData.VerticalAlign)
        {
            duration = MoveEnvironment(cutsceneData.Title, cutsceneData.VerticalAlign, TextSpeed.slower, Ease.InOutSine);
        }

        yield return new WaitForSeconds(duration);

        if (cutsceneData.HorizontalMode != cutsceneData.VerticalMode)
        {
            MoveEnvironmentVertical(cutsceneData.Title, cutsceneData.VerticalMode, TextSpeed.slower, Ease.InOutSine);
        }
    }
}
