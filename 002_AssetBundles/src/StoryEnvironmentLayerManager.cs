/*
 * Shows and hides one scene layer, either by fading its CanvasGroup alpha or by playing and
 * stopping its ParticleSystem, and, when its name marks it as a video layer, by playing a clip
 * through a VideoPlayer drawn on the camera's far plane. Show sets up components lazily and starts
 * the fade, which is held paused for video layers. It then finds the clip from the object name and
 * either prepares it, so that OnVideoPrepared starts playback later, or plays it at once. Update
 * counts down the remaining playtime, dispatches an ends-soon event and an auto-hide event, calls
 * Hide, and copies the fade alpha onto the video. The static version number decides which of these
 * behaviours run.
 */
using UnityEngine;
using UnityEngine.Video;
using DG.Tweening;

/// <summary>
/// The component also runs in edit mode, so Update checks Application.isPlaying before it touches
/// particles or video.
/// </summary>
[ExecuteInEditMode]
public class StoryEnvironmentLayerManager : MonoBehaviour
{
    /// <summary>
    /// Shared by all layers: 2 or more enables video handling, particle emission and playtime
    /// tracking, and 3 or more changes how Show applies the starting alpha.
    /// </summary>
    public static int layersSystemVersion = 0;
    /// <summary>
    /// Written whenever any instance starts a video, so these hold the most recent video layer
    /// across all instances; the bundle name is empty when no container holds the clip.
    /// </summary>
    public static string lastVideoLayerName = "";
    public static string lastVideoLayerAssetBundleName = "";
    /// <summary>
    /// Both events are dispatched with the layer's game object name as the argument.
    /// </summary>
    public const string onVideoLayerAutoHide = "OnVideoLayerAutoHide";
    public const string onVideoLayerPlaybackEndsSoon = "OnVideoLayerPlaybackEndsSoon";
    public bool isShared;
    private CanvasGroup canvasGroup;
    private ParticleSystem particles;
    /// <summary>
    /// Stays -1 until SetOnDemandResourcesCheckpointIndex is called; the class only stores and
    /// returns it.
    /// </summary>
    private int onDemandResourcesCheckpointIndex = -1;
    /// <summary>
    /// Seconds left before auto-hide; any negative value means no countdown is running.
    /// </summary>
    private float remainingPlayTime = -1f;
    private VideoPlayer videoPlayer;
    private string videoClipName = "";
    private bool isInitialized = false;
    /// <summary>
    /// Kept from Show so that the auto-hide in Update fades out over the same time.
    /// </summary>
    private float fadeDuration;
    /// <summary>
    /// When true, Show leaves the layer at alpha 0 and video does not start; Hide clears it.
    /// </summary>
    private bool isSilent;
    /// <summary>
    /// Makes the ends-soon event fire once per playback; it is reset whenever playback starts.
    /// </summary>
    private bool endsSoonNotified = false;
    private Camera targetCamera;

    public static void SetLayersSystemVersion(int version) {
        layersSystemVersion = version;
    }

    /// <summary>
    /// Runs only once, guarded by isInitialized, although Awake, Show and Hide all call it. A
    /// VideoPlayer is only set up when the version is 2 or more, the platform checks pass and the
    /// name contains "layervideo". A VideoPlayer that already exists is reused without
    /// reconfiguring it.
    /// </summary>
    private void InitializeLayer() {
        if (!isInitialized) {
            isInitialized = true;
            canvasGroup = GetComponent<CanvasGroup>();
            particles = GetComponent<ParticleSystem>();

            // Exceptions are logged rather than rethrown, so a failure here does not abort Awake,
            // Show or Hide.
            try {
                if ((layersSystemVersion >= 2) && (PlatformChecks.IsAlwaysReady()) && (!GameBalance.Instance.IsFdvpSet()) && (gameObject.name.Contains("layervideo"))) {

                    videoPlayer = gameObject.GetComponent<VideoPlayer>();

                    if (null == videoPlayer) {
                        videoPlayer = gameObject.AddComponent<VideoPlayer>();

                        videoPlayer.source = VideoSource.VideoClip;
                        // The clip is resolved later in Show, the camera is assigned only when
                        // playback starts, and alpha starts at 0 because Update raises it to match
                        // the canvas fade.
                        videoPlayer.clip = null;
                        videoPlayer.playOnAwake = false;
                        videoPlayer.waitForFirstFrame = true;
                        videoPlayer.isLooping = false;
                        videoPlayer.skipOnDrop = true;
                        videoPlayer.playbackSpeed = 1;
                        videoPlayer.renderMode = VideoRenderMode.CameraFarPlane;
                        videoPlayer.targetCamera = null;
                        videoPlayer.targetCameraAlpha = 0;
                        videoPlayer.targetCamera3DLayout = Video3DLayout.No3D;

                        // Chooses which screen axis the video is fitted to, based on
                        // WideScreenScaler's width check.
                        if (WideScreenScaler.ScreenIsTooWide(1640)) {
                            videoPlayer.aspectRatio = VideoAspectRatio.FitHorizontally;
                            GameUtils.LogDebugIfEnabled("WideScreenScaler(): screen is to wide, video aspect ratio set to: VideoAspectRatio.FitHorizontally");
                        } else {
                            videoPlayer.aspectRatio = VideoAspectRatio.FitVertically;
                        }

                        videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
                    }
                }
            } catch (System.Exception e) {
                GameUtils.LogException3(e);
            }
        }
    }

    public UnityEngine.CanvasGroup GetCanvasGroup() {
        return canvasGroup;
    }

    /// <summary>
    /// A negative fromAlpha keeps the current alpha, a duration of 0.001 or less snaps straight to
    /// toAlpha, and silent activates the layer but keeps it invisible.
    /// </summary>
    public void Show(float fromAlpha, float toAlpha, float duration, Camera camera, bool silent) {
        isSilent = silent;
        // Captured before activation, because the version 3 rule needs to know whether the layer
        // was already showing.
        bool wasActive = gameObject.activeSelf;
        gameObject.SetActive(true);

        InitializeLayer();
        // A particle system takes precedence, so a layer that has both never fades its canvas.
        if (null != particles) {
            particles.Play();
            if (layersSystemVersion >= 2) {
                particles.Emit(1);
            }
        } else if (null != canvasGroup) {
            canvasGroup.DOKill();
            if (!isSilent) {
                if (duration > 0.001) {
                    if (layersSystemVersion >= 3) {
                        // Resetting only an inactive layer lets a layer that is already visible
                        // fade on from its current alpha instead of jumping back.
                        if (!wasActive && fromAlpha >= 0) {
                            canvasGroup.alpha = fromAlpha;
                        }
                    } else if (fromAlpha >= 0) {
                        canvasGroup.alpha = fromAlpha;
                    }

                    canvasGroup.DOFade(toAlpha, duration).SetEase(Ease.InSine);

                    // The fade is paused for video layers and resumed by DOPlay when the video
                    // actually starts, so the layer cannot fade in before frames are drawn.
                    if (null != videoPlayer) {
                        canvasGroup.DOPause();
                    }
                } else {
                    canvasGroup.alpha = toAlpha;
                }
            } else {
                canvasGroup.alpha = 0;
            }
        }

        try {
            if (layersSystemVersion >= 2) {
                // Cleared first, so a show without video, or a failed lookup, leaves no countdown
                // running.
                remainingPlayTime = -1f;

                if ((null != videoPlayer) && (null != camera) && (PlatformChecks.IsAlwaysReady()) && (!GameBalance.Instance.IsFdvpSet())) {

                    targetCamera = camera;

                    // Example: "forest_env_layervideo_rainloop" gives "forest_" plus
                    // "video_rainloop", and after "loop" is removed the clip name is
                    // "forest_video_rain", with looping on. A name without "env" or "video" makes
                    // Substring throw, and the catch below logs it.
                    if (null == videoPlayer.clip) {
                        videoClipName = gameObject.name.Substring(0, gameObject.name.IndexOf("env"));
                        videoClipName += gameObject.name.Substring(gameObject.name.IndexOf("video"));
                        videoClipName = videoClipName.Replace("loop", "");
                        videoPlayer.clip = VideoManager.Instance.SearchContainersForVideoClip(videoClipName);
                        videoPlayer.isLooping = gameObject.name.EndsWith("loop");
                        videoPlayer.prepareCompleted += OnVideoPrepared;
                    }

                    if (null != videoPlayer.clip) {
                        // A clip that is not prepared is only prepared here, and OnVideoPrepared
                        // plays it; an already prepared clip, as on a repeat show, plays at once
                        // unless the show is silent.
                        if (!videoPlayer.isPrepared) {
                            videoPlayer.Prepare();
                            GameUtils.LogDebugIfEnabledFlag("Video: " + videoClipName + " preparing!");
                        } else if (!isSilent) {
                            if (null != canvasGroup) {
                                canvasGroup.DOPlay();
                            }
                            videoPlayer.targetCamera = targetCamera;
                            videoPlayer.Play();
                            lastVideoLayerName = gameObject.name;
                            if (null != VideoManager.Instance.GetContainerForVideoClip(videoClipName)) {
                                lastVideoLayerAssetBundleName = VideoManager.Instance.GetContainerForVideoClip(videoClipName).GetAssetBundleName();
                            } else {
                                lastVideoLayerAssetBundleName = "";
                            }
                            endsSoonNotified = false;
                            GameUtils.LogDebugIfEnabledFlag("Video:" + videoClipName + " playing!");
                        }
                        // Example: a clip of 12 s with duration 0 gives a fade of 0.75 s and a
                        // countdown of 11.25 s, so the auto-hide fade finishes as the clip ends.
                        fadeDuration = duration;
                        if (fadeDuration <= 0) {
                            fadeDuration = 0.75f;
                        }
                        remainingPlayTime = ((float)videoPlayer.length) - fadeDuration;
                    } else {
                        // A missing clip logs an error and hides the layer at once.
                        Debug.LogError("Video:" + videoClipName + " not found!");
                        gameObject.SetActive(false);
                    }
                }
            }
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Starts playback the same way as the prepared branch of Show; a silent show leaves the clip
    /// prepared but not playing.
    /// </summary>
    private void OnVideoPrepared(VideoPlayer source) {
        GameUtils.LogDebugIfEnabledFlag("Video:" + videoClipName + " prepared!");
        if ((null != videoPlayer) && (null != videoPlayer.clip) && (!isSilent)) {
            if (null != canvasGroup) {
                canvasGroup.DOPlay();
            }
            videoPlayer.targetCamera = targetCamera;
            videoPlayer.Play();
            lastVideoLayerName = gameObject.name;
            if (null != VideoManager.Instance.GetContainerForVideoClip(videoClipName)) {
                lastVideoLayerAssetBundleName = VideoManager.Instance.GetContainerForVideoClip(videoClipName).GetAssetBundleName();
            } else {
                lastVideoLayerAssetBundleName = "";
            }
            endsSoonNotified = false;
            GameUtils.LogDebugIfEnabledFlag("Video:" + videoClipName + " playing!");
        }
    }

    private void Update() {
        if (Application.isPlaying && (layersSystemVersion >= 2)) {

            // Particle layers deactivate themselves once stopped and empty, which is how Hide
            // completes for them, since Hide only stops the system.
            if ((null != particles) && (gameObject.activeSelf) && (!particles.isPlaying) && (particles.particleCount == 0)) {
                gameObject.SetActive(false);
            }

            if ((null != videoPlayer) && (null != videoPlayer.clip) && (PlatformChecks.IsAlwaysReady()) && (!GameBalance.Instance.IsFdvpSet()) && (!isSilent)) {

                // Looping and paused videos skip the countdown, so pausing freezes the remaining
                // time.
                if ((remainingPlayTime >= 0) && (!videoPlayer.isLooping) && (!videoPlayer.isPaused)) {
                    remainingPlayTime -= Time.deltaTime;
                    // With a countdown of 11.25 s, the ends-soon event fires after about 9.25 s
                    // and auto-hide after about 11.25 s.
                    if (!endsSoonNotified && (remainingPlayTime < 2)) {
                        try {
                            EventDispatcher.Instance.Dispatch(onVideoLayerPlaybackEndsSoon, gameObject.name);
                        } catch (System.Exception e) {
                            GameUtils.LogException3(e);
                        }
                        endsSoonNotified = true;
                    }
                    if (remainingPlayTime < 0) {
                        try {
                            EventDispatcher.Instance.Dispatch(onVideoLayerAutoHide, gameObject.name);
                        } catch (System.Exception e) {
                            GameUtils.LogException3(e);
                        }
                        // Hide sets remainingPlayTime back to -1, so auto-hide fires only once per
                        // playback.
                        Hide(-1f, 0f, fadeDuration);
                    }
                }

                if ((null != canvasGroup) && videoPlayer.isPrepared && videoPlayer.isPlaying) {
                    // The video draws on the camera far plane, outside the canvas, so the canvas
                    // fade is copied onto the video alpha each frame.
                    videoPlayer.targetCameraAlpha = canvasGroup.alpha;
                }
            }
        }
    }

    private void Start() {
    }

    /// <summary>
    /// Clears silent mode. Particle layers only stop here; canvas layers with a duration fade out
    /// and then call StopAndDeactivate; all other layers stop and deactivate at once.
    /// </summary>
    public void Hide(float fromAlpha, float toAlpha, float duration) {
        isSilent = false;
        InitializeLayer();
        if (null != particles) {
            particles.Stop();
        } else if ((null != canvasGroup) && (duration > 0.001f)) {
            if (fromAlpha >= 0) {
                canvasGroup.alpha = fromAlpha;
            }

            canvasGroup.DOFade(toAlpha, duration).SetEase(Ease.InSine).OnComplete(StopAndDeactivate);
        } else {
            StopAndDeactivate();
        }
        if (layersSystemVersion >= 2) {
            remainingPlayTime = -1f;
        }
    }

    /// <summary>
    /// Counterpart of PauseVideoIfPlaying; once the video plays again, Update's countdown resumes.
    /// </summary>
    public void ResumeVideoIfPaused() {
        if ((null != videoPlayer) && (null != videoPlayer.clip) && (PlatformChecks.IsAlwaysReady()) && (!GameBalance.Instance.IsFdvpSet()) && (!isSilent) && videoPlayer.isPrepared && videoPlayer.isPaused) {
            videoPlayer.Play();
        }
    }

    /// <summary>
    /// Killing the tweens keeps a pending fade from calling StopAndDeactivate on a destroyed
    /// object.
    /// </summary>
    private void OnDestroy() {
        if (null != canvasGroup) {
            canvasGroup.DOKill();
        }

        try {
            if ((null != videoPlayer) && (null != videoPlayer.clip)) {
                videoPlayer.prepareCompleted -= OnVideoPrepared;

                videoPlayer.Stop();
                videoPlayer.targetCamera = null;
                GameUtils.LogDebugIfEnabledFlag("Video:" + videoClipName + " stopping!");
            }
        } catch (System.Exception e) {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Removing the camera stops the video from drawing on the far plane before the layer is
    /// deactivated.
    /// </summary>
    private void StopAndDeactivate() {
        if ((null != videoPlayer) && (null != videoPlayer.clip)) {
            videoPlayer.Stop();
            videoPlayer.targetCamera = null;
            GameUtils.LogDebugIfEnabledFlag("Video:" + videoClipName + " stopping!");
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns 1 when it paused the video and 0 otherwise, so a caller can count the layers it
    /// paused.
    /// </summary>
    public int PauseVideoIfPlaying() {
        if ((null != videoPlayer) && (null != videoPlayer.clip) && (PlatformChecks.IsAlwaysReady()) && (!GameBalance.Instance.IsFdvpSet()) && (!isSilent) && videoPlayer.isPrepared && videoPlayer.isPlaying) {
            videoPlayer.Pause();
            return 1;
        }
        return 0;
    }

    public void SetOnDemandResourcesCheckpointIndex(int checkpointIndex) {
        onDemandResourcesCheckpointIndex = checkpointIndex;
    }

    public int GetOnDemandResourcesCheckpointIndex() {
        return onDemandResourcesCheckpointIndex;
    }

    public void PlayParticles() {
        // Acts only on active layers with version 2 or more, and emits one particle at once in
        // addition to the system's own emission.
        if ((layersSystemVersion >= 2) && (null != particles) && (gameObject.activeSelf)) {
            particles.Play();
            particles.Emit(1);
        }
    }

    private void Awake() {
        // Components are found when the object loads, which also happens in edit mode.
        InitializeLayer();
    }
}
