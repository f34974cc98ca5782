// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): banner, interstitial and rewarded
// video. A load completes on the next frame; showing prints through EngineHost.Print, and an
// interstitial or video closes on the frame after it (a video rewards, then closes).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            readonly AdRequest _request = new AdRequest();

            /// <summary>
            /// The device id is ignored; the plugin's builder keeps it so that the device gets test
            /// ads.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }

            public AdRequest Build() { return _request; }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize Leaderboard = new AdSize(728, 90);
        public static readonly AdSize SmartBanner = new AdSize(-1, 50); // full screen width

        AdSize(int width, int height) { Width = width; Height = height; }

        public int Width { get; }
        public int Height { get; }
    }

    public enum AdPosition { Top, Bottom }

    /// <summary>
    /// Empty here, whereas the plugin's failure arguments carry a Message and its Reward carries a
    /// Type and an Amount.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    // Runs queued actions on the next frame through a hidden object the engine updates.
    internal sealed class AdsRunner : MonoBehaviour
    {
        static AdsRunner _instance;
        static readonly List<Action> Queue = new List<Action>();

        internal static void NextFrame(Action action)
        {
            if (_instance == null)
            {
                var go = new GameObject("[GoogleMobileAds]");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AdsRunner>();
            }
            Queue.Add(action);
        }

        void Update()
        {
            var due = Queue.ToArray();
            Queue.Clear();
            foreach (var action in due) action();
        }
    }

    public class BannerView
    {
        readonly string _adUnitId;
        readonly AdPosition _position;
        bool _loaded, _shown = true, _destroyed;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening;
        /// <summary>
        /// OnAdFailedToLoad is never raised by this stub, so every banner load succeeds; the plugin
        /// raises it when no ad is served.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
            _position = position;
        }

        // A loaded banner shows unless hidden.
        public void LoadAd(AdRequest request)
        {
            AdsRunner.NextFrame(() =>
            {
                if (_destroyed) return;
                _loaded = true;
                if (_shown) EngineHost.Print("[ad] banner " + _adUnitId + " shown at " + _position);
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show() { SetShown(true); }

        public void Hide() { SetShown(false); }

        void SetShown(bool shown)
        {
            if (_loaded && !_destroyed && shown != _shown)
                EngineHost.Print("[ad] banner " + _adUnitId + (shown ? " shown at " + _position : " hidden"));
            _shown = shown;
        }

        public void Destroy() { _destroyed = true; }
    }

    public class InterstitialAd
    {
        readonly string _adUnitId;
        bool _loaded, _destroyed;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { _adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            AdsRunner.NextFrame(() =>
            {
                if (_destroyed) return;
                _loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            if (!_loaded || _destroyed) return;
            _loaded = false;
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            EngineHost.Print("[ad] interstitial " + _adUnitId);
            AdsRunner.NextFrame(() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
        }

        public void Destroy() { _destroyed = true; _loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();

        string _adUnitId;
        bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        /// <summary>
        /// Never raised here either, so a video load always succeeds one frame after LoadAd.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _adUnitId = adUnitId;
            AdsRunner.NextFrame(() =>
            {
                _loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            EngineHost.Print("[ad] rewarded video " + _adUnitId);
            AdsRunner.NextFrame(() =>
            {
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }
    }
}
