using System;
using System.Collections;
using GarleVia.Libraries.Flow3D;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PelnoNor.BrareLinServer;
using PelnoNor.Ads;

public class App : BaseApp
{
    public const int StarsPerLevel = 3;

    public string supportEmail;
    public string appName;
    public string windowsStoreAppId;
    public string shareImagePath;

    [Header("Rate App Dialog")] public int rateDialogLaunchInterval;
    public int rateDialogMinSeconds;
    public int rateDialogMinPuzzlesSolved;
    public int rateDialogMaxDisplays;
    public int rateDialogDelaySinceInterstitial;

    private static readonly int[] Default_ShowNotificationAfterDays = new[] {7};

    private const int DailyNotificationFirstId = 501;

    #region Remote Settings Keys

    private const string RemoteSetting_InterstitialTimings = "interstitial_timings";
    private const string RemoteSetting_FirstInterstitialExtraDelay = "interstitial_first_lifetime_delay";
    private const string RemoteSetting_MinPuzzlesSolvedBeforeInterstitials = "interstitial_min_puzzles_solved";
    private const string RemoteSetting_MaxInterstitialsPerSession = "interstitial_max_session_displays";
    private const string RemoteSetting_AllowBannersAboveScreenRatio = "allow_banners_above_screen_ratio";
    private const string RemoteSetting_NotificationAfterDays = "notifications_after_days";

    #endregion

    [Header("Debug")]
    [Tooltip("[UNITY_EDITOR only] Sets the language of the UI.")]
    public string testLanguage;

    #region Objects

    [Header("Objects")] public Camera gameCamera;
    public Camera backgroundCamera;
    public Text textScreenTitle;
    public RectTransform topBar;
    public GameCube gameCube;
    public AnimatedPipes animatedPipes;
    public ToastNotification toastNotification;
    public GameController gameController;
    public StandaloneInputModule standaloneInputModule;
    public ScreenGame gameScreen;

    #endregion

    private LRInfoMessageManager _infoMessageManager;
    private float _lastRateDialogDisplayTime;
    public  bool _addFreeHint;

    public static App current;

    #region Unit Conversion Methods

    public int dipDragThreshold = 16;

    public float screenDpi { get; private set; }

    public bool isScreenDpiUnknown { get; private set; }

    public float screenDipWidth { get { return Screen.width / (screenDpi / 160f); } }
    public float screenDipHeight { get { return Screen.height / (screenDpi / 160f); } }

    #endregion

    public bool showTopBar
    {
        get { return topBar.gameObject.activeInHierarchy; }
        set { topBar.gameObject.SetActive(value); }
    }

    public string screenTitle
    {
        get { return textScreenTitle.text; }
        set { textScreenTitle.text = value; }
    }

    private string BrareLinServerAppId
    {
        get { return "googleplay@" + Application.identifier; }
    }

    private IEnumerator DisableAndroidImmersiveMode()
    {
        Screen.fullScreen = false;

        // Wait a few frames to detect screen size change
        yield return null;
        yield return null;
        yield return null;
        ScreenSizeObserver.current.TestScreenChanged();
    }

    protected override void Awake()
    {
        base.Awake();

        current = this;
        // Disable fullscreen mode in case app was launched in this mode
       StartCoroutine(DisableAndroidImmersiveMode());

        screenDpi = DisplayMetricsAndroid.DensityDPI;
        if (screenDpi <= 1f)
        {
            // Failed to retrieve density: assume a medium density
            screenDpi = 160f;
        }

        if (toastNotification != null) toastNotification.gameObject.SetActive(false);
        NativeUtils.nativeEvents = FindObjectOfType<NativeEvents>();

        AdsController.OnRewardedVideoComplete += OnRewardedVideoReceivedRewardEvent;
    }

    private void RemoveEvents()
    {
        AdsController.OnRewardedVideoComplete -= OnRewardedVideoReceivedRewardEvent;
    }

    private void ScheduleNotification(int days, int notificationId)
    {
        DateTime date = DateTime.Now.AddDays(days);
        string message = string.Format(ScriptLocalization.Notification_Message_Daily_Puzzles, 
            DailyPuzzlesManager.current.totalLevelCount);
        UTNotifications.Manager.Instance.ScheduleNotification(date, ScriptLocalization.Daily_Puzzles, 
            message, notificationId);
    }

    protected override void Start()
    {
        base.Start();
        Go.addTween(new GoTween(transform, 0.2f, new GoTweenConfig().scale(1), null){autoRemoveOnComplete = true});
        EventSystem.current.pixelDragThreshold = (int) Mathf.Round(dipDragThreshold * screenDpi / 160f);

        DataManager.current.soundsEnabled.ValueChanged += UpdateSoundsEnabled;
        UpdateSoundsEnabled();

        var version = NativeUtils.AppVersionName;
        if (DataManager.current.lastVersion.Value != version)
        {
            // Newer version just got installed
            DataManager.current.lastVersion.Value = version;
        }
        else
        {
            DataManager.current.appLaunchCount.Value++;
            if ((DataManager.current.appLaunchCount.Value%rateDialogLaunchInterval) == 0)
                ShowAskRateDialog(true);
        }

        Debug.Log("Log 1");

        InitializeLRServerServices();
        ScreenManager.current.ScreenDidChange += (s1, s2) =>
        {
            GameController.current.gameCube.UpdateFPS();
        };
        Debug.Log("Log 2");

        Debug.Log("Log 3");
        remoteSettings.ConfigUpdated += ApplyRemoteSettings;
        Debug.Log("Log 4");
        ApplyRemoteSettings();
        Debug.Log("Log 5");
    }

    private void ApplyRemoteSettings()
    {
        try
        {
            int[] interstitialDisplayTimes = remoteSettings.GetIntArray(RemoteSetting_InterstitialTimings);
            if (interstitialDisplayTimes != null)
            {
                AdsManager.current.interstitialDisplayTimes = interstitialDisplayTimes;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        try
        {
            AdsManager.current.minPuzzlesSolvedBeforeInterstitials = remoteSettings.GetInt(RemoteSetting_MinPuzzlesSolvedBeforeInterstitials, AdsManager.current.minPuzzlesSolvedBeforeInterstitials);
            AdsManager.current.maxInterstitialsPerSession = remoteSettings.GetInt(RemoteSetting_MaxInterstitialsPerSession, AdsManager.current.maxInterstitialsPerSession);
            AdsManager.current.firstAppLaunchExtraInterstitialDelay = remoteSettings.GetInt(RemoteSetting_FirstInterstitialExtraDelay, AdsManager.current.firstAppLaunchExtraInterstitialDelay);
            AdsManager.current.allowBannersAboveScreenSizeRatio =
                remoteSettings.GetFloat(RemoteSetting_AllowBannersAboveScreenRatio, AdsManager.current.allowBannersAboveScreenSizeRatio);

        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void TryDisplayInfoMessage(Action displayNextScreenFunc)
    {
        // Show info message dialog (if any is found)
        InfoMessage infoMessage = _infoMessageManager == null ? null : _infoMessageManager.PopNextMessageToDisplay();
        if (infoMessage != null)
        {
            ScreenManager.current.GoToScreen<ScreenInfoMessageFullscreen>(new ScreenInfoMessageFullscreen.Parameter()
            {
                message = infoMessage,
                actionAfter = displayNextScreenFunc
            });
        }
        else
        {
            displayNextScreenFunc();
        }
    }

    private void InitializeLRServerServices()
    {
        var langCode = LocalizationManager.CurrentLanguageCode;
        if (langCode == null || langCode.Length < 2) langCode = "en";
        langCode = langCode.ToLower().Substring(0, 2);
        try
        {
            _infoMessageManager = new LRInfoMessageManager(new ES2Prefs("lrinfomm", ES2Prefs.EncryptionType.None),
                BrareLinServerAppId);
            _infoMessageManager.IncrementLaunchCount();
            //For debugging purposes only !
            bool debug_onlyStaging = false;

            _infoMessageManager.CheckForUpdates(langCode, debug_onlyStaging);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    private void UpdateSoundsEnabled()
    {
        AudioListener.volume = DataManager.current.soundsEnabled.Value ? 1 : 0;
    }

    // For some reasons, iOS didn't create all UI Widgets if that panel was inactive at start
    // => Ensure panels are all active at start then disable them
    private static void InitializePanel(GameObject gameObject)
    {
        gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    public void ShowAskRateDialog(bool ignorePlayConditions = false)
    {
        var ct = Time.time;
        var lastInterstitialTime = AdsManager.current.LastInterstitialTime;

        bool displayDialog = false;
        if (DataManager.current.canShowRateDialog.Value)
        {
            if (ignorePlayConditions)
            {
                displayDialog = true;
            }
            else if (
                (ct - _lastRateDialogDisplayTime >= rateDialogMinSeconds) &&
                (DataManager.current.rateDialogDisplaysThisSession < rateDialogMaxDisplays) &&
                (DataManager.current.puzzlesSolvedThisSession >= rateDialogMinPuzzlesSolved)
            )
                if (lastInterstitialTime <= 0 || 
                    ct - lastInterstitialTime >= rateDialogDelaySinceInterstitial) 
                    displayDialog = true;
        }

        if (displayDialog)
        {
            NativeUtils.ShowConfirmNativeDialog(
                string.Format(ScriptLocalization.Format.Rate_App_Dialog_Title, appName),
                string.Format(ScriptLocalization.Format.Rate_App_Dialog_Message, appName),
                ScriptLocalization.OK, ScriptLocalization.No_Thanks,
                (res) => {if(res) GotoAppStoreRatingPage();}
            );
            DataManager.current.rateDialogDisplaysThisSession++;
            _lastRateDialogDisplayTime = Time.time;
        }
    }

    public void ShowDailyHintCredited()
    {
        Invoke("ShowDailyHintCredited_Delayed", 1f);
    }

    private void ShowDailyHintCredited_Delayed()
    {
        toastNotification.Show();
    }

    public void GotoAppStoreRatingPage()
    {
#if UNITY_WSA && !UNITY_EDITOR
	UnityEngine.WSA.Launcher.LaunchUri("ms-windows-store:reviewapp?appid=" + windowsStoreAppId);
#else
        Application.OpenURL("market://details?id=" + Application.identifier);
#endif
        DataManager.current.canShowRateDialog.Value = false;
    }

    public void SendEmail()
    {
        string marketName = "Google Play";
        Application.OpenURL(string.Format("mailto:{0}?subject={1}%20{2}%20({3})", supportEmail,
            appName.Replace(" ", "%20"), NativeUtils.AppVersionName, marketName));
    }

    public void ShareGame()
    {
    }

    private void OnRewardedVideoReceivedRewardEvent()
    {
        if(_addFreeHint) PurchaseManager.current.AddFreeHint();
        _addFreeHint = false;
    }
    
    /// <summary>
    /// Shows the video ad.
    /// </summary>
    /// <param name="addFreeHint">Whether to add a free hint after the video is complete.</param>
    public void ShowVideoAd(bool addFreeHint)
    {
        _addFreeHint = addFreeHint;
        DataManager.current.clickedFreeHint.Value = true;
        if (!AdsManager.current.ShowVideoAd())
        {
            ShowNoVideoAvailableMessage();
        }
    }

    private static void ShowNoVideoAvailableMessage()
    {
        NativeUtils.ShowNativeDialog(ScriptLocalization.Script.Sorry_No_Videos_Available, ScriptLocalization.OK);
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
}
