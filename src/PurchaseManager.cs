/*
 * Sells hint bundles, an all-access pass and Additional level packs through Unity IAP, and keeps
 * the hint balance and purchases in a SecureStorage. Awake creates the storage and Start sets up
 * the store, grants starting and daily hints and attaches no-op event handlers. The store calls
 * OnInitialized and ProcessPurchase back; purchases credit hints or mark products owned, then
 * OnInventoryChanged updates noAds and raises the inventory events. Hint balance changes go
 * through the storage key, and pack ownership is read in HasPurchasedPack.
 */
using System;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public const string SkuHintsPrefix = "hints_";
    public const string SkuAllAccessPass = "all_packs";
    public const string SkuPackPrefix = "pack_";

    /// <summary>
    /// Keys inside the secure storage: one holds the hint balance, the other the purchase count
    /// that turns noAds on.
    /// </summary>
    private const string StorageKeyHintBalance = "nlfh";
    private const string StorageKeyPurchaseCount = "skpc";

    public static PurchaseManager current;

    /// <summary>
    /// Static, so the store connection survives when a new PurchaseManager replaces this one, and
    /// Start skips initialising again.
    /// </summary>
    private static IStoreController _storeController;
    private static IExtensionProvider _storeExtensionProvider;
    public int dailyBonusHints = 1;
    public int baseHints = 5;
    public bool noAds { get; private set; }

    public event Action InventoryChanged;
    public event Action<string> PurchaseSuccessful;
    public event Action DisplayAdsChanged;

    private static bool IsInitialized
    {
        get { return _storeController != null && _storeExtensionProvider != null; }
    }

    public bool canMakePurchases
    {
        get { return IsInitialized; }
    }

    public int hintsLeft
    {
        get { return _storage.GetBalance(StorageKeyHintBalance); }
    }

    public bool hasAllAccessPass
    {
        get { return _storage.HasPurchase(SkuAllAccessPass); }
    }

    public bool clearAllPurchases;

    /// <summary>
    /// Time.time of the last free hint; zero means none granted this session, so the first request
    /// is never throttled.
    /// </summary>
    private float _lastFreeHintTime;

    public float minTimeBetweenFreeHints = 5f;

    private SecureStorage _storage;

    private void Awake()
    {
        current = this;
        _storage = new SecureStorage("pmdata");
    }

    private void Start()
    {
        if (_storeController == null)
            InitializePurchasing();

        if (!DataManager.current.initialSetupOk.Value) {
            // give the player some hints to start with
            var storedBalance = _storage.GetBalance(StorageKeyHintBalance);
            // Starting grant: e.g. a stored balance of 0 below baseHints 5 gets 5 hints credited;
            // the flag then stops it repeating.
            if (storedBalance < baseHints)
                _storage.CreditBalance(StorageKeyHintBalance, baseHints);

            DataManager.current.initialSetupOk.Value = true;
        }

        if (dailyBonusHints > 0) {
            // Whole days since the Unix epoch in UTC, so the bonus follows the UTC calendar day.
            var now = (int) (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalDays;
            var then = DataManager.current.lastConnectionDay.Value;

            // A stored day of 0 means the first run, which only records today; after any gap of
            // one or more days a single dailyBonusHints credit is given, e.g. day 100 then day 103
            // still gives one bonus.
            if (then > 0 && then < now) {
                _storage.CreditBalance(StorageKeyHintBalance, dailyBonusHints);
                App.current.ShowDailyHintCredited();
            }

            DataManager.current.lastConnectionDay.Value = now;
        }

        // The events are invoked directly, without a null check, so a no-op handler is attached
        // here.
        InventoryChanged += DoNothing;
        DisplayAdsChanged += DoNothing;
    }

    private void DoNothing() {}

    public void InitializePurchasing()
    {
        if (IsInitialized)
            return;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        var allAccessPassType = ProductType.Consumable;

        if (Debug.isDebugBuild)
            allAccessPassType = ProductType.Consumable;

        // Actual ids must match the Google PlayStore for IAP to work
        builder.AddProduct("hints_10", ProductType.Consumable, new IDs {{"hints_10", GooglePlay.Name}});
        builder.AddProduct("hints_25", ProductType.Consumable, new IDs {{"hints_25", GooglePlay.Name}});
        builder.AddProduct("hints_50", ProductType.Consumable, new IDs {{"hints_50", GooglePlay.Name}});
        builder.AddProduct(SkuAllAccessPass, allAccessPassType, new IDs {{SkuAllAccessPass, GooglePlay.Name}});

        // Only packs marked Additional are sold individually, each as "pack_" plus its sku.
        foreach (var pack in LevelPacks.Packs.Where(pack => pack.Additional))
            builder.AddProduct(SkuPackPrefix + pack.Sku, allAccessPassType, new IDs {
                {SkuPackPrefix + pack.Sku, GooglePlay.Name},
                {SkuPackPrefix + pack.Sku, AppleAppStore.Name},
                {SkuPackPrefix + pack.Sku, AmazonApps.Name}
            });

        // Completes asynchronously through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void RequestPurchaseHints(int amount)
    {
        RequestPurchase(SkuHintsPrefix + amount);
    }

    public void RequestPurchasePack(string packSku)
    {
        RequestPurchase(SkuPackPrefix + packSku);
    }

    public void RequestPurchase(string sku)
    {
        Debug.Log(sku);

        if (!IsInitialized)
            return;

        // Unknown or unavailable products are ignored without feedback.
        var product = _storeController.products.WithID(sku);

        if (product != null && product.availableToPurchase)
            _storeController.InitiatePurchase(product);
    }

    public void RestorePurchases()
    {
        // Restore purchases only applicable if we have a valid extension provider
        if (!IsInitialized)
            return;

        // Currently only iOS and Mac require explicit restore (others are automatic)
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            // Fetch the Apple store-specific subsystem
            var appleExt = _storeExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases
            appleExt.RestoreTransactions(result => {});
        }
    }

    public void ConsumeHint()
    {
        _storage.DebitBalance(StorageKeyHintBalance, 1);
    }

    public bool AddFreeHint()
    {
        // Cooldown: with minTimeBetweenFreeHints 5, a last grant at 10.0 s refuses a request at
        // 13.0 s but accepts one at 15.0 s.
        if (_lastFreeHintTime > 0 && Time.time - _lastFreeHintTime < minTimeBetweenFreeHints)
            return false;

        _storage.CreditBalance(StorageKeyHintBalance, 1);
        _lastFreeHintTime = Time.time;
        InventoryChanged();

        return true;
    }

    public bool HasPurchasedPack(string sku)
    {
        var pack = LevelPacks.GetBySku(sku);
        // Packs not marked Additional are always owned; Additional ones need the all-access pass
        // or their own pack purchase.
        return !pack.Additional || hasAllAccessPass || _storage.HasPurchase(SkuPackPrefix + sku);
    }

    public string GetHintsPrice(int hintCount)
    {
        return GetItemPrice(SkuHintsPrefix + hintCount);
    }

    public string GetPackPrice(string packSku)
    {
        if (!IsInitialized)
            return string.Empty;

        var product = _storeController.products.WithID(SkuPackPrefix + packSku);
        // Returns an empty string until the store is ready or when the pack product is unknown.
        return product == null ? string.Empty : product.metadata.localizedPriceString;
    }

    public string GetItemPrice(string sku)
    {
        if (!IsInitialized)
            return string.Empty;

        var product = _storeController.products.WithID(sku);

        return product == null ? string.Empty : product.metadata.localizedPriceString;
    }

    private void OnInventoryChanged(bool isRemoveAds)
    {
        // noAds is only recomputed while false, so once set it stays set for the session.
        if (!noAds) {
            var wasNoAds = noAds;
            noAds = _storage.GetBalance(StorageKeyPurchaseCount) > 0 || hasAllAccessPass;

            // The PlayerPrefs key makes this ShowAds call happen only the first time a purchase
            // arrives on this install.
            if (isRemoveAds && !PlayerPrefs.HasKey("RemoveAds")) {
                PlayerPrefs.SetInt("RemoveAds", 1);
                BaseService._instance.ShowAds(true, false, false);
            }

            // DisplayAdsChanged fires only when noAds actually flipped.
            if (wasNoAds != noAds)
                DisplayAdsChanged();
        }

        InventoryChanged();
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
        _storeExtensionProvider = extensions;

        // Runs the inventory update without the purchase branch, so noAds reflects stored
        // purchases as soon as the store is ready.
        OnInventoryChanged(false);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        var product = args.purchasedProduct;
        var productId = product.definition.id;

        if (productId.StartsWith(SkuHintsPrefix, StringComparison.InvariantCulture)) {
            // Hint products carry their count in the id: "hints_25" strips "hints_" and credits
            // 25.
            _storage.CreditBalance(StorageKeyHintBalance, int.Parse(productId.Substring(SkuHintsPrefix.Length)));
        } else {
            // Any other product, such as the all-access pass or a pack, is recorded as owned by
            // its full id.
            _storage.SetPurchased(productId);
        }

        // The purchase count is what OnInventoryChanged reads to set noAds.
        _storage.CreditBalance(StorageKeyPurchaseCount, 1 + _storage.GetBalance(StorageKeyPurchaseCount));

        PurchaseSuccessful(productId);

        // possibly stupid new "additional" purchases schema
        OnInventoryChanged(true);

        // Complete tells Unity IAP the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
    }
}
