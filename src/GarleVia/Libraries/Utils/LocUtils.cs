namespace GarleVia.Libraries.Utils
{
    public static class LocUtils
    {
        /// <summary>
        /// A time trial length as minutes and seconds: 90 gives "1:30".
        /// </summary>
        public static string FormatTimeTrialTitle(int seconds)
        {
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
