/*
 * Unity Ads rewarded videos for AdsController. It listens to every Unity Ads show, so a video that
 * plays to the end, whoever started it, reaches AdsController as a completed rewarded video.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsUnityScript : MonoBehaviour, IUnityAdsListener {
    public static AdsUnityScript instance;

    const string idRewarded = "rewardedVideo";

    void Awake () {
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
            Advertisement.AddListener(this);
        }
    }

    internal void ShowRewardedVideoAds () {
        Advertisement.Show(idRewarded);
    }

    internal bool IsUnityRewardAdsReady () {
        return Advertisement.IsReady(idRewarded);
    }

    public void OnUnityAdsDidFinish (string placementId, ShowResult showResult) {
        if (showResult == ShowResult.Finished) {
            AdsController.instance._OnRewardedVideoComplete();
        }
    }
}
