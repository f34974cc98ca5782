/*
 * Builds a horizontal row of buttons inside a ScrollRect: two fixed tool buttons (block, bridge),
 * then one path button for each given color, placed left to right with fixed spacing. Clicking a
 * button selects its item, turns on that button's outline image, turns off the previous one and
 * raises SelectedColorChanged. ShowColors destroys the earlier buttons and selects the first path
 * color each time it runs.
 */
using System.Collections.Generic;
using GarleVia.Libraries.Flow3D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScrollColorPicker : MonoBehaviour
{
    public sealed class Item
    {
        public readonly EditingTool EditingTool;
        /// <summary>
        /// -1 for the two tool items; path items are numbered from 1 in the order of the colors
        /// list.
        /// </summary>
        public readonly int ColorNumber;
        public readonly Color Color;
        public readonly Sprite Sprite;
        public RectTransform Button;

        public Item(EditingTool editingTool, Sprite sprite, Color color, int colorNumber = -1)
        {
            EditingTool = editingTool;
            ColorNumber = colorNumber;
            Sprite = sprite;
            Color = color;
        }
    }

    /// <summary>
    /// The empty default delegate lets SelectItem raise the event without a null check.
    /// </summary>
    public event UnityAction SelectedColorChanged = delegate { };

    public RectTransform colorButtonPrefab;
    public Sprite blockButtonSprite;
    public Sprite bridgeButtonSprite;
    public Sprite pathButtonSprite;
    public Color blockButtonColor;
    public Color bridgeButtonColor;

    public int buttonsSpacing = 5;

    public Item selectedItem { get; private set; }
    ScrollRect _scrollRect;
    RectTransform _contentPanel;
    List<Item> _items;

    void Awake()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _contentPanel = _scrollRect.content;
    }

    public void ShowColors(IList<Color> colors)
    {
        if (_items != null)
        {
            foreach (var item in _items)
            {
                Destroy(item.Button.gameObject);
            }
        }

        var staticItems = new[]
        {
            new Item(EditingTool.Block, blockButtonSprite, blockButtonColor),
            new Item(EditingTool.Bridge, bridgeButtonSprite, bridgeButtonColor)
        };

        _items = new List<Item>(staticItems);

        for (var i = 0; i < colors.Count; i++)
        {
            _items.Add(new Item(EditingTool.Path, pathButtonSprite, colors[i], i + 1));
        }

        // Example with spacing 5 and buttons 40 wide: the first center is at 25, the second at 70,
        // and xPosition ends at 5 + n*45, which becomes the content width.
        var xPosition = (float) buttonsSpacing;

        for (var i = 0; i < _items.Count; i++)
        {
            // A copy of the loop index for each button, so each click selects its own item.
            var colorIndex = i;
            var item = _items[i];
            var button = Instantiate(colorButtonPrefab);
            var image = button.GetChild(0).GetComponent<Image>();
            image.sprite = item.Sprite;
            image.color = item.Color;
            button.localPosition = new Vector2(xPosition + button.sizeDelta.x / 2, 0);
            // Passing false keeps the local position set above instead of changing it to preserve
            // the world position.
            button.SetParent(_contentPanel, false);
            button.GetComponent<Button>().onClick.AddListener(() => { SelectItem(colorIndex); });
            item.Button = button;
            xPosition += button.sizeDelta.x + buttonsSpacing;
        }

        _contentPanel.sizeDelta = new Vector2(xPosition, _contentPanel.sizeDelta.y);
        _scrollRect.horizontalNormalizedPosition = 0;
        selectedItem = null;
        // selectedItem is cleared first so the old item's destroyed button is not touched. Index 2
        // is the first path color. With an empty colors list that index is out of range,
        // SelectItem returns, and nothing is selected.
        SelectItem(staticItems.Length);
    }

    void SelectItem(int index)
    {
        if (index < 0 || index >= _items.Count)
        {
            return;
        }

        var item = _items[index];

        // Selecting the item already selected neither changes outlines nor raises the event.
        if (selectedItem == item)
        {
            return;
        }

        if (selectedItem != null)
        {
            // Disable the outline on selected item.
            selectedItem.Button.GetComponent<Image>().enabled = false;
        }

        // Enable the outline on the new selected item.
        item.Button.GetComponent<Image>().enabled = true;
        selectedItem = item;
        SelectedColorChanged();
    }
}
