using System;
using System.Collections.Generic;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// A leaderboard or achievement identifier per platform (this build: Google Play Games).
	/// </summary>
	[Serializable]
	public class SocialIDs
	{
		public string googlePlay;
	}

	/// <summary>
	/// Hands scores and achievement progress on to Unity's Social API. Progress (0 to 1) is reported
	/// as a percentage, and only once it has grown by the given step since the last report, unless
	/// ForceProgressReports is set.
	/// </summary>
	public class SocialManager : MonoBehaviour
	{
		public static SocialManager current;

		public bool ForceProgressReports { get; set; }

		private readonly Dictionary<string, double> _reportedProgress = new Dictionary<string, double>();

		protected virtual void Awake()
		{
			current = this;
		}

		public void ReportScore(SocialIDs id, long score)
		{
			Social.ReportScore(score, id.googlePlay, success => { });
		}

		public void ReportProgress(SocialIDs id, double progress, int percentStep)
		{
			double percent = Math.Min(100.0, Math.Floor(progress * 100.0));
			double reported;
			if (!ForceProgressReports && _reportedProgress.TryGetValue(id.googlePlay, out reported) &&
			    percent < Math.Min(100.0, reported + percentStep))
			{
				return;
			}
			_reportedProgress[id.googlePlay] = percent;
			Social.ReportProgress(id.googlePlay, percent, success => { });
		}
	}
}
