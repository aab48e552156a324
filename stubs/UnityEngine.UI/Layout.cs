// Stand-in for the engine's UI layout system (UnityEngine.UI): layout groups, LayoutElement, ContentSizeFitter,
// ILayoutSelfController and LayoutRebuilder. A rebuild runs one plain pass over the rect and its children,
// children first: self controllers get SetLayoutHorizontal/Vertical, then groups place their active children
// from the top-left corner using padding and spacing (a vertical group stretches children to its inner width,
// a horizontal one to its inner height; a grid uses its cell size and fills rows). A child's size along the
// group's axis is its LayoutElement preferred size, else a nested group's or a text's preferred size, else its
// current rect size.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController { void SetLayoutHorizontal(); void SetLayoutVertical(); }
    public interface ILayoutSelfController : ILayoutController { }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1, preferredHeight = -1;
    }

    public class ContentSizeFitter : UIBehaviour { }

    public abstract class LayoutGroup : UIBehaviour, ILayoutController
    {
        public RectOffset padding = new RectOffset();
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> ActiveChildren()
        {
            var list = new List<RectTransform>();
            var rt = rectTransform;
            if (rt == null) return list;
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform c && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }
        public abstract float preferredWidth { get; }
        public abstract float preferredHeight { get; }
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected static void Place(RectTransform c, float x, float y, float w, float h)
        {
            c.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
            c.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
            var pr = c.parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
            c.localPosition = new Vector3(pr.xMin + x + w * c.pivot.x, pr.yMax - y - h * (1f - c.pivot.y), c.localPosition.z);
        }

        internal static float PreferredSize(RectTransform rect, int axis)
        {
            var le = rect.GetComponent<LayoutElement>();
            float v = le != null && le.enabled ? (axis == 0 ? le.preferredWidth : le.preferredHeight) : -1;
            if (v >= 0) return v;
            foreach (var c in rect.GetComponents<Component>())
            {
                if (c is LayoutGroup g && g.enabled) v = Math.Max(v, axis == 0 ? g.preferredWidth : g.preferredHeight);
                else if (c is TMPro.TMP_Text t && t.enabled) v = Math.Max(v, axis == 0 ? t.preferredWidth : t.preferredHeight);
            }
            return v >= 0 ? v : (axis == 0 ? rect.rect.width : rect.rect.height);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        protected abstract bool Vertical { get; }
        int Along => Vertical ? 1 : 0;

        float Total(int axis)
        {
            var kids = ActiveChildren();
            float t = 0;
            foreach (var c in kids) t = axis == Along ? t + PreferredSize(c, axis) : Math.Max(t, PreferredSize(c, axis));
            if (axis == Along && kids.Count > 1) t += spacing * (kids.Count - 1);
            return t + (axis == 0 ? padding.horizontal : padding.vertical);
        }
        public override float preferredWidth => Total(0);
        public override float preferredHeight => Total(1);
        public override void SetLayoutHorizontal() => Arrange();
        public override void SetLayoutVertical() => Arrange();
        void Arrange()
        {
            var rt = rectTransform; if (rt == null) return;
            float pos = Vertical ? padding.top : padding.left;
            foreach (var c in ActiveChildren())
            {
                float size = PreferredSize(c, Along);
                if (Vertical) { Place(c, padding.left, pos, rt.rect.width - padding.horizontal, size); }
                else { Place(c, pos, padding.top, size, rt.rect.height - padding.vertical); }
                pos += size + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool Vertical => false; }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool Vertical => true; }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;

        int Columns(int n)
        {
            float w = rectTransform != null ? rectTransform.rect.width - padding.horizontal : 0;
            int cols = (int)Math.Floor((w + spacing.x + 0.001f) / (cellSize.x + spacing.x));
            return Math.Max(1, Math.Min(Math.Max(1, n), cols));
        }
        public override float preferredWidth { get { int c = Columns(ActiveChildren().Count); return padding.horizontal + c * cellSize.x + (c - 1) * spacing.x; } }
        public override float preferredHeight { get { int n = ActiveChildren().Count, c = Columns(n), r = (n + c - 1) / c; return padding.vertical + r * cellSize.y + Math.Max(0, r - 1) * spacing.y; } }
        public override void SetLayoutHorizontal() => Arrange();
        public override void SetLayoutVertical() => Arrange();
        void Arrange()
        {
            var kids = ActiveChildren(); int cols = Columns(kids.Count);
            for (int i = 0; i < kids.Count; i++)
                Place(kids[i], padding.left + (i % cols) * (cellSize.x + spacing.x), padding.top + (i / cols) * (cellSize.y + spacing.y), cellSize.x, cellSize.y);
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            for (int i = 0; i < layoutRoot.childCount; i++)
                if (layoutRoot.GetChild(i) is RectTransform c && c.gameObject.activeInHierarchy) ForceRebuildLayoutImmediate(c);
            var controllers = new List<ILayoutController>();
            foreach (var c in layoutRoot.GetComponents<Component>())
                if (c is ILayoutController lc && (!(c is Behaviour b) || b.enabled)) controllers.Add(lc);
            foreach (var lc in controllers) if (lc is ILayoutSelfController) { lc.SetLayoutHorizontal(); lc.SetLayoutVertical(); }
            foreach (var lc in controllers) if (!(lc is ILayoutSelfController)) { lc.SetLayoutHorizontal(); lc.SetLayoutVertical(); }
        }
        // The layout is rebuilt at once instead of before the next render.
        public static void MarkLayoutForRebuild(RectTransform rect) => ForceRebuildLayoutImmediate(rect);
    }
}
