/*
 * Small RectTransform layout helpers (the members the lobby uses; the class is partial so other
 * parts add theirs in their own pieces). Positions are anchored positions, heights are the
 * sizeDelta height.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class LayoutHelper
{
    public static void SetAnchoredPosition(RectTransform rect, Vector2 position)
    {
        if (null == rect)
        {
            return;
        }
        rect.anchoredPosition = position;
    }

    /// <summary>
    /// Puts the rect back at its start position (the same as SetAnchoredPosition).
    /// </summary>
    public static void ApplyAnchor(RectTransform rect, Vector2 startPosition)
    {
        SetAnchoredPosition(rect, startPosition);
    }

    public static void OffsetAnchoredPosition(RectTransform rect, float x, float y)
    {
        if (null == rect)
        {
            return;
        }
        rect.anchoredPosition = rect.anchoredPosition + new Vector2(x, y);
    }

    public static void SetAnchoredOffset(RectTransform rect, float x, float y)
    {
        OffsetAnchoredPosition(rect, x, y);
    }

    public static void SetHeight(RectTransform rect, float height)
    {
        if (null == rect)
        {
            return;
        }
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
    }

    /// <summary>
    /// Sets the height of the rect and keeps a LayoutElement on it (if any) at the same preferred
    /// height, so a parent layout group does not size it back.
    /// </summary>
    public static void SetHeights(RectTransform rect, float height)
    {
        SetHeight(rect, height);
        if (null == rect)
        {
            return;
        }
        LayoutElement element = rect.GetComponent<LayoutElement>();
        if (null != element)
        {
            element.preferredHeight = height;
        }
    }

    /// <summary>
    /// Grows the rect's height to its content plus bottom padding and rebuilds its layout at once.
    /// </summary>
    public static void ApplyLayout(RectTransform rect, float bottomPadding)
    {
        if (null == rect)
        {
            return;
        }
        float contentHeight = 0f;
        for (int i = 0; i < rect.childCount; i++)
        {
            RectTransform child = rect.GetChild(i) as RectTransform;
            if (null != child && child.gameObject.activeSelf)
            {
                contentHeight = Mathf.Max(contentHeight, -child.anchoredPosition.y + child.rect.height);
            }
        }
        SetHeight(rect, contentHeight + bottomPadding);
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
    }
}
