/*
 * Drives a carousel of item objects by moving one container transform along a single axis, so that
 * the item at the selected index lands in view. Drags, arrow buttons and an optional auto-scroll
 * coroutine all feed MoveToNextPanel, which calls SelectCarouselItem. That method either snaps at
 * once or starts tweens whose completion commits CurrentCarouselIndex and refreshes the page
 * indicators, page text and arrows. While tweenCollection holds any tween, drags and further moves
 * are refused. Initialize must run before any selection, because it measures the item size and
 * builds the indicators that later updates read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GenericCarousel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    // Assumes Carousel is a scrollrect set to horizontal snapping.
    // Designed to be used with other UI elements to help construct a UI carousel (such as arrows and page indicators).

    public enum ScroolDirections
    {
        Horizontal,
        Vertical
    }

    /// <summary>
    /// Center offsets the target position by half an item. Edge offsets it by half of this object's
    /// own rect along the scroll axis.
    /// </summary>
    public enum Orientations
    {
        Center,
        Edge
    }

    [SerializeField] private ScroolDirections scroolDirection;
    [SerializeField] private Orientations orientation;
    [SerializeField] private bool hidePanelsAfterTransition;

    [Header("AutoScroll Parameters")]
    [SerializeField] private bool autoScroll;
    /// <summary>
    /// Seconds waited between automatic steps.
    /// </summary>
    [Range(1, 5)][SerializeField] private float autoScrollPeriod;

    [Header("Tween Parameters")]
    [SerializeField] private float transitionTime;
    [SerializeField] private LeanTweenType positionTweenType = LeanTweenType.easeOutCirc;
    [SerializeField] private LeanTweenType scaleTweenType = LeanTweenType.easeOutQuad;
    /// <summary>
    /// A value of exactly 1 turns off all selected-item scaling, both tweened and snapped.
    /// </summary>
    [Range(1f, 1.5f)][SerializeField] private float scaleIncreaseRatio = 1f;

    [SerializeField] private RectTransform container;
    [SerializeField] private Transform carouselTransform;
    [SerializeField] private List<GameObject> carouselItems = new List<GameObject>();
    [SerializeField] private HorizontalOrVerticalLayoutGroup carouselLayoutGroup;

    [SerializeField] private JButton nextPanelArrow;
    [SerializeField] private JButton previousPanelArrow;

    [Header("Page Indicators")]
    [SerializeField] private Text pageNumberText;
    [SerializeField] private GameObject paginatorContainer;
    [SerializeField] private Utilities.MultiPrefabInstantiator pageIndicatorInstantiator;

    /// <summary>
    /// Holds one indicator per item, and only when an instantiator is assigned. UpdatePaginator
    /// indexes it by CurrentCarouselIndex.
    /// </summary>
    private List<PageIndicator> pageIndicators = new List<PageIndicator>();

    /// <summary>
    /// This is the pointer coordinate on the scroll axis when the drag began. OnDrag and OnEndDrag
    /// measure their distance from it.
    /// </summary>
    private float startingPointerPosition;
    private Vector3 startingCarouselPosition;
    private bool dragStarted;
    private TweenCollection tweenCollection = new TweenCollection();
    private bool listeningToInput = true;

    private UnityAction<int> onCarouselItemPreFocus;

    private bool hideArrows;
    private float carouselItemSize;
    private float distanceThreshold = 100f; // This is how far the finger visually has to drag (not scaled for resolution) in order to trigger a panel slide

    /// <summary>
    /// This value persists across Initialize calls and changes only when a selection completes.
    /// </summary>
    public int CurrentCarouselIndex { get; private set; }

    public int NumberOfItems { get { return carouselItems.Count; } }

    public void Initialize()
    {
        Initialize(carouselItems);
    }


    /// <summary>
    /// Cleanup runs first so that re-initializing replaces the old indicators instead of adding to
    /// them. The item size is read from the first item only, and every offset later assumes all
    /// items share it. The kept index is clamped: index 4 with a new list of 3 items becomes 2.
    /// This method does not move the container, so the position stays wherever it was until
    /// SelectCarouselItem is called.
    /// </summary>
    public void Initialize(List<GameObject> carouselItems, UnityAction<int> onCarouselItemPreFocus = null)
    {
        Cleanup();

        this.carouselItems = carouselItems;
        CurrentCarouselIndex = Mathf.Min(CurrentCarouselIndex, carouselItems.Count - 1);

        if (scroolDirection == ScroolDirections.Horizontal)
        {
            carouselItemSize = carouselItems[0].transform.GetComponent<RectTransform>().rect.width;
        }
        else
        {
            carouselItemSize = carouselItems[0].transform.GetComponent<RectTransform>().rect.height;
        }
        
        this.onCarouselItemPreFocus = onCarouselItemPreFocus;

        if (pageIndicatorInstantiator)
        {
            for (var i = 0; i < carouselItems.Count; i++)
            {
                pageIndicators.Add(pageIndicatorInstantiator.InstantiateOneOfMany<PageIndicator>());
            }
        }

        if (paginatorContainer)
        {
            if (NumberOfItems > 1)
            {
                paginatorContainer.SetActive(true);
                UpdatePaginator();
            }
            else
            {
                paginatorContainer.SetActive(false);
            }
        }

        if (nextPanelArrow)
        {
            nextPanelArrow.SetAction(() => { PanelArrowClick(1); });
        }

        if (previousPanelArrow)
        {
            previousPanelArrow.SetAction(() => { PanelArrowClick(-1); });
        }

        UpdateArrows();
    }

    /// <summary>
    /// Any running tweens are cancelled before the new target is computed. Worked example
    /// (horizontal, Center, item width 400, spacing 20, index 2): half extent 200, so x = -200 -
    /// 420 * 2 = -1040. With Edge and a 1000-wide rect, x = -500 - 840 = -1340.
    /// </summary>
    public void SelectCarouselItem(int index, bool animate, UnityAction onComplete = null)
    {
        tweenCollection.Cancel();

        var containerExtent = scroolDirection == ScroolDirections.Horizontal
            ? GetComponent<RectTransform>().rect.width
            : GetComponent<RectTransform>().rect.height;
        var containerHalfExtent = (orientation == Orientations.Center ? carouselItemSize / 2 : containerExtent / 2);

        var newPositionAxis = -containerHalfExtent - (carouselItemSize + carouselLayoutGroup.spacing) * index;
        var newPosition = carouselTransform.localPosition;
        if (scroolDirection == ScroolDirections.Horizontal)
        {
            newPosition.x = newPositionAxis;
        }
        else
        {
            newPosition.y = newPositionAxis;
        }                

        // The pre-focus callback fires before the move starts, in both the snapped and the
        // animated paths.
        onCarouselItemPreFocus.SafeInvoke(index);

        if (!animate)
        {
            OnSelectItemCompleted(index, newPosition);
            onComplete.SafeInvoke();
        }
        else
        {
            // CurrentCarouselIndex is still the old index at this point, so it is passed as the
            // previous item for the scale and fade tweens.
            StartTweens(newPosition, index, CurrentCarouselIndex, () =>
            {
                OnSelectItemCompleted(index, newPosition);
                            
                onComplete.SafeInvoke();
            });
        }
    }

    /// <summary>
    /// Starting a drag stops auto-scroll. Only OnEnable restarts it.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!CheckDragAllowance())
        {
            return;
        }

        startingPointerPosition = (int)GetPositionByDirection(eventData.position);
        startingCarouselPosition = carouselTransform.localPosition;

        dragStarted = true;

        StopAutoScroll();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!CheckDragAllowance() || !dragStarted)
        {
            return;
        }

        var temp = GetPositionByDirection(eventData.position);

        var distance = temp - startingPointerPosition;

        // Dragging past the ends is ignored: rightward or upward movement at index 0, and the
        // opposite direction at the last index.
        if (CurrentCarouselIndex == 0 && distance > 0 || CurrentCarouselIndex == NumberOfItems - 1 && distance < 0)
        {
            return;
        }

        // Crossing the threshold mid-drag moves a panel immediately. For example, from index 1, a
        // 120 px drag in the positive direction goes to index 0. MoveToNextPanel clears
        // dragStarted, so the rest of this drag and its OnEndDrag are ignored. Below the
        // threshold, the container simply follows the pointer.
        if (Mathf.Abs(distance) > distanceThreshold)
        {
            MoveToNextPanel(temp > startingPointerPosition ? -1 : 1);
        }
        else
        {
            carouselTransform.localPosition = AddPositionByDirection(startingCarouselPosition, distance);
        }
    }

    /// <summary>
    /// A release below the threshold calls MoveToNextPanel(0), which re-selects the current index
    /// with animation and so snaps the container back.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!CheckDragAllowance() || !dragStarted)
        {
            return;
        }

        var temp = GetPositionByDirection(eventData.position);

        var distance = Mathf.Abs(temp - startingPointerPosition);

        if (distance > distanceThreshold)
        {
            MoveToNextPanel(temp > startingPointerPosition ? -1 : 1);
        }
        else
        {
            MoveToNextPanel(0);
        }
    }

    public void ToggleAllInput(bool listening)
    {
        ToggleInputListener(listening);
        ToggleArrowsVisibility(listening);
    }

    public void ToggleInputListener(bool listening)
    {
        listeningToInput = listening;
    }

    public void ToggleArrowsVisibility(bool visible)
    {
        hideArrows = !visible;
        UpdateArrows();
    }

    /// <summary>
    /// While any tween is running, input is treated as belonging to a transition in progress and is
    /// refused.
    /// </summary>
    private bool CheckDragAllowance()
    {
        return tweenCollection.Count == 0 && listeningToInput;
    }

    private void PanelArrowClick(int direction)
    {
        MoveToNextPanel(direction);
        StopAutoScroll();
    }

    private float GetPositionByDirection(Vector3 position)
    {
        return scroolDirection == ScroolDirections.Horizontal ? position.x : position.y;
    }

    private Vector3 AddPositionByDirection(Vector3 position, float amount)
    {
        if (scroolDirection == ScroolDirections.Horizontal)
        {
            position.x += amount;
        }
        else
        {
            position.y += amount;
        }

        return position;
    }

    /// <summary>
    /// Scale and fade tweens are added only when the index actually changes. Fading needs a
    /// CanvasGroup, which GetItemCanvasGroup adds on demand.
    /// </summary>
    private void StartTweens(Vector3 newPosition, int index, int previousindex, UnityAction onComplete)
    {
        tweenCollection.Add(LeanTween.moveLocal(carouselTransform.gameObject, newPosition, transitionTime).setEase(positionTweenType));
            
        if (scaleIncreaseRatio > 1f && index != previousindex)
        {
            tweenCollection.Add(LeanTween.scale(carouselItems[index], new Vector3(scaleIncreaseRatio, scaleIncreaseRatio, 1f), transitionTime).setEase(scaleTweenType));
            tweenCollection.Add(LeanTween.scale(carouselItems[previousindex], Vector3.one, transitionTime).setEase(LeanTweenType.easeOutQuad));
        }

        if (hidePanelsAfterTransition && index != previousindex)
        {
            var selectedItemCanvasGroup = GetItemCanvasGroup(index);
            var previousItemCanvasGroup = GetItemCanvasGroup(previousindex);

            tweenCollection.Add(LeanTween.value(carouselItems[index], val =>
            {
                selectedItemCanvasGroup.alpha = val;
            }, 0, 1, transitionTime).setEase(LeanTweenType.easeOutQuad));

            tweenCollection.Add(LeanTween.value(carouselItems[previousindex], val =>
            {
                previousItemCanvasGroup.alpha = val;
            }, 1, 0, transitionTime).setEase(LeanTweenType.easeOutQuad));
        }

        tweenCollection.SetOnComplete(onComplete);
    }

    /// <summary>
    /// Final values are written directly, so the end state does not depend on where the tweens
    /// stopped. With hidePanelsAfterTransition on, every item except the selected one ends fully
    /// transparent.
    /// </summary>
    private void OnSelectItemCompleted(int index, Vector3 newPosition)
    {
        carouselTransform.localPosition = newPosition;
        UpdateItemScales(index);
        CurrentCarouselIndex = index;

        UpdatePaginator();
        UpdateArrows();

        tweenCollection.Cancel(false);

        if (hidePanelsAfterTransition)
        {
            for (var i = 0; i < carouselItems.Count; i++)
            {
                GetItemCanvasGroup(i).alpha = i == index ? 1 : 0;
            }
        }
    }

    private CanvasGroup GetItemCanvasGroup(int index)
    {
        var canvasGroup = carouselItems[index].GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = carouselItems[index].AddComponent<CanvasGroup>();
        }

        return canvasGroup;
    }

    /// <summary>
    /// The selected item gets scaleIncreaseRatio on x and y, and every other item is reset to 1.
    /// </summary>
    private void UpdateItemScales(int selectedItemIndex)
    {
        if (scaleIncreaseRatio == 1f)
        {
            return;
        }

        for (var i = 0; i < carouselItems.Count; i++)
        {
            if (i == selectedItemIndex)
            {
                carouselItems[i].transform.localScale = new Vector3(scaleIncreaseRatio, scaleIncreaseRatio, 1f);
            }
            else
            {
                carouselItems[i].transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// All indicators are cleared before the current one is lit, so exactly one stays on. The text
    /// shows a one-based position: index 0 of 5 becomes the fraction of 1 and 5.
    /// </summary>
    private void UpdatePaginator()
    {
        if (pageIndicators.Count > 0)
        {
            pageIndicators.ForEach(pageIndicator => pageIndicator.Toggle(false));            
            pageIndicators[CurrentCarouselIndex].Toggle(true);
        }

        if (pageNumberText)
        {
            pageNumberText.text = TextFormatter.Fraction(CurrentCarouselIndex + 1, NumberOfItems);
        }
    }

    private void UpdateArrows()
    {
        if (nextPanelArrow == null || previousPanelArrow == null)
        {
            return;
        }

        // Even if we hide the arrows, always keep this object active for proper layout group calculations when shifting the scrollview
        previousPanelArrow.SetActive(!hideArrows && NumberOfItems > 1 && CurrentCarouselIndex > 0);
        nextPanelArrow.SetActive(!hideArrows && NumberOfItems > 1 && CurrentCarouselIndex < NumberOfItems - 1);
    }

    /// <summary>
    /// Requests made during a transition, or that fall outside the list, are dropped without
    /// wrapping around. dragStarted is cleared even when the move is dropped.
    /// </summary>
    private void MoveToNextPanel(int direction)
    {
        dragStarted = false;

        if (tweenCollection.Count > 0)
        {
            return;
        }

        var nextIndex = CurrentCarouselIndex + direction;

        if (nextIndex < 0 || nextIndex >= carouselItems.Count)
        {
            return;
        }

        SelectCarouselItem(nextIndex, true);
    }

    private void Cleanup()
    {
        if (pageIndicatorInstantiator)
        {
            pageIndicatorInstantiator.DestroyAllObjects();
            pageIndicators.Clear();
        }
    }

    private Coroutine autoScrollCoroutine;

    /// <summary>
    /// Auto-scroll starts only when it is enabled and the list has more than one item. This checks
    /// whatever list is held at enable time.
    /// </summary>
    private void OnEnable()
    {
        if (autoScroll && NumberOfItems > 1)
        {
            StartAutoScroll();
        }
    }

    private void OnDisable()
    {
        StopAutoScroll();
    }

    private void StopAutoScroll()
    {
        if (autoScrollCoroutine != null)
        {
            StopCoroutine(autoScrollCoroutine);
            autoScrollCoroutine = null;
        }
    }

    private void StartAutoScroll()
    {
        autoScrollCoroutine = StartCoroutine(AutoScrollRoutine());
    }

    /// <summary>
    /// Loops until stopped: after each wait it advances one item, and from the last item it
    /// animates back to index 0. A step is skipped if a transition is still running.
    /// </summary>
    private IEnumerator AutoScrollRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(autoScrollPeriod);

            if (CurrentCarouselIndex >= NumberOfItems - 1)
            {
                SelectCarouselItem(0, true);
            }
            else
            {
                MoveToNextPanel(1);
            }
        }
    }
}
