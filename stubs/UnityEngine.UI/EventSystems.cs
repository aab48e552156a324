// Stand-in for the engine's UI event system (UnityEngine.EventSystems): handler interfaces, event data,
// EventSystem (selection, raycast over live UI graphics under a screen point), ExecuteEvents, EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        protected EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        public InputButton button;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { systems.RemoveAll(s => s == null); return systems.Count > 0 ? systems[systems.Count - 1] : null; }
            set { if (value != null) { systems.Remove(value); systems.Add(value); } }
        }
        GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { systems.Remove(this); }
        public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

        // Raycast: every live, active UI graphic marked as a raycast target whose rect holds the point and that
        // no CanvasGroup above blocks; topmost first (higher canvas sorting order, then later in the hierarchy).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<UnityEngine.UI.Graphic>();
            foreach (var g in UnityEngine.UI.Graphic.All)
            {
                if (g == null || !g.isActiveAndEnabled || !g.raycastTarget || !BlocksRaycasts(g.transform)) continue;
                if (g.HitTest(eventData.position)) hits.Add(g);
            }
            var order = new Dictionary<UnityEngine.UI.Graphic, string>();
            foreach (var g in hits) order[g] = Order(g);
            hits.Sort((a, b) => string.CompareOrdinal(order[b], order[a]));
            foreach (var g in hits) raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
        }
        static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.blocksRaycasts) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }
        // Sort key: canvas sorting order, then the sibling-index path from the root (drawn later = on top).
        static string Order(UnityEngine.UI.Graphic g)
        {
            var canvas = g.GetComponentInParent<Canvas>();
            var path = new List<string>();
            for (var t = g.transform; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex().ToString("D6"));
            return ((canvas != null ? canvas.sortingOrder : 0) + 1000000).ToString("D8") + "/" + string.Join("/", path);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);

        // Runs the function on every enabled handler component of the target; false when there is none.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) { functor(h, eventData); any = true; }
            }
            return any;
        }
    }

    public class EventTrigger : MonoBehaviour { }
}
