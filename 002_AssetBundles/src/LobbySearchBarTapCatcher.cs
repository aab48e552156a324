/*
 * Turns a plain left tap on the search bar into a press and release on its TMP_InputField, while
 * drags go to the enclosing ScrollRect so the list still scrolls. The event system delivers
 * pointer down, begin drag, drag, end drag and click to this component. Because it handles drags
 * itself, the ScrollRect above no longer receives them, so each drag callback forwards them by
 * hand. The only shared state, isDragging, is cleared on pointer down and set when a drag begins
 * or moves, and the tap relay reads it to drop taps that ended a drag. Awake fills in either
 * reference left empty in the Inspector.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class LobbySearchBarTapCatcher : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Target of the relayed tap; if still null after Awake, taps are silently ignored.
    /// </summary>
    public TMP_InputField inputField;
    /// <summary>
    /// Receives forwarded drag events; every forward is skipped while it is null, so dragging then
    /// moves nothing.
    /// </summary>
    public ScrollRect scrollRect;

    /// <summary>
    /// True from a gesture's first begin-drag or drag until the next pointer down; OnEndDrag leaves
    /// it set, so the click that ends a dragged gesture still sees true.
    /// </summary>
    private bool isDragging;

    /// <summary>
    /// Clears the flag before forwarding begin-drag, so after this call a click in the same gesture
    /// passes the tap guard.
    /// </summary>
    public void BeginDragClearFlag(PointerEventData eventData)
    {
        isDragging = false;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Same guarded relay as OnPointerClick, logging through LogException3; guards return in order:
    /// drag or non-left button first, then a missing or non-interactable field.
    /// </summary>
    public void RelayTapToInputField(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            // Sends a synthetic press then release to the field's own GameObject with the same
            // event data, the order a real tap produces, so the field reacts as if tapped
            // directly.
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Clears the flag and forwards one drag step; a click later in this gesture would then pass
    /// the tap guard.
    /// </summary>
    public void DragClearFlag(PointerEventData eventData)
    {
        isDragging = false;
        if (null != scrollRect)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    /// <summary>
    /// Only sets the flag; nothing reaches the ScrollRect.
    /// </summary>
    public void MarkDragStarted(PointerEventData eventData)
    {
        isDragging = true;
    }

    /// <summary>
    /// Same effect as BeginDragClearFlag.
    /// </summary>
    public void BeginDragResetFlag(PointerEventData eventData)
    {
        isDragging = false;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Forwards end-drag only; isDragging is left untouched for the click that follows.
    /// </summary>
    public void EndDragForward(PointerEventData eventData)
    {
        if (null != scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Runs before any pointer callback, so references are ready by the first tap;
    /// GetComponentInParent checks this GameObject then its ancestors, and Inspector-assigned
    /// references are kept.
    /// </summary>
    private void Awake()
    {
        try
        {
            if (null == inputField)
            {
                inputField = GetComponentInParent<TMP_InputField>();
            }

            if (null == scrollRect)
            {
                scrollRect = GetComponentInParent<ScrollRect>();
            }
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Forwards end-drag only, like EndDragForward.
    /// </summary>
    public void EndDragRelay(PointerEventData eventData)
    {
        if (null != scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Event system callback when a drag ends; passes it to the ScrollRect so it stops treating the
    /// pointer as dragging the content, and keeps isDragging so the following click is dropped.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (null != scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Only sets the flag, like MarkDragStarted.
    /// </summary>
    public void MarkDragStartedAlt(PointerEventData eventData)
    {
        isDragging = true;
    }

    public void EndDragRelayAlt(PointerEventData eventData)
    {
        if (null != scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Event system callback on release over the bar. Example: press, move past the drag threshold,
    /// release; OnBeginDrag set isDragging, so this returns at the first guard and the field stays
    /// closed.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Starts every gesture clean; without this reset, one past drag would block all later taps.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        isDragging = false;
    }

    /// <summary>
    /// Forwards end-drag only.
    /// </summary>
    public void EndDragRelayB(PointerEventData eventData)
    {
        if (null != scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }

    /// <summary>
    /// Sets the flag and forwards a drag step, same as OnDrag.
    /// </summary>
    public void DragSetFlagAndForward(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    /// <summary>
    /// Only clears the flag, like OnPointerDown.
    /// </summary>
    public void ClearDragFlag(PointerEventData eventData)
    {
        isDragging = false;
    }

    public void BeginDragClearAndForward(PointerEventData eventData)
    {
        isDragging = false;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    public void MarkDragStartedB(PointerEventData eventData)
    {
        isDragging = true;
    }

    /// <summary>
    /// Tap relay identical to OnPointerClick except failures go to LogExceptionWithPrefix.
    /// </summary>
    public void RelayTapLogged(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Same tap relay as OnPointerClick, logging through LogException3.
    /// </summary>
    public void RelayTapFromGesture(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Event system callback once the pointer passes the drag threshold; setting the flag before
    /// forwarding is what makes the later click get dropped, and the forward lets the ScrollRect
    /// start scrolling from this point.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Clears the flag, then forwards a drag step like DragClearFlag.
    /// </summary>
    public void DragClearAndForward(PointerEventData eventData)
    {
        isDragging = false;
        if (null != scrollRect)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    /// <summary>
    /// Same as OnBeginDrag.
    /// </summary>
    public void BeginDragSetFlag(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    public void MarkDragStartedC(PointerEventData eventData)
    {
        isDragging = true;
    }

    /// <summary>
    /// Tap relay logging through LogExceptionWithPrefix.
    /// </summary>
    public void RelayTapWithCatch(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    public void BeginDragSetFlagB(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Same relay as RelayTapWithCatch.
    /// </summary>
    public void RelayTapWithFallback(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogExceptionWithPrefix(e);
        }
    }

    /// <summary>
    /// Called for each pointer movement during a drag; sets the flag again and passes the step on
    /// so the content follows the pointer.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    /// <summary>
    /// Same tap relay as OnPointerClick.
    /// </summary>
    public void RelayTapWithGuard(PointerEventData eventData)
    {
        try
        {
            if (isDragging || eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (null == inputField || !inputField.interactable)
            {
                return;
            }

            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(inputField.gameObject, eventData, ExecuteEvents.pointerUpHandler);
        }
        catch (Exception e)
        {
            GameUtils.LogException3(e);
        }
    }

    /// <summary>
    /// Same as OnDrag.
    /// </summary>
    public void DragSetFlagAndForwardB(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnDrag(eventData);
        }
    }

    public void BeginDragSetFlagC(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Only clears the flag.
    /// </summary>
    public void ClearDragFlagB(PointerEventData eventData)
    {
        isDragging = false;
    }

    /// <summary>
    /// Forwards end-drag only.
    /// </summary>
    public void EndDragRelayC(PointerEventData eventData)
    {
        if (null != scrollRect)
        {
            scrollRect.OnEndDrag(eventData);
        }
    }

    public void MarkDragStartedD(PointerEventData eventData)
    {
        isDragging = true;
    }

    /// <summary>
    /// Same as OnBeginDrag.
    /// </summary>
    public void BeginDragSetFlagD(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }

    /// <summary>
    /// Same as OnBeginDrag.
    /// </summary>
    public void BeginDragSetFlagE(PointerEventData eventData)
    {
        isDragging = true;
        if (null != scrollRect)
        {
            scrollRect.OnBeginDrag(eventData);
        }
    }
}
