/*
 * Shows the solved-puzzle dialog. From the Parameter it picks the title and move text, then builds
 * one GoKit flow that pops in as many of the three stars as were earned, each followed by a fading
 * burst. Its buttons reload the level or, after any interstitial, either go back or move on to the
 * next level.
 */
using I2.Loc;
using PelnoNor.ScreenSystem;
using PelnoNor.Utils;
using UnityEngine;
using UnityEngine.UI;


public class DialogGameWon : DialogScreen
{

    public Text textTitle;
    public Text textMoves;
    public Button buttonNextLevel;

    public Color wrongMoveColor = new Color(1f, 0.2f, 0.2f);

    public Image[] imageStars = new Image[App.StarsPerLevel];
    public float animStarsInterval = .3f;
    public float animStarsDuration = .7f;
    public float animStarScale = 1.8f;
    public float animStarScaleLast = 2.2f;
    public float animStarScaleDelay = .1f;
    public float animStarScaleDuration = .5f;
    public float animStarScaleAlpha = .5f;

    private AbstractGoTween _tweenStars;
    private bool _isLastLevel;

    protected override void OnAppearing(object objParam)
    {
        Parameter parameter = (Parameter)objParam;
        // Perfect when the moves do not exceed the perfect count; otherwise the move number is
        // wrapped in a rich-text color tag.
        var isPerfect = parameter.Moves <= parameter.PerfectMoves;
        var movesStr = isPerfect ? string.Empty + parameter.Moves : string.Format("<color=#{0}>{1}</color>", wrongMoveColor.HexValue(), parameter.Moves);
        _isLastLevel = parameter.IsLastLevel;

        textTitle.text = isPerfect ? ScriptLocalization.Script.Puzzle_Perfect : ScriptLocalization.Script.Puzzle_Solved;
        textMoves.text = string.Format("{0} / {1}", movesStr, parameter.PerfectMoves);

        // Destroying the previous flow stops an unfinished animation from fighting the new one
        // over the same transforms.
        if (_tweenStars != null) {
            _tweenStars.destroy();
        }
        var flow = new GoTweenFlow();
        for (var i = 0; i < App.StarsPerLevel; i++)
        {
            // Child 0 is the star and child 1 its burst; both start at zero scale so unearned
            // stars stay hidden.
            var starTransform = imageStars[i].transform.GetChild(0);
            var starAnim = imageStars[i].transform.GetChild(1);
            var active = i < parameter.Stars;
            starTransform.localScale = Vector3.zero;
            starAnim.localScale = Vector3.zero;

            if (active)
            {
                // With the default values, stars start at 0.3, 0.6 and 0.9 seconds, and each burst
                // starts 0.1 seconds after its star.
                var delay = .3f + (i * animStarsInterval);
                Image starImage = starTransform.GetComponent<Image>();
                Image starAnimImage = starAnim.GetComponent<Image>();
                starAnimImage.color = starImage.color.Alpha(animStarScaleAlpha);

                flow.insert(
                    delay,
                    new GoTween(starTransform, animStarsDuration,
                        new GoTweenConfig().setEaseType(GoEaseType.ElasticOut).scale(1f, false), null));

                // The burst snaps to full size when its tween starts, grows to animStarScale
                // (animStarScaleLast for the third star) and fades from animStarScaleAlpha to
                // transparent. i is read here, outside the closure, and starAnim is declared per
                // iteration, so each closure keeps its own star.
                flow.insert(delay + animStarScaleDelay,
                    new GoTween(starAnim, animStarScaleDuration,
                        new GoTweenConfig()
                            .onInit(tween => starAnim.localScale = Vector3.one)
                            .scale((i == 2) ? animStarScaleLast : animStarScale, false), null));

                flow.insert(delay + animStarScaleDelay,
                    new GoTween(starAnimImage, animStarScaleDuration,
                        new GoTweenConfig().colorProp("color", starAnimImage.color.Alpha(0f), false), null));
            }
        }
        flow.play();
        _tweenStars = flow;
    }

    public void RestartPuzzle()
    {
        // Closes the dialog before reloading.
        ScreenManager.current.NavigateBack();
        GameController.current.ReloadLevel();
    }

    public void GotoNextPuzzle()
    {
		
		Debug.Log("go to next puzzle");
        DismissAndShowInterstitialIfReady(() =>
        {
            // DismissAndShowInterstitialIfReady has already closed the dialog, so on the last
            // level this is a further step back.
            if (_isLastLevel) {
                ScreenManager.current.NavigateBack();
            } else {
                GameController.current.GotoNextLevel();
            }
        });
    }

    public sealed class Parameter
    {
        public readonly int Moves;
        public readonly int PerfectMoves;
        public readonly int Stars;
        public readonly bool IsLastLevel;

        public Parameter(int moves, int perfectMoves, int stars, bool isLastLevel)
        {
            Moves = moves;
            PerfectMoves = perfectMoves;
            Stars = stars;
            IsLastLevel = isLastLevel;
        }
    }
}
