/*
 * Turns a horizontal ScrollRect into a pager with fixed-width pages. Initialize derives the page
 * size from the canvas, capped by maxPageWidthRatio, sizes the content and stores one anchored
 * position per page. ScrollToPage either jumps to that position or sets a target that Update eases
 * toward. Drag samples carry timestamps; at drag end, a horizontal move larger than
 * autoSwipeAboveDelta within the recent time window moves one page, otherwise the content snaps to
 * the nearest page. Update compares the visible page range every frame to raise
 * DisplayedPagesChanged, and PageChanged fires when the page derived from the normalized scroll
 * position changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectPager : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public event Action PageChanged;
    public event Action DisplayedPagesChanged;

    #region Properties

    public float autoSwipeDetectionTimeInterval = 0.5f;
    public float autoSwipeAboveDelta = 60;
    public float maxPageWidthRatio = 1f;

    public ScrollRect scrollRect { get; private set; }
    public int pageCount { get; private set; }
    public int maxSimultaneousPagesDisplayed { get; private set; }
    public Vector2 pageSize { get; private set; }
    public RectTransform container => scrollRect.content;
    public float pagerWidth => _rectTransform.rect.width;

    /// <summary>
    /// Scales the normalized position (0..1) by pageCount-1 and truncates it. Example with 5 pages:
    /// 0.5 gives 2.0, page 2; 0.6 gives 2.4, still page 2.
    /// </summary>
    public int currentPage
    {
        get
        {
            // Calculates the page from the handle's position and the number of pages
            var fp = scrollRect.horizontalNormalizedPosition * (pageCount - 1);
            return (int) (fp + 1E-09f);
        }
    }

    public int firstDisplayedPage
    {
        get
        {
            var pxMin = container.anchoredPosition.x + pagerWidth / 2;
            return GetPageAtPosition(pxMin, false);
        }
    }

    public int lastDisplayedPage
    {
        get
        {
            var pxMin = container.anchoredPosition.x - pagerWidth / 2;
            return GetPageAtPosition(pxMin, true);
        }
    }

    /// <summary>
    /// Page positions decrease as the index grows, so the scan returns the first page whose left
    /// edge (center minus half a page, when extendLeft is false) or right edge (center plus half,
    /// when true) is at or below xPosition, within 0.01. With extendLeft it returns the index
    /// before that one, never below 0. If no page matches, it returns the last page.
    /// </summary>
    int GetPageAtPosition(float xPosition, bool extendLeft)
    {
        for (var i = 0; i < _pagePositions.Length; ++i)
        {
            var refPosition = _pagePositions[i].x + (pageSize.x / 2) * (!extendLeft ? -1 : 1);

            if (Math.Abs(xPosition - refPosition) < 0.01f || xPosition > refPosition)
            {
                return Mathf.Max(0, i - (!extendLeft ? 0 : 1));
            }
        }
        return _pagePositions.Length - 1;
    }

    #endregion

    #region Internals

    RectTransform _rectTransform;
    Canvas _canvas;
    Vector2 _lerpTarget;
    Vector2[] _pagePositions;

    bool _animate;
    int _lastPage;
    LinkedList<DragEventPosition> _dragPositions;
    int _lastFirstPage, _lastLastPage;

    #endregion

    #region Unity events

    void Awake()
    {
        _rectTransform = (RectTransform) transform;
        _canvas = GetComponentInParent<Canvas>();
        scrollRect = GetComponent<ScrollRect>();
        // Inertia is turned off so the content stops where the drag ends, leaving the final
        // position to the pager's snapping.
        scrollRect.inertia = false;
    }

    void Start()
    {
        // Runs Initialize with the current pageCount, which is 0 unless something set it before
        // Start.
        Initialize(pageCount);
    }

    void Update()
    {
        if (_animate)
        {
            // Lerp factor 10*deltaTime closes about a sixth of the remaining gap per frame at 60
            // fps. Within 0.05 it snaps exactly onto the target and updates the current page.
            container.anchoredPosition = Vector2.Lerp(container.anchoredPosition, _lerpTarget, 10 * Time.deltaTime);

            if (Vector2.Distance(container.anchoredPosition, _lerpTarget) < 0.05f)
            {
                _animate = false;
                container.anchoredPosition = _lerpTarget;
                UpdateDisplayedPage();
            }
        }

        var firstPage = firstDisplayedPage;
        var lastPage = lastDisplayedPage;

        if (firstPage != _lastFirstPage || lastPage != _lastLastPage)
        {
            _lastFirstPage = firstPage;
            _lastLastPage = lastPage;

            if (DisplayedPagesChanged != null)
            {
                DisplayedPagesChanged.Invoke();
            }
        }
    }

    #endregion

    #region Public methods

    void ComputePageSize()
    {
        var canvasRect = (RectTransform) _canvas.transform;
        var canvasSize = canvasRect.sizeDelta;
        var width = canvasSize.x;

        // Example: a 1600x900 canvas with ratio 1 gives ratio 1.78 > 1, so width becomes 900,
        // ceil(1600/900) is 2, and up to 3 pages show at once. A 600x900 canvas keeps width 600,
        // and the count is 2.
        if (canvasSize.x/canvasSize.y > maxPageWidthRatio)
        {
            width = canvasSize.y * maxPageWidthRatio;
        }

        maxSimultaneousPagesDisplayed = 1 + Mathf.Max(1, Mathf.CeilToInt(canvasSize.x / width));
        pageSize = new Vector2(width, _rectTransform.rect.height);
    }

    public void Initialize(int newPageCount)
    {
        if (container == null)
        {
            return;
        }

        ComputePageSize();

        pageCount = newPageCount;
        container.sizeDelta = new Vector2(pageSize.x * pageCount, pageSize.y);
        // Calculate pages positions.
        _pagePositions = new Vector2[pageCount];

        // First page must be sticked to the right side.
        var xMaxOffset = container.rect.xMax;
        var containerWidth = container.rect.width;

        // percent = i/pageCount, so each page sits one page width further left when the content
        // rect has the width just set. Example: 4 pages of 900 give centers at xMax-450,
        // xMax-1350, and so on.
        for (var i = 0; i < pageCount; ++i)
        {
            var percent = pageCount <= 1 ? 0 : (float) i / pageCount;
            var px = xMaxOffset - (percent * containerWidth) - (pageSize.x / 2);
            _pagePositions[i] = new Vector2(px, 0);
        }

        // Add special padding at the left so the last page can be fully displayed.
        var rectWidth = _rectTransform.rect.width;
        // Extra width equals pager width minus page width, for example 1600 - 900 = 700, so the
        // last page can reach the pager's edge.
        var pxOffset = rectWidth - pageSize.x;
        container.sizeDelta = new Vector2(container.sizeDelta.x + pxOffset, container.sizeDelta.y);

        // Set scroll view to first page.
        scrollRect.horizontalNormalizedPosition = 0;
    }

    public void ScrollToPage(int page, bool animated)
    {
        if (page < 0)
        {
            page = 0;
        }

        if (page >= pageCount)
        {
            page = pageCount - 1;
        }

        if (animated)
        {
            _animate = true;
            _lerpTarget = _pagePositions[page];
        }
        else
        {
            _animate = false;
            container.anchoredPosition = _pagePositions[page];
            UpdateDisplayedPage();
        }
    }

    #endregion

    #region IBeginDragHandler / IDragHandler / IEndDragHandler implementation

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Starting a drag cancels any running ease so the user's finger takes over.
        _animate = false;
        _dragPositions = new LinkedList<DragEventPosition>();
    }

    public void OnDrag(PointerEventData eventData)
    {
        UpdateDisplayedPage();
        CleanupDragPositions();
        // Old samples are cleared before adding, so the first entry is always the oldest position
        // within the last autoSwipeDetectionTimeInterval seconds.
        _dragPositions.AddLast(new DragEventPosition(eventData.position, Time.unscaledTime));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        CleanupDragPositions();
        var snapToNearestPage = true;

        if (_dragPositions.Count > 0)
        {
            var firstPosition = _dragPositions.First.Value;

            var delta = eventData.position - firstPosition.position;

            // A move to the right goes to the truncated currentPage and a move to the left goes
            // one page past it. From fractional position 2.4, a right swipe lands on page 2 and a
            // left swipe on page 3.
            if (delta.x > autoSwipeAboveDelta)
            {
                ScrollToPage(currentPage, true);
                snapToNearestPage = false;
            }
            else if (delta.x < -autoSwipeAboveDelta)
            {
                ScrollToPage(currentPage + 1, true);
                snapToNearestPage = false;
            }
        }

        if (snapToNearestPage)
        {
            // Dragging ended without auto swipe, move to page closest to its horizontal position.
            ScrollToPage((int) Math.Round(scrollRect.horizontalNormalizedPosition * (pageCount - 1)), true);
        }
    }

    void CleanupDragPositions()
    {
        // Remove any drag positions over the time threshold.
        while (_dragPositions.Count > 0 &&
               Time.unscaledTime - _dragPositions.First.Value.time > autoSwipeDetectionTimeInterval)
        {
            _dragPositions.RemoveFirst();
        }
    }

    Vector2 GetClosestPage(Vector2 start)
    {
        var closestPage = Vector2.zero;
        var closestDistance = float.PositiveInfinity;

        foreach (var page in _pagePositions)
        {
            if (Vector2.Distance(start, page) < closestDistance)
            {
                closestDistance = Vector2.Distance(start, page);
                closestPage = page;
            }
        }

        return closestPage;
    }

    void UpdateDisplayedPage()
    {
        var newPage = currentPage;

        // Comparing with the last page makes PageChanged fire once per change, not on every drag
        // event.
        if (_lastPage != newPage)
        {
            _lastPage = newPage;

            if (PageChanged != null)
            {
                PageChanged.Invoke();
            }
        }
    }

    #endregion

    struct DragEventPosition
    {
        public readonly Vector2 position;
        public readonly float time;

        public DragEventPosition(Vector2 position, float time)
        {
            this.position = position;
            this.time = time;
        }
    }
}
