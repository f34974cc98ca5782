namespace PelnoNor.Utils
{
	public static class PlatformUtils
	{
		/// <summary>
		/// The store page of an app, by its identifier (Google Play).
		/// </summary>
		public static string GetAppStoreURL(string appIdentifier)
		{
			return "market://details?id=" + appIdentifier;
		}
	}
}
