/*
 * Reports the player's star totals, time-trial streaks and time-trial coverage to leaderboards and
 * achievements. The entries are identified by SocialIDs fields set in the inspector, and the calls
 * go through the inherited ReportScore and ReportProgress. current casts the base singleton to
 * this type.
 */
using GarleVia.Libraries.Flow3D;
using PelnoNor.Utils;

public class AppSocialManager : SocialManager
{
    public static new AppSocialManager current {
        get { return (AppSocialManager)SocialManager.current; }
    }

    #region Leaderboards

    [UnityEngine.Header("Leaderboards")]
    public SocialIDs ld_totalStars;
    public SocialIDs ld_timeTrial_easy_5min;
    public SocialIDs ld_timeTrial_medium_5min;
    public SocialIDs ld_timeTrial_hard_5min;

    #endregion

    #region Achievements

    [UnityEngine.Header("Achievements")]
    public SocialIDs ach_stars_100;
    public SocialIDs ach_stars_500;
    public SocialIDs ach_stars_1000;
    public SocialIDs ach_stars_1500;
    public SocialIDs ach_stars_2000;
    public SocialIDs ach_stars_3000;
    public SocialIDs ach_stars_allFree;
    public SocialIDs ach_stars_allFull;
    public SocialIDs ach_stars_allFree_2Times;
    public SocialIDs ach_stars_allFree_3Times;
    public SocialIDs ach_puzzlePacks_solvedAll;
    public SocialIDs ach_timeTrial_triedAll;

    #endregion

    /// <summary>
    /// The empty override does not call base.Awake, so none of the base class's Awake logic runs.
    /// </summary>
    protected override void Awake()
    {
    }

    public void Report_Puzzles()
    {
        var globalProgress = PlayerProgressManager.current.ComputeGlobalProgress();
        var classicPacksProgress = globalProgress.GetCategory(PackCategory.Classic);
        var classicPacksInfo = LevelPacks.Info.GetCategory(PackCategory.Classic);

        ReportScore(ld_totalStars, globalProgress.TotalStars);
        // The second argument is a completion fraction. For example, 250 stars gives 2.5 toward
        // 100 stars and 0.5 toward 500 stars.
        ReportProgress(ach_stars_100, globalProgress.TotalStars/100.0, 1);
        ReportProgress(ach_stars_500, globalProgress.TotalStars/500.0, 5);
        ReportProgress(ach_stars_1000, globalProgress.TotalStars/1000.0, 5);
        ReportProgress(ach_stars_1500, globalProgress.TotalStars/1500.0, 10);
        ReportProgress(ach_stars_2000, globalProgress.TotalStars/2000.0, 10);
        ReportProgress(ach_stars_3000, globalProgress.TotalStars/3000.0, 10);

        ReportProgress(ach_stars_allFree, (double)classicPacksProgress.StarsFreeOnly / classicPacksInfo.TotalStars_FreeOnly, 10);
        ReportProgress(ach_stars_allFull, (double)classicPacksProgress.StarsFull / classicPacksInfo.TotalStars, 10);
        ReportProgress(ach_puzzlePacks_solvedAll, (double)classicPacksProgress.SolvedFree / LevelPacks.TotalPuzzleCount_FreeOnly, 10);
        // The stored count covers earlier completions. If all free classic stars are earned now,
        // the current completion is counted as well, so one reset plus a full board gives 2, which
        // is 1.0 for the two-times achievement.
        var solvedAllResetCount = DataManager.current.solvedAllResetCount.Value;
        if (classicPacksProgress.StarsFreeOnly >= classicPacksInfo.TotalStars_FreeOnly)
        {
            solvedAllResetCount++;
        }
        ReportProgress(ach_stars_allFree_2Times, solvedAllResetCount / 2.0, 1);
        ReportProgress(ach_stars_allFree_3Times, solvedAllResetCount / 3.0, 1);
        
        // This clears the flag once a full set of puzzle reports has been sent.
        ForceProgressReports = false;
    }

    public void ReportScore_TimeTrial(int level, int seconds)
    {
        // Only report if playing for 5 min
        if(seconds != 300) return;
        SocialIDs socialId;
        switch (level)
        {
            case 1:
                socialId = ld_timeTrial_easy_5min;
                break;
            case 2:
                socialId = ld_timeTrial_medium_5min;
                break;
            case 3:
                socialId = ld_timeTrial_hard_5min;
                break;
            default:
                return;
        }
        var bestStreak = PlayerProgressManager.current.TimeTrial_GetBestStreak(level, seconds);
        ReportScore(socialId, bestStreak);
    }
    
    public void ReportTimeTrialTryCount()
    {
        // The total is MaxLevel times the number of trial times. With 3 levels and 2 times, that
        // is 6 combinations, and 3 of them tried reports 0.5.
        int maxTimeTrialCount = ScreenTimeTrial.MaxLevel * ScreenTimeTrial.TrialTimes.Length;
        int gameTriedCount = 0;
        for (int level = ScreenTimeTrial.MinLevel; level <= ScreenTimeTrial.MaxLevel; level++)
        {
            foreach (int time in ScreenTimeTrial.TrialTimes)
            {
                var bestStreak = PlayerProgressManager.current.TimeTrial_GetBestStreak(level, time);
                // A combination counts as tried only if its best streak is above zero.
                if (bestStreak > 0)
                {
                    gameTriedCount++;
                }
            }
        }
        ReportProgress(ach_timeTrial_triedAll, (float)gameTriedCount / maxTimeTrialCount, 1);
    }
}
