/*
 * Forwards drag events from a thumbnail to a scroll view so the gallery scrolls even when a drag
 * starts on an item. A press held 0.05 s without dragging flashes the item and shrinks it by
 * scaleCoefficient. A release or click restores the scale and, unless the static
 * FocusItem.isFocusOpened flag is set, opens the item's detail panel and sets that flag. The
 * fields isDragging, canPressItem and isScaled carry state between these callbacks.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

public class PointerEventsController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    public float flashTimeOnPress = 0.1f;
    public ThumbnailItem thumbnailItem;
    public UnityEngine.Events.UnityEvent onPointerDown;
    public UnityEngine.Events.UnityEvent onPointerUp;

    bool canPressItem;
    bool isDragging;
    bool startedDrag;
    public float scaleCoefficient = 0.97f;
    ScrollRect sr;
    bool isScaled;
    private RectTransform rt;
    private Selectable childSelectable;
    /// <summary>
    /// Read from the x axis in Awake, so the shrink target is scaleCoefficient * originalScale, for
    /// example 0.97 * 1 = 0.97.
    /// </summary>
    private float originalScale = 1;

    private void Awake()
    {
        rt = this.gameObject.GetComponent<RectTransform>();
        originalScale = rt.localScale.x;
        childSelectable = this.gameObject.GetComponent<Selectable>();
    }


    void OnDestroy()
    {
        // Stops any running scale tween before the transform is destroyed.
        rt.DOKill();
    }

    private void Start()
    {
        // The scroll view is looked up once by object name, and every drag callback forwards to
        // it.
        sr = GameObject.Find("ScrollView0").GetComponent<ScrollRect>();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        sr.OnBeginDrag(eventData);
        isDragging = true;
        startedDrag = true;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        sr.OnEndDrag(eventData);
        isDragging = false;
        // Stopping by string works because the coroutine was started by the same string name.
        StopCoroutine("HoldPressFor50ms");
    }

    public void OnDrag(PointerEventData eventData)
    {
        sr.OnDrag(eventData);
        isDragging = true;
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        onPointerDown.Invoke();
        StartCoroutine("HoldPressFor50ms");
    }

    IEnumerator HoldPressFor50ms()
    {
        yield return new WaitForSeconds(0.05f);
        // Checked only after the delay, so a drag that begins within 0.05 s suppresses the flash
        // and leaves canPressItem false.
        if (!isDragging)
        {

            thumbnailItem.FlashOnPointerDown(flashTimeOnPress);
            canPressItem = true;

            // A non-interactable item still flashes and still counts as pressed, but it never
            // shrinks.
            if (null != childSelectable && false == childSelectable.interactable)
                yield break;

            // The guard keeps repeated presses from compounding the shrink.
            if (false == isScaled)
            {
                // Passing true completes the running tween first, so the new one starts from its
                // end scale.
                rt.DOKill(true);
                rt.DOScale(scaleCoefficient * originalScale, 0.1f);
            }

            isScaled = true;

        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (FocusItem.isFocusOpened)
            return;

        if (!isDragging)
        {
            thumbnailItem.FlashOnPointerDown(flashTimeOnPress);

            //button is not active -> do nothing
            if (null != childSelectable && false == childSelectable.interactable)
                return;

            if (false == isScaled)
            {
                rt.DOKill(true);
                rt.DOScale(scaleCoefficient * originalScale, 0.1f);
            }

            isScaled = true;

            thumbnailItem.FlashOnPointerUp(flashTimeOnPress);

            thumbnailItem.OpenFocusPanelOnPointerUp();

            FocusItem.isFocusOpened = true;



            // DOKill(true) finishes the shrink above, so this divides 0.97 by 0.97 and restores a
            // scale of 1.
            if (isScaled)
            {
                rt.DOKill(true);
                rt.DOScale(rt.localScale.x / scaleCoefficient, 0.1f);
            }
            isScaled = false;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopCoroutine("HoldPressFor50ms");

        onPointerUp.Invoke();

        if (FocusItem.isFocusOpened)
            return;

        // After a drag, release only flashes and restores scale, and clearing canPressItem skips
        // the panel-opening branch below.
        if (startedDrag && canPressItem)
        {
            thumbnailItem.FlashOnPointerUp(flashTimeOnPress);

            canPressItem = false;

            if (isScaled)
            {
                rt.DOKill(true);
                rt.DOScale(rt.localScale.x / scaleCoefficient, 0.1f);
            }
            isScaled = false;
        }

        if (canPressItem)
        {
            thumbnailItem.FlashOnPointerUp(flashTimeOnPress);
            if (null == childSelectable || childSelectable.interactable)
            {
                thumbnailItem.OpenFocusPanelOnPointerUp();
                FocusItem.isFocusOpened = true;
            }
            canPressItem = false;

            if (isScaled)
            {
                rt.DOKill(true);
                rt.DOScale(rt.localScale.x / scaleCoefficient, 0.1f);
            }
            isScaled = false;
        }
    }
}
