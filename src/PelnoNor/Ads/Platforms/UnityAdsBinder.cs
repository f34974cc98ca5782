/*
 * Adapts Unity Ads to IAdPlatformBinder for rewarded videos only; the banner and interstitial
 * members throw NotSupportedException. The constructor starts initialization with the given game
 * id and test mode. ShowRewardedVideo retries initialization while the SDK is not initialized,
 * with retries throttled to one per InitializationTryInterval seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace PelnoNor.Ads.Platforms
{
    internal sealed class UnityAdsBinder : IAdPlatformBinder
    {
        private const int InitializationTryInterval = 5;
        private readonly string _gameId;
        private readonly bool _testMode;

        private float _lastAdInitializationTime;

        public bool SupportsBanners { get { return false; } }
        public bool SupportsInterstitials { get { return false; } }
        public bool SupportsRewardedVideos { get { return true; } }

        public UnityAdsBinder(string gameId, bool testMode)
        {
            _gameId = gameId;
            _testMode = testMode;
            Initialize();
        }

        private void Initialize()
        {
            // A stamp of 0 counts as never tried. Example: an attempt at 10s blocks retries until
            // 15s.
            if (_lastAdInitializationTime > 0 && Time.time - _lastAdInitializationTime < InitializationTryInterval)
            {
                return;
            }

            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(_gameId, _testMode);
                // The stamp is set only when the platform is supported, so unsupported platforms
                // are never throttled.
                _lastAdInitializationTime = Time.time;
            }
            else
            {
                Debug.Log("UnityAds: Platform not supported");
            }
        }

        public int ShowBanner(bool show, AdPlacement adPlacement, string adIdentifier)
        {
            throw new NotSupportedException();
        }

        public void LoadInterstitial(string adIdentifier)
        {
            throw new NotSupportedException();
        }

        public bool CanShowInterstitial(string adIdentifier)
        {
            throw new NotSupportedException();
        }

        public void ShowInterstitial(Action dismissCallback, string adIdentifier)
        {
            throw new NotSupportedException();
        }

        public void LoadRewardedVideo(string adIdentifier)
        {
        }

        public bool CanShowRewardedVideo(string adIdentifier)
        {
            // A null id checks the default placement.
            return adIdentifier == null ? Advertisement.IsReady() : Advertisement.IsReady(adIdentifier);
        }

        public bool ShowRewardedVideo(Action<bool> callback, string adIdentifier)
        {
            // Returns false instead of waiting; a later call can succeed once initialization
            // completes.
            if (!Advertisement.isInitialized)
            {
                Initialize();
                return false;
            }

            if (!CanShowRewardedVideo(adIdentifier))
            {
                return false;
            }

            if (adIdentifier != null)
            {
                //Show video ad with custom handler
                Advertisement.Show(adIdentifier, new ShowOptions
                {
                    resultCallback = result => { callback(result == ShowResult.Finished); }
                });
            }
            else
            {
                //Show video ad on the default placement, with the same handler
                Advertisement.Show(new ShowOptions
                {
                    resultCallback = result => { if (callback != null) callback(result == ShowResult.Finished); }
                });
            }
            // True means the video was started; its result arrives later through the callback.
            return true;
        }
    }
}
