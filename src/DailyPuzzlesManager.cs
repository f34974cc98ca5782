/*
 * Builds the daily puzzle pack. At startup it registers a custom LevelPacks entry whose levels
 * come from this manager. On each new day it adds the previous day's progress to the lifetime
 * stats, resets the pack, and picks that day's puzzle refs from the packed pkdaily files. The day
 * key from GetDateDayOffset both detects a new day and gives the start index into each file, so
 * every device gets the same selection on the same day. Reading dailyPuzzles or requesting a level
 * always checks for a day change first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GarleVia.Libraries.Flow3D;
using I2.Loc;
using PelnoNor.Utils;
using UnityEngine;


public class DailyPuzzlesManager : MonoBehaviour
{
    public static DailyPuzzlesManager current;

    public Color packColor = Color.white;
    public int[] dailyPuzzleCounts;
    public string skuDailyPuzzlePack = "daily";
    public bool dailyPuzzlesEnabled = false;  
    /// <summary>
    /// Sum of all per-file counts; it is the pack's level count and the bar a day must reach to
    /// count as fully solved.
    /// </summary>
    public int totalLevelCount { get { return dailyPuzzleCounts.Sum(); } }
    
    // The last day that was initialized, used to detect daily puzzles that
    // needs reloading because time passed
    private int _currentLoadedDay = -1;
    
    private List<DailyPuzzleRef> _dailyPuzzles;
    public List<DailyPuzzleRef> dailyPuzzles {
        get
        {
            ReloadDailyPuzzlesIfNewDay();
            return _dailyPuzzles;
        }
    }

    private CubePuzzle DailyPuzzlesLevelProvider(int level)
    {
        // Out-of-range levels throw ArgumentException; reading dailyPuzzles here may first reload
        // the refs if the day changed.
        if (level < 0 || level >= dailyPuzzles.Count)
            throw new ArgumentException("The specified daily puzzle doesn't exist (level " + level + ")");
        var puzzleRef = dailyPuzzles[level];
        return puzzleRef.LoadPuzzle();
    }
    
    void Awake()
    {
        current = this;
        
        if (dailyPuzzlesEnabled)
        {
            // Create pack to contain the Daily Puzzles - The last known state for this special puzzle is loaded in this workflow
            var dailyPuzzlesPack = new LevelPacks.Entry(
                    ScriptLocalization.Daily_Puzzles,
                    skuDailyPuzzlePack,
                    packColor
                ) {
                    LevelProvider = DailyPuzzlesLevelProvider,
                    LevelCount = totalLevelCount,
                    Description = string.Empty   // empty so the "tap" info box doesn't appear under the stars
                };
                
            // Registered only when enabled; ReloadDailyPuzzlesIfNewDay also returns early when
            // disabled, leaving _dailyPuzzles null.
            LevelPacks.CustomPacks.Add(dailyPuzzlesPack);
        }
    }

    private void Start()
    {
        ReloadDailyPuzzlesIfNewDay();
    }

    public void ReloadDailyPuzzlesIfNewDay()
    {
        // dailyPuzzles should not be reloaded if the feature is disabled
        if (!dailyPuzzlesEnabled)
        {
            return;
        }

        var today = DateTime.Today;
        var todayValue = GetDateDayOffset(today);
        if (_currentLoadedDay == todayValue)
        {
            // No need to reload dailies
            return;
        }
        _currentLoadedDay = todayValue;

        _dailyPuzzles = new List<DailyPuzzleRef>();
        
        // Check if we need to update stats on puzzles solved and reset puzzles currently in pack
        if (DataManager.current.lastDailyPuzzlesDay.Value != todayValue)
        {
            // Update total stats
            AddProgressToDailyPuzzleStats();
            
            // Reset puzzles in pack
            PlayerProgressManager.current.ResetPackProgress(skuDailyPuzzlePack);
            
            // Set day value to today
            DataManager.current.lastDailyPuzzlesDay.Value = todayValue;
        }

        // Load all packages from file
        for (int i = 0; i < dailyPuzzleCounts.Length; i++)
        {
            int count = dailyPuzzleCounts[i];
            // Zero or negative counts skip their file, and entry i pairs with file i+1, so counts
            // {3, 0, 5} load only pkdaily_1 and pkdaily_3.
            if (count <= 0)
                continue;
            int packIndex = i + 1;
            
            var textAsset = (TextAsset) Resources.Load("pkdaily_" + packIndex);
            using (var memoryStream = new MemoryStream(textAsset.bytes)) {
                _dailyPuzzles.AddRange(LoadPuzzleRefs(memoryStream, today, count));
            }
        }
    }

    /// Adds the stats for the last solved daily puzzles to the all-time stats
    private void AddProgressToDailyPuzzleStats()
    {
        var solvedCount = 0;
        var starsCount = 0;

        var puzzles = PlayerProgressManager.current.GetPackProgress(skuDailyPuzzlePack);
        foreach (var level in puzzles)
        {
            // Stars are summed for every level, solved or not, while only solved levels count
            // toward the fully solved day.
            starsCount += level.Stars;
            if (level.IsSolved)
            {
                solvedCount ++;
            }
        }

        DataManager.current.dailyTotalPuzzlesSolved.Value += solvedCount;
        DataManager.current.dailyTotalStars.Value += starsCount;

        if (solvedCount >= totalLevelCount)
        {
            DataManager.current.dailyTotalDaysSolved.Value++;
        }
    }

    /// <param name="stream">Stream of the packed file pkdaily_1, _2, _3 or _4</param>
    /// <param name="date">The date associated with the first puzzle in the pack</param>
    /// <param name="puzzleCount">How many levels in this pack</param>
    /// <returns>A list of references to puzzles within a large set, taken at a pseudo random position, while staying
    /// deterministic, so every day will have the same puzzles, as long as the same packed file is used.</returns>
    public List<DailyPuzzleRef> LoadPuzzleRefs(Stream stream, DateTime date, int puzzleCount)
    {
        var refs = new List<DailyPuzzleRef>();
        var reader = new BitReader(stream);
        // File layout is a 16-bit entry count, then per entry an 8-bit SKU length, that many ASCII
        // bytes, a 14-bit level number and a 16-bit seed.
        var totalCount = (int) reader.Read(16);
        DailyPuzzleRef[] allRefs = new DailyPuzzleRef[totalCount];

        var firstPuzzleIndex = GetDateDayOffset(date);

        for (int i = 0; i < totalCount; i++)
        {
            var strLen = (int) reader.Read(8);
            var bytes = reader.ReadBytes(strLen);
            var number = (int) reader.Read(14);
            var randVal = (int) reader.Read(16);
            allRefs[i] = new DailyPuzzleRef { Sku = Encoding.ASCII.GetString(bytes), Number = number, RandomValue = randVal };
        }

        // Takes puzzleCount consecutive entries from the day key and wraps with modulo: with 100
        // entries, key 195 and count 10, it picks entries 95 to 99 and then 0 to 4.
        for (int i = firstPuzzleIndex; i < firstPuzzleIndex + puzzleCount; i++)
        {
            refs.Add(allRefs[i % totalCount]);
        }
        return refs;
    }

    private int GetDateDayOffset(DateTime date)
    {
        var referenceDay = new DateTime(2016, 1, 1);
        // Whole days since a fixed reference day, times the largest per-file count, so consecutive
        // days start far enough apart not to share entries before a wrap. With counts {3, 5}, day
        // 10 gives 50 and day 11 gives 55.
        return (int) (date - referenceDay).TotalDays * dailyPuzzleCounts.Max();
    }
}
