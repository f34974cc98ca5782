/*
 * Declares an ad platform binding: a Supports flag for each ad kind, a show call for banners, and
 * load, ready check and show calls for interstitials and rewarded videos, all keyed by an ad
 * identifier.
 */
using System;

namespace PelnoNor.Ads
{
    public interface IAdPlatformBinder
    {
        bool SupportsBanners { get; }
        bool SupportsInterstitials { get; }
        bool SupportsRewardedVideos { get; }

        int ShowBanner(bool show, AdPlacement adPlacement, string adIdentifier);

        void LoadInterstitial(string adIdentifier);
        bool CanShowInterstitial(string adIdentifier);
        void ShowInterstitial(Action dismissCallback, string adIdentifier);

        void LoadRewardedVideo(string adIdentifier);
        bool CanShowRewardedVideo(string adIdentifier);
        /// <summary>
        /// The callback takes a bool and the call itself also returns a bool; the two are separate
        /// values.
        /// </summary>
        bool ShowRewardedVideo(Action<bool> callback, string adIdentifier);
    }
}
