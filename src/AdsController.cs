/*
 * Sends banner and interstitial requests to the ad network scripts picked by a mode id, and
 * re-raises network callbacks as static events for game code. SetModeActive picks the mode; until
 * it runs, _modeId is 0, which selects AdMob alone. The network scripts call back through the
 * underscore methods, which set the shared banner and interstitial flags that ShowBanner,
 * HideBanner and ShowInterstitial read. Rewarded video is shown and checked through
 * AdsUnityScript, while the network scripts' rewarded callbacks raise the same rewarded events.
 */
using UnityEngine;

public class AdsController : MonoBehaviour {
    public delegate void InterstitialEvent();
    public delegate void RewardedEvent();

    /// <summary>
    /// Values for SetModeActive. For any other value, banner and interstitial calls only log and
    /// update flags.
    /// </summary>
    const int MODE_ADMOB = 0;
    const int MODE_ADMOB_FAN = 1;
    const int MODE_ADX = 2;
    const int MODE_IRON = 3;

    public static AdsController instance;
    
    /// <summary>
    /// The game's wish for a banner; network scripts read it when a banner finishes loading, to
    /// decide whether to show or hide it.
    /// </summary>
    internal bool isShowBanner;
    /// <summary>
    /// These per-network flags record which banner is on screen. Network scripts set them, and
    /// HideBanner uses them to choose what to hide.
    /// </summary>
    internal bool isShowBannerAdmob;
    internal bool isShowBannerFAN;
    internal bool isShowBannerAdx;
    internal bool isShowBannerIron;

    /// <summary>
    /// Set by LoadInterstitial(true); _OnInterstitialLoaded then shows the ad as soon as any
    /// network reports a load, and clears it.
    /// </summary>
    internal bool isShowInterstitial;
    /// <summary>
    /// Set by any network's loaded callback and cleared as soon as a show is attempted.
    /// </summary>
    internal bool isLoadedInterstitial;
    internal bool isClickedAds;
    int _modeId;
    /// <summary>
    /// Static, so the network scripts can read it without an instance.
    /// </summary>
    public static bool isLog = true;

    public static int rewardedRevealStep = 2;

    /// <summary>
    /// Static events, so listeners can subscribe from any scene through the class itself.
    /// </summary>
    public static event RewardedEvent OnRewardedVideoFailed;
    public static event RewardedEvent OnRewardedVideoClosed;
    public static event RewardedEvent OnRewardedVideoComplete;
    public static event InterstitialEvent OnInterstitialOpening;
    public static event InterstitialEvent OnInterstitialClosed;
    public static event InterstitialEvent OnInterstitialLeftApplication;

	void Awake () { 
        // Later copies destroy themselves, so the flags live in a single instance.
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
            isLog = true;
        }
    }

    #region BANNER
    internal void SetModeActive (int _modeActive) {
        this._modeId = _modeActive;
        if (isLog) {
            Debug.Log("AAAA modeAdsmeidation=" + _modeId);
        }
    }

    internal void ShowBanner() {
        if (isLog) {
            Debug.Log("AAAA call show banner " + _modeId);
        }
        
        // Every network flag is cleared before any load starts, so only a network whose banner
        // loads and is shown sets its flag again.
        isShowBannerAdmob = false;
        isShowBannerFAN = false;
        isShowBannerAdx = false;
        isShowBannerIron = false;
        isShowBanner = true;

        if (_modeId == MODE_ADMOB) {
            if (isLog) {
                Debug.Log("AAAA load only Admob");
            }
            AdsAdmobScript.instance.ShowBanner();
        } else if (_modeId == MODE_ADMOB_FAN) {
            if (isLog) {
                Debug.Log("AAAA load Admob + FAN");
            }
            // In the combined mode both banners load. The AdMob script shows its banner only if
            // isShowBannerFAN is still false when its load finishes.
            AdsFANScript.instance.ShowBanner();
            AdsAdmobScript.instance.ShowBanner();
        } else if (_modeId == MODE_ADX) {
            if (isLog) {
                Debug.Log("AAAA load AdX");
            }
            AdsAdxScript.instance.ShowBanner();
        } else if (_modeId == MODE_IRON) {
            if (isLog) {
                Debug.Log("AAAA load Iron");
            }
            AdsIronSourceScript.instance.ShowBanner();
        }
    }

    internal void HideBanner() {
        if (isLog) {
            Debug.Log("AAAA call hide banner " + _modeId);
        }

        // Cleared first, so a banner still loading hides itself when its load callback runs.
        isShowBanner = false;
        // Checks the networks in a fixed order and hides only the first one whose flag is set.
        if (isShowBannerFAN) {
            AdsFANScript.instance.HideBanner();
        } else if (isShowBannerAdmob) {
            AdsAdmobScript.instance.HideBanner();
        } else if (isShowBannerAdx) {
            AdsAdxScript.instance.HideBanner();
        } else if (isShowBannerIron) {
            AdsIronSourceScript.instance.HideBanner();
        }
    }

    internal void _OnBannerLoadFailed() {
    }

    internal void _OnBannerClicked() {
        isClickedAds = true;
    }
    #endregion

    #region INTERSTITIAL
    internal void LoadInterstitial(bool isShowNow = false) {
        Debug.Log("LoadInterstitial");
        // With isShowNow true, _OnInterstitialLoaded shows an ad as soon as any network reports it
        // loaded.
        isClickedAds = false;
        this.isShowInterstitial = isShowNow;
        if (isLog) {
            Debug.Log("AAAA call load inter " + _modeId);
        }
        if (_modeId == MODE_ADMOB) {
            AdsAdmobScript.instance.LoadInterstitial();
        } else if (_modeId == MODE_ADMOB_FAN) {
            // Each network is asked to load only when it has nothing ready. A ready ad is kept,
            // since AdMob's LoadInterstitial destroys the current ad.
            if (!AdsFANScript.instance.isLoadedInterstitial) {
                AdsFANScript.instance.LoadInterstitial();
                if (isLog) {
                    Debug.Log("AAAA load inter FAN");
                }
            }
            if (!AdsAdmobScript.instance.isLoadedInterstitial) {
                AdsAdmobScript.instance.LoadInterstitial();
                if (isLog) {
                    Debug.Log("AAAA load inter Admob");
                }
            }
        } else if (_modeId == MODE_ADX) {
            AdsAdxScript.instance.LoadInterstitial();
            if (isLog) {
                Debug.Log("AAAA load inter Adx");
            }
        } else if (_modeId == MODE_IRON) {
            AdsIronSourceScript.instance.LoadInterstitial();
            if (isLog) {
                Debug.Log("AAAA load inter iron");
            }
        }
    }

    internal void ShowInterstitial() {
        if (isLog) {
            Debug.Log("AAAA Show inter ");
        }
        // When the controller flag is false, a load starts with show-now off, so this call shows
        // nothing.
        if (isLoadedInterstitial) {
            isLoadedInterstitial = false;
            if (_modeId == MODE_ADMOB) {
                AdsAdmobScript.instance.ShowInterstitial();
            } else if (_modeId == MODE_ADMOB_FAN) {
                // FAN is preferred. If it has nothing ready, a FAN load restarts and AdMob shows
                // if ready, otherwise AdMob starts loading.
                if (AdsFANScript.instance.isLoadedInterstitial) {
                    AdsFANScript.instance.ShowInterstitial();
                } else {
                    AdsFANScript.instance.LoadInterstitial();
                    if (AdsAdmobScript.instance.isLoadedInterstitial) {
                        AdsAdmobScript.instance.ShowInterstitial();
                    } else {
                        AdsAdmobScript.instance.LoadInterstitial();
                    }
                }
            } else if (_modeId == MODE_ADX) {
                AdsAdxScript.instance.ShowInterstitial();
            } else if (_modeId == MODE_IRON) {
                AdsIronSourceScript.instance.ShowInterstitial();
            }
        } else {
            LoadInterstitial(false);
        }
    }

    internal void _OnInterstitialLoadFailed() {
        BeginScenceController.isViewedAds = true;
    }

    /// <summary>
    /// Every network's loaded callback ends up here. With show-now set, both flags are cleared
    /// first. Then FAN, AdMob, AdX and IronSource are checked in turn, and Show is called on each
    /// one that reports a ready ad.
    /// </summary>
    internal void _OnInterstitialLoaded() {
        isLoadedInterstitial = true;
        Debug.Log("AAAAAAA_Loaded");
        if (isShowInterstitial) {
            isLoadedInterstitial = false;
            isShowInterstitial = false;
            if (AdsFANScript.instance.isLoadedInterstitial) {
                AdsFANScript.instance.ShowInterstitial();
            } else if (AdsAdmobScript.instance.isLoadedInterstitial) {
                AdsAdmobScript.instance.ShowInterstitial();
            }
            if (AdsAdmobScript.instance.isLoadedInterstitial) {
                AdsAdmobScript.instance.ShowInterstitial();
            }
            if (AdsAdxScript.instance.isLoadedInterstitial) {
                AdsAdxScript.instance.ShowInterstitial();
            }
            if (AdsIronSourceScript.instance.isLoadedInterstitial) {
                AdsIronSourceScript.instance.ShowInterstitial();
            }
        }
    }
    
    internal void _OnInterstitialClosed() {
        BeginScenceController.isViewedAds = true;
        OnInterstitialClosed();
    }
    
    internal void _OnInterstitialOpenning() {
        BeginScenceController.isViewedAds = true;
        OnInterstitialOpening();
        int i = UnityEngine.Random.Range (0, 101);
    }

    internal void _OnInterstitialLeftApplication() {
        OnInterstitialLeftApplication();
    }

    internal void _OnInterstitialClicked() {
        isClickedAds = true;
        Debug.Log ("Clicked");
    }
    #endregion

    #region REWARDED VIDEO
    /// <summary>
    /// Rewarded video always goes through AdsUnityScript, whatever _modeId is.
    /// </summary>
    internal void ShowRewardVideo () {
        AdsUnityScript.instance.ShowRewardedVideoAds();
    }

    internal void _OnRewardedVideoFailed () {
        OnRewardedVideoFailed();
    }

    internal void _OnRewardedVideoClosed () {
        OnRewardedVideoClosed();
    }

    internal void _OnRewardedVideoComplete () {
        OnRewardedVideoComplete();
    }

    /// <summary>
    /// Readiness comes from AdsUnityScript, not from the AdMob or AdX rewarded ads.
    /// </summary>
    public bool IsLoaded () {
        return AdsUnityScript.instance.IsUnityRewardAdsReady();
    }
    #endregion
}
