/*
 * Drives AdX ad units through the same Google Mobile Ads banner, interstitial and rewarded APIs,
 * as a singleton that survives scene loads and forwards events to AdsController.instance. Awake
 * keeps the first instance, starts a rewarded load, and supplies banner and interstitial ids if
 * either is empty. AdsController uses this script when its mode is MODE_ADX. Interstitial loads
 * and banner shows rebuild their ad object each time, and the loaded callbacks set the readiness
 * flags both here and in AdsController. A failed rewarded load is passed on to AdsController as a
 * failure event.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdsAdxScript : MonoBehaviour {
    /// <summary>
    /// Assigned once in Awake; other scripts reach this component only through it.
    /// </summary>
    public static AdsAdxScript instance;

    InterstitialAd interstitialAdView;
    BannerView bannerAdView;
    [HideInInspector]
    public RewardBasedVideoAd _rewardedAds;
    AdRequest request;

    /// <summary>
    /// True from interstitial_AdLoaded until ShowInterstitial or the next LoadInterstitial clears
    /// it.
    /// </summary>
    internal bool isLoadedInterstitial;
    string idBanner = string.Empty;
    string idInterstitial = string.Empty;
    string idRewared = string.Empty;
    bool isLog = false;

    void Awake () {
        // Later copies remove themselves immediately, so ad objects and handlers are never
        // duplicated.
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
            isLog = AdsController.isLog;

            idRewared = "YOUR_ADX_REWARDED_UNIT_ID";
            // Started in Awake so a video may be ready before the first ShowRewardedVideo; it
            // needs idRewared to be set first.
            LoadRewardedVideo();

            // Defaults are used if either id is null or empty; both are set together.
            if (string.IsNullOrEmpty(idBanner) || string.IsNullOrEmpty(idInterstitial)) {
                SetId("YOUR_ADX_BANNER_UNIT_ID", "YOUR_ADX_INTERSTITIAL_UNIT_ID");
            }
        }
    }

    void OnApplicationQuit () {
        if (interstitialAdView != null) {
            interstitialAdView.Destroy();
        }
        if (bannerAdView != null) {
            bannerAdView.Destroy();
        }
    }

    public void SetId (string _banner, string _inters) {
        if (isLog) {
            Debug.Log("GARSADEX_BANNERID_" + _banner + "_INTERS_" + _inters);
        }

        this.idBanner = _banner;
        this.idInterstitial = _inters;
    }

    #region INTERSTITIAL
    public void LoadInterstitial () {
        if (isLog) {
            Debug.Log("GARSADEX_LOAD_INTERS_ADX" + idInterstitial);
        }
        // Cleared before the new request, so ShowInterstitial reloads instead of showing while the
        // load is pending.
        isLoadedInterstitial = false;
        if (interstitialAdView != null) {
            interstitialAdView.Destroy();
        }
        // A new ad object gets a new set of handlers; the previous object was destroyed just
        // above.
        interstitialAdView = new InterstitialAd(idInterstitial);
        interstitialAdView.OnAdLoaded += interstitial_AdLoaded;
        interstitialAdView.OnAdClosed += interstitial_AdClosed;
        interstitialAdView.OnAdOpening += interstitial_OnAdOpening;
        interstitialAdView.OnAdLeavingApplication += interstitial_AdLeaving;
        request = new AdRequest.Builder().Build();
        interstitialAdView.LoadAd(request);
    }

    public void ShowInterstitial () {
        if (isLog) {
            Debug.Log("GARSADEX_SHOW_INTERS_ADX_" + idInterstitial);
        }
        if(isLoadedInterstitial) {
            interstitialAdView.Show();
            // Reset after showing so the same ad is not shown twice; the close handler loads the
            // next one.
            isLoadedInterstitial = false; 
        } else {
            LoadInterstitial();
        }
    }

    void interstitial_OnAdOpening (object sender, EventArgs e) {
        AdsController.instance._OnInterstitialOpenning();
    }

    void interstitial_AdClosed (object sender, EventArgs e) {
        // Reloading before notifying keeps a new interstitial on its way while the game resumes.
        LoadInterstitial();
        AdsController.instance._OnInterstitialClosed();
    }

    void interstitial_AdLoaded (object sender, EventArgs e) {
        // The local flag is set before the controller is told, so a show-now request from the
        // controller can show this ad right away.
        isLoadedInterstitial = true;
        AdsController.instance._OnInterstitialLoaded();
    }

    void interstitial_AdLeaving (object sender, EventArgs e) {
        AdsController.instance._OnInterstitialLeftApplication();
    }
    #endregion

    #region BANNER
    /// <summary>
    /// Each call discards any earlier banner and loads a new one. Visibility is settled in
    /// bannerAdView_OnAdLoaded once loading ends.
    /// </summary>
    public void ShowBanner () {
        if (isLog) {
            Debug.Log("GARSADEX_SHOW_BANNER_ADX_" + idBanner);
        }

        if (bannerAdView != null) {
            bannerAdView.Destroy();
        }
        bannerAdView = new BannerView(idBanner, AdSize.SmartBanner, AdPosition.Bottom);
        request = new AdRequest.Builder().Build();
        Debug.Log(idBanner + " GARSADEX_BANNER");
        bannerAdView.OnAdLoaded += bannerAdView_OnAdLoaded;
        bannerAdView.OnAdFailedToLoad += bannerAdView_OnAdFailedToLoad;
        bannerAdView.OnAdOpening += bannerAdView_OnAdOpening;
        bannerAdView.LoadAd(request);
    }

    public void HideBanner () {
        if (isLog) {
            Debug.Log("GARSADEX_HIDE_BANNER_ADX");
        }
        if (bannerAdView != null) {
            // Only set when a banner object exists, so a hide before any show leaves the flags
            // unchanged.
            AdsController.instance.isShowBannerAdx = false;
            bannerAdView.Hide();
        }
    }

    void bannerAdView_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e) {
        // Clearing the flag keeps AdsController.HideBanner from choosing this network.
        AdsController.instance.isShowBannerAdx = false;
        AdsController.instance._OnBannerLoadFailed();
    }

    void bannerAdView_OnAdLoaded (object sender, EventArgs args) {
        // If the game hid banners while this one was loading, the banner is hidden on arrival. A
        // FAN banner marked as showing keeps Show from being called and isShowBannerAdx false.
        if (AdsController.instance.isShowBanner) {
            if (!AdsController.instance.isShowBannerFAN) {
                AdsController.instance.isShowBannerAdx = true;
                bannerAdView.Show();
            }
        } else {
            bannerAdView.Hide();
        }
    }

    void bannerAdView_OnAdOpening (object sender, EventArgs e) {

    }
    #endregion

    #region REWARDEDA
    void LoadRewardedVideo () {
        if (isLog) {
            Debug.Log("GARSADEX_REWARDED_" + idRewared);
        }
        // Handlers are attached only on the first call, so repeated reloads add no duplicate
        // subscriptions.
        if (_rewardedAds == null) {
            _rewardedAds = RewardBasedVideoAd.Instance;
            _rewardedAds.OnAdRewarded += _rewardedAds_OnAdRewarded;
            _rewardedAds.OnAdLoaded += _rewardedAds_OnAdLoaded;
            _rewardedAds.OnAdFailedToLoad += _rewardedAds_OnAdFailedToLoad;
            // Fires on close whether or not the reward was earned, and reports to AdsController as
            // a plain close.
            _rewardedAds.OnAdClosed += _rewardedAds_OnAdRewardNotComplete;
        }
        request = new AdRequest.Builder().Build();
        _rewardedAds.LoadAd(request, idRewared);
    }

    void _rewardedAds_OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e) {
        if (isLog) {
            Debug.Log("GARSADEX_REWARDED_FAIL_TO_LOAD_ADX");
        }
        // Lets game code react when no AdX video could be loaded.
        AdsController.instance._OnRewardedVideoFailed();
    }

    void _rewardedAds_OnAdLoaded (object sender, EventArgs e) {
        if (isLog) {
            Debug.Log("GARSADEX_REWARDED_LOADED_ADX");
        }
    }

    void _rewardedAds_OnAdRewarded (object sender, Reward e) {
        if (isLog) {
            Debug.Log("GARSADEX_REWARDED_COMPLETE_ADX");
        }
        
        // Raised when the reward is earned; the close handler still runs afterwards, so listeners
        // may receive both events.
        AdsController.instance._OnRewardedVideoComplete();
    }

    void _rewardedAds_OnAdRewardNotComplete (object sender, EventArgs e) {
        if (isLog) {
            Debug.Log("GARSADEX_REWARDED_NOT_COMPLETE_ADX");
        }

        AdsController.instance._OnRewardedVideoClosed();
    }

    internal void ShowRewardedVideo () {
        // Only a ready video is shown. Otherwise a reload starts and this call shows nothing.
        if (_rewardedAds.IsLoaded()) {
            if (isLog) {
                Debug.Log("GARSADEX_REWARDED_SHOW_ADX");
            }
            _rewardedAds.Show();
        } else {
            if (isLog) {
                Debug.Log("GARSADEX_REWARDED_RELOAD_ADX");
            }
            LoadRewardedVideo();
        }
    }
    #endregion
}
