/*
 * Chooses an ad profile for the device and uses it to drive Admob banners and interstitials, plus
 * Unity Ads rewarded videos, from a scene component reached through the static current field.
 * Awake records the screen density and starts a session. Start creates the platform binders, picks
 * the profile, sizes the banner and then raises Initialized. Interstitials are limited by a
 * per-session count and a growing minimum interval, both kept in SessionData, which is replaced
 * when the app returns after a long enough pause. When a banner is shown, the game cameras' pixel
 * rects shrink by the banner height and a placeholder camera fills the freed strip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelnoNor.Ads.Platforms;
using PelnoNor.Utils;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Analytics;

namespace PelnoNor.Ads
{
    /// <summary>
    /// Each test requires every bit of the given flag to be set, so one combined placement value
    /// can report several uses.
    /// </summary>
    public static class AdPlacementExtensions
    {
        public static bool UseInterstitials(this AdPlacement placement)
        {
            return (placement & AdPlacement.Interstitials) == AdPlacement.Interstitials;
        }

        public static bool UseBannerBottom(this AdPlacement placement)
        {
            return (placement & AdPlacement.BannerBottom) == AdPlacement.BannerBottom;
        }

        public static bool UseBannerTop(this AdPlacement placement)
        {
            return (placement & AdPlacement.BannerTop) == AdPlacement.BannerTop;
        }

        /// <summary>
        /// True for a banner on either screen edge.
        /// </summary>
        public static bool UseBanners(this AdPlacement placement)
        {
            return placement.UseBannerBottom() || placement.UseBannerTop();
        }
    }

    public class AdsManager : MonoBehaviour
    {
        const string AdProfileAnalyticsEventName = "AdProfile";
        /// <summary>
        /// Seconds after an interstitial is shown before its dismiss callback is forced, in case
        /// the platform never reports the close.
        /// </summary>
        const float EnsureInterstitialDismissedDelay = 3f;

        static readonly string[] AdmobTestDeviceIds = {
            "6B463B7D1DE335BFAB7D2059B71AA133",
            "b0464b388d64b38135e161dce3f5d2b9",
            "SIMULATOR"
        };

        [Serializable]
        public class AdProfile
        {
            public enum BannerPlacement
            {
                None,
                Top,
                Bottom
            }

            public string name;
            public float weight;
            public BannerPlacement bannerPlacement;
            public bool allowInterstitials;

            /// <summary>
            /// Maps the profile settings to placement flags. Interstitials can combine with at most
            /// one banner edge, and None adds no banner flag. Example: allowInterstitials true with
            /// Bottom gives Interstitials | BannerBottom.
            /// </summary>
            public AdPlacement adPlacement
            {
                get
                {
                    AdPlacement placement = 0;
                    if (allowInterstitials)
                    {
                        placement |= AdPlacement.Interstitials;
                    }

                    if (bannerPlacement == BannerPlacement.Top)
                    {
                        placement |= AdPlacement.BannerTop;
                    }
                    else if (bannerPlacement == BannerPlacement.Bottom)
                    {
                        placement |= AdPlacement.BannerBottom;
                    }

                    return placement;
                }
            }
        }

        [Serializable]
        public sealed class AdmobIdentifiers
        {
            public string android;
            public string iOS;
            public string windowsStore;

            public string currentPlatformId { get { return android; } }
        }

        public static AdsManager current;

        [Tooltip("The cameras that will be shrinked to make space for the banner ad.")]
        public Camera[] gameCameras;

        [Tooltip("The camera that displays a background behind the banner ad (can be null).")]
        public Camera placeholderCamera;

        [Header("Ad Profiles")]
        public AdProfile[] adProfiles;
        public bool useTestAdProfile;
        public string testAdProfileName;

        [Header("Admob")]
        public AdmobIdentifiers bannerTopIds;
        public AdmobIdentifiers bannerBottomIds;
        public AdmobIdentifiers interstitialIds;

        [Header("Unity Ads")] 
        public string unityAdsAndroidAppId;
        public string unityAdsIosAppId;

        [Header("Settings")]
        [Tooltip("In some cases, interstitials could be forced e.g. Screen.dpi returns an invalid value, if this is set to " +
            "true it will display banners anyway")]
        public bool alwaysShowBanners;
        public bool neverUseTestAds;

        /// <summary>
        /// Once InterstitialsDisplayed reaches this count, no more interstitials are shown until a
        /// new session starts.
        /// </summary>
        public int maxInterstitialsPerSession;
        public int minPuzzlesSolvedBeforeInterstitials;
        /// <summary>
        /// Seconds added to the first interval of a session when AppStats reports at most one
        /// launch.
        /// </summary>
        public int firstAppLaunchExtraInterstitialDelay;
        /// <summary>
        /// Minimum seconds between interstitials, indexed by how many have already been shown this
        /// session; the last entry applies to every later one.
        /// </summary>
        public int[] interstitialDisplayTimes;

        /// <summary>
        /// The app must stay paused or unfocused for this many seconds before its next resume
        /// starts a new session.
        /// </summary>
        public int resetSessionAfterSeconds = 30 * 60;

        /// <summary>
        /// Banners are allowed only when the ratio of the long screen side to the short side is at
        /// least this value.
        /// </summary>
        public float allowBannersAboveScreenSizeRatio;

        /// <summary>
        /// Extra banner height in density pixels, converted to screen pixels with the same dpi/160
        /// scale as the banner.
        /// </summary>
        public int extraBannerMargin;

        public bool useTestVideoAds;

        /// <summary>
        /// Per-session interstitial state. LastInterstitialTime starts at the session start, so the
        /// first interval is counted from that moment.
        /// </summary>
        private sealed class SessionData
        {
            public readonly float StartTime;
            public float LastInterstitialTime;
            public int InterstitialsDisplayed;

            public SessionData(float startTime)
            {
                StartTime = startTime;
                LastInterstitialTime = startTime;
            }
        }

        private SessionData _sessionData;

        public event Action BannerHeightChanged;
        public event Action Initialized;

        /// <summary>
        /// Pending dismiss action for the last shown interstitial. CallInterstitialDismissCallback
        /// clears it, so it runs at most once, from whichever comes first: the platform close or
        /// the timeout coroutine.
        /// </summary>
        private Action _interstitialDismissCallback;

        /// <summary>
        /// Note that the device Dpi is not always correct, so we must
        /// account for the device screen size and aspect ratio as
        /// fallback metrics.
        /// </summary>
        private float _screenDpi;
        
        public float BannerHeight { get; private set; }
        
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Time.time of the last interstitial in the current session, or the session start if none
        /// has been shown.
        /// </summary>
        public float LastInterstitialTime { get { return _sessionData.LastInterstitialTime; } }

        static NativeEvents nativeEvents
        {
            get
            {
                return NativeUtils.nativeEvents;
            }
        }

        bool hasReachedInterstitialLimit
        {
            get { return _sessionData.InterstitialsDisplayed >= maxInterstitialsPerSession; }
        }

        bool hasNoAds
        {
            get { return false; }
        }

        bool canFitBannersOnScreen
        {
            get
            {
                float width = Screen.width, height = Screen.height;
                // Uses the long-to-short side ratio, so orientation does not matter; for example,
                // 1080x1920 gives about 1.78.
                float ratio = Math.Max(width, height) / Math.Min(width, height);

                return ratio >= allowBannersAboveScreenSizeRatio;
            }
        }

        bool canDisplayBanners
        {
            get
            {
                // A density below 5 dpi is treated as unreliable, so banners are refused.
                return _screenDpi >= 5 && canFitBannersOnScreen && _adPlatformBinder != null
                       && _adPlatformBinder.SupportsBanners;
            }
        }

        float finalScreenDpi
        {
            get
            {
                // Falls back to ScreenUtils.ScreenDpi when the measured density is not positive.
                return _screenDpi <= 0 ? ScreenUtils.ScreenDpi : _screenDpi;
            }
        }

        private AdProfile _adProfile;

        private AdPlatform _adPlatform;

        private IAdPlatformBinder _adPlatformBinder;
        private IAdPlatformBinder _rewardedAdPlatformBinder;

        protected virtual void Awake()
        {
            current = this;

            //Screen.dpi can sometimes return 0.0f: https://developer.xamarin.com/samples/monoforandroid/DisplayResolution/
            _screenDpi = Screen.dpi;
            _sessionData = new SessionData(Time.time);

            int densityDpi = DisplayMetricsAndroid.DensityDPI;
            // Keeps the larger of Unity's dpi and the Android density dpi, so a zero from one
            // source is replaced by the other.
            _screenDpi = Mathf.Max(_screenDpi, densityDpi);
        }

        protected virtual void Start()
        {
            _adPlatform = AdPlatform.Admob;

            switch (_adPlatform)
            {
                case AdPlatform.Admob:
                    _adPlatformBinder = new AdmobBinder(neverUseTestAds ? null : AdmobTestDeviceIds);
                    break;
            }
            // Profile selection must also come before UpdateBannerAd, which reads _adProfile.
            SetUserSpecificConfiguration(); // after the binder: canDisplayBanners asks it

            // Rewarded videos always go through Unity Ads with the Android app id, separate from
            // the Admob binder used for banners and interstitials.
            _rewardedAdPlatformBinder = new UnityAdsBinder(unityAdsAndroidAppId, useTestVideoAds);


            // Shows the banner for the chosen profile and resizes the cameras; it returns early
            // when the profile has no banner.
            UpdateBannerAd();

            // listen to Unity events if they can be accessed
            if (nativeEvents != null)
            {
                if (nativeEvents.unityBridge == null)
                {
                    nativeEvents.UnityBridgeSet += NativeEvents_OnUnityBridgeSet;
                }
                else
                {
                    NativeEvents_OnUnityBridgeSet();
                }
            }

            // Set before Initialized fires, so handlers that call ExecuteWhenInitialized run their
            // action at once.
            IsInitialized = true;

            if (Initialized != null)
            {
                Initialized();
            }
        }

        DateTime? _lastPausedAt;

        /// <summary>
        /// Pause and focus loss both record the time; the matching resume or focus gain compares
        /// against it.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                _lastPausedAt = DateTime.UtcNow;
            }
            else
            {
                OnAppDisplayedAfterPause();
            }
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                _lastPausedAt = DateTime.UtcNow;
            }
            else
            {
                OnAppDisplayedAfterPause();
            }
        }

        void OnAppDisplayedAfterPause()
        {
            if (_lastPausedAt == null)
            {
                return;
            }

            // Example: with the default 1800 seconds, a 40-minute pause starts a new session,
            // which resets the interstitial count and restarts the interval clock.
            double timespan = (DateTime.UtcNow - _lastPausedAt.Value).TotalSeconds;
            if (timespan >= resetSessionAfterSeconds)
            {
                _sessionData = new SessionData(Time.time);
            }

            // Clearing the stamp stops the second event of a pause/focus pair from repeating the
            // check.
            _lastPausedAt = null;
        }

        /// <summary>
        /// Actions registered before Start finishes are added to the Initialized event and run when
        /// Start raises it.
        /// </summary>
        public void ExecuteWhenInitialized(Action action)
        {
            if (IsInitialized)
            {
                action();
            }
            else
            {
                Initialized += action;
            }
        }

        public void LoadInterstitial(string adIdentifier)
        {
            if (hasNoAds)
            {
                return;
            }

            // _adProfile is set during Start, so this must not be called before initialization.
            if (_adProfile.adPlacement.UseInterstitials() && _adPlatformBinder != null && _adPlatformBinder.SupportsInterstitials)
            {
                _adPlatformBinder.LoadInterstitial(adIdentifier);
            }
        }

        public void ShowInterstitialIfReady(Action willDisplayInterstitial, Action onFinished)
        {
            string adIdentifier = interstitialIds.currentPlatformId;
            // When nothing is shown, onFinished runs immediately; otherwise it runs later from the
            // dismiss callback.
            if (!DoShowInterstitialIfReady(adIdentifier, willDisplayInterstitial, onFinished))//Won't finish if video ad is displayed otherwise
            {
                if (onFinished != null)
                {
                    onFinished();
                }
                _interstitialDismissCallback = null;
            }
        }

        bool DoShowInterstitialIfReady(string adIdentifier, Action willDisplayInterstitial, Action onDismiss)
        {
            int interstitialsDisplayed = _sessionData.InterstitialsDisplayed;
            // The index is clamped to the last entry, so the array needs at least one element.
            // Example: with {60, 90, 120} and 5 already shown, the interval is 120 seconds.
            int minSecondsSinceLastInterstitial = interstitialDisplayTimes[
                Math.Min(interstitialsDisplayed, interstitialDisplayTimes.Length - 1)];

            //Extra delay applied after the app is launched
            if (interstitialsDisplayed == 0 && AppStats.current.launchCount <= 1)
            {
                minSecondsSinceLastInterstitial += firstAppLaunchExtraInterstitialDelay;
            }

            if (!hasNoAds
                && _adProfile.adPlacement.UseInterstitials()
                && !hasReachedInterstitialLimit
                && (Time.time - _sessionData.LastInterstitialTime >= minSecondsSinceLastInterstitial)//Check if enough seconds have passed since we display the previous ad
                && _adPlatformBinder != null
                && _adPlatformBinder.SupportsInterstitials)
            {
                // When every check passes but no ad is loaded yet, a load is started so that a
                // later call can show it.
                if (_adPlatformBinder.CanShowInterstitial(adIdentifier))
                {
                    if (willDisplayInterstitial != null)
                    {
                        willDisplayInterstitial();
                    }

                    // The dismiss action runs onDismiss and then starts loading the next
                    // interstitial.
                    _interstitialDismissCallback = () =>
                    {
                        if (onDismiss != null)
                        {
                            onDismiss();
                        }
                        LoadInterstitial(adIdentifier);//Load again
                    };

                    // The fallback timer starts before the ad is shown, so the callback runs
                    // within EnsureInterstitialDismissedDelay seconds even if no close event
                    // arrives.
                    StartCoroutine(EnsureInterstitialDismissed());
                    _adPlatformBinder.ShowInterstitial(CallInterstitialDismissCallback, adIdentifier);
                    // The interval clock and the count are updated when the ad is shown, not when
                    // it is dismissed.
                    _sessionData.LastInterstitialTime = Time.time;
                    _sessionData.InterstitialsDisplayed++;

                    return true;
                }
                else
                {
                    LoadInterstitial(adIdentifier);
                }
            }

            return false;
        }

        IEnumerator EnsureInterstitialDismissed()
        {
            yield return new WaitForSeconds(EnsureInterstitialDismissedDelay);
            // Whichever runs first, this or the platform close, executes the callback; the other
            // finds the field already cleared.
            CallInterstitialDismissCallback();
        }

        void CallInterstitialDismissCallback()
        {
            if (_interstitialDismissCallback != null)
            {
                Action callback = _interstitialDismissCallback;
                // The callback is captured before the field is cleared and is run through the
                // main-thread dispatcher rather than inline.
                UnityMainThreadDispatcher.current.Enqueue(() => { callback(); });
                _interstitialDismissCallback = null;
            }
        }

        /// <summary>
        /// Initializes Native Ad from Java.
        /// </summary>
        void InitializeNativeBannerAd(bool show)
        {
            if (nativeEvents == null || nativeEvents.unityBridge == null)
            {
                return;
            }

            if (show)
            {
                // The height reported by the bridge is passed on as is, without the dpi scaling
                // that UpdateBannerAd applies.
                nativeEvents.unityBridge.RequestAdBannerHeight(height =>
                {
                    SetAdPlaceholderHeight(height);
                });
            }
            else
            {
                SetAdPlaceholderHeight(0);
                nativeEvents.unityBridge.RemoveBannerAds();
            }
        }

        void NativeEvents_OnUnityBridgeSet()
        {
        }

        void UpdateBannerAd()
        {
            if (_adProfile == null || _adProfile.bannerPlacement == AdProfile.BannerPlacement.None)
            {
                return;
            }

            bool show = !hasNoAds;

            bool useTopPlacement = _adProfile.adPlacement.UseBannerTop();
            AdmobIdentifiers admobIds = useTopPlacement ? bannerTopIds : bannerBottomIds;

            // The binder returns the banner height in density pixels, or 0 when it shows nothing
            // or a banner is already displayed.
            int bannerHeight = _adPlatformBinder.ShowBanner(show, _adProfile.adPlacement, admobIds.currentPlatformId);
            float cameraPlaceholderHeight = 0;
            //Note: with unit Density Pixels (DP), 1dp is equivalent to 1px on the reference screen density which is 160dpi (hence the division by 160 below)

            SetAdPlaceholderHeight(cameraPlaceholderHeight + bannerHeight * (finalScreenDpi / 160f));
        }

        void SetAdPlaceholderHeight(float height)
        {
            // A height at or below zero becomes 0, with no margin added. Example: a 50dp banner at
            // 480 dpi is 150px; with extraBannerMargin 4, another 12px is added, so BannerHeight
            // is 162.
            BannerHeight = height <= 0 ? 0 : height + extraBannerMargin * (finalScreenDpi / 160f);

            Rect gameRect, placeholderRect;
            if (_adProfile.adPlacement.UseBannerTop())
            {
                // Unity pixel rects start at the bottom, so a top banner keeps the game at y 0 and
                // puts the placeholder above it; a bottom banner shifts the game up by the banner
                // height.
                gameRect = new Rect(0, 0, Screen.width, Screen.height - BannerHeight);
                placeholderRect = new Rect(0, gameRect.height, gameRect.width, BannerHeight);
            }
            else if (_adProfile.adPlacement.UseBannerBottom())
            {
                gameRect = new Rect(0, BannerHeight, Screen.width, Screen.height - BannerHeight);
                placeholderRect = new Rect(0, 0, gameRect.width, BannerHeight);
            }
            else
            {
                gameRect = new Rect(0, 0, Screen.width, Screen.height);
                placeholderRect = Rect.zero;
            }

            // Every game camera gets the same rect.
            foreach (Camera gameCamera in gameCameras)
            {
                gameCamera.pixelRect = gameRect;
            }

            if (placeholderCamera != null)
            {
                placeholderCamera.pixelRect = placeholderRect;
            }

            //Notify game scene containing ad that banner height changed
            if (ScreenSizeObserver.current != null)
            {
                ScreenSizeObserver.current.FireSizeChanged();
            }

            if (BannerHeightChanged != null)
            {
                BannerHeightChanged();
            }
        }

        void SetUserSpecificConfiguration()
        {
            if (useTestAdProfile)
            {
                // The test profile is matched by exact name; if the name is absent, an exception
                // is thrown and Start stops.
                _adProfile = adProfiles.FirstOrDefault(p => p.name == testAdProfileName);
                if (_adProfile == null)
                {
                    throw new Exception("Can't find test ad profile with name \"" + testAdProfileName + "\"");
                }

                Debug.Log("Using test ad profile: " + _adProfile.name);
            }
            else if (!alwaysShowBanners && !canDisplayBanners)
            {
                //Exit when banners can't be displayed because the screen respect metrics are unreliable
                _adProfile = new AdProfile
                {
                    name = "InterstitialsForced",
                    allowInterstitials = true,
                    bannerPlacement = AdProfile.BannerPlacement.None
                };
            }
            else
            {
                //Select remote config based on weighted randomization
                float weightSum = adProfiles.Sum(p => p.weight);
                // Scales the device's normalized id by the weight total to pick a point on the
                // cumulative weights. Example: with weights 1 and 3 and a value of 0.5, the point
                // is 2, which passes 1 and falls within 4, so the second profile is chosen.
                float intervalToMatch = BaseApp.current.normalizedUniqueDeviceId * weightSum;

                float intervalHighBound = 0;
                foreach (AdProfile profile in adProfiles)
                {
                    intervalHighBound += profile.weight;
                    if (intervalToMatch <= intervalHighBound)
                    {
                        _adProfile = profile;
                        // The chosen profile name is sent as an analytics custom event.
                        UnityEngine.Analytics.Analytics.CustomEvent(AdProfileAnalyticsEventName, new Dictionary<string, object>
                        {
                            {AdProfileAnalyticsEventName, _adProfile.name}
                        });
                        break;
                    }
                }
                if (_adProfile == null)  // not supposed to happen but last case studied
                {
                    // Falls back to the last profile when no interval matched; Last throws if
                    // adProfiles is empty.
                    _adProfile = adProfiles.Last();
                }
            }
        }

        public bool ShowVideoAd(Action<bool> callback = null)
        {
            // Uses the Unity Ads default placement. Returns false when no video is ready or the
            // binder declines, and true once a video has started; the callback later receives
            // whether it finished.
            return _rewardedAdPlatformBinder != null && _rewardedAdPlatformBinder.CanShowRewardedVideo(null) && _rewardedAdPlatformBinder.ShowRewardedVideo(callback, null);
        }
    }
}
