/*
 * Stand-in for the IronSource wrapper (mediation mode 3): the IronSource SDK can't be had here, so
 * this only prints each call; no banner or interstitial ever loads.
 */
using UnityEngine;

public class AdsIronSourceScript : MonoBehaviour {
    public static AdsIronSourceScript instance;

    internal bool isLoadedInterstitial;

    void Awake () {
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    internal void ShowBanner () {
        Debug.Log("Ads Iron show banner");
    }

    internal void HideBanner () {
        Debug.Log("Ads Iron hide banner");
    }

    internal void LoadInterstitial () {
        Debug.Log("Ads Iron load inter");
    }

    internal void ShowInterstitial () {
        Debug.Log("Ads Iron show inter");
    }
}
