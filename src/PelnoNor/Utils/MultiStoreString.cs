using System;

namespace PelnoNor.Utils
{
	/// <summary>
	/// A setting that differs per app store; this build is for Google Play.
	/// </summary>
	[Serializable]
	public class MultiStoreString
	{
		public string googlePlay;

		public string currentPlatformValue { get { return googlePlay; } }
	}
}
