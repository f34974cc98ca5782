/*
 * Ad placements as bit flags, so several can be combined.
 */
using System;

namespace PelnoNor.Ads
{
    [Flags]
    public enum AdPlacement
    {
        Interstitials = 1,
        BannerTop = 2,
        BannerBottom = 4
    }
}
