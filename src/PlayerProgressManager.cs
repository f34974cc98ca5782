/*
 * Keeps the player's per-pack level results and time-trial best streaks, reading them from ES2
 * files and saving after each change. Pack progress loads lazily through playerProgress, while the
 * streak dictionary loads in Awake, so the streak methods rely on Awake having run. A progress
 * change writes the main file, then a backup copy, then tries a cloud upload. The cloud callbacks
 * merge incoming progress into the local copy. ComputeGlobalProgress folds all packs into
 * per-category star and solved totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using PelnoNor.Utils;
using UnityEngine;

public class PlayerProgressManager : MonoBehaviour, CloudSyncPlatform.ICallbacks
{
    private const string FileTimeTrialData = "time_trial";
    private const string FilePlayerProgress = "player_progress";
    private const string FilePlayerProgressBackup = "player_progress_backup"; // in case of corruption

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static PlayerProgressManager current;

    /// <summary>
    /// OnDataLoaded uploads local progress while this is true; only a cloud save that returns
    /// without throwing clears it.
    /// </summary>
    [NonSerialized] public bool pushDataOnNextSync;
    private CloudSyncPlatform _cloudSyncPlatform;
    private PlayerProgress _playerProgress;
    private Dictionary<string, int> _timeTrialBestStreaks;

    private PlayerProgress playerProgress
    {
        // Loads the progress file on first access, or creates an empty one, and caches it for the
        // rest of the session.
        get { return _playerProgress ?? (_playerProgress = ES2Utils.LoadOrCreate<PlayerProgress>(FilePlayerProgress)); }
    }

    public bool supportsCloudSync
    {
        get { return false; }
    }

    public bool isCloudSyncReady
    {
        // Because this returns false, every CloudSync_ method skips its platform call.
        get { return false; }
    }

    public DateTime? lastPlayerProgressSyncDate
    {
        // Null whenever no sync platform object has been assigned.
        get { return _cloudSyncPlatform == null ? (DateTime?) null : _cloudSyncPlatform.GetLastSyncDate(FilePlayerProgress); }
    }

    private void Awake()
    {
        current = this;
        _timeTrialBestStreaks = ES2Utils.LoadDictionaryOrCreate<string, int>(FileTimeTrialData);
    }

    private void Start()
    {
    }

    public int TimeTrial_GetBestStreak(int level, int seconds)
    {
        // Streaks are keyed by level and time limit together, e.g. level 3 with 60 seconds gives
        // "3_60".
        var key = level + "_" + seconds;
        return _timeTrialBestStreaks.GetOrDefault(key);
    }

    public void TimeTrial_SetBestStreak(int level, int seconds, int streak)
    {
        var key = level + "_" + seconds;
        // Overwrites the stored streak without comparing, so the caller decides whether the new
        // streak is better.
        _timeTrialBestStreaks[key] = streak;
        SaveTimeTrialData();
    }

    public IList<LevelStatus> GetPackProgress(string sku)
    {
        return playerProgress.GetPack(sku);
    }

    public int GetLevelSolvedCount(string sku)
    {
        var levels = GetPackProgress(sku);
        // A pack with no stored progress counts as zero solved levels.
        return levels != null ? levels.Count(p => p.IsSolved) : 0;
    }

    public int GetStarsCount(string sku)
    {
        var levels = GetPackProgress(sku);
        return levels != null ? levels.Sum(p => p.Stars) : 0;
    }

    public int GetPacksSolvedCount()
    {
        // A pack counts as solved once its solved levels reach its LevelCount, e.g. 30 of 30.
        return LevelPacks.Packs.Count(p => GetLevelSolvedCount(p.Sku) >= p.LevelCount);
    }

    public LevelStatus GetLevelStatus(string sku, int level)
    {
        if (level < 0)
            throw new ArgumentException("Level must be >= 0 (was " + level + ")");
        var levels = GetPackProgress(sku);
        // An index past the stored list returns a fresh LevelStatus that is not added to the
        // progress.
        return levels != null && level < levels.Count ? levels[level] : new LevelStatus();
    }

    public void UpdateLevelStatus(string sku, int level, int moves, int stars)
    {
        // The index on the next line needs at least level + 1 entries, which is the count passed
        // here.
        var levels = playerProgress.GetPack(sku, level + 1);

        var status = levels[level];
        status.MergeResult(moves, stars);

        SavePlayerProgress();
    }

    public void ResetPackProgress(string sku)
    {
        // When the sku is absent, FirstOrDefault yields a default pair whose Value is null, hence
        // the check below.
        var item = playerProgress.Packs.FirstOrDefault(p => p.Key == sku);

        // Empties the pack's level list but keeps its entry.
        if (item.Value != null)
            item.Value.Clear();

        SavePlayerProgress();
    }

    public void ResetAllPackProgress()
    {
        playerProgress.Packs.Clear();
        SavePlayerProgress();
        // Clears the cloud copy after the local save.
        CloudSync_ResetProgress();
    }

    public void ClearAllProgress()
    {
        ResetAllPackProgress();
        _timeTrialBestStreaks.Clear();
        // Streaks are cleared on top of pack progress; ResetAllPackProgress alone leaves them.
        SaveTimeTrialData();
    }

    private void SavePlayerProgress()
    {
        try {
            ES2.Save(playerProgress, FilePlayerProgress);
        } catch (ES2InvalidDataException) {
            // When ES2 reports invalid data, the file is deleted and written again from scratch.
            ES2.Delete(FilePlayerProgress);
            ES2.Save(playerProgress, FilePlayerProgress);
        }

        try {
            // A failed backup write is only logged, so the cloud save below still runs.
            ES2.Save(playerProgress, FilePlayerProgressBackup);
        } catch (Exception e) {
            Debug.LogException(e);
        }

        CloudSync_SavePlayerProgress();
    }

    private void SaveTimeTrialData()
    {
        // this is a local machine optimization - I don't think we care about sync
        ES2.Save(_timeTrialBestStreaks, FileTimeTrialData);
    }

    public void CloudSync_RestoreProgress()
    {
        try {
            if (isCloudSyncReady)
                _cloudSyncPlatform.LoadSavedGame(FilePlayerProgress);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public void CloudSync_SavePlayerProgress()
    {
        try {
            if (isCloudSyncReady) {
                var data = new CloudDataParser().PackPlayerProgress(playerProgress);
                _cloudSyncPlatform.SaveGameState(FilePlayerProgress, data);
                // Reached only when SaveGameState returns, so a throwing save leaves the flag set
                // for the next sync.
                pushDataOnNextSync = false;
            }
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public void CloudSync_ResetProgress()
    {
        try {
            if (isCloudSyncReady)
                _cloudSyncPlatform.DeleteSavedGame(FilePlayerProgress);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }

    public void OnDataLoaded(byte[] bytes)
    {
        try {
            var otherProgress = new CloudDataParser().ParsePlayerProgress(bytes);

            if (otherProgress != null) {
                // Incoming cloud progress is merged into local progress rather than replacing it.
                playerProgress.MergeWithProgress(otherProgress);
            }
        } catch (Exception e) {
            Debug.LogException(e);
        }

        // Runs even if parsing failed, so a requested push still uploads local progress.
        if (pushDataOnNextSync)
            CloudSync_SavePlayerProgress();
    }

    public byte[] OnDataLoadedWithConflict(byte[] currentData, byte[] existingData)
    {
        try {
            var currentProgress = new CloudDataParser().ParsePlayerProgress(currentData);
            var existingProgress = new CloudDataParser().ParsePlayerProgress(existingData);
            if (currentProgress != null) playerProgress.MergeWithProgress(currentProgress);
            if (existingProgress != null) playerProgress.MergeWithProgress(existingProgress);
        } catch (Exception e) {
            Debug.LogException(e);
        }

        // Both blobs are merged locally, but the returned resolution is always currentData
        // unchanged.
        return currentData;
    }

    /// <summary>
    /// Accumulates stars and solved counts per pack category; GetCategory creates a category on
    /// first request, or when its stored entry is null.
    /// </summary>
    public sealed class ProgressInfo
    {
        private readonly Dictionary<PackCategory, PuzzleCategory> _categories = new Dictionary<PackCategory, PuzzleCategory>();

        public int TotalStars
        {
            get { return _categories.Values.Sum(c => c.StarsFull); }
        }

        public int TotalStarsFree
        {
            get { return _categories.Values.Sum(c => c.StarsFreeOnly); }
        }

        public PuzzleCategory GetCategory(PackCategory category)
        {
            PuzzleCategory result;

            if (!_categories.TryGetValue(category, out result) || result == null)
                _categories[category] = result = new PuzzleCategory();

            return result;
        }


        public sealed class PuzzleCategory
        {
            /// <summary>
            /// Fields ending in Free count only packs not marked Additional; those ending in Full
            /// count every pack.
            /// </summary>
            public int StarsFreeOnly;
            public int StarsFull;
            public int SolvedFree;
            public int SolvedFull;
        }
    }

    public ProgressInfo ComputeGlobalProgress()
    {
        var result = new ProgressInfo();

        foreach (var pack in LevelPacks.Packs) {
            var levels = GetPackProgress(pack.Sku);

            var category = result.GetCategory(pack.Category);

            foreach (var lvl in levels) {
                category.StarsFull += lvl.Stars;

                // A level in an Additional pack adds to StarsFull and SolvedFull only, e.g. 2
                // stars solved gives StarsFull +2, SolvedFull +1.
                if (!pack.Additional)
                    category.StarsFreeOnly += lvl.Stars;

                if (lvl.IsSolved) {
                    category.SolvedFull++;

                    if (!pack.Additional)
                        category.SolvedFree++;
                }
            }
        }

        return result;
    }
}
