/*
 * Fills a vertical ScrollRect with pooled items, one per level pack, stacked downward from the
 * top. The first loop places the items and sizes the content. The second loop gives each item its
 * pack, the player's total stars and a tap action that opens that pack in the level browser.
 */
using System.Collections.Generic;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using PelnoNor.Utils.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PackListView : MonoBehaviour {
    public int itemSpacing = 0;
    public int paddingTop = 0;

    public IndexedObjectPool itemsPool;

    private RectTransform _container;

    private RectTransform[] _itemTransforms;

    private void Awake() {
	    _container = GetComponent<ScrollRect>().content;
    }

    public void DisplayPacks(IList<GarleVia.Libraries.Flow3D.LevelPacks.Entry> packs, PlayerProgressManager.ProgressInfo progress) {
        // An empty list returns before touching the pool, so items from an earlier call stay as
        // they were.
        if (packs.Count == 0) {
		    return;
	    }

	    RectTransform parentTransform = (RectTransform) transform;
	    float y = paddingTop;
	    float initialContainerWidth = _container.rect.width;
	    int packCount = packs.Count;

	    _itemTransforms = new RectTransform[packCount];

	    itemsPool.SetIndex(0, true);

	    float itemPositionX = ((RectTransform) itemsPool.prefab.transform).anchoredPosition.x;

	    for (int i = 0; i < packCount; i++) {
		    RectTransform itemTransform = (RectTransform) itemsPool.nextPooledObject.transform;
		    float itemHeight = itemTransform.sizeDelta.y + itemSpacing;

		    // Items go downward as negative anchored offsets: with paddingTop 10, spacing 5 and
		    // items 100 high, the items sit at -10 and -115 and y ends at 220.
		    itemTransform.anchoredPosition = new Vector3(itemPositionX, -y);
		    itemTransform.gameObject.SetActive(true);

		    _itemTransforms[i] = itemTransform;
		    y += itemHeight;
	    }

	    // The content is never shorter than this view, so a short list still fills it.
	    _container.sizeDelta = new Vector2(initialContainerWidth, Mathf.Max(parentTransform.rect.height, y));

	    GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;

        // Update items.
        for (int i = 0; i < _itemTransforms.Length; i++) {
            var itemTransform = _itemTransforms[i];
            var packListItem = itemTransform.GetComponent<PackListItem>();
            var pack = packs[i];

            packListItem.UpdateContent(progress.TotalStars, pack);
            // pack is declared inside the loop, so each closure captures its own entry rather than
            // the last one.
            packListItem.SetClickAction((() => {
				ScreenManager.current.GoToScreen<ScreenLevelBrowser>(new ScreenLevelBrowser.Parameter(pack.Sku, -1));
            }));
        }
    }
}
