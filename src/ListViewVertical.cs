/*
 * Builds a vertical stack of prefab copies inside a ScrollRect's content and hands them out by
 * index; Awake must run before CreateItems so the ScrollRect and its content are cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListViewVertical : MonoBehaviour
{
    public RectTransform listItem;
    public int itemSpacing = 2;

    private ScrollRect _scrollRect;
    private RectTransform _container;
    private RectTransform[] _items;

    private void Awake() {
	    _scrollRect = GetComponent<ScrollRect>();
        _container = _scrollRect.content;
    }

    public void CreateItems(int count) {
        if (_items != null) {
		    foreach (var item in _items) {
		        Destroy(item.gameObject);
		    }
        }

        _items = new RectTransform[count];

        // Positions grow upward from the bottom of the content: with spacing 2 and two items 50
        // high, index 1 is centred at 27, index 0 at 79, and the content ends 106 high.
        float y = itemSpacing;

        // Iterate backwards to display items from top to bottom (index 0 at the top)
        for (int i = count - 1; i >= 0; i--) {
		    var item = Instantiate(listItem);
		    float itemHeight = item.sizeDelta.y + itemSpacing;

		    item.localPosition = new Vector3(0, y + item.sizeDelta.y / 2, 0);
		    item.SetParent(_container, false);

		    _items[i] = item;
		    y += itemHeight;
        }

	    _container.sizeDelta = new Vector2(_container.sizeDelta.x, y);

        // Scrolls to the top so index 0 is in view.
        _scrollRect.verticalNormalizedPosition = 1f;
    }

    public RectTransform GetItem(int position) {
        return _items[position];
    }

    public int ItemCount => _items.Length;
}
