// Stands in for Unity Ads (UnityEngine.Advertisements): a video is ready from the frame after Initialize
// (and after each show); Show "shows" it by printing, then reports it finished to the callback and listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        static int readyFrame;
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();

        public static void AddListener(IUnityAdsListener listener) => listeners.Add(listener);

        public static bool isSupported => true;
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            readyFrame = Time.frameCount + 1;
        }

        public static bool IsReady() => isInitialized && Time.frameCount >= readyFrame;
        /// <summary>
        /// The placementId is ignored.
        /// </summary>
        public static bool IsReady(string placementId) => IsReady();

        public static void Show(string placementId) => Show(placementId, null);
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);

        /// <summary>
        /// This runs whether or not Initialize was called or an ad is ready, and always reports
        /// Finished; Unity Ads plays no ad then.
        /// </summary>
        public static void Show(string placementId, ShowOptions showOptions)
        {
            EngineHost.Print("[Unity Ads] video ad" + (placementId == null ? "" : " (" + placementId + ")") + " shown to the end");
            readyFrame = Time.frameCount + 1;
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
            foreach (var listener in listeners.ToArray()) listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
        }
    }
}
