/*
 * Pages a horizontal ScrollRect: after a drag it settles on the nearest of its pages and posts
 * EventID.DragScrollViewCompleted with that page's index. SetScreen sets the page count and goes
 * back to the first page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectSnap : MonoBehaviour, IEndDragHandler
{
    private int _screens = 1;

    public void SetScreen(int screens)
    {
        _screens = screens;
        GetComponent<ScrollRect>().horizontalNormalizedPosition = 0f;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var scrollRect = GetComponent<ScrollRect>();
        int page = 0;
        if (_screens > 1)
        {
            page = Mathf.RoundToInt(Mathf.Clamp01(scrollRect.horizontalNormalizedPosition) * (_screens - 1));
            scrollRect.horizontalNormalizedPosition = (float)page / (_screens - 1);
        }
        this.PostEvent(EventID.DragScrollViewCompleted, page);
    }
}
