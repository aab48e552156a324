/*
 * Plays a capture-then-blend transition. BeginCapture copies one camera's live image into a
 * temporary screen-sized render texture through an EnvCaptureBlit component. Once the copy lands,
 * that frame is shown on a full-screen RawImage drawn by a second camera. Play then tweens the
 * shader's progress from 0 to 1 in the chosen style, with an optional zoom of the old frame, and
 * hides the overlay when the tween completes. MorphAvailable loads the shader, and it must succeed
 * before a capture because the overlay material is built from that shader. CancelImmediate is the
 * common teardown for pause, destroy, errors and a new capture, and it fires any failure callback
 * still pending.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Playback manager for the environment morph transition.
///
/// The live scene of a camera is copied into a render texture through the <see cref="EnvCaptureBlit"/>
/// component. The captured frame is then shown on a full-screen RawImage overlay rendered by a dedicated
/// camera, and the morph shader's _Progress is tweened from 0 to 1 to composite the old frame with the
/// new scene using a selectable morph style (see <see cref="StringToStoryEnvironmentMorphStyle"/>).
///
/// Falls back gracefully: if the feature is disabled, the shader isn't supported or the capture fails,
/// the failure callback is invoked so the caller can run its plain transition.
/// </summary>
public class EnvironmentMorphManager : MonoBehaviour
{
    /// <summary>
    /// Name passed to Resources.Load; without a shader under this name in a Resources folder,
    /// MorphAvailable returns false.
    /// </summary>
    private const string MORPH_SHADER_RESOURCE_PATH = "ShaderEnvMorphClient";

    /// <summary>Maximum number of frames to wait for the capture blit before giving up.</summary>
    private const int CAPTURE_MAX_FRAMES = 8;

    /// <summary>
    /// Layer used by the morph overlay objects. The overlay camera renders only this layer.
    /// </summary>
    private const int MORPH_OVERLAY_LAYER = 1;

    /// <summary>Resolution of the procedural noise texture used by the noise morph style.</summary>
    private const int MORPH_NOISE_TEX_SIZE = 128;

    /// <summary>Width of the transition band for edge-based morph styles. Smaller = crisper edge.</summary>
    private const float MORPH_EDGE_WIDTH = 0.08f;

    private const float MORPH_EDGE_BLUR = 0.5f;

    /// <summary>Lower clamp on the morph duration.</summary>
    private const float MIN_MORPH_DURATION_SECONDS = 0.05f;

    /// <summary>Delay before the capture blit is armed.</summary>
    private const float MORPH_PRE_DELAY_SECONDS = 0.2f;

    /// <summary>
    /// Assigned only by MorphAvailable and never reloaded; null means the load failed or was not
    /// yet tried.
    /// </summary>
    private Shader morphShader;
    /// <summary>
    /// Set before the first load, so a missing shader is looked up and logged only once per
    /// manager.
    /// </summary>
    private bool shaderLoadAttempted;
    /// <summary>
    /// Ensures the four keyword variants are warmed only once per manager.
    /// </summary>
    private bool shaderVariantsWarmedUp;

    /// <summary>
    /// Built from morphShader the first time the overlay is created, reused for every later morph,
    /// and destroyed in OnDestroy.
    /// </summary>
    private Material morphMaterial;
    /// <summary>
    /// Generated on first use by the noise style and kept until OnDestroy.
    /// </summary>
    private Texture2D noiseTex;

    /// <summary>Full-screen render target holding the captured live scene. Released when the morph ends or is cancelled.</summary>
    private RenderTexture capturedSceneRT;
    /// <summary>Camera receiving the EnvCaptureBlit component used to copy the live scene into capturedSceneRT.</summary>
    private Camera capturedSceneCamera;
    /// <summary>
    /// Found on, or added to, capturedSceneCamera's GameObject; armed with capturedSceneRT, and
    /// disarmed on timeout or cancel.
    /// </summary>
    private EnvCaptureBlit envCaptureBlit;
    /// <summary>Dedicated overlay camera; renders only MORPH_OVERLAY_LAYER.</summary>
    private Camera overlayCamera;
    /// <summary>
    /// Doubles as the "overlay built" marker: BuildMorphOverlay returns early once it exists.
    /// </summary>
    private Canvas morphCanvas;
    private UnityEngine.UI.RawImage morphImage;

    /// <summary>True after the capture completed and the overlay is holding the captured frame.</summary>
    private bool morphActive;

    /// <summary>DOTween sequence driving _Progress. Kept so the morph can be cancelled cleanly (e.g. on app pause).</summary>
    private Tween morphProgressTween;
    /// <summary>DOTween sequence driving _ZoomA (the old-frame zoom toward maxZoom).</summary>
    private Tween morphZoomTween;
    /// <summary>Coroutine running the capture step, so cancel can stop it.</summary>
    private Coroutine captureCoroutine;
    /// <summary>
    /// Holds the failure callback while a capture is pending, so CancelImmediate can report the
    /// cancellation to the caller. It is cleared whenever the capture ends, so it fires at most
    /// once.
    /// </summary>
    private DG.Tweening.TweenCallback onCompleteCallback;

    /// <summary>
    /// Maps a morph style string (case-insensitive) to a <see cref="TransitionEffect"/> value.
    /// Returns none for a missing value and falls back to dissolve for unknown values.
    /// </summary>
    public static TransitionEffect StringToStoryEnvironmentMorphStyle(string styleString)
    {
        // Null and empty map to none; matching goes through ToLowerInvariant, so "Wipe" and "WIPE"
        // both give wipe.
        if (styleString == null || styleString.Length == 0)
        {
            return TransitionEffect.none;
        }

        if (styleString.ToLowerInvariant().Equals("dissolve"))
        {
            return TransitionEffect.dissolve;
        }

        if (styleString.ToLowerInvariant().Equals("noise"))
        {
            return TransitionEffect.noise;
        }

        if (styleString.ToLowerInvariant().Equals("wipe"))
        {
            return TransitionEffect.wipe;
        }

        if (styleString.ToLowerInvariant().Equals("lum"))
        {
            return TransitionEffect.lum;
        }

        // Any other text, e.g. "fade", is logged and treated as dissolve rather than none.
        GameUtils.LogDebugIfEnabled("EnvironmentMorphManager - unknown morph style:" + styleString + ", falling back to dissolve.");
        return TransitionEffect.dissolve;
    }

    /// <summary>
    /// Captures the live scene of <paramref name="targetCamera"/> via the <see cref="EnvCaptureBlit"/>
    /// pass and shows it on the morph overlay.
    ///
    /// After a short pre-delay the blit is armed, and the manager waits up to a few frames for it to
    /// fill the render target. On success <paramref name="onCaptured"/> is called; if the blit component
    /// or the capture fails, <paramref name="onFailure"/> is called so callers can run a plain
    /// transition without leaving the overlay armed.
    /// </summary>
    public void BeginCapture(Camera targetCamera, TweenCallback onCaptured, TweenCallback onFailure) { CancelImmediate(); try
            {
                // CancelImmediate has already run at the top of the method, so a capture still
                // pending from an earlier call reports failure through its own callback before
                // this one starts.
                capturedSceneCamera = targetCamera;
                envCaptureBlit = capturedSceneCamera.gameObject.GetComponent<EnvCaptureBlit>();

                if (null == envCaptureBlit)
                {
                    envCaptureBlit = capturedSceneCamera.gameObject.AddComponent<EnvCaptureBlit>();
                }

                // Screen-sized, no depth buffer, taken from the temporary pool; every exit path
                // must hand it back through ReleaseMorphRenderTarget.
                capturedSceneRT = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
                // Until the coroutine clears it, any CancelImmediate (pause, destroy, a new
                // capture) invokes onFailure.
                onCompleteCallback = onFailure; // record the fail callback for cleanup paths
                captureCoroutine = StartCoroutine(CaptureThenArmMorphCoroutine(onCaptured, onFailure));
            }
            catch (System.Exception ex)
            {
                // Cleared before CancelImmediate so the teardown does not fire onFailure; it is
                // then called once below.
                onCompleteCallback = null;
                GameUtils.LogException3(ex);
                CancelImmediate();

                if (null != onFailure)
                {
                    onFailure();
                }
            } }

    /// <summary>
    /// True only between a successful capture and the end or cancellation of the morph; Play
    /// returns -1 while this is false.
    /// </summary>
    public bool HasSnapshot()
    {
        return morphActive;
    }

    void OnApplicationPause(bool pause)
    {
        // Only pausing cancels; a capture or morph interrupted this way is not resumed on return.
        if (pause)
        {
            CancelImmediateIfBusy();
        }
    }

    /// <summary>
    /// Feature check used before the morph path: the feature flag, the device tier and the
    /// graphics capabilities must all allow it. <see cref="MorphAvailable"/> also runs this check.
    /// </summary>
    public static bool MorphFeatureAllowed()
    {
        try
        {
            // Any exception from these checks is logged and treated as "not allowed".
            if (GameBalance.Instance.IsFdemSet())
            {
                return false;
            }

            if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd ||
                PlatformChecks.IsDisabledFlag())
            {
                return false;
            }

            // OpenGL ES 2 devices and shader levels below 30 are rejected regardless of device
            // tier.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2 ||
                SystemInfo.graphicsShaderLevel < 30)
            {
                return false;
            }

            return true;
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
            return false;
        }
    }

    /// <summary>Lazily loads and warms the morph shader. Returns false when the morph path should be skipped (flag off or shader unsupported).</summary>
    public bool MorphAvailable()
    {
        try
        {
            if (!MorphFeatureAllowed())
            {
                return false;
            }

            if (!shaderLoadAttempted)
            {
                shaderLoadAttempted = true;
                morphShader = Resources.Load<Shader>(MORPH_SHADER_RESOURCE_PATH);

                if (null == morphShader)
                {
                    GameUtils.LogDebugIfOn("EnvironmentMorphManager - morph shader not found in Resources:" +
                                MORPH_SHADER_RESOURCE_PATH);
                }
            }

            // Checked on every call, so once the load has failed the method keeps returning false
            // without retrying.
            if (null == morphShader)
            {
                return false;
            }

            if (!morphShader.isSupported)
            {
                return false;
            }

            // Reached only once the shader is known to be supported; the warm-up itself runs once.
            WarmMorphShaderVariants();
            return true;
        }
        catch (System.Exception ex)
        {
        GameUtils.LogException3(ex); return false; } }

    /// <summary>
    /// Plays the morph from the captured frame to the live scene. Returns the morph duration in
    /// seconds, or -1 when no frame has been captured or the morph could not start.
    /// </summary>
    public float Play(TransitionEffect style, float direction, float strength, float maxZoom, float durationSeconds)
    {
        // With no captured frame there is nothing to blend from; callers get -1.
        if (!morphActive)
        {
            return -1f;
        }

        try
        {
            float seconds = durationSeconds;

            // E.g. 0 or 0.01 seconds becomes 0.05, so the tween always has a positive duration.
            if (seconds < MIN_MORPH_DURATION_SECONDS)
            {
                seconds = MIN_MORPH_DURATION_SECONDS;
            }

            // The edge band comes from strength when it is positive, otherwise MORPH_EDGE_WIDTH,
            // capped at 0.5: strength 0 gives 0.08, 0.3 gives 0.3, 0.9 gives 0.5.
            float vmax = MORPH_EDGE_WIDTH;

            if (strength > 0.0001f)
            {
                vmax = strength;
            }

            if (vmax > 0.5f)
            {
                vmax = 0.5f;
            }

            ApplyStyleKeywords(style);
            morphMaterial.SetFloat("_Edge", vmax);

            if (TransitionEffect.noise == style)
            {
                EnsureNoiseTexture();
                morphMaterial.SetTexture("_NoiseTex", noiseTex);
            }
            else if (TransitionEffect.wipe == style)
            {
                // NaN or infinite angles fall back to 0 degrees so the direction vector stays
                // finite.
                float angleSafe = direction;

                if (float.IsNaN(angleSafe) || float.IsInfinity(angleSafe))
                {
                    angleSafe = 0f;
                }

                float rad = angleSafe * UnityEngine.Mathf.Deg2Rad;
                float cosV = UnityEngine.Mathf.Cos(rad);
                float sinV = UnityEngine.Mathf.Sin(rad);
                // Dividing by |cos|+|sin| makes |x|+|y| equal 1: 0 degrees gives (1, 0); 45
                // degrees gives 0.707/1.414 on each axis, i.e. (0.5, 0.5).
                float dirLen = UnityEngine.Mathf.Abs(cosV) + UnityEngine.Mathf.Abs(sinV);
                morphMaterial.SetVector("_Dir", new Vector4(cosV / dirLen, sinV / dirLen, 0f, 0f));
            }

            // Reset before the tween starts so the first frame uses 0 rather than a value left by
            // an earlier morph.
            morphMaterial.SetFloat("_Progress", 0f);

            // Kill(false) stops an earlier progress tween without completing it, so its OnComplete
            // does not run; the field is overwritten just below.
            if (null != morphProgressTween)
            {
                morphProgressTween.Kill(false);
            }

            if (null != morphZoomTween)
            {
                morphZoomTween.Kill(false);
                morphZoomTween = null;
            }

            // Linear over the clamped duration; on completion NotifyMorphFinished hides the
            // overlay and releases the captured frame. No caller callback runs then, so callers
            // time the end from the returned duration.
            morphProgressTween = DG.Tweening.DOVirtual.Float(0f, 1f, seconds, SetMorphProgress).SetEase(DG.Tweening.Ease.Linear).OnComplete(NotifyMorphFinished);

            // Zoom runs only when maxZoom is above 1.001; otherwise _ZoomA stays at the 1 set by
            // ShowCapturedFrame.
            if (maxZoom > 1.001f)
            {
                // Old-frame zoom: the captured frame scales from 1 up to maxZoom over the
                // whole morph with a sine ease-in.
                morphZoomTween = DG.Tweening.DOVirtual.Float(1f, maxZoom, seconds, SetMorphZoomA).SetEase(DG.Tweening.Ease.InSine);
            }

            return seconds;
        }
        catch (System.Exception ex)
        {
        // Any exception tears the overlay down; since onCompleteCallback is already clear after a
        // capture, no callback fires and -1 reports the failure.
        GameUtils.LogException3(ex); CancelImmediate(); return -1f; } }

    /// <summary>
    /// Builds the overlay once: a camera, a canvas under it, and a full-screen RawImage under that,
    /// all on MORPH_OVERLAY_LAYER and left hidden until ShowCapturedFrame. morphShader is assigned
    /// only in MorphAvailable, which must have succeeded first.
    /// </summary>
    private void BuildMorphOverlay()
    {
        if (null != morphCanvas)
        {
            return;
        }

        if (null == morphMaterial)
        {
            morphMaterial = new Material(morphShader);
        }

        var cameraGO = new GameObject("CameraEnvironmentMorph");
        // Parented to the captured camera with an identity local transform so the overlay follows
        // it; later captures reuse this hierarchy even when a different camera is passed.
        cameraGO.transform.SetParent(capturedSceneCamera.transform, false);
        cameraGO.layer = MORPH_OVERLAY_LAYER;
        overlayCamera = cameraGO.AddComponent<Camera>();
        // Starts from the captured camera's settings, such as projection and clip planes, then
        // overrides what the overlay needs.
        overlayCamera.CopyFrom(capturedSceneCamera);
        // No clear, plus a depth 0.5 above the captured camera, makes it draw after that camera
        // and on top of its image, showing only the overlay layer.
        overlayCamera.clearFlags = CameraClearFlags.Nothing;
        overlayCamera.cullingMask = 1 << MORPH_OVERLAY_LAYER;
        overlayCamera.depth = capturedSceneCamera.depth + 0.5f;
        // Renders to the screen even if the copied camera targeted a texture.
        overlayCamera.targetTexture = null;
        overlayCamera.enabled = false;

        var canvasGO = new GameObject("CanvasEnvironmentMorph");
        canvasGO.transform.SetParent(cameraGO.transform, false);
        canvasGO.layer = MORPH_OVERLAY_LAYER;
        morphCanvas = canvasGO.AddComponent<Canvas>();
        morphCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        morphCanvas.worldCamera = overlayCamera;
        // The canvas plane sits 10 units in front of the overlay camera, so it must fall between
        // the copied near and far clip planes to be drawn.
        morphCanvas.planeDistance = 10f;

        var imageGO = new GameObject("ImageEnvironmentMorph");
        imageGO.transform.SetParent(canvasGO.transform, false);
        imageGO.layer = MORPH_OVERLAY_LAYER;
        morphImage = imageGO.AddComponent<RawImage>();
        morphImage.material = morphMaterial;
        // Not a raycast target, so the overlay does not block UI input.
        morphImage.raycastTarget = false;

        var rt = imageGO.GetComponent<RectTransform>();
        // Stretch anchors with zero offsets make the image fill the whole canvas.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;

        morphCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Order matters: the overlay must exist before its image gets the texture. The dissolve
    /// keyword, progress 0 and zoom 1 are set before it becomes visible, so state left by an
    /// earlier morph is never drawn.
    /// </summary>
    private void ShowCapturedFrame()
    {
        BuildMorphOverlay();
        morphImage.texture = capturedSceneRT;
        ApplyStyleKeywords(TransitionEffect.dissolve);
        morphMaterial.SetFloat("_Progress", 0f);
        morphMaterial.SetFloat("_ZoomA", 1f);
        morphCanvas.gameObject.SetActive(true);
        overlayCamera.enabled = true;
    }

    /// <summary>
    /// Tween setter for the old-frame zoom; the null check makes a late tick after teardown do
    /// nothing.
    /// </summary>
    private void SetMorphZoomA(float value)
    {
        if (null != morphMaterial)
        {
            morphMaterial.SetFloat("_ZoomA", value);
        }
    }

    /// <summary>
    /// Exactly one MORPH_ keyword is left enabled; none and any unlisted style fall through to
    /// dissolve.
    /// </summary>
    private void ApplyStyleKeywords(TransitionEffect style)
    {
        morphMaterial.DisableKeyword("MORPH_DISSOLVE");
        morphMaterial.DisableKeyword("MORPH_NOISE");
        morphMaterial.DisableKeyword("MORPH_WIPE");
        morphMaterial.DisableKeyword("MORPH_LUM");

        if (TransitionEffect.noise == style)
        {
            morphMaterial.EnableKeyword("MORPH_NOISE");
        }
        else if (TransitionEffect.wipe == style)
        {
            morphMaterial.EnableKeyword("MORPH_WIPE");
        }
        else if (TransitionEffect.lum == style)
        {
            morphMaterial.EnableKeyword("MORPH_LUM");
        }
        else
        {
            morphMaterial.EnableKeyword("MORPH_DISSOLVE");
        }
    }

    /// <summary>
    /// Busy covers both a pending capture and a held or playing overlay; CancelImmediateIfBusy and
    /// the pause handler rely on it.
    /// </summary>
    public bool IsBusy()
    {
        return morphActive || null != captureCoroutine;
    }

    public bool IsCapturing()
    {
        return null != captureCoroutine;
    }

    /// <summary>
    /// Runs in two phases: a fixed pre-delay, then arming the blit and polling once per frame for
    /// at most CAPTURE_MAX_FRAMES frames. Every exit clears captureCoroutine and onCompleteCallback
    /// before invoking a callback, so onFailure runs once and not again through CancelImmediate.
    /// </summary>
    private IEnumerator CaptureThenArmMorphCoroutine(TweenCallback onCaptured, TweenCallback onFailure)
    {
        // Let the frame that triggered the capture settle before arming the blit.
        float preDelay = MORPH_PRE_DELAY_SECONDS;

        if (preDelay > 0.001f)
        {
            yield return new UnityEngine.WaitForSeconds(preDelay);
        }

        // The component or the render target can be gone after the delay; the target is released
        // and failure reported.
        if (null == envCaptureBlit || null == capturedSceneRT)
        {
            GameUtils.LogDebugIfEnabled("EnvironmentMorphManager - capture blit unavailable after pre-delay, falling back to fade.");
            ReleaseMorphRenderTarget();
            captureCoroutine = null; onCompleteCallback = null;

            if (null != onFailure)
            {
                onFailure();
            }

            yield break;
        }

        // Prime and wait until the blit pass has copied the live scene into the RT.
        envCaptureBlit.Arm(capturedSceneRT);

        // Each pass yields a frame before checking, so the capture gets at most 8 rendered frames
        // after Arm.
        for (int i = 0; i < CAPTURE_MAX_FRAMES; i++)
        {
            yield return null;

            if (null != envCaptureBlit && envCaptureBlit.CaptureDone())
            {
                // Cleared first so the CancelImmediate in the catch below does not fire onFailure;
                // failure is then reported once through the else branch.
                captureCoroutine = null; onCompleteCallback = null;
                bool ok = false;

                try
                {
                    ShowCapturedFrame();
                    morphActive = true;
                    ok = true;
                }
                catch (System.Exception ex)
                {
                    GameUtils.LogException3(ex);
                    CancelImmediate();
                }

                // The callbacks run outside the try, so an exception thrown by onCaptured is not
                // caught here.
                if (ok)
                {
                    if (null != onCaptured)
                    {
                        onCaptured();
                    }
                }
                else if (null != onFailure)
                {
                    onFailure();
                }

                yield break;
            }
        }

        // Watchdog timeout: the blit pass never fired.
        // Release the armed-but-abandoned render target before signalling failure.
        GameUtils.LogDebugIfEnabled("EnvironmentMorphManager - capture watchdog expired, falling back to fade.");

        // Disarmed before the render target goes back to the pool.
        if (null != envCaptureBlit)
        {
            envCaptureBlit.Disarm();
        }

        ReleaseMorphRenderTarget();
        captureCoroutine = null; onCompleteCallback = null; if (null != onFailure) { onFailure(); }
    }

    /// <summary>
    /// Cancels any in-flight capture coroutine or morph step safely. Safe to call even when
    /// the manager is idle.
    /// </summary>
    public void CancelImmediate()
    {
        // The try covers only the teardown; the state reset and callback after it run even if a
        // step throws.
        try
        {
            // Stopping the coroutine skips its own cleanup, so the blit is disarmed and the target
            // released here instead.
            if (null != captureCoroutine)
            {
                StopCoroutine(captureCoroutine);
                captureCoroutine = null;
            }

            if (null != envCaptureBlit)
            {
                envCaptureBlit.Disarm();
            }

            if (null != morphProgressTween)
            {
                morphProgressTween.Kill(false);
                morphProgressTween = null;
            }

            if (null != morphZoomTween)
            {
                morphZoomTween.Kill(false);
                morphZoomTween = null;
            }

            // Hiding the overlay clears the image's texture before ReleaseMorphRenderTarget
            // returns it to the pool.
            DisableRenderObjects();
            ReleaseMorphRenderTarget();
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        captureCoroutine = null;
        morphActive = false;
        // The callback is taken and the field cleared before invoking it, so a callback that
        // itself calls CancelImmediate or BeginCapture does not fire it again.
        TweenCallback cancelCb = onCompleteCallback;
        onCompleteCallback = null;
        if (null != cancelCb) { cancelCb(); }
    }

    /// <summary>
    /// Runs <see cref="CancelImmediate"/> only when a capture coroutine is in flight or an overlay
    /// is active. Safe to call unconditionally; does nothing in the idle case.
    /// </summary>
    public void CancelImmediateIfBusy()
    {
        if (IsBusy())
        {
            CancelImmediate();
        }
    }

    /// <summary>
    /// Only hides; the overlay objects and material are kept for the next capture.
    /// </summary>
    private void DisableRenderObjects()
    {
        if (null != morphCanvas)
        {
            morphCanvas.gameObject.SetActive(false);
        }

        if (null != overlayCamera)
        {
            overlayCamera.enabled = false;
        }

        if (null != morphImage)
        {
            morphImage.texture = null;
        }
    }

    /// <summary>
    /// Detaches the texture from the image before returning it to the pool; repeat calls do nothing
    /// because the field is nulled.
    /// </summary>
    private void ReleaseMorphRenderTarget()
    {
        if (null != morphImage)
        {
            morphImage.texture = null;
        }

        if (null != capturedSceneRT)
        {
            RenderTexture.ReleaseTemporary(capturedSceneRT);
            capturedSceneRT = null;
        }
    }

    /// <summary>
    /// Builds the grayscale noise texture once; later calls return at once.
    /// </summary>
    private void EnsureNoiseTexture()
    {
        // Three Perlin octaves at frequencies 4, 8 and 16, with amplitudes 0.5, 0.25 and 0.125,
        // are summed at fixed sample offsets. The sum is scaled by 291, rounded and clamped to
        // 0–255; e.g. a sum of 0.4 gives 116.4, stored as 116.
        int size = MORPH_NOISE_TEX_SIZE; if (null != noiseTex) { return; } noiseTex = new Texture2D(size, size, TextureFormat.RGB24, false); noiseTex.wrapMode = TextureWrapMode.Mirror; noiseTex.filterMode = FilterMode.Bilinear; UnityEngine.Color32[] pixels = new UnityEngine.Color32[size * size]; for (int y = 0; y < size; y++) { for (int x = 0; x < size; x++) { float layeredSum = 0.0f; float amplitude = 0.5f; float frequency = 4.0f; for (int o = 0; o < 3; o++) { layeredSum += UnityEngine.Mathf.PerlinNoise(x / (float)size * frequency + 17.31f,
                            y / (float)size * frequency + 47.77f) * amplitude; amplitude *= 0.5f; frequency *= 2.0f; } byte gray = (byte)UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt(layeredSum * 291.0f), 0, 255);
            // Apply uploads the pixels without mipmaps and leaves the texture readable.
            pixels[y * size + x] = new UnityEngine.Color32(gray, gray, gray, 255); } } noiseTex.SetPixels32(pixels); noiseTex.Apply(false, false);
    }

    #region Shader variant warmup

    /// <summary>
    /// Builds a collection with the normal-pass variant for each of the four single keywords and
    /// warms them.
    /// </summary>
    private void WarmMorphShaderVariants()
    {
        if (shaderVariantsWarmedUp)
        {
            return;
        }

        // Set before the attempt, so a warm-up that throws is logged once and not retried.
        shaderVariantsWarmedUp = true;
        try
        {
            var refs = new UnityEngine.ShaderVariantCollection();
            refs.Add(new UnityEngine.ShaderVariantCollection.ShaderVariant(morphShader, UnityEngine.Rendering.PassType.Normal, new string[] { "MORPH_DISSOLVE" }));
            refs.Add(new UnityEngine.ShaderVariantCollection.ShaderVariant(morphShader, UnityEngine.Rendering.PassType.Normal, new string[] { "MORPH_NOISE" }));
            refs.Add(new UnityEngine.ShaderVariantCollection.ShaderVariant(morphShader, UnityEngine.Rendering.PassType.Normal, new string[] { "MORPH_WIPE" }));
            refs.Add(new UnityEngine.ShaderVariantCollection.ShaderVariant(morphShader, UnityEngine.Rendering.PassType.Normal, new string[] { "MORPH_LUM" }));
            refs.WarmUp();
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }
    }

    #endregion

    /// <summary>
    /// OnComplete of the progress tween. The field is nulled first because that tween has finished.
    /// The zoom tween is killed, then the overlay hidden and its target released, while the
    /// material and overlay objects stay for the next capture.
    /// </summary>
    private void NotifyMorphFinished()
    {
        morphProgressTween = null;

        try
        {
            if (null != morphZoomTween)
            {
                morphZoomTween.Kill(false);
                morphZoomTween = null;
            }

            DisableRenderObjects();
            ReleaseMorphRenderTarget();
        }
        catch (System.Exception ex)
        {
            GameUtils.LogException3(ex);
        }

        // From here HasSnapshot and IsBusy report false, and Play returns -1 until a new capture.
        morphActive = false;
    }

    private void SetMorphProgress(float value)
    {
        if (null != morphMaterial)
        {
            morphMaterial.SetFloat("_Progress", value);
        }
    }

    void OnDestroy()
    {
        // Cleared first so destroying the manager during a capture does not call the caller's
        // failure callback.
        onCompleteCallback = null;
        CancelImmediate();

        // The material and noise texture outlive individual morphs and are destroyed only here;
        // the overlay GameObjects live under the captured camera and are not destroyed here.
        if (null != morphMaterial)
        {
            UnityEngine.Object.Destroy(morphMaterial);
            morphMaterial = null;
        }

        if (null != noiseTex)
        {
            UnityEngine.Object.Destroy(noiseTex);
            noiseTex = null;
        }
    }
}
