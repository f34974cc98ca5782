/*
 * Holds FAN placement ids and the interstitial ready flag that AdsController checks in its
 * combined AdMob and FAN mode. Awake keeps the first instance, takes its log flag from
 * BaseService.isLog, and fills both ids if either is empty. The banner and interstitial methods
 * only log; LoadInterstitial also resets the ready flag.
 */
using UnityEngine;

public class AdsFANScript : MonoBehaviour {
    public static AdsFANScript instance;

	/// <summary>
	/// AdsController reads this to choose between FAN and AdMob; LoadInterstitial resets it to
	/// false.
	/// </summary>
	internal bool isLoadedInterstitial;
	string idFANBanner = string.Empty;
	string idFANInterstitial = string.Empty;
    bool isLog = true;

    void Awake () {
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
            // The log setting comes from BaseService here, unlike the other ad scripts.
            isLog = BaseService.isLog;

            if (string.IsNullOrEmpty(idFANBanner) || string.IsNullOrEmpty(idFANInterstitial)) {
                if (isLog) {
                    Debug.Log("AAAA Ads FAN auto update");
                }
                idFANBanner = "YOUR_FAN_BANNER_PLACEMENT_ID";
                idFANInterstitial = "YOUR_FAN_INTERSTITIAL_PLACEMENT_ID";
            }
        }
    }

    /// <summary>
    /// Replaces both ids without checks, so the Awake defaults apply only until this is called.
    /// </summary>
    public void SetId (string _banner, string _inters) {
        this.idFANBanner = _banner;
        this.idFANInterstitial = _inters;
    }

    #region BANNER
    internal void ShowBanner () {
        if (isLog) {
            Debug.Log("AAAA Ads FAN Show Banner");
        }
    }

    internal void HideBanner () {
        if (isLog) {
            Debug.Log("AAAA Ads FAN Hide Banner");
        }
    }
    #endregion

    #region INTERSTITIAL
    internal void LoadInterstitial () {
        if (isLog) {
            Debug.Log("AAAA Ads FAN load inter");
        }
        isLoadedInterstitial = false;
    }

    internal void ShowInterstitial () {
        if (isLog) {
            Debug.Log("AAAA Ads FAN inter show");
        }
    }
    #endregion

    void OnApplicationQuit () {
    }
}
