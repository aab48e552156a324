/*
 * RectTransform layout helpers used by the story and avatar screens (the lobby's are in
 * LayoutHelper.lobby.cs). Positions are anchored positions; a "right extension" moves the right
 * edge (offsetMax.x); alignments are the nine GridAlignment cells of the parent.
 */
using UnityEngine;

public static partial class LayoutHelper
{
    // ---- anchored position ----

    public static void SetAnchoredPosition(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, new Vector2(x, y));
    }

    public static void OffsetAnchoredPosition(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset.x, offset.y);
    }

    public static void SetPosition(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, new Vector2(x, y));
    }

    public static void CopyPosition(RectTransform rect, Vector2 position)
    {
        SetAnchoredPosition(rect, position);
    }

    public static void SetOffset(RectTransform rect, float x, float y)
    {
        SetPosition(rect, x, y);
    }

    public static void CenteringUIElement(RectTransform rect, float x, float y)
    {
        SetPosition(rect, x, y);
    }

    /// <summary>
    /// Sets x and y of the local position, keeping z.
    /// </summary>
    public static void _SetLocalPosX(RectTransform rect, float x, float y)
    {
        if (null == rect)
        {
            return;
        }
        rect.localPosition = new Vector3(x, y, rect.localPosition.z);
    }

    /// <summary>
    /// Places the rect at (x, y) and makes it size × size.
    /// </summary>
    public static void SetPositionAndSize(RectTransform rect, float x, float y, float size)
    {
        SetPosition(rect, x, y);
        ResizeRectTransform(rect, size, size);
    }

    public static void OffsetPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void OffsetPosition(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset.x, offset.y);
    }

    public static void ShiftAnchoredPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void MoveBy(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void AddOffsetCenter(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void AddToAnchoredPosition2f(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void UpdateItemOffset(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void MoveRectTransformAnchoredPosWorld(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    /// <summary>
    /// Moves both edges of the rect (offsetMin and offsetMax) by (x, y).
    /// </summary>
    public static void OffsetAnchors(RectTransform rect, float x, float y)
    {
        if (null == rect)
        {
            return;
        }
        Vector2 offset = new Vector2(x, y);
        rect.offsetMin = rect.offsetMin + offset;
        rect.offsetMax = rect.offsetMax + offset;
    }

    // ---- scale ----

    public static void SetScale(RectTransform rect, float x, float y, float z)
    {
        if (null == rect)
        {
            return;
        }
        rect.localScale = new Vector3(x, y, z);
    }

    public static void SetLocalScale(RectTransform rect, float x, float y, float z)
    {
        SetScale(rect, x, y, z);
    }

    public static void SetLocalScaleFloat(RectTransform rect, float x, float y, float z)
    {
        SetScale(rect, x, y, z);
    }

    public static void UpdateItemScale(RectTransform rect, float x, float y, float z)
    {
        SetScale(rect, x, y, z);
    }

    public static void SetAnimationScale(RectTransform rect, float x, float y, float z)
    {
        SetScale(rect, x, y, z);
    }

    public static void ChangeSizeClick(RectTransform rect, float x, float y, float z)
    {
        SetScale(rect, x, y, z);
    }

    public static void AnchorPositionItem(RectTransform rect, float x, float y, float z)
    {
        SetScale(rect, x, y, z);
    }

    /// <summary>
    /// Scales the rect uniformly by scale times the given x and y factors (z stays 1).
    /// </summary>
    public static void ScaleRectWithSafeAreaAdaptScale(RectTransform rect, float scale, float x, float y)
    {
        SetScale(rect, scale * x, scale * y, 1f);
    }

    // ---- size ----

    /// <summary>
    /// Moves the right edge of the rect by amount (positive widens it).
    /// </summary>
    public static void ExtendRight(RectTransform rect, float amount)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMax = new Vector2(rect.offsetMax.x + amount, rect.offsetMax.y);
    }

    public static void RectTransformSetRelatedWidth(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    public static void ChangeRightExtension(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    public static void ExtendRightSide(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    /// <summary>
    /// Gives the rect the forced choice width its caller passes.
    /// </summary>
    public static void ExtendRightSideIfTrueSize(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void ResizeRectTransform(RectTransform rect, float width, float height)
    {
        if (null == rect)
        {
            return;
        }
        rect.sizeDelta = new Vector2(width, height);
    }

    public static void SetRectSizeDeltaXY(RectTransform rect, float width, float height)
    {
        ResizeRectTransform(rect, width, height);
    }

    public static float GetHeight(RectTransform rect)
    {
        return null == rect ? 0f : rect.sizeDelta.y;
    }

    public static void SetSizeDelta(RectTransform rect, float height)
    {
        SetHeight(rect, height);
    }

    public static void HardcodedStretchy2(RectTransform rect, float height)
    {
        SetHeights(rect, height);
    }

    /// <summary>
    /// ExtendHeight, UpdateItemBottomHeightByCurrentHeight and ApplyExtraRows receive the forced
    /// choice width of their callers and give the rect that width.
    /// </summary>
    public static void ExtendHeight(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void UpdateItemBottomHeightByCurrentHeight(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void ApplyExtraRows(RectTransform rect, int width)
    {
        SetWidth(rect, width);
    }

    /// <summary>
    /// Keeps the width of the rect at most maxWidth.
    /// </summary>
    public static void ApplyMaxSize(RectTransform rect, float maxWidth)
    {
        if (null == rect || rect.sizeDelta.x <= maxWidth)
        {
            return;
        }
        rect.sizeDelta = new Vector2(maxWidth, rect.sizeDelta.y);
    }

    public static void ClampSize(RectTransform rect, float maxWidth, float maxHeight)
    {
        if (null == rect)
        {
            return;
        }
        rect.sizeDelta = new Vector2(Mathf.Min(rect.sizeDelta.x, maxWidth), Mathf.Min(rect.sizeDelta.y, maxHeight));
    }

    /// <summary>
    /// Distance of the top edge below the parent's top (-offsetMax.y).
    /// </summary>
    public static float GetTopOffset(RectTransform rect)
    {
        return null == rect ? 0f : -rect.offsetMax.y;
    }

    public static void SetTopOffset(RectTransform rect, float offset)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMax = new Vector2(rect.offsetMax.x, -offset);
    }

    // ---- alignment in the parent ----

    /// <summary>
    /// The normalized point of a cell: TopLeft is (0, 1), MiddleCenter (0.5, 0.5), BottomRight (1, 0).
    /// </summary>
    private static Vector2 AlignmentPoint(GridAlignment alignment)
    {
        int cell = (int)alignment;
        return new Vector2((cell % 3) * 0.5f, 1f - (cell / 3) * 0.5f);
    }

    public static void SetPivot(RectTransform rect, GridAlignment alignment)
    {
        if (null == rect)
        {
            return;
        }
        rect.pivot = AlignmentPoint(alignment);
    }

    public static void AlignPivot(RectTransform rect, GridAlignment alignment)
    {
        SetPivot(rect, alignment);
    }

    public static void SetAnchor(RectTransform rect, GridAlignment alignment)
    {
        if (null == rect)
        {
            return;
        }
        Vector2 point = AlignmentPoint(alignment);
        rect.anchorMin = point;
        rect.anchorMax = point;
    }

    /// <summary>
    /// Anchors the rect at the cell and places it at (x, y) from there.
    /// </summary>
    public static void SetAnchor(RectTransform rect, GridAlignment alignment, float x, float y)
    {
        SetAnchor(rect, alignment);
        SetPosition(rect, x, y);
    }

    public static void SetAnchorPreset(RectTransform rect, GridAlignment alignment)
    {
        SetAnchor(rect, alignment);
    }

    public static void SetAnchorAlignment(RectTransform rect, GridAlignment alignment)
    {
        SetAnchor(rect, alignment);
    }

    public static void AnchorizeRectTransform(RectTransform rect, GridAlignment alignment)
    {
        SetAnchor(rect, alignment);
    }

    public static void ApplyAlignment(RectTransform rect, GridAlignment alignment)
    {
        SetAnchor(rect, alignment);
    }

    public static void SetAlignment(RectTransform rect, GridAlignment alignment)
    {
        SetAnchor(rect, alignment);
    }

    /// <summary>
    /// Anchors and pivots the rect at the cell and puts it exactly there.
    /// </summary>
    public static void SetAnchorAndPivot(RectTransform rect, GridAlignment alignment)
    {
        SetAnchor(rect, alignment);
        SetPivot(rect, alignment);
        SetPosition(rect, 0f, 0f);
    }

    public static void CenteringChildUIElement(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void CopyPositionAndSize(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void PlaceRectWithinSafeArea(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }
}
