using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Counts app launches (this one included) in the player prefs.
	/// </summary>
	public class AppStats : MonoBehaviour
	{
		private const string PrefKeyLaunchCount = "appstats_launch_count";

		public static AppStats current;

		public int launchCount { get; private set; }

		private void Awake()
		{
			current = this;
			launchCount = PlayerPrefs.GetInt(PrefKeyLaunchCount, 0) + 1;
			PlayerPrefs.SetInt(PrefKeyLaunchCount, launchCount);
		}
	}
}
