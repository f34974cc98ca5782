/*
 * Asks Android for the screen's dots per inch through AndroidJavaClass calls. Each read walks from
 * Unity's current activity to the default display and fills a new DisplayMetrics object, so it
 * works only on Android.
 */
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// The screen density Android reports (DisplayMetrics.densityDpi).
	/// </summary>
	public static class DisplayMetricsAndroid
	{
		public static int DensityDPI
		{
			get
			{
				using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					var metrics = new AndroidJavaObject("android.util.DisplayMetrics");
					unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getWindowManager")
						.Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
					return metrics.Get<int>("densityDpi");
				}
			}
		}
	}
}
