/*
 * RectTransform / Transform layout helpers used all over the game (the lobby's members stand in
 * LayoutHelper.lobby.cs). Positions are anchored positions; width and height are the sizeDelta
 * values; an "extension" moves the right edge (offsetMax.x). Alignment presets are GridAlignment
 * cells: column 0/1/2 = x 0/0.5/1, row 0/1/2 = y 1/0.5/0.
 * Several members are the same operation under another name (the callers of the different
 * versions of one class use different names); those call the fullest one.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class LayoutHelper
{
    private static Vector2 AlignmentPoint(GridAlignment alignment)
    {
        int cell = (int)alignment;
        return new Vector2((cell % 3) * 0.5f, 1f - (cell / 3) * 0.5f);
    }

    // ---- anchored position ----

    public static void SetAnchoredPosition(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, new Vector2(x, y));
    }

    public static void GLIGGCOMDLI(RectTransform rect, Vector2 position)
    {
        SetAnchoredPosition(rect, position);
    }

    public static void GLIGGCOMDLI(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, x, y);
    }

    public static void PositionReset(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, x, y);
    }

    public static void SetPosition(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, x, y);
    }

    public static void CopyPosition(RectTransform rect, Vector2 position)
    {
        SetAnchoredPosition(rect, position);
    }

    // ---- offsets added to the anchored position ----

    public static void OffsetAnchoredPosition(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset.x, offset.y);
    }

    public static void HGMJBEFEMOL(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void HGMJBEFEMOL(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset);
    }

    public static void OffsetPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void OffsetPosition(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset);
    }

    public static void ShiftAnchoredPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void CenteringUIElement(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void AddOffsetCenter(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void SetOffset(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void UpdateItemOffset(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void TranslateAnchoredPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void TranslateAnchoredPosition(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset);
    }

    public static void MoveBy(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void Move(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void AddToAnchoredPosition2f(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void MoveRectTransformAnchoredPosWorld(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void _SetLocalPosX(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void RequestAppleDynamicIslandPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    /// <summary>
    /// Moves both edges (offsetMin and offsetMax) by the same amount, so the size stays.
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

    public static void SetLocalScale(Transform transform, float x, float y, float z)
    {
        if (null == transform)
        {
            return;
        }
        transform.localScale = new Vector3(x, y, z);
    }

    public static void SetScale(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void BMCHEJIPMCN(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void ChangeSizeClick(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void UpdateItemScale(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void SetAnimationScale(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void SetLocalScaleFloat(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void AnchorPositionItem(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    public static void ScaleRectWithSafeAreaAdaptScale(Transform transform, float x, float y, float z)
    {
        SetLocalScale(transform, x, y, z);
    }

    // ---- right edge ----

    /// <summary>
    /// Moves the right edge by amount (positive widens to the right, negative pulls it back).
    /// </summary>
    public static void ExtendRight(RectTransform rect, float amount)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMax = new Vector2(rect.offsetMax.x + amount, rect.offsetMax.y);
    }

    public static void ExtendRightSide(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    public static void ChangeRightExtension(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    public static void EIEEDPDJBFJ(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    public static void RectTransformSetRelatedWidth(RectTransform rect, float amount)
    {
        ExtendRight(rect, amount);
    }

    /// <summary>
    /// Moves the left edge by padding (positive moves it right, narrowing the text area).
    /// </summary>
    public static void ApplyPaddingToLeftOfLayoutText(RectTransform rect, float padding)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMin = new Vector2(rect.offsetMin.x + padding, rect.offsetMin.y);
    }

    // ---- width ----

    public static void SetWidth(RectTransform rect, float width)
    {
        if (null == rect)
        {
            return;
        }
        rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
    }

    public static void ApplyWidthScale(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void SetRectSize(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void SetWorldPositionInTransform(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    // The choice buttons get the forced choice width through these.
    public static void ApplyMaxSize(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void ExtendHeight(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void UpdateItemBottomHeightByCurrentHeight(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void ApplyExtraRows(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    public static void ExtendRightSideIfTrueSize(RectTransform rect, float width)
    {
        SetWidth(rect, width);
    }

    // ---- height ----

    public static float GetHeight(RectTransform rect)
    {
        if (null == rect)
        {
            return 0f;
        }
        return rect.sizeDelta.y;
    }

    public static float PCEDAAAIJPP(RectTransform rect)
    {
        return GetHeight(rect);
    }

    public static void ApplyHeightScale(RectTransform rect, float height)
    {
        SetHeight(rect, height);
    }

    public static void ExpandVertical(RectTransform rect, float height)
    {
        SetHeight(rect, height);
    }

    public static void SetRectTransform(RectTransform rect, float height)
    {
        SetHeight(rect, height);
    }

    public static float GetTopOffset(RectTransform rect)
    {
        if (null == rect)
        {
            return 0f;
        }
        return rect.offsetMax.y;
    }

    public static void SetTopOffset(RectTransform rect, float top)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMax = new Vector2(rect.offsetMax.x, top);
    }

    public static void SetBottomInset(RectTransform rect, float bottom)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMin = new Vector2(rect.offsetMin.x, bottom);
    }

    // ---- size ----

    public static void ResizeRectTransform(RectTransform rect, float width, float height)
    {
        if (null == rect)
        {
            return;
        }
        rect.sizeDelta = new Vector2(width, height);
    }

    public static void SetRectSizeDeltaXY(RectTransform rect, float x, float y)
    {
        ResizeRectTransform(rect, x, y);
    }

    public static void ClampSize(RectTransform rect, float maxWidth, float maxHeight)
    {
        if (null == rect)
        {
            return;
        }
        rect.sizeDelta = new Vector2(Mathf.Min(rect.sizeDelta.x, maxWidth), Mathf.Min(rect.sizeDelta.y, maxHeight));
    }

    public static void SetPositionAndSize(RectTransform rect, float x, float y, float width)
    {
        SetAnchoredPosition(rect, x, y);
        SetWidth(rect, width);
    }

    /// <summary>
    /// A spacer of the given height: sizeDelta (0, height).
    /// </summary>
    public static void SetSizeDelta(RectTransform rect, float height)
    {
        ResizeRectTransform(rect, 0f, height);
    }

    /// <summary>
    /// Stretches the rect over its parent's width and keeps it at the given height.
    /// </summary>
    public static void HardcodedStretchy2(RectTransform rect, float height)
    {
        if (null == rect)
        {
            return;
        }
        rect.anchorMin = new Vector2(0f, rect.anchorMin.y);
        rect.anchorMax = new Vector2(1f, rect.anchorMax.y);
        rect.sizeDelta = new Vector2(0f, height);
    }

    /// <summary>
    /// Insets from the edges of the parent (left, right, top, bottom) and the width cap of the
    /// LayoutMaxWidth on the rect, if it has one.
    /// </summary>
    public static void SetRectTransform(RectTransform rect, float left, float right, float top, float bottom, float maxWidth)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMin = new Vector2(left, bottom);
        rect.offsetMax = new Vector2(-right, -top);
        LayoutMaxWidth layoutMaxWidth = rect.GetComponent<LayoutMaxWidth>();
        if (null != layoutMaxWidth)
        {
            layoutMaxWidth.maxWidth = maxWidth;
        }
    }

    // ---- anchors and pivot ----

    /// <summary>
    /// Puts both anchors and the pivot on the alignment cell.
    /// </summary>
    public static void SetAnchorAndPivot(RectTransform rect, GridAlignment alignment)
    {
        if (null == rect)
        {
            return;
        }
        Vector2 point = AlignmentPoint(alignment);
        rect.anchorMin = point;
        rect.anchorMax = point;
        rect.pivot = point;
    }

    public static void SetAnchorPreset(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void SetAnchor(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void SetAnchorAlignment(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void SetAlignment(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void ApplyAlignment(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void AlignPivot(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void CenteringChildUIElement(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    public static void HMAFILKBGKE(RectTransform rect, GridAlignment alignment)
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

    public static void AnchorizeRectTransform(RectTransform rect, GridAlignment alignment)
    {
        SetAnchorAndPivot(rect, alignment);
    }

    /// <summary>
    /// Puts both anchors on the alignment cell and the rect at (x, y) from there.
    /// </summary>
    public static void SetAnchor(RectTransform rect, GridAlignment alignment, float x, float y)
    {
        if (null == rect)
        {
            return;
        }
        Vector2 point = AlignmentPoint(alignment);
        rect.anchorMin = point;
        rect.anchorMax = point;
        rect.anchoredPosition = new Vector2(x, y);
    }

    public static void SetPivot(RectTransform rect, GridAlignment alignment)
    {
        if (null == rect)
        {
            return;
        }
        rect.pivot = AlignmentPoint(alignment);
    }

    // ---- layout ----

    public static void ResetLayout(RectTransform rect)
    {
        if (null == rect)
        {
            return;
        }
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }
}
