/*
 * The game's two scenes as the Unity player loads them: the objects, their components and the inspector
 * values the scenes hold. Scene 0 is the loading screen with the ads mediation, scene 1 the game with every
 * screen and popup. EngineHost.EndScene fills the other engine-typed references with blank children. The
 * buttons bind the public handlers no code calls; a screen nothing opens gets a button on the main screen.
 */
using System;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game;
using I2.Loc;
using PelnoNor.Ads;
using PelnoNor.ScreenSystem;
using PelnoNor.UnityComponents;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    static readonly Type[] PopupTypes = { typeof(GUIScreen), typeof(RateController), typeof(PopupAskExit), typeof(ChangeNameController) };

    public static bool IsPopup(GameObject go) => PopupTypes.Any(t => go.GetComponent(t) != null);

    /// <summary>Builds scene 0 or 1 (EngineHost.SceneLoader): wires the objects, then EndScene wakes them.</summary>
    public static void Build(int scene)
    {
        EngineHost.BeginScene();
        if (scene == 0)
            Loading();
        else
            Game();
        EngineHost.EndScene();
    }

    static void Loading()
    {
        Add<ES2Init>(null, "ES2Init");
        Add<BeginScenceController>(null, "BeginScenceController", b => Set(b, "_imgBar", Img(b, "imgBar", "bar")));
        var service = Add<BaseService>(null, "BaseService");
        Add<AdsController>(null, "AdsController");
        Add<AdsAdmobScript>(null, "AdsAdmobScript");
        Add<AdsAdxScript>(null, "AdsAdxScript");
        Add<AdsFANScript>(null, "AdsFANScript");
        Add<AdsIronSourceScript>(null, "AdsIronSourceScript");
        Add<AdsUnityScript>(null, "AdsUnityScript");
        // kept with BaseService, which opens it in scene 1
        Add<LoadingPanel>(service, "LoadingPanel");
    }

    static void Game()
    {
        // cameras, background and cube
        var background = Add<Camera>(null, "BackgroundCamera");
        var camera = Add<Camera>(null, "GameCamera");
        foreach (var c in new[] { background, camera })
            c.transform.position = new Vector3(0, 0, -10);
        Add<CameraManager>(background, null, m => m.gameCamera = camera);
        var pipes = Add<AnimatedPipes>(null, "AnimatedPipes", a =>
        {
            a.transform.position = new Vector3(0, 0, 10);
            a.pipesPool = Pool<IndexedObjectPool>(a, "PipesPool", Prefab<MeshRenderer>("AnimatedPipeSegment").gameObject);
            a.cornersPool = Pool<IndexedObjectPool>(a, "CornersPool", Prefab<MeshRenderer>("AnimatedPipeCorner").gameObject);
            a.animatedPipePrefab = Prefab<AnimatedPipe>("AnimatedPipe", p => p.pipeMaterial = new Material((Material)null)).transform;
        });
        Add<GameCubeConfig>(null, "GameCubeConfig", g =>
        {
            g.pipeMaterial = new Material((Material)null);
            g.cubePipeMeshPools = Enum.GetValues(typeof(CubePipeMesh.Type)).Cast<CubePipeMesh.Type>()
                .Select(t => Pool<ObjectPool>(g, "Pool" + t, Prefab<CubePipeMesh>("Pipe" + t, p => p.gameObject.AddComponent<MeshRenderer>()).gameObject))
                .ToArray();
            g.poolFillerCorner = Pool<ObjectPool>(g, "PoolFillerCorner", Prefab<MeshRenderer>("FillerCorner").gameObject);
        });
        var circle = Add<SelectionCircle>(null, "SelectionCircle", s =>
        {
            s.gameObject.AddComponent<MeshRenderer>();
            s.gameObject.AddComponent<QuadFixedDipSize>().targetCamera = camera;
        });
        var cube = Add<GameCube>(null, "GameCube", g =>
        {
            g.gameObject.AddComponent<AudioSource>();
            g.selectionCircle = circle;
            g.useLongClickIfRotationEnabled = true;
            g.useSelectionCircleIfRotationEnabled = true;
            g.selectFromEndingsOnlyIfRotationEnabled = true;
            g.reduceFpsWhenIdle = true;
            g.allowMoveOverPipes = true;
            g.emptyColor = new Color(0.2f, 0.2f, 0.25f);
            g.tilePrefab = Prefab<CubeTile>("CubeTile", t =>
            {
                t.gameObject.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
                t.gameObject.AddComponent<MeshFilter>();
                t.gameObject.AddComponent<MeshRenderer>();
            }).transform;
            g.labelPrefab = Prefab<TMPro.TextMeshPro>("Label", l => l.transform.localPosition = new Vector3(0, 0, -0.1f)).transform;
            g.rotationController = g.gameObject.AddComponent<CubeRotationController>();
            g.rotationController.inputMode = CubeRotationController.InputMode.RelativeToCubeWorldWidth;
            g.rotationController.slowdownFactor = 0.25f;
            g.rotationController.gameCamera = camera;
            g.rotationController.gameCube = g;
            g.inputController = g.gameObject.AddComponent<CubeInputController>();
            g.inputController.noClickOverUI = true;
        });
        var game = Add<GameController>(null, "GameController", c => c.gameCube = cube);

        // managers
        var app = Add<App>(null, "App", a =>
        {
            a.gameObject.AddComponent<ScreenSizeObserver>();
            a.supportEmail = "support@example.com";
            a.appName = "Cube Game";
            a.appIdentifier = new MultiStoreString { googlePlay = Application.identifier };
            a.remoteSettingsAppId = new MultiStoreString { googlePlay = "googleplay@" + Application.identifier };
            a.rateDialogLaunchInterval = 3;
            a.rateDialogMinSeconds = 60;
            a.rateDialogMinPuzzlesSolved = 3;
            a.rateDialogMaxDisplays = 1;
            a.rateDialogDelaySinceInterstitial = 30;
            a.gameCamera = camera;
            a.backgroundCamera = background;
            a.gameCube = cube;
            a.animatedPipes = pipes;
            a.gameController = game;
        });
        Add<DataManager>(null, "DataManager");
        Add<PlayerProgressManager>(null, "PlayerProgressManager");
        Add<PurchaseManager>(null, "PurchaseManager");
        Add<DailyPuzzlesManager>(null, "DailyPuzzlesManager", d =>
        {
            d.dailyPuzzlesEnabled = true;
            d.dailyPuzzleCounts = new[] { 3, 3, 3 };
            d.packColor = new Color(0.9f, 0.3f, 0.6f);
        });
        Add<PuzzleThemeManager>(null, "PuzzleThemeManager", p => p.themes = new[]
        {
            new PuzzleThemeManager.Theme
            {
                Name = "Default",
                PathColors = new[]
                {
                    "FF0000", "0000FF", "00A000", "FFFF00", "FF8000", "00FFFF", "FF00FF", "800000", "800080", "FFFFFF",
                    "A52A2A", "808000", "00FF80", "8080FF", "FFC0CB", "808080"
                }.Select(ColorUtils.ParseHex).ToArray()
            }
        });
        Add<AdsManager>(null, "AdsManager", m =>
        {
            m.gameCameras = new[] { camera, background };
            m.adProfiles = new[] { AdsManager.AdProfile.BannerPlacement.Bottom, AdsManager.AdProfile.BannerPlacement.Top }
                .Select(p => new AdsManager.AdProfile { name = "Banner" + p, weight = 1, allowInterstitials = true, bannerPlacement = p }).ToArray();
            m.bannerBottomIds = m.bannerTopIds = new AdsManager.AdmobIdentifiers { android = "ca-app-pub-XXXXXXXXXXXXXXXX/ZZZZZZZZZZ" };
            m.interstitialIds = new AdsManager.AdmobIdentifiers { android = "ca-app-pub-3333333333333333/4444444444" };
            m.unityAdsAndroidAppId = "YOUR_UNITY_ADS_GAME_ID";
            m.neverUseTestAds = true;
            m.maxInterstitialsPerSession = 3;
            m.firstAppLaunchExtraInterstitialDelay = 30;
            m.interstitialDisplayTimes = new[] { 30, 60 };
            m.allowBannersAboveScreenSizeRatio = 1.5f;
        });
        var events = Add<EventSystem>(null, "EventSystem");
        app.standaloneInputModule = events.gameObject.AddComponent<StandaloneInputModule>();

        // the UI
        var canvas = Add<Canvas>(null, "Canvas", c =>
        {
            var rect = c.gameObject.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(Screen.width, Screen.height);
            rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        });
        var manager = Add<ScreenManager>(canvas, "ScreenManager");
        var main = Panel<ScreenMain>(manager);
        Screens(manager, app, game);
        var exit = Add<PopupAskExit>(canvas, "PopupAskExit", ExitPopup);
        exit.gameObject.SetActive(false);
        manager.exitPopup = exit.gameObject;
        main._panelRate = Add<RateController>(main, "RateController", RatePopup).gameObject;
        main._panelRate.SetActive(false);
        manager.selfClosingPopups = new[] { main._panelRate, manager.GetComponentInChildren<ChangeNameController>(true).gameObject };
        Btn(main, "ButtonPlay_Click", main.ButtonPlay_Click);
        Btn(main, "OpenDailyPuzzlePack", main.OpenDailyPuzzlePack);
        Btn(main, "ScreenTimeTrial", () => ScreenManager.current.GoToScreen<ScreenTimeTrial>(null));
        Btn(main, "ScreenStore", () => ScreenManager.current.GoToScreen<ScreenStore>(null));
        Btn(main, "ScreenAbout", () => ScreenManager.current.GoToScreen<ScreenAbout>(null));
        Btn(main, "EmptyScreen", () => ScreenManager.current.GoToScreen<EmptyScreen>(null));
        // the board closes itself (SetActive(false)), as a popup over the main screen
        Btn(main, "LeaderboardController", () => ScreenManager.current.ShowPopup<LeaderboardController>(null));
        app.topBar = Add<RectTransform>(canvas, "topBar");
        app.textScreenTitle = Add<Text>(app.topBar, "textScreenTitle");
        app.toastNotification = Add<ToastNotification>(canvas, "ToastNotification", t => Add<Text>(t, "textToast").text = "+1 hint: daily bonus!");
    }

    static void Screens(ScreenManager manager, App app, GameController game)
    {
        Panel<ScreenPackList>(manager, s =>
        {
            s.baseButtonColor = Sprite("tab");
            s.highlightedButtonColor = Sprite("tab_selected");
            s.pageWidth = Screen.width;
            s.buttonBasic = Btn(s, "buttonBasic", null, ScriptLocalization.Button_Classic);
            s.button6Sides = Btn(s, "button6Sides", null, ScriptLocalization.Button_6_Sides);
            s.listsContainer = Add<RectTransform>(s, "listsContainer");
            var item = Prefab<PackListItem>("PackListItem", i =>
            {
                Button(i.gameObject);
                i.imagePieProgress = Img(i, "imagePieProgress", "pie");
                i.imageStar = Img(i, "imageStar", "star");
                i.imageLock = Img(i, "imageLock", "lock");
            });
            s.packListBasic = List(s.listsContainer, "packListBasic", item.gameObject);
            s.packList6Sides = List(s.listsContainer, "packList6Sides", item.gameObject);
        });
        Panel<ScreenLevelBrowser>(manager, s =>
        {
            var pager = Add<ScrollRectPager>(s, "ScrollRectPager");
            s.cellPool = Pool<IndexedObjectPool>(Content(pager), null, Prefab<LevelBrowserCell>("LevelBrowserCell", c =>
            {
                Button(c.gameObject).image.rectTransform.sizeDelta = new Vector2(160, 160);
                c.spriteStars = Enumerable.Range(0, 4).Select(i => Sprite("stars" + i)).ToArray();
            }).gameObject);
            Add<PagerIndicator>(s, "PagerIndicator", p =>
            {
                p.scrollRectPager = pager;
                p.dotPrefab = Prefab<Image>("Dot", d => d.sprite = Sprite("dot")).rectTransform;
                p.dotPrefab.sizeDelta = new Vector2(20, 20);
            });
        });
        app.gameScreen = Panel<ScreenGame>(manager, s =>
        {
            s.buttonPrevious = Btn(s, "buttonPrevious", () => game.GotoPreviousLevel());
            s.buttonNext = Btn(s, "buttonNext", () => game.GotoNextLevel());
            Btn(s, "UseHint", () => game.UseHint());
            s.buttonSettingsImage = Btn(s, "ToggleSettings", s.ToggleSettings).image;
            s.panelSettings = Add<RectTransform>(s, "panelSettings", p => p.gameObject.AddComponent<CanvasGroup>());
            s.imageSettingSounds = Btn(s.panelSettings, "ToggleSound", s.ToggleSound).image;
            s.imageSettingLabels = Btn(s.panelSettings, "ToggleLabels", s.ToggleLabels).image;
            s.spriteSoundOn = Sprite("sound_on");
            s.spriteSoundOff = Sprite("sound_off");
            s.panelLevelSolved = Img(s, "panelLevelSolved", "solved").rectTransform;
            s.panelLevelPerfect = Img(s, "panelLevelPerfect", "perfect").rectTransform;
        });
        Panel<ScreenTimeTrial>(manager, s =>
        {
            s.buttonEasy = Btn(s, "buttonEasy", () => s.SetDisplayedLevel(1));
            s.buttonMedium = Btn(s, "buttonMedium", () => s.SetDisplayedLevel(2));
            s.buttonHard = Btn(s, "buttonHard", () => s.SetDisplayedLevel(3));
            var times = Enumerable.Range(1, 4).Select(i => Btn(s, "buttonTime" + i, () => s.StartTimeTrial(i), "", "")).ToArray();
            (s.buttonTime1, s.buttonTime2, s.buttonTime3, s.buttonTime4) = (times[0], times[1], times[2], times[3]);
        });
        Panel<ScreenStore>(manager, s =>
        {
            foreach (var n in new[] { 10, 25, 50 })
                Btn(s, "RequestPurchaseHints" + n, () => PurchaseManager.current.RequestPurchaseHints(n));
            Btn(s, "RestorePurchases", () => PurchaseManager.current.RestorePurchases());
            s.buttonFreeHint = Btn(s, "buttonFreeHint", () => App.current.ShowVideoAd(true)).image.rectTransform;
            s.packListContainer = Add<RectTransform>(s, "packListContainer");
            s.allAccessPassContainer = Add<RectTransform>(s, "allAccessPassContainer");
            s.textAllAccessPassPrice = Add<Text>(s.buttonBuyPacks = Btn(s.allAccessPassContainer, "buttonBuyPacks", null), "textAllAccessPassPrice");
            s.categoryTitlesPool = Pool<IndexedObjectPool>(s.packListContainer, null, Prefab<Text>("CategoryTitle").gameObject);
            s.packItemsPool = Pool<IndexedObjectPool>(s.packListContainer, null, Prefab<StorePackItem>("StorePackItem", i => Button(i.gameObject)).gameObject);
        });
        Panel<ScreenAbout>(manager, s =>
        {
            s.buttonCloudSync = Add<ButtonCloudSync>(s, "buttonCloudSync", b =>
            {
                Button(b.gameObject).onClick.AddListener(s.CloudSyncButton_Click);
                b.imageOn = Img(b, "imageOn", "cloud_on");
                b.imageOff = Img(b, "imageOff", "cloud_off");
            });
            Btn(s, "ResetPackProgress", s.ResetPackProgress);
            Btn(s, "SendEmail", () => App.current.SendEmail());
        });
        Panel<ScreenInfoMessageFullscreen>(manager);
        Panel<EmptyScreen>(manager);
        var board = Panel<LeaderboardController>(manager, l =>
        {
            Set(l, "_itemPrefabs", Prefab<ItemLeaderboard>("ItemLeaderboard").gameObject);
            // renaming also closes the board, so closing the rename popup reopens it and it reloads
            var rename = Btn(l, "_changeNameBtn", () => { l.BtnClick(0); l.gameObject.SetActive(false); });
            rename.gameObject.SetActive(false);
            Set(l, "_changeNameBtn", rename);
            Btn(l, "BtnClick1", () => l.BtnClick(1));
            Btn(l, "UpdateName", l.UpdateName);
        });
        var popup = Add<ChangeNameController>(manager, "ChangeNameController", c =>
        {
            Set(c, "_myController", board);
            Set(c, "_myInput", Add<InputField>(c, "_myInput", f => f.characterLimit = 15));
            Btn(c, "BtnClick0", () => c.BtnClick(0));
            Btn(c, "BtnClick1", () => c.BtnClick(1));
        });
        popup.gameObject.SetActive(false);
        Set(board, "_changeNamePopup", popup.gameObject);
        Panel<DialogGameWon>(manager, d =>
        {
            d.buttonNextLevel = Btn(d, "buttonNextLevel", d.GotoNextPuzzle);
            Btn(d, "RestartPuzzle", d.RestartPuzzle);
            d.imageStars = Enumerable.Range(0, 3).Select(i =>
            {
                var star = Img(d, "imageStar" + i, "star_slot");
                Img(star, "star", "star");
                Img(star, "burst", "star");
                return star;
            }).ToArray();
        });
        Panel<DialogNoHintsLeft>(manager);
        Panel<DialogTimeTrialEnded>(manager, d =>
        {
            // the scene's restart button also closes the dialog (RestartPuzzle closes its own in code)
            Btn(d, "RestartTimeTrial", () => { ScreenManager.current.NavigateBack(); d.RestartTimeTrial(); });
            Btn(d, "Dismiss", d.Dismiss);
        });
    }

    static void ExitPopup(PopupAskExit p)
    {
        var scroll = Add<ScrollRectSnap>(p, "ScrollView");
        var content = Content(scroll);
        // one 600-wide page in view; the pages lie along the content from its left edge
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(600, 750);
        content.pivot = new Vector2(0, 0.5f);
        Set(p, "_scrollSnap", scroll);
        Set(p, "_transformScrollView", content);
        Set(p, "_imgCircles", Enumerable.Range(0, 3).Select(i => Img(p, "circle" + i, "dot")).ToArray());
        p._itemsMoreGame = Enumerable.Range(0, 3).Select(i => Add<ItemMoreGameScript>(content, "ItemMoreGame" + i,
            m => Btn(m, "ClickedInstall", m.ClickedInstall))).ToArray();
        Btn(p, "BtnClick0", () => p.BtnClick(0));
        Btn(p, "BtnClick1", () => p.BtnClick(1));
    }

    static void RatePopup(RateController r)
    {
        r.activeStarSprite = Sprite("star");
        r.inactiveStarSprite = Sprite("star_off");
        Set(r, "stars", Enumerable.Range(0, 5).Select(i => Btn(r, "Rate" + i, () => r.Rate(i))).ToArray());
        foreach (var i in new[] { 0, 1, 2 })
            Btn(r, "BtnClick" + i, () => r.BtnClick(i));
        r.reviewPanel = Add<RectTransform>(r, "reviewPanel");
        r.reviewPanel.gameObject.SetActive(false);
    }

    // ---- building blocks ----

    // a component on a new object under parent (a UI object stretched over its parent), or on parent itself
    // when name is null
    static T Add<T>(Component parent, string name, Action<T> init = null) where T : Component
    {
        var go = name == null ? parent.gameObject : new GameObject(name);
        if (name != null && parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            if (parent.transform is RectTransform rect)
                go.AddComponent<RectTransform>().sizeDelta = rect.sizeDelta;
        }
        var component = typeof(Transform).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() ?? go.AddComponent<T>() : go.AddComponent<T>();
        init?.Invoke(component);
        return component;
    }

    // a screen of the ScreenManager: inactive until shown, with the dialog handlers a dialog needs
    static T Panel<T>(ScreenManager manager, Action<T> init = null) where T : GUIScreen
    {
        var screen = Add(manager, typeof(T).Name, init);
        if (screen is DialogScreen)
        {
            // the full-screen background that takes the pointer from what lies under the dialog
            screen.gameObject.AddComponent<Image>().raycastTarget = true;
            screen.gameObject.AddComponent<DialogBackgroundHandler>();
            screen.gameObject.AddComponent<DialogLoadingContainerHandler>();
        }
        // the level browser starts with the scene, so its Start does not undo its first scroll
        screen.gameObject.SetActive(screen is ScreenLevelBrowser);
        return screen;
    }

    static T Prefab<T>(string name, Action<T> init = null) where T : Component
    {
        var component = Add(null, name, init);
        EngineHost.MakePrefab(component.gameObject);
        return component;
    }

    static T Pool<T>(Component parent, string name, GameObject prefab) where T : ObjectPool
    {
        var pool = Add<T>(parent, name);
        pool.prefab = prefab;
        return pool;
    }

    static PackListView List(Component parent, string name, GameObject item)
    {
        var list = Add<PackListView>(parent, name);
        list.itemsPool = Pool<IndexedObjectPool>(Content(list.gameObject.AddComponent<ScrollRect>()), null, item);
        return list;
    }

    static RectTransform Content(Component scroll)
    {
        var rect = scroll.GetComponent<ScrollRect>();
        return rect.content = Add<RectTransform>(rect, "Content");
    }

    // a button on an Image, its labels as child Texts, bound to a handler
    static Button Btn(Component parent, string name, UnityAction click, params string[] labels)
    {
        var button = Button(Add<Image>(parent, name).gameObject);
        foreach (var label in labels)
            Add<Text>(button, "label").text = label;
        if (click != null)
            button.onClick.AddListener(click);
        return button;
    }

    static Button Button(GameObject go) => go.GetComponent<Button>() ?? (go.GetComponent<Image>() ?? go.AddComponent<Image>()).gameObject.AddComponent<Button>();

    static Image Img(Component parent, string name, string sprite) => Add<Image>(parent, name, i => i.sprite = Sprite(sprite));

    static Sprite Sprite(string name) => UnityEngine.Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);

    // an inspector value of a private [SerializeField] field
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
}
