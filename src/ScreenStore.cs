/*
 * Builds a store screen showing the player's hint count, hint and all-pack prices, and one button
 * for each level pack not yet purchased. Each time the screen appears it subscribes to the
 * purchase manager's inventory and purchase events, fills the whole UI once, and plays a delayed
 * fade-and-slide-in of the remove-ads text. Each inventory change repeats the same refresh in this
 * order: hint title, prices, pack list rebuilt from two object pools, then the free-hint pulse
 * state. When the screen disappears it unsubscribes, stops the pulse and calls ShowAds with a
 * second argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using PelnoNor.Utils;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using PelnoNor.ScreenSystem;

public class ScreenStore : TweenFadeGUIScreen {
    #region Properties

    [Header("Objects")] public Text textHintsTitle;

    public Text textPriceHints10;
    public Text textPriceHints25;
    public Text textPriceHints50;
    public Text textAllAccessPassPrice;
    public Button buttonBuyPacks;
    public RectTransform buttonFreeHint;
    public RectTransform packListContainer;
    public RectTransform allAccessPassContainer;
    public Text textPurchaseRemoveAds;
    public PelnoNor.Utils.IndexedObjectPool categoryTitlesPool;
    public PelnoNor.Utils.IndexedObjectPool packItemsPool;
    /// <summary>
    /// Non-null only while the looping free-hint pulse exists; UpdateFreeHintAnimation treats null
    /// as "no pulse running".
    /// </summary>
    GoTweenFlow _freeHintTween;

    AbstractGoTween _showPurchaseRemoveAdsTween;
    /// <summary>
    /// Nullable so the text's starting color and position are captured on the first appearance
    /// only, before the fade-in changes them; later appearances reuse these captured values as the
    /// tween targets.
    /// </summary>
    Color? _baseTextPurchaseRemoveAdsColor;
    Vector2 _baseTextPurchaseRemoveAdsPosition;

    [Header("Configuration")] public string textHintsFormat = "x {0}";
    public float animFreeHintDuration = .5f;
    public float animFreeHintDelay = 2f;
    public float animFreeHintScale = 1.2f;
    public bool animFreeHintEnabled = true;
    public float animAdsTextDelay = .3f;
    public float animAdsTextDuration = .3f;
    public float animAdsTextOffset = -10;

    #endregion

    #region TweenFadeGUIScreen implementation

    /// <summary>
    /// The buy-all listener is added here, not in OnAppearing, which runs on every appearance and
    /// would stack one more listener each time.
    /// </summary>
    protected override void OnFirstLoad() {
        Debug.Log("Buy All packs");
        buttonBuyPacks.onClick.AddListener(()=>
            {   
                Debug.Log("Buy All packs");
                PurchaseManager.current.RequestPurchase("all_packs");
            });
    }

    protected override void OnAppearing(object objParam) {
        App.current.screenTitle = string.Empty;
        // These handlers are removed again in OnDisappearing, so they run only while the screen is
        // shown. The direct OnInventoryChanged call fills the UI at once instead of waiting for
        // the first event.
        PurchaseManager.current.InventoryChanged += OnInventoryChanged;
        PurchaseManager.current.PurchaseSuccessful += OnPurchaseSuccessful;
        OnInventoryChanged();

        if (!_baseTextPurchaseRemoveAdsColor.HasValue) {
            _baseTextPurchaseRemoveAdsColor = textPurchaseRemoveAds.color;
            _baseTextPurchaseRemoveAdsPosition = textPurchaseRemoveAds.rectTransform.anchoredPosition;
        }

        // Destroying a tween left over from an earlier appearance keeps two flows from driving the
        // same color and position.
        if (_showPurchaseRemoveAdsTween != null) {
            _showPurchaseRemoveAdsTween.destroy();
        }

        // The text starts fully transparent and moved by animAdsTextOffset (default -10, so 10
        // units down). After animAdsTextDelay, two tweens run side by side for
        // animAdsTextDuration, bringing back the captured color and position.
        textPurchaseRemoveAds.color = Color.white.Alpha(0);
        textPurchaseRemoveAds.rectTransform.anchoredPosition = _baseTextPurchaseRemoveAdsPosition +
                                                               new Vector2(0, animAdsTextOffset);
        var tween = new GoTweenFlow {
            autoRemoveOnComplete = true
        };
        tween.insert(animAdsTextDelay,
            new GoTween(textPurchaseRemoveAds, animAdsTextDuration,
                new GoTweenConfig().colorProp("color", _baseTextPurchaseRemoveAdsColor.Value, false)));
        tween.insert(animAdsTextDelay,
            new GoTween(textPurchaseRemoveAds.rectTransform, animAdsTextDuration,
                new GoTweenConfig().setEaseType(GoEaseType.QuadOut).anchoredPosition(_baseTextPurchaseRemoveAdsPosition,
                    false)));
        _showPurchaseRemoveAdsTween = tween;
        Go.addTween(tween);
        tween.play();
        BaseService._instance.ShowAds(true);
    }

    protected override void OnDisappearing() {
        PurchaseManager.current.InventoryChanged -= OnInventoryChanged;
        PurchaseManager.current.PurchaseSuccessful -= OnPurchaseSuccessful;
        UpdateFreeHintAnimation(true);
        BaseService._instance.ShowAds(true, true);
    }

    #endregion

    #region Internals

    void UpdatePackList() {
        // Purchased packs are filtered out first. The all-access container is hidden once both
        // category lists are empty, for example 0 classic plus 0 six-sides packs gives 0.
        var packs = LevelPacks.Packs.Where(p => !PurchaseManager.current.HasPurchasedPack(p.Sku)).ToList();
        var classicPacks = packs.Where(p => p.Category == PackCategory.Classic).ToList();
        var sixSidesPacks = packs.Where(p => p.Category == PackCategory.SixSides).ToList();
        // Both pools are set back to index 0 before the rebuild, so each refresh takes its title
        // and pack objects starting from the same index.
        categoryTitlesPool.SetIndex(0, true);
        packItemsPool.SetIndex(0, true);
        AddPackItems(ScriptLocalization.Button_Classic, classicPacks);
        AddPackItems(ScriptLocalization.Button_6_Sides, sixSidesPacks);
        allAccessPassContainer.gameObject.SetActive(classicPacks.Count + sixSidesPacks.Count > 0);
    }

    void AddPackItems(string categoryName, List<LevelPacks.Entry> packs) {
        // An empty category adds neither its title nor any items.
        if (packs.Count <= 0) {
            return;
        }

        var item = categoryTitlesPool.nextPooledObject.GetComponent<Text>();
        // SetAsLastSibling puts each title and then its packs at the end of the hierarchy, so the
        // Classic block appears before the 6 Sides block.
        item.transform.SetAsLastSibling();
        item.text = categoryName;
        item.gameObject.SetActive(true);

        foreach (var pack in packs) {
            // Each click action captures its own copy of the pack, so every button requests its
            // own SKU.
            var localPack = pack;
            var storePackItem = packItemsPool.nextPooledObject.GetComponent<StorePackItem>();
            storePackItem.transform.SetAsLastSibling();
            storePackItem.textTitle.text = pack.Title;
            storePackItem.textDescription.text = string.Format(ScriptLocalization.Format.Puzzle_Count,
                pack.LevelCount);
            storePackItem.textPrice.text = PurchaseManager.current.GetPackPrice(pack.Sku);
            storePackItem.ApplyColor(pack.Color);
            storePackItem.SetClickAction(() => { PurchaseManager.current.RequestPurchasePack(localPack.Sku); });
            storePackItem.gameObject.SetActive(true);
        }
    }

    void UpdateFreeHintAnimation(bool forceDisable = false) {
        // The pulse is stopped and the scale reset to one if it is disabled in the inspector,
        // forced off by OnDisappearing, or the stored clickedFreeHint flag is set. Otherwise a
        // flow is created only when none exists, so repeated inventory changes do not stack
        // pulses.
        if (!animFreeHintEnabled || forceDisable || DataManager.current.clickedFreeHint.Value) {
            buttonFreeHint.localScale = Vector3.one;
            if (_freeHintTween != null) {
                _freeHintTween.destroy();
                _freeHintTween = null;
            }
        }
        else if (_freeHintTween == null) {
            // With -1 iterations and PingPong, the flow (its leading animFreeHintDelay included)
            // plays forward and backward without end, scaling to animFreeHintScale over
            // animFreeHintDuration.
            _freeHintTween = new GoTweenFlow(new GoTweenCollectionConfig().setIterations(-1, GoLoopType.PingPong));
            _freeHintTween.insert(animFreeHintDelay,
                new GoTween(buttonFreeHint, animFreeHintDuration, new GoTweenConfig().scale(animFreeHintScale)));
            Go.addTween(_freeHintTween);
            _freeHintTween.play();
        }
    }

    void UpdatePrices() {
        var buyAllPackText = PurchaseManager.current.GetItemPrice("all_packs");
        textPriceHints10.text = PurchaseManager.current.GetHintsPrice(10);
        textPriceHints25.text = PurchaseManager.current.GetHintsPrice(25);
        textPriceHints50.text = PurchaseManager.current.GetHintsPrice(50);
        // Falls back to the localized Buy text when the all-packs price is null or empty.
        textAllAccessPassPrice.text = !string.IsNullOrEmpty(buyAllPackText) ? buyAllPackText : ScriptLocalization.Buy;
    }

    #endregion

    #region Event handling

    void OnInventoryChanged() {
        textHintsTitle.text = string.Format(textHintsFormat, PurchaseManager.current.hintsLeft);
        UpdatePrices();
        UpdatePackList();
        UpdateFreeHintAnimation();
    }

    void OnPurchaseSuccessful(string sku) {
    }

    #endregion
}
