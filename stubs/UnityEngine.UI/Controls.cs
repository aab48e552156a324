// Stand-in for the engine's UI controls (UnityEngine.UI): Selectable, Button, Toggle, ToggleGroup, Slider,
// ScrollRect and their value types. They keep the state set on them; Button.onClick (on a left click while
// interactable), Toggle.onValueChanged and ScrollRect.onValueChanged really fire.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor, disabledColor;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
        public SpriteState spriteState;
        public Graphic targetGraphic;
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }

        // Interactable unless switched off here or by an enclosing CanvasGroup.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup m_Group;
        bool m_IsOn;
        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group != null) m_Group.Unregister(this); m_Group = value; if (m_Group != null) { m_Group.Register(this); if (m_IsOn) m_Group.TurnOthersOff(this, true); } }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        // In a group that allows no switch-off, the one toggle that is on stays on.
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (m_Group != null && m_IsOn && !value && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this)) return;
            m_IsOn = value;
            if (m_IsOn && m_Group != null) m_Group.TurnOthersOff(this, notify);
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal bool allowSwitchOff;
        readonly List<Toggle> toggles = new List<Toggle>();
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        internal bool AnyOtherOn(Toggle t) { foreach (var o in toggles) if (o != t && o.isOn) return true; return false; }
        internal void TurnOthersOff(Toggle toggle, bool notify)
        {
            bool old = allowSwitchOff; allowSwitchOff = true;
            foreach (var t in toggles.ToArray())
                if (t != toggle) { if (notify) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
            allowSwitchOff = old;
        }
    }

    public class Slider : Selectable
    {
        float m_Value;
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public float scrollSensitivity = 1f;
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Normalized = new Vector2(0f, 1f);
        void SetNormalized(Vector2 v) { if (m_Normalized == v) return; m_Normalized = v; onValueChanged.Invoke(v); }
        public float horizontalNormalizedPosition { get => m_Normalized.x; set => SetNormalized(new Vector2(value, m_Normalized.y)); }
        public float verticalNormalizedPosition { get => m_Normalized.y; set => SetNormalized(new Vector2(m_Normalized.x, value)); }
        public virtual void OnBeginDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        // Moves the content with the pointer along the allowed axes.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || eventData == null) return;
            var d = eventData.delta;
            if (!horizontal) d.x = 0;
            if (!vertical) d.y = 0;
            content.anchoredPosition += d;
            onValueChanged.Invoke(m_Normalized);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
