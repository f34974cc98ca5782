/*
 * Shows a time-trial menu with three difficulty buttons and four duration buttons. On each
 * appearance the stored last level is clamped to 1..3 and shown. The chosen difficulty button is
 * tweened back to its starting color and the others are darkened. Each duration button's texts
 * show the formatted duration and the best streak for the current level and that duration.
 * StartTimeTrial saves the level and opens the game screen with the chosen duration.
 */
using System.Linq;
using GarleVia.Libraries.Utils;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ScreenTimeTrial : TweenFadeGUIScreen
{
    public const int MinLevel = 1;
    public const int MaxLevel = 3;
    /// <summary>
    /// Stores the button image's color at construction time in Awake, so "selected" always returns
    /// to that starting color even after the button has been darkened.
    /// </summary>
    private sealed class DifficultyButton
    {
        public readonly Button button;
        public readonly Image image;
        public readonly Color baseColor;

        public DifficultyButton(Button button)
        {
            this.button = button;
            image = button.GetComponent<Image>();
            baseColor = image.color;
        }
    }

    /// <summary>
    /// Index 0..3 matches buttonTime1..4 through GetButtonAtIndex, while StartTimeTrial takes a
    /// 1-based button id.
    /// </summary>
    public static readonly int[] TrialTimes = { 30, 60, 120, 300 };

    public Button buttonEasy, buttonMedium, buttonHard;
    public Button buttonTime1, buttonTime2, buttonTime3, buttonTime4;
    DifficultyButton[] _difficultyButtons;
    /// <summary>
    /// Starts at 0, which is outside 1..3, so the first SetDisplayedLevel always runs the button
    /// animations.
    /// </summary>
    int _level;

    protected override void Awake()
    {
        base.Awake();
        _difficultyButtons = new[]
        {
            new DifficultyButton(buttonEasy),
            new DifficultyButton(buttonMedium),
            new DifficultyButton(buttonHard)
        };
    }

    protected override void OnAppearing(object objParam)
    {
        App.current.screenTitle = I2.Loc.ScriptLocalization.Screen_Title.Time_Trial;
        SetDisplayedLevel(DataManager.current.lastTimeTrialLevel.Value);
    }

    protected override void OnDisappearing()
    {
        App.current.gameController.OnHide();
    }

    public void SetDisplayedLevel(int level)
    {
        if (level < MinLevel) level = MinLevel;
        if (level > MaxLevel) level = MaxLevel;

        // Button colors are animated only when the level changes. The texts below are refreshed on
        // every call, so best scores are re-read each time the screen appears.
        if (level != _level)
        {
            var selectedButton = GetDifficultyButton(level);
            var buttonsToReset = _difficultyButtons.Where(b => b != selectedButton);
            AnimateDifficultyButton(selectedButton, true);

            foreach (var button in buttonsToReset)
            {
                AnimateDifficultyButton(button, false);
            }
        }

        _level = level;

        for (int i = 0; i < TrialTimes.Length; ++i)
        {
            UpdateButtonText(i);
        }
    }

    void AnimateDifficultyButton(DifficultyButton button, bool activate)
    {
        // Killing the running tweens first keeps quick level switches from having two color tweens
        // act on one image.
        Go.killAllTweensWithTarget(button.image);
        Go.to(button.image, 0.2f,
            new GoTweenConfig().colorProp("color",
                !activate ? button.image.color.Brightness(0.3f) : button.baseColor));
    }

    void UpdateButtonText(int timeIndex)
    {
        var button = GetButtonAtIndex(timeIndex);

        // Expects the title text as child 0 of each duration button and the best-score text as
        // child 1.
        var titleText = button.transform.GetChild(0).GetComponent<Text>();
        var bestScoreText = button.transform.GetChild(1).GetComponent<Text>();

        titleText.text = LocUtils.FormatTimeTrialTitle(TrialTimes[timeIndex]);
        bestScoreText.text = string.Format(I2.Loc.ScriptLocalization.Format.Best_Score,
            PlayerProgressManager.current.TimeTrial_GetBestStreak(_level, TrialTimes[timeIndex]));
    }

    DifficultyButton GetDifficultyButton(int level)
    {
        // Level 1 maps to Easy at index 0 and level 3 to Hard; callers pass an already clamped
        // level.
        return _difficultyButtons[level - 1];
    }

    Button GetButtonAtIndex(int timeIndex)
    {
        switch (timeIndex)
        {
            case 0: return buttonTime1;
            case 1: return buttonTime2;
            case 2: return buttonTime3;
            case 3: return buttonTime4;
            default: throw new System.Exception("Unexpected timeIndex : " + timeIndex);
        }
    }

    public void StartTimeTrial(int buttonId)
    {
        DataManager.current.lastTimeTrialLevel.Value = _level;
        // Example: buttonId 3 selects TrialTimes[2], which is 120.
        ScreenManager.current.GoToScreen<ScreenGame>(
            new ScreenGame.Parameter(null, 0, TrialTimes[buttonId - 1], _level));
    }
}
