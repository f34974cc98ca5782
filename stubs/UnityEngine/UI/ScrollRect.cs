// Stands in for Unity's UI scroll view (UnityEngine.UI.ScrollRect): dragging moves the content, kept within
// the view; the normalized positions are measured between the content's and the view's (own rect's) edges.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true, inertia = true;
        Vector2 dragStart, contentStart;

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        // content rect min and size, and view rect min and size, along axis, in the view's space
        void Measure(int axis, out float contentMin, out float hidden, out float viewMin)
        {
            var view = ((RectTransform)transform).rect;
            var r = content.rect;
            var offset = 0f;
            for (Transform t = content; t != null && t != transform; t = t.parent) offset += t.localPosition[axis];
            contentMin = offset + r.min[axis];
            hidden = r.size[axis] - view.size[axis];
            viewMin = view.min[axis];
        }

        float GetNormalized(int axis)
        {
            Measure(axis, out var contentMin, out var hidden, out var viewMin);
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        void SetNormalized(int axis, float value)
        {
            Measure(axis, out var contentMin, out var hidden, out var viewMin);
            var p = content.localPosition;
            p[axis] += viewMin - value * hidden - contentMin;
            content.localPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragStart = eventData.position;
            contentStart = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            // screen pixels to canvas units
            var canvas = GetComponentInParent<Canvas>();
            var width = canvas != null ? ((RectTransform)canvas.transform).rect.width : 0f;
            var move = (eventData.position - dragStart) / (width > 0f ? Screen.width / width : 1f);
            content.anchoredPosition = contentStart + new Vector2(horizontal ? move.x : 0f, vertical ? move.y : 0f);
            // the content stays within the view; one no larger than the view stays where it was
            for (int axis = 0; axis < 2; axis++)
            {
                Measure(axis, out _, out var hidden, out _);
                if (hidden > 0f) SetNormalized(axis, Mathf.Clamp01(GetNormalized(axis)));
                else { var p = content.anchoredPosition; p[axis] = contentStart[axis]; content.anchoredPosition = p; }
            }
        }
    }
}
