// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms, .GameCenter): score and
// achievement reports are printed and answered as done.
using System;

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform
    {
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            EngineHost.Print("[Social] score " + score + " reported to " + board);
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            EngineHost.Print("[Social] achievement " + achievementID + " at " + progress + "%");
            callback?.Invoke(true);
        }
    }
}
