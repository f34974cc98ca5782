/*
 * Runs play on the game cube for one level pack at a time. In normal mode the player steps through
 * levels in order and best results are saved. In time trial mode _timeTrialInfo is non-null,
 * Update runs a countdown, and levels come from a shuffled stack. Every load goes through
 * LoadLevel(int), and wins arrive from the puzzle's GameWon event in OnGameWon.
 * KeepPuzzleOnNextLoad makes the next load keep the current puzzle.
 */
using System.Collections.Generic;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using static GarleVia.Libraries.Flow3D.LevelPacks;
using PelnoNor.ScreenSystem;
using UnityEngine;

public class GameController : BaseCubeController
{
    #region Private Members
    /// <summary>
    /// Holds one time trial run: levelsLeft is the stack of shuffled level indices still to play,
    /// and levelsSolved is the streak compared with the stored best.
    /// </summary>
    public sealed class TimeTrialInfo {
        public int level;
        public int maxSeconds;
        public float timeLeft;
        public Stack<int> levelsLeft;
        public int levelsSolved;
    }
    
    public TimeTrialInfo _timeTrialInfo;

    LevelPacks.Entry _levelPack;
    CubePuzzle _puzzle;
    LevelStatus _levelStatus;
    /// <summary>
    /// Set once a time trial level is won, so repeated GameWon events during the 0.4 second delay
    /// count that level only once.
    /// </summary>
    bool _timeTrialLevelDone;
    int _currentLevel;
    bool _keepPuzzleOnNextLoad;

    #endregion

    #region Configuration
    [Header("Configuration")] public float minTimeBetweenHints = 0.33f;
    float _lastRevealHintTime;
    #endregion

    public static GameController current => (GameController)BaseCubeController.current;
    
    #region Unity Events

    /// <summary>
    /// MovePlayed refreshes the UI after each move. The object is then deactivated, so Update does
    /// not run until something activates it.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        
        App.current.gameCube.MovePlayed += UpdateUI;
        gameObject.SetActive(false);
    }

    private int _baseTimeTrialLevel;
    private int _baseTimeTrialSeconds;
    
    private void Update() {
        if(_timeTrialInfo != null && _timeTrialInfo.timeLeft > 0) {
            // Once timeLeft reaches zero or below, the outer check fails on later frames, so the
            // end is reported on the frame it crosses zero.
            _timeTrialInfo.timeLeft -= Mathf.Max(0, Time.deltaTime);
            App.current.gameScreen.timeLeft = _timeTrialInfo.timeLeft;
            if(_timeTrialInfo.timeLeft <= 0) {
                OnTimeTrialEnded();
            }
        }
    }

    #endregion

    public void ReloadLevel()
    {
        var prevLevel = _currentLevel;

        // Initialize resets _currentLevel to -1; without that, LoadLevel would see the same index
        // and return without reloading.
        Initialize();
        
        LoadLevel(prevLevel);
    }

    #region Public Methods
    
    public void Initialize()
    {
        // -1 means no level is shown, which also prevents the same-level early return in
        // LoadLevel.
        _currentLevel = -1;
        gameCube.displayLabels = DataManager.current.displayLabels.Value;
        gameCube.showPaths = true;
    }

    public void RestartTimeTrial()
    {
        if (_baseTimeTrialLevel > 0 && _baseTimeTrialSeconds > 0)
        {
            StartTimeTrial(_baseTimeTrialLevel, _baseTimeTrialSeconds);
        }
        else
        {
            Debug.LogError("No Time Trial parameters to restart");
        }
    }

    public void StartTimeTrial(int level, int seconds) {

        // Stored before the early return so that RestartTimeTrial can replay them; it requires
        // both values to be positive.
        _baseTimeTrialLevel = level;
        _baseTimeTrialSeconds = seconds;
        
        // When the keep flag is set, the flag is consumed, the existing puzzle and timer keep
        // running, and only the UI is refreshed.
        if (_keepPuzzleOnNextLoad)
        {
            _keepPuzzleOnNextLoad = false;
            UpdateUI();
            return;
        }
        
        Initialize();
        
        _levelPack = LevelPacks.GetTimeTrialPack(level);

        _timeTrialInfo = new TimeTrialInfo {
            level = level,
            maxSeconds = seconds,
            timeLeft = seconds,
        };

        GotoNextLevel();
    }

    public void LoadLevel(string sku, int level) {
        if (_keepPuzzleOnNextLoad)
        {
            level = _currentLevel;
        }
   
        Initialize();
        _levelPack = LevelPacks.GetBySku(sku);
        _timeTrialInfo = null;
        
        LoadLevel(level);
    }

    void LoadLevel(int level)
    {

        Debug.Log("!!!!!!!!!!!!! " + level);
        
        // A new puzzle is fetched unless the keep flag is set and a puzzle already exists, in
        // which case the flag is just cleared. Requesting the level already shown returns early
        // without any refresh.
        if ((!_keepPuzzleOnNextLoad || _puzzle == null))
        {
            if(_currentLevel == level)
                return;
            
            if (level < 0 || level >= _levelPack.LevelCount) {
                Debug.LogWarning("Can't load level " + level + " (not found in pack)");
                return;
            }
            _puzzle = _levelPack.GetLevel(level);
            _puzzle.GameWon += OnGameWon;
        }
        else
        {
            _keepPuzzleOnNextLoad = false;
        }

        _currentLevel = level;
        _levelStatus = PlayerProgressManager.current.GetLevelStatus(_levelPack.Sku, level);

        App.current.gameScreen.bestMoves = _levelStatus.BestMoves;
        gameCube.ShowPuzzle(_puzzle);
        UpdateUI();
        DataManager.current.SetLastOpenedLevel(_levelPack.Sku, level);
    }

    public void GotoNextLevel() {
        if(_timeTrialInfo != null) {
            // When the stack is empty, every index in the pack is pushed in random order, for
            // example 3,0,4,1,2 for a 5-level pack, so no level repeats until all have been
            // played.
            if(_timeTrialInfo.levelsLeft == null || _timeTrialInfo.levelsLeft.Count == 0) {
                _timeTrialInfo.levelsLeft = new Stack<int>(Enumerable.Range(0, _levelPack.LevelCount).OrderBy(n => Random.value));
            }
            // Reset so that LoadLevel never skips a popped index equal to the level just played,
            // which can happen right after a refill.
            _currentLevel = -1;
            LoadLevel(_timeTrialInfo.levelsLeft.Pop());
            _timeTrialLevelDone = false;
        } else {
            // Past the last level, the range check in LoadLevel logs a warning and nothing
            // changes.
            LoadLevel(_currentLevel + 1);
        }
    }

    public void GotoPreviousLevel()
    {
        LoadLevel(_currentLevel - 1);
    }

    public void OnHide()
    {
        _timeTrialInfo = null;
    }

    public void KeepPuzzleOnNextLoad()
    {
        _keepPuzzleOnNextLoad = true;
    }
    
    /// <summary>
    /// Using 0.01 instead of 0 keeps Update's timeLeft &gt; 0 check true, so the next frame ends
    /// the trial through the normal path.
    /// </summary>
    public void FinishTimeTrialNow() {
        if (_timeTrialInfo != null)
            _timeTrialInfo.timeLeft = 0.01f;
    }

    public void WinPuzzle() {
        OnGameWon();
    }
    #endregion

    #region Private Methods
    void UpdateUI() {
        var levelStatus = PlayerProgressManager.current.GetLevelStatus(_levelPack.Sku, _currentLevel);
        
        // update screen
        if (_timeTrialInfo != null) {
            // In time trial the title numbers levels by streak position (levelsSolved + 1), not by
            // pack index.
            App.current.screenTitle = string.Format(I2.Loc.ScriptLocalization.Format.Level_Number, (_timeTrialInfo.levelsSolved + 1));
        } else {
            App.current.screenTitle = _levelPack.Title + " " + (_currentLevel + 1);
        }
        
        App.current.gameScreen.moves = _puzzle.Moves;
        App.current.gameScreen.SetFilledPaths(_puzzle.FilledPaths, _puzzle.TotalPaths);
        App.current.gameScreen.UpdateSolvedStatus(levelStatus.IsSolved, levelStatus.IsPerfect);
        App.current.gameScreen.hintsCount = PurchaseManager.current.hintsLeft;
        // Both buttons are off in time trial. Otherwise, in a 10-level pack for example, previous
        // is off at index 0 and next is off at index 9.
        App.current.gameScreen.SetNavigationButtonsEnabled(_timeTrialInfo == null && _currentLevel > 0, _timeTrialInfo == null && _currentLevel < _levelPack.LevelCount - 1);
    }

    public void OnTimeTrialEnded() {
        var bestStreak = PlayerProgressManager.current.TimeTrial_GetBestStreak(_timeTrialInfo.level, _timeTrialInfo.maxSeconds);
        // Only a strictly longer streak replaces the stored best; equalling it is not a record.
        var isNewRecord = _timeTrialInfo.levelsSolved > bestStreak;
        if(isNewRecord) {
            PlayerProgressManager.current.TimeTrial_SetBestStreak(_timeTrialInfo.level, _timeTrialInfo.maxSeconds, _timeTrialInfo.levelsSolved);
        }
        ScreenManager.current.ShowPopup<DialogTimeTrialEnded>(new DialogTimeTrialEnded.Parameter(_timeTrialInfo.maxSeconds, _timeTrialInfo.levelsSolved, isNewRecord));
    }

    public void UseHint()
    {
        if (Time.time - _lastRevealHintTime < minTimeBetweenHints)
        {
            return;
        }

        if (PurchaseManager.current.hintsLeft <= 0)
        {
            ScreenManager.current.ShowPopup<DialogNoHintsLeft>(null);
            return;
        }

        // A hint is consumed only when a path was actually revealed.
        if (_puzzle.RevealLastSelectedPath(gameCube.lockRevealedHints))
        {
            _lastRevealHintTime = Time.time;
            gameCube.RefreshCube();
            PurchaseManager.current.ConsumeHint();
            App.current.gameScreen.hintsCount = PurchaseManager.current.hintsLeft;
        }
    }

    void OnGameWon()
    {
        DataManager.current.puzzlesSolvedThisSession++;

        if (_timeTrialInfo != null) {
            if(_timeTrialLevelDone)
                return;
            _timeTrialInfo.levelsSolved++;
            _timeTrialLevelDone = true;
            // Invoked by name, so GotoNextLevel must keep this exact name.
            Invoke("GotoNextLevel", .4f);
        } else {
            var isLevelPerfect = _puzzle.Moves == _puzzle.TotalPaths;
            var stars = GetStarsCount(_puzzle.Moves, _puzzle.TotalPaths);

            if(isLevelPerfect) {
                App.current.ShowAskRateDialog(false);
            }

            // update status for level when appropriate
            if(_levelStatus.BestMoves <= 0 || _levelStatus.BestMoves > _puzzle.Moves) {
                // Reached when no best exists yet (0 or less) or when this run used strictly fewer
                // moves.
                PlayerProgressManager.current.UpdateLevelStatus(_levelPack.Sku, _currentLevel, _puzzle.Moves, stars);
                _levelStatus = PlayerProgressManager.current.GetLevelStatus(_levelPack.Sku, _currentLevel);
                App.current.gameScreen.bestMoves = _levelStatus.BestMoves;
            }
            
            // show game won popup
            ScreenManager.current.ShowPopup<DialogGameWon>(
                new DialogGameWon.Parameter(_puzzle.Moves, _puzzle.TotalPaths, stars, _currentLevel + 1 >= _levelPack.LevelCount));
        }
    }

    /// <summary>
    /// With perfectMoves 8, 8 or fewer moves give StarsPerLevel, 9 to 12 give 2, and 13 or more
    /// give 1.
    /// </summary>
    static int GetStarsCount(int moves, int perfectMoves)
    {
        if (moves <= perfectMoves)
        {
            return App.StarsPerLevel;
        }

        if (moves <= perfectMoves * 1.5f)
        {
            return 2;
        }

        return 1;
    }

    #endregion
}
