using System;
using UnityEngine;

namespace PelnoNor.Utils
{
	/// <summary>
	/// Reports errors the app recovers from; this build has no crash service, so they go to the log.
	/// </summary>
	public static class CrashReporter
	{
		public static void ReportAsNonFatal(Exception e)
		{
			Debug.LogException(e);
		}
	}
}
