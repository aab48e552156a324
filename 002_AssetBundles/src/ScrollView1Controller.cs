/*
 * Runs a horizontal carousel of large items inside an outer vertical ScrollRect. It moves between
 * items by snapping the content so the chosen child sits at the scroll view's centre, whether the
 * move comes from a drag, the mouse wheel or the back/next buttons.
 * UpdateContentAssetsDownloadSuccess must run first: it stores the unfocused scale and alpha,
 * hooks up listeners and makes the first snap. After that, every move goes through SnapTo. SnapTo
 * resets all children, lights the page dot, moves the indicator buttons and starts either the
 * normal slide-and-grow coroutines or the shuffle animation. The flags isTransiting and
 * isShuffleTransition block wheel input while motion is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ScrollView1Controller : MonoBehaviour, IBeginDragHandler, IDragHandler
, IEndDragHandler
{
    public ScrollRect scrollView0;
    public RectTransform target;

    public ScrollRect scrollView1;
    public RectTransform largeItemsParent;

    public RectTransform pageIndicatorsParent;
    public RectTransform pageIndicatorsButtonsParent;
    public Button pageIndicatorsBack;
    public Button pageIndicatorsNext;

    /// <summary>
    /// Duration in seconds of the normal content slide and the grow/brighten of the focused item;
    /// the shuffle coroutine uses its own local value instead.
    /// </summary>
    public float timeOfTransition = 0.5f;
    /// <summary>
    /// Fraction of an item's width a drag must cover before release moves to a neighbour; with a
    /// 400-wide item and 0.2, that is 80 units.
    /// </summary>
    public float percentDragToSnapAnother = 0.2f;
    public float flashTimeOnSwipe = 0.1f;

    /// <summary>
    /// Set by SetScrollDirection from the ScrollRect's normalized position, and read on release to
    /// choose which neighbour a drag may snap to.
    /// </summary>
    bool isDraggingToRight;

    /// <summary>
    /// Index of the focused child under largeItemsParent; the same index selects the page dot under
    /// pageIndicatorsParent, so both parents need matching child order.
    /// </summary>
    private int lastIndex = 1;
    private float lastScrollValueX;
    /// <summary>
    /// Alpha and scale captured from the first focused item; SnapTo applies them to every child as
    /// the unfocused look.
    /// </summary>
    private float lastChildAlpha;
    private RectTransform selectedItem;
    private float initialSelectedChildScale;
    private Vector2 initialTransitionPositionY;
    private Vector2 lastPositionY;
    /// <summary>
    /// Width of the focused item, used as the unit for drag distance in UpdateScaleAlpha and
    /// CheckDraggingDirectionAndSelectImageSnap.
    /// </summary>
    private float initialPositionYThreshold;
    private bool isTransiting; 
    private bool isDraggingScrollView0;
    private bool isDraggingScrollView1;
    private GameObject currentIndicator;
    private int currentIndicatorIndex;
    private Coroutine shuffleCoroutine;
    private Coroutine scaleCoroutine;
    private Coroutine slideCoroutine;

    [HideInInspector]
    public bool isOnShuffleClick; // help for on shuffle click first relocate rectTransform to its initial position on the center and then start shuffle animation. it has been fixed animation issue on shuffle button

    private bool isShuffleTransition;

    /// <summary>
    /// These two add up to 27, the step SetSliderPagesOnUpdateIndex passes when shifting the
    /// back/next buttons.
    /// </summary>
    private float last_NoteObj_Height = 15.0f;
    private float indicator_space_fix = 12.0f;

    private Vector3 startChildScale = Vector3.one;
    private float startChildAlpha = 1.0f;


    /// <summary>
    /// Polls the mouse wheel each frame, only while the pointer is over the carousel and no slide
    /// or shuffle is running. A negative wheel delta steps to the previous item and a positive one
    /// to the next; at either end the index stays put, but the end-of-snap effect still fires.
    /// </summary>
    private void Update()
    {
        if(!isTransiting && !isShuffleTransition && CheckPointerOnScrollView1())
        {
            if (Input.mouseScrollDelta.y < 0)
            {
                CallHighLightEffectOnChildSnapToRight(lastIndex);

                if (lastIndex > 0)
                {
                    lastIndex--;
                    SnapTo(largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>());
                }
                return;
            }
            else if (Input.mouseScrollDelta.y > 0)
            {
                CallHighLightEffectOnChildSnapToRight(lastIndex);

                if (lastIndex < largeItemsParent.childCount - 1)
                {
                    lastIndex++;
                    SnapTo(largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>());
                }
            }
        }
    }

    /// <summary>
    /// The initial index is clamped to the last child; with 5 children, 7 becomes 4. The scale and
    /// alpha are read before SnapTo changes them, so the child at that index must still look
    /// unfocused when this is called.
    /// </summary>
    public void UpdateContentAssetsDownloadSuccess(int _initialIndex, int minIndexToSnap, int maxIndexToSnap)
    {
        lastIndex = _initialIndex;

        if (lastIndex >= largeItemsParent.childCount)
        {
            GameUtils.LogDebugIfEnabledFlag("Fixed transform child out of bounds issue.");
            lastIndex = largeItemsParent.childCount - 1;
        }

        initialSelectedChildScale = largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>().localScale.x;
        lastChildAlpha = largeItemsParent.GetChild(lastIndex).GetComponent<CanvasGroup>().alpha;

        scrollView1.onValueChanged.AddListener(SetScrollDirection);

        // Seeds the button-shift comparison in SetSliderPagesOnUpdateIndex; with maxIndexToSnap 4
        // it starts at 2.
        currentIndicatorIndex = maxIndexToSnap / 2;

        SnapTo(largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>());

        pageIndicatorsParent.GetChild(lastIndex).GetChild(0).gameObject.SetActive(true);

        // The x gap between these two points, one in target's local space and one in the focused
        // item's, is what later counts as drag distance. It is taken after SnapTo has set
        // selectedItem.
        initialTransitionPositionY = target.transform.InverseTransformPoint(largeItemsParent.parent.position);
        lastPositionY = selectedItem.transform.InverseTransformPoint(largeItemsParent.parent.position);
        initialPositionYThreshold = selectedItem.sizeDelta.x;

        pageIndicatorsBack.onClick.RemoveAllListeners();
        pageIndicatorsNext.onClick.RemoveAllListeners();
        // The lambdas read the lastIndex field when clicked, so the buttons always step from the
        // current item; the min and max bounds are fixed at the values passed here. Removing old
        // listeners first keeps repeated calls from stacking handlers.
        pageIndicatorsBack.onClick.AddListener(() => BackSnapIndicator(lastIndex, minIndexToSnap));
        pageIndicatorsNext.onClick.AddListener(() => NextSnapIndicator(lastIndex, maxIndexToSnap));

        pageIndicatorsButtonsParent.SetAsLastSibling();
        // currentIndicator was set by the SnapTo call above, so this line must stay after it.
        pageIndicatorsButtonsParent.position = currentIndicator.transform.position;
    }

    /// <summary>
    /// Compares the new index with the previous one and moves the button group to the active dot.
    /// It then passes each button's sizeDelta.x plus or minus 27 to LayoutHelper, with opposite
    /// signs for back and next depending on direction. When the index is unchanged, neither branch
    /// runs and only the stored index updates.
    /// </summary>
    private void SetSliderPagesOnUpdateIndex(int index) // for moving indicatorsButtonsParent according to its index
    {
        float toAdd = last_NoteObj_Height + indicator_space_fix;
        if (index < currentIndicatorIndex)
        {
            pageIndicatorsButtonsParent.position = currentIndicator.transform.position;
            LayoutHelper.SetWorldPositionInTransform(pageIndicatorsBack.GetComponent<RectTransform>(), pageIndicatorsBack.GetComponent<RectTransform>().sizeDelta.x - toAdd);
            LayoutHelper.SetWorldPositionInTransform(pageIndicatorsNext.GetComponent<RectTransform>(), pageIndicatorsNext.GetComponent<RectTransform>().sizeDelta.x + toAdd);
        }
        if (index > currentIndicatorIndex)
        {
            pageIndicatorsButtonsParent.position = currentIndicator.transform.position;
            LayoutHelper.SetWorldPositionInTransform(pageIndicatorsBack.GetComponent<RectTransform>(), pageIndicatorsBack.GetComponent<RectTransform>().sizeDelta.x + toAdd);
            LayoutHelper.SetWorldPositionInTransform(pageIndicatorsNext.GetComponent<RectTransform>(), pageIndicatorsNext.GetComponent<RectTransform>().sizeDelta.x - toAdd);
        }

        currentIndicatorIndex = index;
    }

    /// <summary>
    /// Passes 75 for both buttons, then passes each one's resulting sizeDelta.x plus 13.5, which is
    /// half of the 27 step.
    /// </summary>
    public void UpdateIndicatorsButtonsSize()
    {
        LayoutHelper.SetWorldPositionInTransform(pageIndicatorsBack.GetComponent<RectTransform>(), 75f);
        LayoutHelper.SetWorldPositionInTransform(pageIndicatorsNext.GetComponent<RectTransform>(), 75f);

        float toAdd = (last_NoteObj_Height + indicator_space_fix)/2;

        LayoutHelper.SetWorldPositionInTransform(pageIndicatorsBack.GetComponent<RectTransform>(), pageIndicatorsBack.GetComponent<RectTransform>().sizeDelta.x + toAdd);
        LayoutHelper.SetWorldPositionInTransform(pageIndicatorsNext.GetComponent<RectTransform>(), pageIndicatorsNext.GetComponent<RectTransform>().sizeDelta.x + toAdd);
    }

    /// <summary>
    /// The index is one past the current item. The end-of-snap effect runs on the current item
    /// before SnapToByButtons changes lastIndex; past maxIndexToSnap the click does nothing.
    /// </summary>
    private void NextSnapIndicator(int index, int maxIndexToSnap)
    {
        index++;
        if(index <= maxIndexToSnap)
        {
            CallHighLightEffectOnChildSnapToRight(lastIndex - 1);
            SnapToByButtons(index);
        }
    }

    private void BackSnapIndicator(int index, int minIndexToSnap)
    {
        index--;
        if (index >= minIndexToSnap)
        {
            CallHighLightEffectOnChildSnapToRight(lastIndex + 1);
            SnapToByButtons(index);
        }
    }

    /// <summary>
    /// Starts the content 250 units left of its target and tweens it to 40 past the target in 0.5
    /// s. The item scales from 0.95 toward 1 and fades toward full alpha as two yoyo halves of 0.25
    /// s each. After that the content settles onto the target in 0.2 s. While isShuffleTransition
    /// is true, the wheel is ignored and SnapTo skips its normal slide.
    /// </summary>
    private IEnumerator StartAnimationOnShuffle(Vector3 targetPosition)
    {
        isShuffleTransition = true;

        isOnShuffleClick = false;

        float timeOfTransition = 0.5f;
        float powersTime = 0.2f;

        Vector3 scaleToAchieveTemp = new Vector3(0.95f, 0.95f, 0.95f);

        int leftOffset = 250;
        int rightOffset = 40;
        int totalPowers = 2;

        // for the first tween
        largeItemsParent.anchoredPosition = targetPosition - new Vector3(leftOffset, 0, 0);
        largeItemsParent.DOAnchorPos(targetPosition + new Vector3(rightOffset, 0, 0), timeOfTransition).SetEase(Ease.OutQuad);
        // selected transform, scale down tween
        selectedItem.localScale = scaleToAchieveTemp;
        selectedItem.DOScale(Vector3.one, timeOfTransition / totalPowers).SetEase(Ease.OutQuad).SetLoops(totalPowers, LoopType.Yoyo);
        // Recorded so that a SnapTo arriving during the shuffle reapplies these values instead of
        // the unfocused look.
        startChildScale = selectedItem.localScale;
        selectedItem.GetComponent<CanvasGroup>().DOFade(1, timeOfTransition / totalPowers).SetEase(Ease.OutQuad).SetLoops(totalPowers, LoopType.Yoyo);
        startChildAlpha = selectedItem.GetComponent<CanvasGroup>().alpha;
        // for the wait time
        yield return new WaitForSeconds(timeOfTransition);

        largeItemsParent.DOAnchorPos(targetPosition, powersTime).SetEase(Ease.Linear);
        selectedItem.DOScale(Vector3.one, powersTime).SetEase(Ease.Linear).SetLoops(1, LoopType.Yoyo);
        startChildScale = selectedItem.localScale;
        selectedItem.GetComponent<CanvasGroup>().DOFade(1, (powersTime)).SetEase(Ease.Linear).SetLoops(1, LoopType.Yoyo);
        startChildAlpha = selectedItem.GetComponent<CanvasGroup>().alpha;

        yield return new WaitForSeconds(powersTime);

        isShuffleTransition = false;
        shuffleCoroutine = null;
    }

    /// <summary>
    /// GetComponentsInChildren includes allHierarchy itself, so the root counts as part of its own
    /// hierarchy.
    /// </summary>
    private bool CheckInHierarchy(Transform given, Transform allHierarchy)
    {
        List<Transform> all = new List<Transform>(allHierarchy.GetComponentsInChildren<Transform>());

        foreach (Transform child in all)
        {
            if (child == given)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// EventSystem.RaycastAll returns hits front to back. The first hit outside scrollView1's
    /// hierarchy makes this false, so any overlay in front blocks the wheel. Children of
    /// scrollView1 in front are passed over until scrollView1 itself is reached.
    /// </summary>
    private bool CheckPointerOnScrollView1()
    {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        pointer.position = Input.mousePosition;

        List<RaycastResult> raies = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointer, raies);

        for (int i = 0; i < raies.Count; i++)
        {
            if (!CheckInHierarchy(raies[i].gameObject.transform, scrollView1.transform))
            {
                return false;
            }
            if (raies[i].gameObject == scrollView1.gameObject)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An item may carry ThumbnailItem, CardItem or both; each one present gets the flash effect.
    /// </summary>
    private void CallHighLightEffectOnChildSnapTo(Transform child)
    {
        if (child.GetComponent<ThumbnailItem>() != null)
        {
            child.GetComponent<ThumbnailItem>().SetEffectsOnSnap(child, flashTimeOnSwipe);
        }

        if (child.GetComponent<CardItem>() != null)
        {
            child.GetComponent<CardItem>().SetEffectsOnSnap(child, flashTimeOnSwipe);
        }
    }

    /// <summary>
    /// Ends the snap effect on the child at lastIndex, which is why callers run it before changing
    /// lastIndex.
    /// </summary>
    private void CallHighLightEffectOnChildSnapToRight(int index)
    {
        Transform child = largeItemsParent.GetChild(lastIndex);

        if (child.GetComponent<ThumbnailItem>() != null)
        {
            child.GetComponent<ThumbnailItem>().SetEffectsOnEndSnap();
        }

        if (child.GetComponent<CardItem>() != null)
        {
            child.GetComponent<CardItem>().SetEffectsOnEndSnap();
        }
    }

    /// <summary>
    /// Snapping to the item already selected skips the reset, so its current scale and alpha carry
    /// into the tween. The target position is the content's position minus the item's, both in
    /// scroll view space; sliding the content there brings the item to the scroll view's origin.
    /// </summary>
    public void SnapTo(RectTransform child)
    {
        if (child != selectedItem)
        {
            for (int i = 0; i < largeItemsParent.childCount; i++)
            {
                Transform child1 = largeItemsParent.GetChild(i);

                child1.GetComponent<CanvasGroup>().alpha = lastChildAlpha;
                child1.localScale = new Vector3(initialSelectedChildScale, initialSelectedChildScale, 1f);

                pageIndicatorsParent.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }

        selectedItem = child;

        if (isShuffleTransition)
        {
            selectedItem.localScale = startChildScale;
            selectedItem.GetComponent<CanvasGroup>().alpha = startChildAlpha;
        }

        currentIndicator = pageIndicatorsParent.GetChild(lastIndex).GetChild(0).gameObject;
        currentIndicator.SetActive(true);
        SetSliderPagesOnUpdateIndex(lastIndex);

        // Get the position anyway
        Canvas.ForceUpdateCanvases();
        Vector3 originalLargeItemsParentPosition = largeItemsParent.anchoredPosition;
        Vector3 targetPosition = scrollView1.transform.InverseTransformPoint(largeItemsParent.transform.position) - scrollView1.transform.InverseTransformPoint(selectedItem.transform.position);

        // A pending shuffle click replaces the normal slide. If a shuffle is already running,
        // neither branch moves anything, because the shuffle's tweens own the motion.
        if (isOnShuffleClick && !isShuffleTransition)
        {
            shuffleCoroutine = StartCoroutine(StartAnimationOnShuffle(targetPosition));
            CallHighLightEffectOnChildSnapTo(selectedItem);
            return;
        }

        if (!isShuffleTransition)
        {
            Vector3 initialSelectedItemScale = selectedItem.localScale;
            Vector3 EndItemScale = Vector3.one;

            float intialSelectedItemAlpha = selectedItem.GetComponent<CanvasGroup>().alpha;
            float endItemAlpha = 1;

            if (scaleCoroutine != null) StopCoroutine(scaleCoroutine);
            scaleCoroutine = StartCoroutine(TransitionTweeningScale(initialSelectedItemScale, EndItemScale, intialSelectedItemAlpha, endItemAlpha));

            if (slideCoroutine != null) StopCoroutine(slideCoroutine);
            slideCoroutine = StartCoroutine(StartAnimationSmooth(originalLargeItemsParentPosition, targetPosition));

            CallHighLightEffectOnChildSnapTo(selectedItem);
        }
    }

    public void SnapToByButtons(int child)
    {
        lastIndex = child;
        SnapTo(largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>());
    }

    /// <summary>
    /// Dims and shrinks the focused item as it is dragged away. For example, with a 400-wide item
    /// dragged 200, scale = 200/400/2 = 0.25, giving alpha 0.75 (floored at 0.5) and scale 0.75,
    /// which is floored at the unfocused scale.
    /// </summary>
    private void UpdateScaleAlpha()
    {
        lastPositionY = selectedItem.transform.InverseTransformPoint(largeItemsParent.parent.position);
        float scale = Mathf.Abs((lastPositionY - initialTransitionPositionY).x) / initialPositionYThreshold / 2;

        selectedItem.GetComponent<CanvasGroup>().alpha = Mathf.Clamp(1 - scale, 0.5f, 1);
        selectedItem.localScale = new Vector3(Mathf.Clamp(1 - scale, initialSelectedChildScale, 1),
            Mathf.Clamp(1 - scale, initialSelectedChildScale, 1), 1);

    }

    /// <summary>
    /// Mathf.Lerp and Vector3.Lerp clamp t to 0–1, so the last frame, where time overshoots, lands
    /// exactly on the end values.
    /// </summary>
    private IEnumerator TransitionTweeningScale(Vector3 startScale, Vector3 endScale, float startAlpha, float endAlpha)
    {
        float time = 0;

        while (time <= timeOfTransition)
        {
            time += Time.deltaTime;
            float normalizedValue = time / timeOfTransition;

            selectedItem.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(startAlpha, endAlpha, normalizedValue);
            selectedItem.localScale = Vector3.Lerp(startScale, endScale, normalizedValue);

            yield return null;
        }
    }

    /// <summary>
    /// isTransiting stays true for the whole slide, which keeps the wheel from starting a second
    /// slide mid-way.
    /// </summary>
    private IEnumerator StartAnimationSmooth(Vector3 startPosition, Vector3 endPosition)
    {
        isTransiting = true;

        float time = 0;
        while (time <= timeOfTransition)
        {
            time += Time.deltaTime;
            float normalizedValue = time / timeOfTransition;

            largeItemsParent.anchoredPosition = Vector3.Lerp(startPosition, endPosition, normalizedValue);
            yield return null;
        }

        isTransiting = false;
    }

    /// <summary>
    /// Listens to the ScrollRect's normalized position; a falling x sets isDraggingToRight. An
    /// unchanged value leaves the flag as it was.
    /// </summary>
    public void SetScrollDirection(Vector2 value)
    {
        if (value.x != lastScrollValueX)
        {
            if (value.x < lastScrollValueX)
            {
                isDraggingToRight = true;
            }
            else
            {
                isDraggingToRight = false;
            }

            lastScrollValueX = value.x;
        }
    }

    /// <summary>
    /// Decides once per drag who owns it. If the horizontal part of the drag direction is larger,
    /// the carousel scrolls and the outer list's momentum is stopped. Otherwise, including an exact
    /// 45° diagonal, the carousel's horizontal scrolling is switched off and the events are
    /// forwarded to scrollView0.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 delta = (eventData.position - eventData.pressPosition).normalized;

        float VerticalMovementValue = Mathf.Abs(delta.x);
        float horizontalMovementValue = Mathf.Abs(delta.y);

        if (VerticalMovementValue > horizontalMovementValue)
        {
            scrollView0.velocity = Vector2.zero;
            isDraggingScrollView1 = true;
            scrollView1.horizontal = true;
        }
        else
        {
            isDraggingScrollView0 = true;
            scrollView1.horizontal = false;
            scrollView0.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isDraggingScrollView1)
        {
            UpdateScaleAlpha();
        }
        if (isDraggingScrollView0)
        {
            scrollView0.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (isDraggingScrollView1)
        {
            CheckDraggingDirectionAndSelectImageSnap();
        }
        if (isDraggingScrollView0)
        {
            scrollView0.OnEndDrag(eventData);
        }

        // Restores horizontal scrolling and clears both flags so the next drag decides ownership
        // afresh.
        scrollView1.horizontal = true;
        isDraggingScrollView0 = false;
        isDraggingScrollView1 = false;
    }

    /// <summary>
    /// Moves to a neighbour only when three conditions hold: the drag passed the threshold, its
    /// sign matches the scroll direction, and the neighbour exists. Otherwise it snaps back to the
    /// current item; for example, a 60-unit drag on a 400-wide item with 0.2 falls short of 80 and
    /// returns.
    /// </summary>
    private void CheckDraggingDirectionAndSelectImageSnap()
    {
        float magnitude = (lastPositionY - initialTransitionPositionY).x;
        bool shouldSnapFurther = Mathf.Abs(magnitude) >= initialPositionYThreshold * percentDragToSnapAnother;
        CallHighLightEffectOnChildSnapToRight(lastIndex);

        if (isDraggingToRight)
        {
            if (lastIndex > 0 && shouldSnapFurther && Mathf.Sign(magnitude) < -0f)
            {
                lastIndex--;
                SnapTo(largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>());
            }
            else
            {
                SnapTo(selectedItem);
            }
        }
        else
        {
            if (lastIndex < largeItemsParent.childCount - 1 && shouldSnapFurther && Mathf.Sign(magnitude) > 0)
            {
                lastIndex++;
                SnapTo(largeItemsParent.GetChild(lastIndex).GetComponent<RectTransform>());
            }
            else
            {
                SnapTo(selectedItem);
            }
        }
    }

    /// <summary>
    /// DOKill(true) completes the tweens before killing them, so the item and content jump to their
    /// end values rather than freezing mid-animation.
    /// </summary>
    public void StopAnimationOnShuffleCoroutine()
    {
        isShuffleTransition = false;

        if (shuffleCoroutine != null)
        {
            StopCoroutine(shuffleCoroutine);
            shuffleCoroutine = null;
        }

        if (null != selectedItem)
        {
            selectedItem.DOKill(true);
            largeItemsParent.DOKill(true);
        }
    }
}
