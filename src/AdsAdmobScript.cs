/*
 * Wraps the Google Mobile Ads banner, interstitial and rewarded video for AdMob in a singleton
 * that survives scene loads, and reports each ad event back to AdsController.instance. Awake keeps
 * the first instance and copies the log flag. It then starts a rewarded load and fills in the
 * banner and interstitial ids if either is empty. Each interstitial load and each banner show
 * throws away the previous ad object and builds a new one with a fresh request. The rewarded ad
 * reuses the shared RewardBasedVideoAd singleton. Whether a loaded banner is shown depends on
 * flags that AdsController resets before each ShowBanner.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdsAdmobScript : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake; AdsController reaches this script only through this field.
    /// </summary>
    public static AdsAdmobScript instance;

    InterstitialAd interstitialAdView;
    BannerView bannerAdView;
    [HideInInspector]
    public RewardBasedVideoAd _rewardedAds;
    /// <summary>
    /// Shared by all three ad types; every load overwrites it with a new request just before use.
    /// </summary>
    AdRequest request;

    /// <summary>
    /// True only from interstitial_AdLoaded until the next Show or reload; AdsController reads it
    /// to decide which network shows.
    /// </summary>
    internal bool isLoadedInterstitial;
    string idBanner = string.Empty;
    string idInterstitial = string.Empty;
    string idRewared = string.Empty;
    bool isLog = false;

    void Awake () {
        // A second copy, for example from reloading a scene that holds this object, destroys
        // itself, so only one set of ad objects and handlers exists.
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
            // Read from a static field that is true from its initializer, so no AdsController
            // instance is needed.
            isLog = AdsController.isLog;

            idRewared = "YOUR_ADMOB_REWARDED_UNIT_ID";
            // idRewared must be assigned before this call, because LoadRewardedVideo passes it
            // straight to LoadAd.
            LoadRewardedVideo();

            // If either id is null or empty, both are replaced together with the defaults.
            if (string.IsNullOrEmpty(idBanner) || string.IsNullOrEmpty(idInterstitial)) {
                SetId("YOUR_ADMOB_BANNER_UNIT_ID", "YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
            }
        }
    }

    /// <summary>
    /// Destroy releases the native interstitial and banner on quit; the shared rewarded ad is not
    /// destroyed here.
    /// </summary>
    void OnApplicationQuit () {
        if (interstitialAdView != null)
        {
            interstitialAdView.Destroy();
        }
        if (bannerAdView != null)
        {
            bannerAdView.Destroy();
        }
    }

    /// <summary>
    /// Ad objects that already exist keep the id they were built with, so new ids take effect on
    /// the next LoadInterstitial or ShowBanner.
    /// </summary>
    public void SetId (string _banner, string _inters) {
        if (isLog) {
            Debug.Log("Ads Admob banner: " + _banner + " | inters: " + _inters);
        }

        this.idBanner = _banner;
        this.idInterstitial = _inters;
    }

    #region INTERSTITIAL
    public void LoadInterstitial () {
        if (isLog) {
            Debug.Log("Ads Admob load inters");
        }
        Debug.Log(idInterstitial + " ID Inter");
        // Cleared first, so a Show made before the loaded callback falls back to loading instead
        // of showing an ad that is not ready.
        isLoadedInterstitial = false;
        if (interstitialAdView != null) {
            interstitialAdView.Destroy();
        }
        interstitialAdView = new InterstitialAd(idInterstitial);
        interstitialAdView.OnAdLoaded += interstitial_AdLoaded;
        interstitialAdView.OnAdClosed += interstitial_AdClosed;
        interstitialAdView.OnAdOpening += interstitial_OnAdOpening;
        interstitialAdView.OnAdLeavingApplication += interstitial_AdLeaving;
        request = new AdRequest.Builder().Build();
        // The result arrives later through interstitial_AdLoaded. No failure handler is attached,
        // so a failed load leaves isLoadedInterstitial false.
        interstitialAdView.LoadAd(request);
    }

    public void ShowInterstitial () {
        if (isLog) {
            Debug.Log("Ads Admob show inters");
        }
        Debug.Log(idInterstitial + " AAAIDINTER");
        // When nothing is ready, this call only starts a load; the ad appears later only if
        // AdsController asked to show it right away.
        if(isLoadedInterstitial) {
            interstitialAdView.Show();
            // Cleared right after Show so a repeat call cannot show the same ad again;
            // interstitial_AdClosed starts the next load.
            isLoadedInterstitial = false; 
        } else {
            LoadInterstitial();
        }
    }

    void interstitial_OnAdOpening (object sender, EventArgs e) {
        AdsController.instance._OnInterstitialOpenning();
    }

    void interstitial_AdClosed (object sender, EventArgs e) {
        // The next load starts before AdsController is told, so a fresh ad is being fetched while
        // the game resumes.
        LoadInterstitial();
        AdsController.instance._OnInterstitialClosed();
    }

    void interstitial_AdLoaded (object sender, EventArgs e) {
        // Both this flag and the controller's own flag are set here, since _OnInterstitialLoaded
        // sets the controller's isLoadedInterstitial.
        isLoadedInterstitial = true;
        AdsController.instance._OnInterstitialLoaded();
    }

    void interstitial_AdLeaving (object sender, EventArgs e) {
        AdsController.instance._OnInterstitialLeftApplication();
        Debug.Log("TurnedOff_Unity_AdMob");
    }
    #endregion

    #region BANNER
    /// <summary>
    /// Every call builds a new bottom smart banner; bannerAdView_OnAdLoaded later decides from
    /// AdsController's flags whether to call Show.
    /// </summary>
    public void ShowBanner () {
        if (isLog) {
            Debug.Log("Ads Admob show banner");
        }
        Debug.Log(idBanner + " ID banner");
        if (bannerAdView != null) {
            bannerAdView.Destroy();
        }
        bannerAdView = new BannerView(idBanner, AdSize.SmartBanner, AdPosition.Bottom);
        request = new AdRequest.Builder().Build();
        Debug.Log(idBanner + " AAAIDBANNER");
        bannerAdView.OnAdLoaded += bannerAdView_OnAdLoaded;
        bannerAdView.OnAdFailedToLoad += bannerAdView_OnAdFailedToLoad;
        bannerAdView.OnAdOpening += bannerAdView_OnAdOpening;
        bannerAdView.LoadAd(request);
    }

    public void HideBanner () {
        if (isLog) {
            Debug.Log("Ads Admob hide banner");
        }
        if (bannerAdView != null) {
            // The controller flag is cleared only when a banner exists, so HideBanner before any
            // ShowBanner changes nothing.
            AdsController.instance.isShowBannerAdmob = false;
            bannerAdView.Hide();
        }
    }

    void bannerAdView_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e) {
        // With this flag false, AdsController.HideBanner no longer sends its hide to this script.
        AdsController.instance.isShowBannerAdmob = false;
        AdsController.instance._OnBannerLoadFailed();
        Debug.Log("BannerLoadFail");
    }

    void bannerAdView_OnAdLoaded (object sender, EventArgs args) {
        // A load can finish after the game has already called HideBanner. Example: ShowBanner,
        // then HideBanner before loading ends; isShowBanner is then false, so the banner is
        // hidden. If isShowBannerFAN is already true, Show is not called and isShowBannerAdmob
        // stays false.
        if (AdsController.instance.isShowBanner) {
            if (!AdsController.instance.isShowBannerFAN) {
                AdsController.instance.isShowBannerAdmob = true;
                bannerAdView.Show();
            }
            Debug.Log("BannerLoadSuc");
        } else {
            bannerAdView.Hide();
            Debug.Log("BannerLoadFail1");
        }
    }

    void bannerAdView_OnAdOpening (object sender, EventArgs e) {

    }
    #endregion

    #region REWARDEDA
    void LoadRewardedVideo () {
        if (isLog) {
            Debug.Log("Ads Admob load rewarded");
        }
        Debug.Log(idRewared + " ID rewarded");
        // Handlers are attached only on the first call, so later reloads do not add duplicates and
        // each event reaches each handler once.
        if (_rewardedAds == null) {
            _rewardedAds = RewardBasedVideoAd.Instance;
            _rewardedAds.OnAdRewarded += _rewardedAds_OnAdRewarded;
            _rewardedAds.OnAdLoaded += _rewardedAds_OnAdLoaded;
            _rewardedAds.OnAdFailedToLoad += _rewardedAds_OnAdFailedToLoad;
            _rewardedAds.OnAdClosed += _rewardedAds_OnAdClose;
        }
        request = new AdRequest.Builder().Build();
        // The unit id is passed on every load rather than at creation, so a changed idRewared
        // applies on the next load.
        _rewardedAds.LoadAd(request, idRewared);
    }

    void _rewardedAds_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e) {
        if (isLog) {
            Debug.Log("Ads Admob load failed rewarded");
        }
    }

    void _rewardedAds_OnAdLoaded (object sender, EventArgs e) {
        if (isLog) {
            Debug.Log("Ads Admob loaded rewarded");
        }
    }

    void _rewardedAds_OnAdRewarded (object sender, Reward e) {
        if (isLog) {
            Debug.Log("Ads Admob video completed");
        }
        // This is separate from _rewardedAds_OnAdClose, so a finished video can raise both the
        // complete and the closed event.
        AdsController.instance._OnRewardedVideoComplete();
    }

    void _rewardedAds_OnAdClose (object sender, EventArgs e) {
        AdsController.instance._OnRewardedVideoClosed();
    }

    internal void ShowRewardedVideo () {
        if (isLog) {
            Debug.Log("Ads Admob show rewarded");
        }
        // When no video is ready, this call only requests one; the caller gets no event from this
        // attempt.
        if (_rewardedAds.IsLoaded()) {
            _rewardedAds.Show();
        } else {
            LoadRewardedVideo();
        }
    }
    #endregion
}
