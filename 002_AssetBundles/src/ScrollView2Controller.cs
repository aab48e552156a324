/*
 * Centres a chosen filter item in the horizontal bar (scrollView2), either by a timed lerp of
 * filterItemsParent or at once. On the smooth path it also moves the outer catalogue content
 * (scrollView0Content) so the last grid's items stay in view. Drags on the bar are split by
 * direction: mostly horizontal drags scroll the bar, and mostly vertical ones are forwarded to
 * scrollView0 until the drag ends. StartFiltersAnimation reads and clears a PlayerPrefs flag that
 * OnApplicationQuit sets again, and the next Update then runs a back-and-forth shake. Any centring
 * call or drag sets isStopShakeFilters, which ends that shake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ScrollView2Controller : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public ScrollRect scrollView0;
    public RectTransform scrollView0Content;
    public ScrollRect scrollView2;
    public RectTransform filterItemsParent;
    public RectTransform pageIndicatorContent;
    [System.NonSerialized]
    public float extraFixedContentSettledHeight = -1f;
    public RectTransform extraFixedContent;
    public float timeOfFiltersTransition = 0.2f;

    public float timeOfSmallItemsTransition = 0.15f;
    /// <summary>
    /// The outer list is moved only when its content y is below deltaHeight times this factor.
    /// </summary>
    public float minPercentsOfVisibleSmallItem = 0.2f;

    [Header("Filters Animation")]
    public float shakeSpeed = 200.0f;
    public int shakeTimes = 4;

    [Range(0f, 25f)]
    public int shakeDistance = 25;

    /// <summary>
    /// True from a vertical OnBeginDrag until OnEndDrag; while it is set, drag events go on to
    /// scrollView0.
    /// </summary>
    private bool isDraggingOnOtherScroll;
    private float deltaHeight=0;

    private bool shakeFiltersIfFirst = false;
    private bool isStopShakeFilters = false;
    private Coroutine filterMoveCoroutine;

    private IEnumerator FilterAnimationScrollMove(Vector3 startPosition, Vector3 endPosition, float transitionTime)
    {
        float t = 0.0f;
        yield return new WaitForEndOfFrame();
        // Vector3.Lerp clamps the fraction to 1, so the last step lands exactly on endPosition.
        while (t <= transitionTime)
        {
            t += Time.deltaTime;
            float fractionOfTransition = t / transitionTime;
            filterItemsParent.anchoredPosition = Vector3.Lerp(startPosition, endPosition, fractionOfTransition);
            yield return null;
        }
    }

    private IEnumerator FilterAnimationScrollMoveSmoothOnEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        float pageIndicatorHeight=pageIndicatorContent.sizeDelta.y;
        float scrollViewHeight=scrollView2.GetComponent<RectTransform>().sizeDelta.y;

        // Height taken up outside the items: the page indicator plus the filter bar, plus the
        // extra block when it is active.
        float fixedHeights= pageIndicatorHeight + scrollViewHeight;

        if ( null != extraFixedContent)
        {
            if(extraFixedContent.gameObject.activeInHierarchy)
            {
                if (extraFixedContentSettledHeight >= 0)
                {
                    fixedHeights += extraFixedContentSettledHeight;
                }
                else
                {
                    fixedHeights += extraFixedContent.sizeDelta.y;
                }
            }
        }

        Transform lastPart=scrollView0Content.GetChild(scrollView0Content.childCount-1);//если добавить заглушки - то это сработает неверно
        // Only the last child of the outer content is examined, and it must carry a GridController
        // or nothing moves.
        GridController gridController=lastPart.GetComponent<GridController>();

        if (null == gridController)
        {
            yield break;//если не данные - выходим
        }

        int grilleOfRowItems=lastPart.childCount;
        if (grilleOfRowItems == 0)
        {
            yield break;//если нет элементов - выходим
        }

        // The first child's height is used, unless that child has no ThumbnailItem; then the first
        // ThumbnailItem among the children, inactive ones included, gives the height.
        float itemHeight = lastPart.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;
        if (null == lastPart.GetChild(0).GetComponent<ThumbnailItem>())
        {
            ThumbnailItem item0 = lastPart.GetComponentInChildren<ThumbnailItem>(true);
            if (null != item0)
            {
                itemHeight = item0.GetComponent<RectTransform>().sizeDelta.y;
            }
        }

        // For example, an item 300 tall with an indicator of 40 and a bar of 120 gives deltaHeight
        // 140, the y the outer content is moved to.
        deltaHeight = itemHeight - fixedHeights;

        Vector3 startPosition0 = scrollView0Content.anchoredPosition;
        Vector3 endPosition0 = new Vector2(scrollView0Content.anchoredPosition.x, deltaHeight);

        float t0 = 0.0f;

        // With deltaHeight 140 and a factor of 0.2, the content moves only when its y is below 28,
        // so a list scrolled further stays put.
        if (startPosition0.y < deltaHeight * minPercentsOfVisibleSmallItem)
        {
            while (t0 <= timeOfSmallItemsTransition)
            {
                t0 += Time.deltaTime;
                float fractionOfTransition = t0 / timeOfSmallItemsTransition;
                scrollView0Content.anchoredPosition = Vector3.Lerp(startPosition0, endPosition0, fractionOfTransition);
                yield return null;
            }
        }
    }

    private IEnumerator FilterAnimationScrollMoveSmooth(Vector3 startPosition, Vector3 endPosition, float speed)
    {
        float t = 0.0f;

        // Duration of one stroke: 25 px at 200 px/s takes 0.125 s.
        float fullTime = Mathf.Abs(endPosition.x - startPosition.x) / speed;

        // Even passes go from start to end and odd passes go back, so with an even shakeTimes the
        // bar finishes where it began.
        for (var i = 0; i < shakeTimes; i++)
        {
            if (i % 2 == 0)
            {
                t = 0.0f;
                while (t <= fullTime)
                {
                    // Checked every frame, so a drag or centring call ends the shake at once and
                    // leaves the bar wherever it was.
                    if (isStopShakeFilters == true)
                        yield break;

                    t += Time.deltaTime;
                    float fractionOfTransition = t / fullTime;
                    filterItemsParent.anchoredPosition = Vector3.Lerp(startPosition, endPosition, fractionOfTransition);
                    yield return null;
                }
            }
            else
            {
                t = 0.0f;
                while (t <= fullTime)
                {
                    if (isStopShakeFilters == true)
                        yield break;

                    t += Time.deltaTime;
                    float fractionOfTransition = t / fullTime;
                    filterItemsParent.anchoredPosition = Vector3.Lerp(endPosition, startPosition, fractionOfTransition);
                    yield return null;
                }
            }
        }
    }

    public void StartFiltersAnimation()
    {        
        // A missing key counts as true, so the shake is wanted on the first run; the key is then
        // set to false, so later calls do nothing until OnApplicationQuit resets it.
        shakeFiltersIfFirst = bool.Parse(PlayerPrefs.GetString("filtersAnimation", "true"));      
        PlayerPrefs.SetString("filtersAnimation", "false");    
    }

    private void OnApplicationQuit()
    {
        PlayerPrefs.SetString("filtersAnimation", "true");
    }

    private void Update()
    {
        if (shakeFiltersIfFirst == true)
        {
            // Cleared at once so each request starts the shake a single time.
            shakeFiltersIfFirst = false;

            // The shake plays only when the stored lastFilter equals one of these two StoryFilter
            // values.
            if (PlayerPrefs.GetString("lastFilter") == StoryFilter.filterNew.ToString()
                || StoryFilter.filterStarter.ToString() == PlayerPrefs.GetString("lastFilter"))
            {                      
                isStopShakeFilters = false;
                var start = filterItemsParent.anchoredPosition;
                var end = new Vector2(filterItemsParent.anchoredPosition.x - shakeDistance, filterItemsParent.anchoredPosition.y);

                StartCoroutine(FilterAnimationScrollMoveSmooth(start, end, shakeSpeed));
            }
        }
    }

    public void SetItemOnCenter(Transform target, bool needResetToZero)
    {
        if (filterMoveCoroutine != null) StopCoroutine(filterMoveCoroutine);
        StopCoroutine("FilterAnimationScrollMoveSmoothOnEndOfFrame");
        StopCoroutine("FilterAnimationScrollMoveSmooth");

        // With needResetToZero false, the outer list is also settled after the end of the frame.
        if (!needResetToZero)
        {
            StartCoroutine(FilterAnimationScrollMoveSmoothOnEndOfFrame());

        }
        Vector3 start = filterItemsParent.anchoredPosition;
        // x becomes the horizontal offset from the target to the content origin, in scrollView2's
        // local space; y is kept as it is.
        Vector3 end = (Vector2)scrollView2.transform.InverseTransformPoint(filterItemsParent.transform.position) -
                      (Vector2)scrollView2.transform.InverseTransformPoint(target.transform.position);

      
        end.y = start.y;
        // Ends any running shake before the centring lerp takes over filterItemsParent.
        isStopShakeFilters = true;

        filterMoveCoroutine = StartCoroutine(FilterAnimationScrollMove(start, end, timeOfFiltersTransition));
    }

    public void SetItemOnCenterImmediate(Transform target)
    {
        if (filterMoveCoroutine != null) StopCoroutine(filterMoveCoroutine);
        StopCoroutine("FilterAnimationScrollMoveSmoothOnEndOfFrame");
        StopCoroutine("FilterAnimationScrollMoveSmooth");

        // Rebuilds the layout first so the target's position is current before it is measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate(filterItemsParent);

        Vector3 start = filterItemsParent.anchoredPosition;
        Vector3 end = (Vector2)scrollView2.transform.InverseTransformPoint(filterItemsParent.transform.position) -
                      (Vector2)scrollView2.transform.InverseTransformPoint(target.transform.position);

        end.y = start.y;
        isStopShakeFilters = true;
        // Zeroing the velocity keeps inertia from carrying the bar off the new position; the
        // normalized position is then clamped into 0..1 to hold the content within its range.
        scrollView2.velocity = Vector2.zero;
        filterItemsParent.anchoredPosition = end;
        scrollView2.horizontalNormalizedPosition = Mathf.Clamp01(scrollView2.horizontalNormalizedPosition);

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isStopShakeFilters = true;
        // Direction of the drag from the press point; whichever of x and y is larger decides.
        Vector3 a = (Vector3)(eventData.position - eventData.pressPosition).normalized;
        float absX = Mathf.Abs(a.x);
        float absY = Mathf.Abs(a.y);
       
        if(absX > absY)
        {
            // For a horizontal drag, the outer list is halted and the bar scrolls elastically.
            scrollView0.velocity = Vector2.zero;
            scrollView2.horizontal = true;
            scrollView2.movementType = ScrollRect.MovementType.Elastic;
        }
        else
        {
            isDraggingOnOtherScroll = true;
            scrollView2.velocity = Vector2.zero;
            scrollView2.horizontal = false;
            // For a vertical drag, the bar is locked and the drag is handed to the outer list from
            // its start.
            scrollView0.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        isStopShakeFilters = true;
        if (isDraggingOnOtherScroll)
        { 
          scrollView0.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        isStopShakeFilters = true;
        if (isDraggingOnOtherScroll)
        {
            scrollView0.OnEndDrag(eventData);
        }

        scrollView2.horizontal = true;
        isDraggingOnOtherScroll = false;
        // After any drag the bar is horizontal and Clamped again, so it cannot overshoot until the
        // next horizontal drag makes it Elastic.
        scrollView2.movementType = ScrollRect.MovementType.Clamped;
    }
}
