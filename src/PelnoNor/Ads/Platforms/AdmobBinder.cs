/*
 * Adapts AdmobAdsHelper to the IAdPlatformBinder interface used by AdsManager, offering banners
 * and interstitials but no rewarded videos. Test device ids passed to the constructor are
 * registered on the helper. The helper's interstitial-dismissed event is relayed to the callback
 * stored by the latest ShowInterstitial call. ShowBanner reads the Android display density to
 * choose a banner size that fits the screen width, and returns that size's height.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

namespace PelnoNor.Ads.Platforms
{
    internal sealed class AdmobBinder : IAdPlatformBinder
    {
        readonly AdmobAdsHelper _admobAdsHelper;
        /// <summary>
        /// Replaced on each ShowInterstitial call; the relay set up in the constructor calls
        /// whichever action is stored when the ad closes.
        /// </summary>
        Action _dismissCallback;

        public bool SupportsBanners
        {
            get { return true; }
        }

        public bool SupportsInterstitials
        {
            get { return true; }
        }

        public bool SupportsRewardedVideos { get { return false; } }

        public AdmobBinder(IEnumerable<string> testDeviceIds)
        {
            _admobAdsHelper = new AdmobAdsHelper();
            if (testDeviceIds != null)
            {
                foreach (string adTestId in testDeviceIds)
                {
                    _admobAdsHelper.AddTestDevice(adTestId);
                }
            }

            _admobAdsHelper.DismissedInterstitial += (s, e) =>
            {
                if (_dismissCallback != null)
                {
                    _dismissCallback();
                }
            };
        }

        public int ShowBanner(bool show, AdPlacement adPlacement, string adIdentifier)
        {
            //Destroy only if we want to resize it (and thus recreate it) or when banner has never been displayed
            if (show && _admobAdsHelper.IsBannerDisplayed)
            {
                // A banner that is already displayed is left in place, and 0 is returned instead
                // of its height.
                return 0;
            }

            _admobAdsHelper.DestroyBanner();
            // Any existing banner is destroyed first, so hiding, a placement without banners or an
            // empty id all end with no banner and a height of 0.
            if (!show || !adPlacement.UseBanners() || string.IsNullOrEmpty(adIdentifier))
            {
                return 0;
            }

            //Banner sizes: https://developers.google.com/mobile-ads-sdk/docs/admob/banner
            //Device resolution: http://unity3d.com/fr/learn/tutorials/modules/beginner/platform-specific/android-devices
            AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");

            AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject windowService = currentActivity.Call<AndroidJavaObject>("getWindowManager");
            AndroidJavaObject display = windowService.Call<AndroidJavaObject>("getDefaultDisplay");

            display.Call("getMetrics", metrics);
            // Reads densityDpi from Android's DisplayMetrics for the current activity's display;
            // the Java objects are disposed right after.
            int densityDpi = metrics.Get<int>("densityDpi");
            display.Dispose();
            windowService.Dispose();
            currentActivity.Dispose();
            metrics.Dispose();
            unityClass.Dispose();

            //Actual screen width in Density Pixels
            //Width: http://stackoverflow.com/questions/12424623/android-screen-width-and-density
            int screenWidthDp = (int)(Screen.width / (densityDpi / 160f));

            // The leaderboard size is used only when the screen width in dp reaches its width;
            // otherwise the standard banner size is used.
            AdSize adSize = screenWidthDp >= AdSize.Leaderboard.Width ? AdSize.Leaderboard : AdSize.Banner;
            _admobAdsHelper.ShowBanner(adIdentifier, adSize, adPlacement.UseBannerTop() ? AdPosition.Top : AdPosition.Bottom);
            
            // Returns the height in dp, which AdsManager converts to pixels.
            return adSize.Height;
        }

        public void LoadInterstitial(string adIdentifier)
        {
            _admobAdsHelper.LoadInterstitial(adIdentifier);
        }

        public bool CanShowInterstitial(string adIdentifier)
        {
            return _admobAdsHelper.CanDisplayInterstitial();
        }

        public void ShowInterstitial(Action dismissCallback, string adIdentifier)
        {
            //In case the ad is not displayed (had no connection) so the callback won't be triggered
            _dismissCallback = dismissCallback;
            // The callback is stored before Show, so a close reported during Show still finds it.
            _admobAdsHelper.ShowInterstitial();
        }

        public void LoadRewardedVideo(string adIdentifier)
        {
            // The rewarded video members throw here; AdsManager sends rewarded videos to its Unity
            // Ads binder instead.
            throw new NotSupportedException();
        }

        public bool CanShowRewardedVideo(string adIdentifier)
        {            
            throw new NotSupportedException();
        }

        public bool ShowRewardedVideo(Action<bool> callback, string adIdentifier)
        {
            throw new NotSupportedException();
        }
    }
}
