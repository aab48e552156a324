/*
 * Turns drags on this UI object into two values that other code polls: an elastic vertical offset
 * that is updated on every drag frame, and a four-way swipe direction that is decided when the
 * drag ends. Each value stays until its Reset method or a new drag clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerListener : MonoBehaviour, 
    IPointerDownHandler, IPointerUpHandler, 
    IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Direction mDragDirection = Direction.none;
    private float mDragDistance;
    public void OnPointerDown(PointerEventData eventData) { }
    public void OnPointerUp(PointerEventData eventData) { }
    public void OnBeginDrag(PointerEventData eventData)
    {
        mDragDistance = 0;
    }
    public void OnDrag(PointerEventData eventData)
    {
        // A downward drag is positive, and a drag of 256 pixels reaches the clamp limit of 1.
        mDragDistance = (eventData.pressPosition.y - eventData.position.y) / 256f;
        mDragDistance = Mathf.Clamp(mDragDistance, -1f, 1f);
        bool isNegative = false;
        if (mDragDistance < 0f)
        {
            isNegative = true;
        }
        // Pow runs on the magnitude because a negative base with a fractional exponent gives NaN,
        // so the sign is put back afterwards. For example, 64 px down gives 0.25, then 0.354, then
        // 0.124, and the result never goes past ±0.35.
        mDragDistance = Mathf.Abs(mDragDistance);
        mDragDistance = Mathf.Pow(mDragDistance, 0.75f);
        mDragDistance *= 0.35f;            
        if (isNegative)
        {
            mDragDistance *= -1f;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        Vector3 dragVectorDirection = (eventData.position - eventData.pressPosition).normalized;
        mDragDirection = CalcDragDirection(dragVectorDirection);
    }
    public Direction CalcDragDirection(Vector3 dragVector)
    {
        float positiveX = Mathf.Abs(dragVector.x);
        float positiveY = Mathf.Abs(dragVector.y);
        Direction draggedDir;
        // When the axes are equal, the vertical axis wins, and a zero vector comes out as down.
        if (positiveX > positiveY)
        {
            draggedDir = (dragVector.x > 0) ? Direction.right : Direction.left;
        }
        else
        {
            draggedDir = (dragVector.y > 0) ? Direction.up : Direction.down;
        }
        return draggedDir;
    }
    public Direction GetDragDirection()
    {
        return mDragDirection;
    }

    public void ResetDragDirection()
    {
        mDragDirection = Direction.none;
    }

    public void ResetElasticVerticalDrag()
    {
        mDragDistance = 0;
    }

    public float GetElasticVerticalDrag()
    {
        return mDragDistance;
    }
}
