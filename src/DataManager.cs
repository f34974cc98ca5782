/*
 * Declares the app's persisted settings and counters as Preference fields, each bound to a storage
 * key and a default. It also keeps the list of player-made level strings saved with Easy Save 2.
 * Awake sets the static current instance and loads that list. Every change to the list rewrites
 * the whole file, and callers address levels by list index.
 */
using System.Collections.Generic;
using PelnoNor.Utils;


public class DataManager : BaseDataManager
{
    public static DataManager current;

    public readonly Preference<bool> initialSetupOk = new Preference<bool>("engine_init", false);
    public readonly Preference<int> lastConnectionDay = new Preference<int>("reads_count", 0);
    public readonly Preference<bool> clickedFreeHint = new Preference<bool>("clicked_free_hint", false);

    // Info de version et de déploiment
    public readonly Preference<string> lastVersion = new Preference<string>("last_app_version", string.Empty);

    // Compteurs statistiques
    public readonly Preference<int> dotsConnected = new Preference<int>("dots_connected", 0);
    public readonly Preference<int> lastTimeTrialLevel = new Preference<int>("time_trial_level", 1);
    public readonly Preference<int> appLaunchCount = new Preference<int>("app_launch_count", 0);

    // Options
    public readonly Preference<bool> displayLabels = new Preference<bool>("display_labels", false);
    public readonly Preference<bool> canShowRateDialog = new Preference<bool>("can_show_rate_dialog", true);
    public readonly Preference<float> rateRefusedTime = new Preference<float>("rate_refused_time", 0f);
    public readonly Preference<int> solvedAllResetCount = new Preference<int>("all_rc", 0);

    // Stats for Daily Puzzles
    public readonly Preference<int> lastDailyPuzzlesDay = new Preference<int>("daily_puzzles_day", -1);
    public readonly Preference<int> dailyTotalPuzzlesSolved = new Preference<int>("daily_puzzles_solved", 0);
    public readonly Preference<int> dailyTotalStars = new Preference<int>("daily_stars", 0);
    public readonly Preference<int> dailyTotalDaysSolved = new Preference<int>("daily_days_solved", 0);

    // Other settings
    public readonly Preference<bool> soundsEnabled = new Preference<bool>("sounds_enabled", true);
    public readonly Preference<bool> cloudSyncEnabled = new Preference<bool>("cloud_sync", false);
    public readonly Preference<int> puzzleThemeIndex = new Preference<int>("puzzle_theme_index", 0);

    // Custom Levels
    private const string KeyLastOpenedLevelPrefix = "last_level_";

    // Stats for the current session, not saved in the player data
    [System.NonSerialized]
    public int puzzlesSolvedThisSession = 0;
    [System.NonSerialized]
    public int rateDialogDisplaysThisSession = 0;

    public List<string> editorLevels
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();
        current = this;
        // editorLevels stays null until this runs, so the editor level methods need Awake to have
        // run first.
        editorLevels = ES2Utils.LoadListOrCreate<string>(FileEditorLevels);
    }

    public int GetLastOpenedLevel(string sku)
    {
        // Stored per SKU under the prefix followed by the SKU, defaulting to level 0.
        return prefs.Get(KeyLastOpenedLevelPrefix + sku, 0);
    }

    public void SetLastOpenedLevel(string sku, int level)
    {
        prefs.Set(KeyLastOpenedLevelPrefix + sku, level);
    }

    // Used in the editor and for custom or player-made puzzles

    private const string FileEditorLevels = "editor_levels";

    public int AddEditorLevel(string level)
    {
        editorLevels.Add(level);
        SaveEditorLevels();
        // Returns the new level's index, which is always the last one.
        return editorLevels.Count - 1;
    }

    public void DeleteEditorLevel(int level)
    {
        // Later levels shift down by one, so any indices held elsewhere go stale.
        editorLevels.RemoveAt(level);
        SaveEditorLevels();
    }

    public void UpdateEditorLevel(int level, string data)
    {
        // The index must be in range, or the List indexer throws ArgumentOutOfRangeException.
        editorLevels[level] = data;
        SaveEditorLevels();
    }

    public void ClearEditorLevels()
    {
        editorLevels.Clear();
        SaveEditorLevels();
    }

    private void SaveEditorLevels()
    {
        // Saves the whole list under one key each time.
        ES2.Save(editorLevels, FileEditorLevels);
    }
}
