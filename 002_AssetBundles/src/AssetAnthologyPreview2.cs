/*
 * Holds the preview data for one anthology entry as a Unity asset: large animation frames, a small
 * thumbnail, logo sprites with their own offsets and scale factors for each size, playback timing,
 * stat icons, a direction flag and a signature sprite. The blur section keeps at most one runtime
 * sprite, made by a GameUtils blur call from either the first or the second large frame, in a
 * private list next to the original frames. A Rebuild method must succeed before any getter can
 * return the blurred list. Each rebuild destroys the previous blurred sprite first, so only one
 * exists at a time. The getters choose between the blurred list and the original frames, and
 * OnDestroy releases the sprite that is still held.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers the class under Unity's Assets &gt; Create menu, so each entry gets its own asset; new
/// assets start with the given file name.
/// </summary>
[CreateAssetMenu(fileName = "assetAnthologyXPreview2", menuName = "ROMANCE/Create assetAnthologyXPreview2", order = 1)]
public class AssetAnthologyPreview2 : ScriptableObject
{
    [Tooltip("作品的序位")]
    public int index;

    /// <summary>
    /// Source frames for the preview; the rebuild methods read index 0 or index 1 from this list,
    /// so the list must hold more entries than the index a rebuild uses, or that rebuild falls back
    /// to the original frames.
    /// </summary>
    public List<Sprite> thumbnailLargeFrames;

    public Sprite thumbnailSmall;

    /// <summary>
    /// Static, so Unity does not serialize it into the asset; one value is shared by every preview
    /// asset in the running session.
    /// </summary>
    public static bool isLowVersion = false;

    public Sprite logo;
    public Sprite logoSmall;
    /// <summary>
    /// Both scale factors default to 1 for a newly created asset, as do the two inner shadow alphas
    /// below.
    /// </summary>
    public float logoScaleFactor = 1f;
    public float logoScaleFactorSmall = 1f;

    public int logoOffsetY;
    public int logoOffsetYSmall;
    public int logoOffsetX;
    public int logoOffsetXSmall;
    /// <summary>
    /// New assets start with 0.18 here and with pauseFrame at -1, a value that no list index can
    /// take.
    /// </summary>
    public float frameChangeInterval = 0.18f;
    public float pauseTime;
    public int pauseFrame = -1;
    public float innerShadowFrontAlpha = 1f;
    public float innerShadowBackAlpha = 1f;
    
    public List<Sprite> statIcons;

    [Tooltip("10/31 Whether it is in reverse mode")]
    public bool reverseDirection;

    [Tooltip("12/3 author signature")]
    public Sprite autograph;

    #region 10/17 Make preview background blur
    /// <summary>
    /// Serialized with the asset, while blurredSprite is not: after a reload this list may still
    /// hold entries while blurredSprite is null, and then every getter returns the original frames.
    /// </summary>
    [SerializeField] private List<Sprite> thumbnailLargeFramesBlurred = new List<Sprite>();
    /// <summary>
    /// Runtime-only blurred copy owned by this asset; rebuilds and OnDestroy destroy it. Null
    /// checks use Unity's overloaded equality, so a sprite that has already been destroyed also
    /// counts as null.
    /// </summary>
    Sprite blurredSprite;

    /// <summary>
    /// Returns the blurred list if a blurred sprite exists and the list has at least one entry, and
    /// otherwise the original frames. Either way the caller gets the live field, not a copy, so
    /// edits to the returned list change this asset.
    /// </summary>
    public List<Sprite> GetFramesIfAnyBlurred1()
    {
        if(null != blurredSprite && thumbnailLargeFramesBlurred.Count > 0)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Same test as GetFramesIfAnyBlurred1: a successful rebuild leaves one entry, 1 &gt; 0 holds,
    /// and the blurred list comes back.
    /// </summary>
    public List<Sprite> GetFramesIfAnyBlurred2()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 0)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Requires at least two blurred entries. Example: after one successful rebuild, Count is 1, 1
    /// &gt; 1 is false, and the original frames are returned.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred1()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Same two-entry test as GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred2()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Blurs frame 0 through ScaleSpriteBlurredAlt with the arguments 2 and 32, and stores the
    /// result as the only blurred entry.
    /// </summary>
    public void RebuildBlurOobFirst1()
    {
        try
        {
            // The old sprite is destroyed before its reference is overwritten, so it is not left
            // alive with nothing pointing at it.
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            // Cleared right after the destroy so the list never keeps a sprite that is about to be
            // destroyed.
            thumbnailLargeFramesBlurred.Clear();

            // Filled by the blur call through ref and never read afterwards in this method.
            Color avgColor = default(Color);
            // With an empty list, index 0 throws ArgumentOutOfRangeException, which the catch
            // below handles.
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[0], 2, 32, ref avgColor);
            // A null result leaves the list empty, so every getter then returns the original
            // frames.
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            // The old sprite may already have been handed to Destroy before the failure, so the
            // reference is dropped and the list emptied; the exception is swallowed without
            // logging and the getters fall back to the original frames.
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Blurs frame 1 through ScaleSpriteBlurred with 2 and 39. Index 1 needs at least two source
    /// frames, otherwise the catch resets the blur state.
    /// </summary>
    public void RebuildBlurLlmSecond1()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[1], 2, 39, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurred with 6 and 97, following the same destroy, clear, blur
    /// and add steps as RebuildBlurOobFirst1.
    /// </summary>
    public void RebuildBlurLlmSecond2()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[1], 6, 97, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurredAlt with 3 and 44; fewer than two source frames ends in
    /// the catch with no blurred sprite.
    /// </summary>
    public void RebuildBlurOobSecond1()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[1], 3, 44, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Any-entry test, identical to GetFramesIfAnyBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfAnyBlurred3()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 0)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurredAlt with 1 and -70; only an empty frame list makes the
    /// index fail.
    /// </summary>
    public void RebuildBlurOobFirst2()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[0], 1, -70, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurred with 5 and -115; replaces whatever sprite an earlier
    /// rebuild left behind.
    /// </summary>
    public void RebuildBlurLlmFirst1()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[0], 5, -115, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurredAlt with 7 and 72.
    /// </summary>
    public void RebuildBlurOobSecond2()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[1], 7, 72, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurred with 4 and 11; as in every rebuild, the result is the
    /// only list entry on success.
    /// </summary>
    public void RebuildBlurLlmFirst2()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[0], 4, 11, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Any-entry test, identical to GetFramesIfAnyBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfAnyBlurred4()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 0)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred3()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurred with 2 and 81.
    /// </summary>
    public void RebuildBlurLlmSecond3()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[1], 2, 81, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurredAlt with 2 and 57; needs at least two source frames.
    /// </summary>
    public void RebuildBlurOobSecond3()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[1], 2, 57, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurred with 0 and 64.
    /// </summary>
    public void RebuildBlurLlmFirst3()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[0], 0, 64, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Any-entry test, identical to GetFramesIfAnyBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfAnyBlurred5()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 0)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurred with 8 and -96.
    /// </summary>
    public void RebuildBlurLlmSecond4()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[1], 8, -96, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred4()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurred with 3 and -97; any exception from the blur call leaves
    /// both fields empty.
    /// </summary>
    public void RebuildBlurLlmSecond5()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[1], 3, -97, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurredAlt with 7 and -56.
    /// </summary>
    public void RebuildBlurOobSecond4()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[1], 7, -56, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred5()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred6()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Any-entry test, identical to GetFramesIfAnyBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfAnyBlurred6()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 0)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred7()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Unity calls this when the asset is destroyed; it releases the one runtime sprite this asset
    /// owns and empties the blurred list.
    /// </summary>
    private void OnDestroy()
    {
        if (null != blurredSprite)
        {
            Destroy(blurredSprite);
            // Destroy takes effect only after the current frame, so without this assignment
            // blurredSprite would still compare non-null until then and a getter could hand out
            // the blurred list.
            blurredSprite = null;
        }
        thumbnailLargeFramesBlurred.Clear();
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurredAlt with 7 and -31.
    /// </summary>
    public void RebuildBlurOobFirst3()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[0], 7, -31, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurred with 6 and -37.
    /// </summary>
    public void RebuildBlurLlmFirst4()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[0], 6, -37, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurred with 4 and 113.
    /// </summary>
    public void RebuildBlurLlmFirst5()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[0], 4, 113, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred8()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurredAlt with 4 and 35.
    /// </summary>
    public void RebuildBlurOobSecond5()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[1], 4, 35, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurredAlt with 8 and -39.
    /// </summary>
    public void RebuildBlurOobSecond6()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[1], 8, -39, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 0 through ScaleSpriteBlurredAlt with 2 and -9.
    /// </summary>
    public void RebuildBlurOobFirst4()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurredAlt(thumbnailLargeFrames[0], 2, -9, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Frame 1 through ScaleSpriteBlurred with 2 and -92; a failure leaves blurredSprite null and
    /// the list empty.
    /// </summary>
    public void RebuildBlurLlmSecond6()
    {
        try
        {
            if (null != blurredSprite)
            {
                Destroy(blurredSprite);
            }
            thumbnailLargeFramesBlurred.Clear();

            Color avgColor = default(Color);
            blurredSprite = GameUtils.ScaleSpriteBlurred(thumbnailLargeFrames[1], 2, -92, ref avgColor);
            if (null != blurredSprite)
            {
                thumbnailLargeFramesBlurred.Add(blurredSprite);
            }
        }
        catch (System.Exception)
        {
            blurredSprite = null;
            thumbnailLargeFramesBlurred.Clear();
        }
    }

    /// <summary>
    /// Two-entry test, identical to GetFramesIfTwoBlurred1: a single blurred entry is not enough,
    /// so the original frames come back.
    /// </summary>
    public List<Sprite> GetFramesIfTwoBlurred9()
    {
        if (null != blurredSprite && thumbnailLargeFramesBlurred.Count > 1)
        {
            return thumbnailLargeFramesBlurred;
        }
        return thumbnailLargeFrames;
    }
    #endregion
}
