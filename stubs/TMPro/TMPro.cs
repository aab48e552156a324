// Stand-in for TextMeshPro (TMPro): TMP_Text, TextMeshProUGUI, TMP_InputField, font styles,
// overflow modes and the text-info structures. Text components keep their text and settings and answer
// measuring calls from the text they hold with a plain per-character measure: rich-text tags are skipped,
// every character is 0.5 x fontSize wide (+ characterSpacing/100 of the size), a line is 1.2 x fontSize high,
// words wrap at the rect width when word wrapping is on. Auto-sizing picks the largest size from
// fontSizeMax down to fontSizeMin (steps of 1) at which the text fits the rect. With an overflow mode
// other than Overflow, textInfo.characterCount counts only the characters of the lines that fit.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles { Normal = 0x0, Bold = 0x1, Italic = 0x2, Underline = 0x4, LowerCase = 0x8 }
    public enum TextOverflowModes { Overflow = 0, Truncate = 3 }
    [Flags]
    public enum TMP_VertexDataUpdateFlags { None = 0x0, Vertices = 0x1, Colors32 = 0x10 }

    public struct TMP_CharacterInfo
    {
        public int materialReferenceIndex, vertexIndex;
        public bool isVisible;
    }

    public struct TMP_MeshInfo
    {
        public Vector3[] vertices;
        public Color32[] colors32;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_MeshInfo[] meshInfo = new TMP_MeshInfo[0];
        public TMP_MeshInfo[] CopyMeshInfoVertexData()
        {
            var copy = new TMP_MeshInfo[meshInfo.Length];
            for (int i = 0; i < meshInfo.Length; i++)
                copy[i] = new TMP_MeshInfo { vertices = (Vector3[])meshInfo[i].vertices?.Clone(), colors32 = (Color32[])meshInfo[i].colors32?.Clone() };
            return copy;
        }
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string m_text = "";
        float m_fontSize = 36f;
        public float fontSizeMin = 18f, fontSizeMax = 72f;
        public bool enableAutoSizing;
        public FontStyles fontStyle;
        public bool enableWordWrapping = true;
        public TextOverflowModes overflowMode = TextOverflowModes.Overflow;
        public float characterSpacing;
        float autoSize = -1f;
        TMP_TextInfo info;
        bool dirty = true;
        string settings;

        public virtual string text { get => m_text; set { value = value ?? ""; if (m_text == value) return; m_text = value; Changed(); } }
        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
        public float fontSize { get { if (enableAutoSizing) { Layout(); return autoSize; } return m_fontSize; } set { m_fontSize = value; Changed(); } }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        void Changed() { dirty = true; SetVerticesDirty(); }
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { dirty = true; Layout(); }
        public void UpdateVertexData(TMP_VertexDataUpdateFlags flags) { }
        public TMP_TextInfo textInfo { get { Layout(); return info; } }

        // The characters shown: tags removed, lower-cased under FontStyles.LowerCase.
        string Visible(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '<') { int e = s.IndexOf('>', i); if (e > i && e - i < 128 && !s.Substring(i + 1, e - i - 1).Contains("<")) { i = e; continue; } }
                sb.Append(s[i]);
            }
            s = sb.ToString();
            return (fontStyle & FontStyles.LowerCase) != 0 ? s.ToLowerInvariant() : s;
        }
        float Advance(float size) => size * 0.5f + characterSpacing * 0.01f * size;
        float LineHeight(float size) => size * 1.2f;

        // Breaks the text into lines (start index, length) for the given size and wrap width.
        List<(int start, int len)> Lines(string s, float size, float wrapWidth)
        {
            var lines = new List<(int, int)>();
            float adv = Advance(size);
            int maxChars = wrapWidth > 0 && adv > 0 ? Math.Max(1, (int)Math.Floor((wrapWidth + 0.001f) / adv)) : int.MaxValue;
            int lineStart = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || s[i] == '\n') { Wrap(s, lineStart, i, maxChars, lines); lineStart = i + 1; }
            }
            return lines;
        }
        static void Wrap(string s, int from, int to, int maxChars, List<(int, int)> lines)
        {
            while (to - from > maxChars)
            {
                int cut = s.LastIndexOf(' ', from + maxChars, maxChars + 1);
                int end = cut > from ? cut : from + maxChars;
                lines.Add((from, end - from));
                from = cut > from ? cut + 1 : end;
            }
            lines.Add((from, to - from));
        }
        Vector2 Measure(string visible, float size, float wrapWidth)
        {
            var lines = Lines(visible, size, enableWordWrapping ? wrapWidth : 0f);
            float w = 0; foreach (var l in lines) w = Math.Max(w, l.len * Advance(size));
            return new Vector2(w, lines.Count * LineHeight(size));
        }
        Rect Area() => rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);

        void Layout()
        {
            var area = Area();
            // laid out again after the text, the rect or a setting changes
            string now = string.Join("|", area.width, area.height, m_fontSize, fontSizeMin, fontSizeMax, enableAutoSizing, enableWordWrapping, overflowMode, fontStyle, characterSpacing);
            if (!dirty && info != null && now == settings) return;
            dirty = false; settings = now;
            string vis = Visible(m_text);
            float size = m_fontSize;
            if (enableAutoSizing)
            {
                size = fontSizeMax;
                while (size > fontSizeMin)
                {
                    var m = Measure(vis, size, area.width);
                    if ((area.width <= 0 || m.x <= area.width + 0.01f) && (area.height <= 0 || m.y <= area.height + 0.01f)) break;
                    size = Math.Max(fontSizeMin, size - 1f);
                }
                autoSize = size;
            }
            var lines = Lines(vis, size, enableWordWrapping ? area.width : 0f);
            int shownLines = lines.Count;
            if (overflowMode != TextOverflowModes.Overflow && area.height > 0)
                shownLines = Math.Min(lines.Count, Math.Max(0, (int)Math.Floor((area.height + 0.01f) / LineHeight(size))));
            // one quad (4 vertices: bottom-left, top-left, top-right, bottom-right) per character shown;
            // the break between two shown lines counts as a character, as the parser sees it
            var chars = new List<TMP_CharacterInfo>();
            var verts = new List<Vector3>();
            float adv = Advance(size), lh = LineHeight(size);
            for (int li = 0; li < shownLines; li++)
            {
                var (start, len) = lines[li];
                int next = start + len;
                bool brk = li < shownLines - 1 && next < vis.Length && (vis[next] == '\n' || vis[next] == ' ');
                for (int k = 0; k < len + (brk ? 1 : 0); k++)
                {
                    float x = area.xMin + k * adv, top = area.yMax - li * lh;
                    chars.Add(new TMP_CharacterInfo { isVisible = k < len && !char.IsWhiteSpace(vis[start + k]), vertexIndex = verts.Count });
                    verts.Add(new Vector3(x, top - lh)); verts.Add(new Vector3(x, top)); verts.Add(new Vector3(x + adv, top)); verts.Add(new Vector3(x + adv, top - lh));
                }
            }
            var colors = new Color32[verts.Count];
            Color32 c = color;
            for (int i = 0; i < colors.Length; i++) colors[i] = c;
            info = new TMP_TextInfo { characterCount = chars.Count, characterInfo = chars.ToArray(), meshInfo = new[] { new TMP_MeshInfo { vertices = verts.ToArray(), colors32 = colors } } };
        }

        public float preferredWidth => Measure(Visible(m_text), fontSize, 0f).x;
        public float preferredHeight => Measure(Visible(m_text), fontSize, Area().width).y;
        public Vector2 GetPreferredValues(string text) => Measure(Visible(text ?? ""), fontSize, 0f);
        public Vector2 GetPreferredValues(string text, float width, float height) => Measure(Visible(text ?? ""), fontSize, width);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable, IPointerDownHandler, IPointerUpHandler
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public class SelectionEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        string m_Text = "";
        string originalText = "";
        bool focused;
        public bool wasCanceled { get; private set; }
        public bool isFocused => focused;

        public string text { get => m_Text; set => SetText(value, true); }
        public void SetTextWithoutNotify(string input) => SetText(input, false);
        void SetText(string value, bool notify)
        {
            value = value ?? "";
            if (m_Text == value) return;
            m_Text = value;
            if (notify) onValueChanged.Invoke(value);
        }

        public void ActivateInputField()
        {
            if (focused || !IsActive() || !IsInteractable()) return;
            focused = true;
            wasCanceled = false;
            originalText = m_Text;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            onSelect.Invoke(m_Text);
        }
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!focused) return;
            focused = false;
            onEndEdit.Invoke(m_Text);
            onDeselect.Invoke(m_Text);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
        }
        public override void Select() => ActivateInputField();
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { if (eventData == null || eventData.button == PointerEventData.InputButton.Left) ActivateInputField(); }

        // Enter submits the edit; Escape cancels it and puts back the text it began with.
        void Update()
        {
            if (!focused) return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                wasCanceled = true;
                SetText(originalText, true);
                DeactivateInputField();
            }
            else if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                wasCanceled = false;
                onSubmit.Invoke(m_Text);
                DeactivateInputField();
            }
        }
    }
}
