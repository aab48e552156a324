// Stand-in for the engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image, RawImage, Text,
// VertexHelper, UIVertex, Shadow, Mask, RectMask2D. Components keep what is set on them; nothing is drawn.
// A graphic marked dirty rebuilds its mesh (OnPopulateMesh) when the canvases update
// (Canvas.ForceUpdateCanvases). Graphic.HitTest (used by the EventSystem raycast) tests the graphic's rect.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public static UIVertex simpleVert = new UIVertex { position = Vector3.zero, normal = new Vector3(0, 0, -1), tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public int currentVertCount => verts.Count;
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
        public void Dispose() => Clear();
    }

    public class Graphic : UIBehaviour
    {
        static readonly List<Graphic> all = new List<Graphic>();
        internal static IEnumerable<Graphic> All { get { all.RemoveAll(g => g == null); return all.ToArray(); } }
        static bool hooked;
        public Graphic()
        {
            all.Add(this);
            if (!hooked) { hooked = true; Canvas.willRenderCanvases += RebuildDirty; }
        }
        static void RebuildDirty() { foreach (var g in All) if (g.verticesDirty && g.isActiveAndEnabled) g.Rebuild(); }

        protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public bool raycastTarget = true;
        protected Material m_Material;
        static Material s_DefaultUI;
        public static Material defaultGraphicMaterial => s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")));
        public virtual Material material { get => m_Material != null ? m_Material : defaultGraphicMaterial; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        bool verticesDirty;

        protected override void OnEnable() { SetVerticesDirty(); }
        protected override void OnDestroy() { all.Remove(this); }

        public virtual void SetVerticesDirty() { verticesDirty = true; }
        public virtual void SetNativeSize() { }

        void Rebuild()
        {
            verticesDirty = false;
            using (var vh = new VertexHelper()) OnPopulateMesh(vh);
        }
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = GetPixelAdjustedRect();
            var v = UIVertex.simpleVert;
            v.color = color;
            v.position = new Vector3(r.xMin, r.yMin); v.uv0 = new Vector4(0, 0, 0, 0); vh.AddVert(v);
            v.position = new Vector3(r.xMin, r.yMax); v.uv0 = new Vector4(0, 1, 0, 0); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMax); v.uv0 = new Vector4(1, 1, 0, 0); vh.AddVert(v);
            v.position = new Vector3(r.xMax, r.yMin); v.uv0 = new Vector4(1, 0, 0, 0); vh.AddVert(v);
            vh.AddTriangle(0, 1, 2); vh.AddTriangle(2, 3, 0);
        }
        public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);

        internal bool HitTest(Vector2 screenPoint) => rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint);
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set { if (m_Sprite != value) { m_Sprite = value; SetVerticesDirty(); } } }
        public Type type = Type.Simple;
        public bool preserveAspect;
        float m_FillAmount = 1f;
        public float fillAmount { get => m_FillAmount; set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        // Sizes the rect to the sprite's pixel size.
        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        Texture m_Texture;
        public Texture texture { get => m_Texture; set { m_Texture = value; SetVerticesDirty(); } }
    }

    public class Text : MaskableGraphic
    {
        protected string m_Text = "";
        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
    }

    public class Shadow : UIBehaviour { }
    public class Mask : UIBehaviour { }
    public class RectMask2D : UIBehaviour { }
}
