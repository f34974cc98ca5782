/*
 * Draws one background dot per page of a ScrollRectPager, plus a single coloured dot that slides
 * between them as the horizontal scroll position changes. Update rebuilds the page dots whenever
 * the page count changes. The moving dot is created once and reused across rebuilds.
 */
using UnityEngine;

public class PagerIndicator : MonoBehaviour {
    public ScrollRectPager scrollRectPager;
    public RectTransform dotPrefab;
    public Color movingDotColor = Color.white;
    public Color backgroundDotsColor = Color.gray;
    public int dotsSpacing = 5;
    
    private RectTransform _movingDot;

    private System.Collections.Generic.List<RectTransform> _pageDots;

    /// <summary>
    /// Set to -1 until the first rebuild.
    /// </summary>
    int _pageCount = -1;

    private void Start() {
        _pageDots = new System.Collections.Generic.List<RectTransform>();

        RecreateDots();
    }

    private void Update() {
        if (scrollRectPager.pageCount != _pageCount) {
            RecreateDots();
        }

        var scrollRectPosition = scrollRectPager.scrollRect.horizontalNormalizedPosition;

        _movingDot.transform.localPosition = PositionToScreenPoint(scrollRectPosition);
    }

    private void RecreateDots() {
        foreach (var dot in _pageDots) {
            Destroy(dot.gameObject);
        }

        _pageDots.Clear();

        _pageCount = scrollRectPager.pageCount;

        // The moving dot is created before the page dots because PositionToScreenPoint reads its
        // width.
        if (_movingDot == null) {
            _movingDot = Instantiate(dotPrefab);
            _movingDot.SetParent(transform, false);
            _movingDot.GetComponent<UnityEngine.UI.Image>().color = movingDotColor;
        }

        for (int i = 0; i < _pageCount; i++) {
            // calculate position
            var normalizedPosition = _pageCount > 1 ? (float)i / (_pageCount - 1) : 0;
            var screenPoint = PositionToScreenPoint(normalizedPosition);

            var dot = Instantiate(dotPrefab, screenPoint, Quaternion.identity);
            dot.SetParent(transform, false);
            dot.GetComponent<UnityEngine.UI.Image>().color = backgroundDotsColor;

            _pageDots.Add(dot);
        }

        // Keeps the moving dot drawn over the page dots added after it.
        _movingDot.SetAsLastSibling();
    }

    private Vector3 PositionToScreenPoint(float position) {
        if (_pageCount <= 1) {
            return Vector3.zero;
        }

        // With 3 pages, dots 10 wide and spacing 5, positions 0, 0.5 and 1 map to x = -22.5, -7.5
        // and 7.5.
        return new Vector3((_movingDot.sizeDelta.x + dotsSpacing) * (-_pageCount / 2f + position * (_pageCount - 1)), 0);
    }
}
