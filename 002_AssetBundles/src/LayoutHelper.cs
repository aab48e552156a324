/*
 * RectTransform layout helpers used by the UI effects, shop and profile screens (the lobby's are
 * in LayoutHelper.lobby.cs, the story's in LayoutHelper.story.cs). Positions are anchored
 * positions; width and height are the sizeDelta values. Members that are the same operation under
 * another name call the fullest one.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class LayoutHelper
{
    public static void PositionReset(RectTransform rect, float x, float y)
    {
        SetAnchoredPosition(rect, x, y);
    }

    public static void TranslateAnchoredPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void TranslateAnchoredPosition(RectTransform rect, Vector2 offset)
    {
        OffsetAnchoredPosition(rect, offset);
    }

    public static void Move(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void RequestAppleDynamicIslandPosition(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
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

    public static void SetBottomInset(RectTransform rect, float bottom)
    {
        if (null == rect)
        {
            return;
        }
        rect.offsetMin = new Vector2(rect.offsetMin.x, bottom);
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

    public static void ResetLayout(RectTransform rect)
    {
        if (null == rect)
        {
            return;
        }
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }

}
