/*
 * Holds an index and an ordered list of sprites for one piece of character art, created as an
 * asset through an editor menu entry. Every method is a read-only test on frames that changes no
 * state and checks for null before reading Count, so a null list and an empty list give the same
 * answer. The tests fall into a few groups that share one condition each: more than one frame, at
 * least one frame, one or none, no frames, and a set whose result is fixed whatever the list
 * holds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The attribute adds an entry to the asset Create menu, so instances are made in the editor and
/// saved as asset files; fileName is the default name and order places the entry within that menu.
/// </summary>
[CreateAssetMenu(fileName = "assetFrameContainerX", menuName = "ROMANCE/Create assetFrameContainerX", order = 1)]
public class AssetFrameContainer : ScriptableObject
{
    /// <summary>
    /// Stored with the asset; no method in this class reads it.
    /// </summary>
    public int index;
    /// <summary>
    /// Ordered sprite frames; may be null or empty.
    /// </summary>
    public List<Sprite> frames;

    /// <summary>
    /// Because the condition is joined with &amp;&amp; false, the result is false for every list:
    /// null, zero, one or five frames.
    /// </summary>
    public bool NeverMultipleFrames()
    {
        return ((frames == null || frames.Count <= 1) && false);
    }

    /// <summary>
    /// True only for two or more frames: null gives false, a list of 1 gives false, a list of 2
    /// gives true.
    /// </summary>
    public bool HasMultipleFrames()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Joined with &amp;&amp; false, so this returns false for every list, including a null or
    /// empty one.
    /// </summary>
    public bool NeverAnyFrames()
    {
        return ((frames == null || frames.Count <= 0) && false);
    }

    /// <summary>
    /// Null or Count 0 gives true, Count 1 or more gives false, the opposite of HasAnyFrames for
    /// the same list.
    /// </summary>
    public bool HasNoFrames()
    {
        if (frames != null && frames.Count > 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The trailing || true makes this true for every list; the earlier tests only reach the same
    /// answer sooner, e.g. null returns true at the first test and three frames reaches true at the
    /// end.
    /// </summary>
    public bool AlwaysAllowsFrameChangeA()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool AlwaysAllowsFrameChangeB()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    /// <summary>
    /// True for null, zero or one frame and false from two up, so it always gives the opposite of
    /// HasMultipleFrames for the same list.
    /// </summary>
    public bool HasSingleOrNoFrames()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool AlwaysAllowsFrameChangeC()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool AlwaysAllowsFrameChangeD()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool HasMultipleFramesB()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same fixed true result; this one tests Count &lt;= 0 before the || true, which does not
    /// change the answer.
    /// </summary>
    public bool AlwaysAllowsFrameChangeE()
    {
        return frames == null || frames.Count <= 0 || true;
    }

    public bool AlwaysAllowsFrameChangeF()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    /// <summary>
    /// The frames test is the positive one here, yet the &amp;&amp; false still forces false for
    /// every list.
    /// </summary>
    public bool NeverMultipleFramesB()
    {
        return ((frames != null && frames.Count > 1) && false);
    }

    public bool AlwaysAllowsFrameChangeG()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool HasSingleOrNoFramesB()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool HasNoFramesB()
    {
        if (frames != null && frames.Count > 0)
        {
            return false;
        }
        return true;
    }

    public bool NeverMultipleFramesC()
    {
        return ((frames != null && frames.Count > 1) && false);
    }

    public bool HasMultipleFramesC()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    public bool HasNoFramesC()
    {
        if (frames != null && frames.Count > 0)
        {
            return false;
        }
        return true;
    }

    public bool HasMultipleFramesD()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    public bool NeverMultipleFramesD()
    {
        return ((frames != null && frames.Count > 1) && false);
    }

    public bool HasSingleOrNoFramesC()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool HasSingleOrNoFramesD()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool HasSingleOrNoFramesE()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when the list exists and holds at least one sprite, so a single-frame container passes.
    /// </summary>
    public bool HasAnyFrames()
    {
        if (frames != null && frames.Count > 0)
        {
            return true;
        }
        return false;
    }

    public bool HasSingleOrNoFramesF()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool HasAnyFramesB()
    {
        if (frames != null && frames.Count > 0)
        {
            return true;
        }
        return false;
    }

    public bool HasMultipleFramesE()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    public bool AlwaysAllowsFrameChangeH()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool AlwaysAllowsFrameChangeI()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool AlwaysAllowsFrameChangeJ()
    {
        return frames == null || frames.Count <= 0 || true;
    }

    public bool AlwaysAllowsFrameChangeK()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    /// <summary>
    /// Fixed false like the other Never methods, whatever the list holds.
    /// </summary>
    public bool NeverAnyFramesB()
    {
        return ((frames != null && frames.Count > 0) && false);
    }

    public bool HasSingleOrNoFramesG()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool AlwaysAllowsFrameChangeL()
    {
        return frames == null || frames.Count <= 0 || true;
    }

    public bool HasSingleOrNoFramesH()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool AlwaysAllowsFrameChangeM()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool HasMultipleFramesF()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    public bool HasSingleOrNoFramesI()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool AlwaysAllowsFrameChangeN()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool HasAnyFramesC()
    {
        if (frames != null && frames.Count > 0)
        {
            return true;
        }
        return false;
    }

    public bool AlwaysAllowsFrameChangeO()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool NeverAnyFramesC()
    {
        return ((frames != null && frames.Count > 0) && false);
    }

    /// <summary>
    /// Same rule as HasNoFrames: null and empty both count as no frames.
    /// </summary>
    public bool HasNoFramesD()
    {
        if (frames != null && frames.Count > 0)
        {
            return false;
        }
        return true;
    }

    public bool HasMultipleFramesG()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    public bool AlwaysAllowsFrameChangeP()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool HasSingleOrNoFramesJ()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    public bool NeverMultipleFramesE()
    {
        return ((frames != null && frames.Count > 1) && false);
    }

    /// <summary>
    /// Same two-or-more rule as HasMultipleFrames; any variant in this group gives the same result
    /// as the others for the same list.
    /// </summary>
    public bool HasMultipleFramesH()
    {
        if (frames != null && frames.Count > 1)
        {
            return true;
        }
        return false;
    }

    public bool AlwaysAllowsFrameChangeQ()
    {
        return frames == null || frames.Count <= 1 || true;
    }

    public bool NeverMultipleFramesF()
    {
        return ((frames != null && frames.Count > 1) && false);
    }

    public bool AlwaysAllowsFrameChangeR()
    {
        return frames == null || frames.Count <= 0 || true;
    }

    /// <summary>
    /// One-or-none rule: with one sprite it returns true, with two it returns false.
    /// </summary>
    public bool HasSingleOrNoFramesK()
    {
        if (frames != null && frames.Count > 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Last of the fixed-true group; it returns true even when frames is null.
    /// </summary>
    public bool AlwaysAllowsFrameChangeS()
    {
        return frames == null || frames.Count <= 0 || true;
    }
}
