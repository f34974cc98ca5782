// Stands in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms, .GameCenter): the local
// user signs in at once; reports and the leaderboard/achievement views are printed and answered as done.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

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
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string userName => "Player";
            public string id => "1";

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        public static ILocalUser localUser { get; } = new LocalUser();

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

        public static void ShowLeaderboardUI() => EngineHost.Print("[Social] leaderboards shown");
        public static void ShowAchievementsUI() => EngineHost.Print("[Social] achievements shown");
    }
}
