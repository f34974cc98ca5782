/*
 * Wraps the Google Mobile Ads interstitial and banner objects for one caller and adds every
 * registered test device to each ad request it builds. An interstitial is loaded, checked with
 * CanDisplayInterstitial, then shown once. Showing drops the reference so the next load creates a
 * fresh ad, and closing the ad destroys it and raises DismissedInterstitial. At most one banner
 * exists at a time, because ShowBanner destroys any previous banner before creating the next.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine.Analytics;

namespace PelnoNor.Ads
{
    public class AdmobAdsHelper
    {
        /// <summary>
        /// Raised from the close handler of each loaded interstitial, after that ad has been
        /// destroyed.
        /// </summary>
        public event EventHandler DismissedInterstitial;

        private readonly List<string> _testDeviceIds = new List<string>();

        private InterstitialAd _interstitial;
        private BannerView _bannerView;

        public void AddTestDevice(string deviceId)
        {
            _testDeviceIds.Add(deviceId);
        }

        public void LoadInterstitial(string adUnitId)
        {
            // Skips loading when no unit id is given or a loaded ad is already waiting, so a ready
            // ad is never replaced by a new request.
            if (string.IsNullOrEmpty(adUnitId) || CanDisplayInterstitial())
            {
                return;
            }

            var adRequestBuilder = new AdRequest.Builder();
            foreach (string testDeviceId in _testDeviceIds)
            {
                adRequestBuilder.AddTestDevice(testDeviceId);
            }

            _interstitial = new InterstitialAd(adUnitId);
            _interstitial.OnAdClosed += (s, e) => { ((InterstitialAd)s).Destroy(); DismissedInterstitial(this, EventArgs.Empty); };

            _interstitial.LoadAd(adRequestBuilder.Build());
        }
        
        public bool CanDisplayInterstitial()
        {
            return _interstitial != null && _interstitial.IsLoaded();//Admob Interstitials automatically expire after a period of time; however, it is safe to call Load if an Interstitial object already exists.
        }
        
        public void ShowInterstitial()
        {
            if (_interstitial != null)
            {
                _interstitial.Show();
                // Clearing the reference makes CanDisplayInterstitial false and lets the next
                // LoadInterstitial build a new ad object.
                _interstitial = null;
            }
        }

        //See here for how to get AdSize: https://googlemobileadssdk.firebaseapp.com/en/play/docs/play-framework-guide#ad-sizes
        public void ShowBanner(string admobUnitId, AdSize adSize, AdPosition adPosition)
        {
            var requestBuilder = new AdRequest.Builder();
            foreach (string testDeviceId in _testDeviceIds)
            {
                requestBuilder.AddTestDevice(testDeviceId);
            }

            DestroyBanner();
            _bannerView = new BannerView(admobUnitId, adSize, adPosition);
            _bannerView.LoadAd(requestBuilder.Build());
        }

        public void DestroyBanner()
        {
            if (_bannerView != null)
            {
                _bannerView.Hide();
                _bannerView.Destroy();
                _bannerView = null;
            }
        }

        public bool IsBannerDisplayed
        {
            // True from ShowBanner until DestroyBanner, whether or not the banner request has
            // finished loading.
            get { return _bannerView != null; }
        }
    }
}
