/*
 * Drives one shop tile: Awake caches the Button on the same GameObject, SetClickAction swaps that
 * button's single handler, and ApplyColor derives title and background shades from one colour
 * through BrightnessMul with per-tile factors.
 */
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StorePackItem : MonoBehaviour {
    [Header("Objects")]
    public Image backgroundImage;

    public Text textTitle;
    public Text textDescription;
    public Text textPrice;

    [Header("Configuration")]
    public float titleBrightness = 1f;
    public float backgroundBrightness = .5f;

    private Button _button;
    private UnityAction _buttonListener;

    private void Awake() {
        _button = GetComponent<Button>();
    }

    /// <summary>
    /// Removes only the listener this method added last time, so listeners attached elsewhere stay.
    /// It needs Awake to have run first.
    /// </summary>
    public void SetClickAction(UnityAction action) {
        if (_buttonListener != null)
            _button.onClick.RemoveListener(_buttonListener);

        _button.onClick.AddListener(action);
        _buttonListener = action;
    }

    public void ApplyColor(Color color) {
        textTitle.color = color.BrightnessMul(titleBrightness);
        backgroundImage.color = color.BrightnessMul(backgroundBrightness);
    }
}
