/*
 * Moves, zooms and mirrors a story backdrop with DOTween, and lowers particle emission on weaker
 * devices. Awake caches the RectTransform and applies the animation speed multiplier to the zoom
 * durations; SetPosition and SetPositionVertical then slide the backdrop from its remembered
 * position to a new one, and ZoomIn/ZoomOut scale it and fire a stored callback on completion. The
 * string parsers turn script words into the enums these methods take. The bundle name, folder
 * index and checkpoint index are only stored and read back for other code.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake and OnDestroy also run in the editor because of this attribute, so the cached
/// RectTransform and tween cleanup apply outside play mode too.
/// </summary>
[ExecuteInEditMode]

public class StoryEnvironmentManager : MonoBehaviour
{
    public List<string> mappings;
    /// <summary>
    /// When left at one, SetPosition does nothing and returns 0, so only a larger size lets the
    /// backdrop slide horizontally.
    /// </summary>
    public DisplayScaleStep environmentSize = DisplayScaleStep.one;
    /// <summary>
    /// Same rule as environmentSize, for SetPositionVertical.
    /// </summary>
    public PixelDensityTier environmentSizeVertical = PixelDensityTier.one;
    /// <summary>
    /// Remembered position that SetPosition measures offsets from; starts at center, so the first
    /// move is computed relative to center.
    /// </summary>
    private ScreenSide currentPosition = ScreenSide.center; 
    private VerticalPosition currentPositionVertical = VerticalPosition.center; 
    private float zoomInDuration = 0.5f; 
    private float zoomOutDuration = 0.5f; 
    private float zoomInScale = 1f; 
    private float zoomOutScale = 1f;
    private TweenCallback zoomOutCallback; 
    private TweenCallback zoomInCallback; 
    /// <summary>
    /// Stays -1 until SetOnDemandResourcesCheckpointIndex is called.
    /// </summary>
    private int onDemandResourcesCheckpointIndex = -1;
    /// <summary>
    /// Filled once by OptimizeParticleSystems; a non-empty list makes later optimization calls skip
    /// all work.
    /// </summary>
    private List<GameObject> allObjects = new List<GameObject>();
    private RectTransform rectTransform; 
    private string assetBundleName = ""; 
    private int assetBundleFolderIndex = 0;

    public int GetOnDemandResourcesCheckpointIndex()
    {
        return onDemandResourcesCheckpointIndex;
    }

    /// <summary>
    /// Depth-first walk that adds the given object itself and then every descendant, appending to
    /// allObjects without clearing it first; a null object adds nothing.
    /// </summary>
    public void FindAllObjectsInChildren(GameObject obj)
    {
        if (null != obj)
        {
            allObjects.Add(obj);
            for (int i = 0; i < obj.transform.childCount; i += 1)
            {
                FindAllObjectsInChildren(obj.transform.GetChild(i).gameObject);
            }
        }
    }

    private void OnDestroy()
    {
        if (null != rectTransform)
        {
            // False kills running tweens without completing them, so no completion callbacks fire
            // while the object is torn down.
            rectTransform.DOKill(false);
        }

        allObjects.Clear();
    }

    public void SetZoomOutParams(float scale, float duration)
    {

        zoomOutDuration = duration;
        zoomOutScale = scale;
    }

    private void OnZoomInComplete()
    {
        if (zoomInCallback != null)
        {
            zoomInCallback();
        }
    }

    /// <summary>
    /// Runs only on low or mid tiers or when the disabled flag is set, and only the first time,
    /// since a filled allObjects skips the scan. Objects are picked by substring match on the
    /// lowercased name, then only those with a ParticleSystem are changed. Any exception is logged
    /// and swallowed so a bad effect cannot stop the scene.
    /// </summary>
    public void OptimizeParticleSystems()
    {
        try
        {
            if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd ||
                PlatformChecks.GetCurrentTier() == DeviceTier.midEnd ||
                PlatformChecks.IsDisabledFlag())
            {
                if (allObjects.Count == 0)
                {
                    FindAllObjectsInChildren(gameObject);
                    for (int i = 0; i < allObjects.Count; i++)
                    {
                        if (allObjects[i].name.ToLowerInvariant().Contains("steam") ||
                            allObjects[i].name.ToLowerInvariant().Contains("fog") ||
                            allObjects[i].name.ToLowerInvariant().Contains("mist") ||
                            allObjects[i].name.ToLowerInvariant().Contains("dust") ||
                            allObjects[i].name.ToLowerInvariant().Contains("fire") ||
                            allObjects[i].name.ToLowerInvariant().Contains("smoke") ||
                            allObjects[i].name.ToLowerInvariant().Contains("ember") ||
                            allObjects[i].name.ToLowerInvariant().Contains("puff") ||
                            allObjects[i].name.ToLowerInvariant().Contains("flame") ||
                            allObjects[i].name.ToLowerInvariant().Contains("rain") ||
                            allObjects[i].name.ToLowerInvariant().Contains("leaves") ||
                            allObjects[i].name.ToLowerInvariant().Contains("spark") ||
                            allObjects[i].name.ToLowerInvariant().Contains("lightning") ||
                            allObjects[i].name.ToLowerInvariant().Contains("blizzard"))
                        {
                            ParticleSystem particles = allObjects[i].GetComponent<ParticleSystem>();
                            if (null != particles)
                            {
                                ParticleSystem.EmissionModule emission = particles.emission;
                                // Low tier or disabled flag: steam/fog/mist are quartered and
                                // capped at 5, everything else matched is halved. Example: a rate
                                // of 40 becomes 10, then is capped to 5; a rate of 12 becomes 3
                                // and stays.
                                if (PlatformChecks.GetCurrentTier() == DeviceTier.lowEnd ||
                                    PlatformChecks.IsDisabledFlag())
                                {
                                    if (allObjects[i].name.ToLowerInvariant().Contains("steam") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("fog") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("mist"))
                                    {
                                        emission.rateOverTime = (emission.rateOverTime.constant / 4f);
                                        if (emission.rateOverTime.constant > 5f)
                                        {
                                            emission.rateOverTime = (5f);
                                        }
                                    }
                                    else
                                    {
                                        emission.rateOverTime = (emission.rateOverTime.constant / 2f);
                                    }
                                }
                                else if (PlatformChecks.GetCurrentTier() == DeviceTier.midEnd)
                                {
                                    if (allObjects[i].name.ToLowerInvariant().Contains("steam") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("fog") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("mist") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("ember") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("leaves") ||
                                        allObjects[i].name.ToLowerInvariant().Contains("spark"))
                                    {
                                        emission.rateOverTime = (emission.rateOverTime.constant / 2f);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception exception)
        {
            GameUtils.LogException3(exception);
        }
    }

    public void SetOnDemandResourcesCheckpointIndex(int index)
    {
        onDemandResourcesCheckpointIndex = index;
    }

    /// <summary>
    /// Returns the tween duration in seconds, or 0 when no move happens, so the caller can wait
    /// that long. The stored position changes only when a move actually starts.
    /// </summary>
    public float SetPosition(ScreenSide position, TextSpeed speed, Ease ease)
    {
        
        if (environmentSize == DisplayScaleStep.one)
        {
            
            return 0f;
        }

        if (position == currentPosition)
        {
            return 0f;
        }

        
        ScreenSide previousPosition = currentPosition;

        
        currentPosition = position;

        
        // Completing the running tween first puts anchoredPosition at its final value, so the new
        // offset is added to where the backdrop would have ended, not mid-slide.
        rectTransform.DOKill(true);

        
        // Integer math: for a size value of 1168 the step is (1168 - 768) / 4 = 100, and a
        // position difference of 2 gives an offset of 200. The sign follows previous minus new
        // position.
        int offset = (int)((int)environmentSize - 768) / 4 * ((int)previousPosition - (int)currentPosition);

        
        // Duration grows with distance and the speed value: an offset of 200 with a speed value of
        // 50 gives 200 * 50 / 10000 = 1 second.
        float duration = Mathf.Abs((float)offset * (int)speed / 10000f);

       
        if (AppManager.IsInitialized())
        {
            
            duration *= AppManager.Instance.debugSettings.GetAnimationSpeedMultiplier(0.6f);
        }

        
        // Snapping true rounds the animated position to whole units.
        rectTransform.DOAnchorPos((rectTransform.anchoredPosition + new Vector2((float)offset, 0f)), duration, true).SetEase(ease);

        return duration;
    }

    /// <summary>
    /// Case-insensitive; any other word falls back to center, and a null value throws when
    /// ToLowerInvariant is called on it.
    /// </summary>
    public static VerticalPosition StringToStoryEnvironmentPositionVertical(string value)
    {
       
        if (value.ToLowerInvariant().Equals("bottom"))
        {
            
            return VerticalPosition.bottom;
        }
        if (value.ToLowerInvariant().Equals("bottomcenter"))
        {
            
            return VerticalPosition.bottomCenter;
        }
        if (value.ToLowerInvariant().Equals("center"))
        {
            
            return VerticalPosition.center;
        }
        if (value.ToLowerInvariant().Equals("topcenter"))
        {
            
            return VerticalPosition.topCenter;
        }
        if (value.ToLowerInvariant().Equals("top"))
        {
            
            return VerticalPosition.top;
        }

        
        return VerticalPosition.center;
    }

    /// <summary>
    /// Case-insensitive; unrecognised words map to center, and a null value throws.
    /// </summary>
    public static ScreenSide StringToStoryEnvironmentPosition(string value)
    {
        
        if (value.ToLowerInvariant().Equals("left"))
        {
            
            return ScreenSide.left;
        }
        if (value.ToLowerInvariant().Equals("leftcenter"))
        {
            
            return ScreenSide.leftCenter;
        }
        if (value.ToLowerInvariant().Equals("center"))
        {
            
            return ScreenSide.center;
        }
        if (value.ToLowerInvariant().Equals("rightcenter"))
        {
            
            return ScreenSide.rightCenter;
        }
        if (value.ToLowerInvariant().Equals("right"))
        {
            
            return ScreenSide.right;
        }

        
        return ScreenSide.center;
    }

    /// <summary>
    /// Jumps straight to zoomOutScale and then tweens back down to 1, so the zoom-out always ends
    /// at normal size. A new call replaces any callback still pending.
    /// </summary>
    public void ZoomOut(TweenCallback callback = null)
    {
        zoomOutCallback = callback;
        gameObject.transform.localScale = new Vector3(zoomOutScale, zoomOutScale, 1f);
        gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), zoomOutDuration).OnComplete(OnZoomOutComplete);
    }

    /// <summary>
    /// Tweens from the current scale up to zoomInScale; the callback is kept in a field and
    /// replaced by any later call.
    /// </summary>
    public void ZoomIn(TweenCallback callback = null)
    {
        zoomInCallback = callback;
        Vector3 targetScale = new Vector3(zoomInScale, zoomInScale, 1f);
        gameObject.transform.DOScale(targetScale, zoomInDuration).OnComplete(OnZoomInComplete);
    }

    private void Awake()
    {
        if (AppManager.IsInitialized())
        {
            // Only the default durations are scaled here; durations given later through
            // SetZoomInParams or SetZoomOutParams are used as passed.
            zoomInDuration *= AppManager.Instance.debugSettings.GetAnimationSpeedMultiplier(1f);
            zoomOutDuration *= AppManager.Instance.debugSettings.GetAnimationSpeedMultiplier(1f);
        }

        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Case-insensitive; unknown words give normal, and a null value throws.
    /// </summary>
    public static TextSpeed StringToStoryEnvironmentMoveSpeed(string value)
    {
        
        if (value.ToLowerInvariant().Equals("immediate"))
        {
            
            return TextSpeed.immediate;
        }
        if (value.ToLowerInvariant().Equals("normal"))
        {
            
            return TextSpeed.normal;
        }
        if (value.ToLowerInvariant().Equals("fast"))
        {
            
            return TextSpeed.fast;
        }
        if (value.ToLowerInvariant().Equals("slow"))
        {
            
            return TextSpeed.slow;
        }
        if (value.ToLowerInvariant().Equals("talk"))
        {
            
            return TextSpeed.talk;
        }
        if (value.ToLowerInvariant().Equals("cosmic"))
        {
            
            return TextSpeed.cosmic;
        }
        if (value.ToLowerInvariant().Equals("slower"))
        {
            
            return TextSpeed.slower;
        }
        if (value.ToLowerInvariant().Equals("slowest"))
        {
            
            return TextSpeed.slowest;
        }

        
        return TextSpeed.normal;
    }

    /// <summary>
    /// Killing without completing means OnZoomInComplete and OnZoomOutComplete do not run, so the
    /// stored callbacks are not invoked.
    /// </summary>
    public void ResetZoom()
    {
        gameObject.transform.DOKill(false);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public string GetAssetBundleName()
    {
        return assetBundleName;
    }

    /// <summary>
    /// Sets Y to 1 as well, overriding any zoom scale currently applied.
    /// </summary>
    public void Flip(float scaleX)
    {
        gameObject.transform.localScale = new Vector3(scaleX, 1f, 1f);
    }

    private void Start()
    {
    }

    public void SetZoomInParams(float scale, float duration)
    {
        zoomInDuration = duration;
        zoomInScale = scale;
    }

    public void SaveSceneAndAssetBundleName(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    /// <summary>
    /// Vertical counterpart of SetPosition: same guards, same integer offset rule but based on
    /// 1366, and the offset is applied on Y.
    /// </summary>
    public float SetPositionVertical(VerticalPosition position, TextSpeed speed, Ease ease)
    {
        
        if (environmentSizeVertical == PixelDensityTier.one)
        {
            
            return 0f;
        }

        if (position == currentPositionVertical)
        {
            return 0f;
        }

        
        VerticalPosition previousPosition = currentPositionVertical;

        
        currentPositionVertical = position;

        
        rectTransform.DOKill(true);

        
        // For a size value of 1766, the step is (1766 - 1366) / 4 = 100, and a position difference
        // of -1 gives an offset of -100.
        int offset = (int)((int)environmentSizeVertical - 1366) / 4 * ((int)previousPosition - (int)currentPositionVertical);

        
        float duration = Mathf.Abs((float)offset * (int)speed / 10000f);

        if (AppManager.IsInitialized())
        {
            duration *= AppManager.Instance.debugSettings.GetAnimationSpeedMultiplier(0.6f);
        }

        
        rectTransform.DOAnchorPos((rectTransform.anchoredPosition + new Vector2(0f, (float)offset)), duration, true).SetEase(ease);

        
        return duration;
    }

    private void OnZoomOutComplete()
    {
        // Forcing scale 1 keeps the end state exact before the caller's callback runs.
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

        if (zoomOutCallback != null)
        {
            zoomOutCallback();
        }
    }

    public int GetAssetBundleFolderIndex()
    {
        return assetBundleFolderIndex;
    }
}
