/*
 * The play jobs (launch, packs, levels, play, navigation, hints, settings, 6 sides, time trial, daily puzzles,
 * daily bonus hint, kept state, background) played as a user would against the stand-in server, then the rules
 * they rest on.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

[Collection("server")]
public class PlayJobsTests
{
    /// <summary>
    /// Six seconds cover the loading bar; the launch test shows the bar at 2 s and the main screen
    /// at 6 s.
    /// </summary>
    static readonly string[] Launch = { "wait 6" };
    // the pack list from a fresh data folder: the server's info message comes first
    static readonly string[] Packs = { "wait 6", "click ButtonPlay_Click", "wait 1", "click buttonOK", "wait 1" };
    static readonly string[] Classic = Packs.Concat(new[] { "click Classic", "wait 1" }).ToArray();
    /// <summary>
    /// Each sequence extends the one before, so Level1 opens Classic level 1 from a fresh data
    /// folder, through the server's info message.
    /// </summary>
    static readonly string[] Level1 = Classic.Concat(new[] { "click 1", "wait 1" }).ToArray();
    /// <summary>
    /// Cells read as face:column:row; the drawing test's printout puts 0:1:0 in row 0, column 1 of
    /// face 0. The four drags fill level 1's four paths in four moves. The closing "wait 2" lets
    /// the won dialog appear before anything is shown.
    /// </summary>
    static readonly string[] Solve1 =
    {
        "drag 0:0:0 0:1:0 0:2:0 1:0:0", "drag 1:1:0 1:2:0 1:2:1 1:2:2 2:2:0 2:2:1", "drag 2:2:2 2:1:2 2:1:1",
        "drag 2:1:0 1:1:2 1:1:1 1:0:1 1:0:2 2:0:0 2:0:1 2:0:2 0:0:2 0:0:1 0:1:1 0:1:2 0:2:2 0:2:1", "wait 2"
    };
    static readonly string[] Hint = { "click UseHint", "wait 0.5" };
    /// <summary>
    /// With four paths a level, four hints fill an easy level. The final two seconds give the won
    /// dialog time to open.
    /// </summary>
    static readonly string[] FourHints = Hint.Concat(Hint).Concat(Hint).Concat(Hint).Concat(new[] { "wait 2" }).ToArray();
    // the time trial screen, 0:30 on the easy pack (4 paths a level): four hints solve the first level
    static readonly string[] TrialSolvingOne = Cmds("wait 6", "click ScreenTimeTrial", "wait 1", "click buttonTime1", "wait 1", FourHints);

    readonly ServerFixture _fixture;

    public PlayJobsTests(ServerFixture fixture) => _fixture = fixture;

    /// <summary>
    /// Every Play call on one PlayerRun acts as a new launch over the same data folder. That is how
    /// the rating, daily and restart tests see what earlier launches saved.
    /// </summary>
    PlayerRun Run() => new PlayerRun(_fixture.Server.Url);

    /// <summary>
    /// This flattens single commands and command arrays in their order, so Cmds("a", new[] { "b",
    /// "c" }) gives a, b, c. Any part that is neither a string nor a string array fails the cast.
    /// </summary>
    static string[] Cmds(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();

    /// <summary>
    /// Regex.Escape makes the part match literally, and the matches do not overlap.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // what each `show` printed, in order
    static string[] Shows(string output) => Regex.Split(output, "(?m)^(?=screen )").Skip(1).ToArray();

    /// <summary>
    /// The match runs lazily from "face 0" up to the background pipe line, so it keeps the cube's
    /// faces and any "labels" line. It is empty when no cube was shown.
    /// </summary>
    static string Cube(string show) => Regex.Match(show, "face 0\n[\\s\\S]*?(?=background pipes)").Value;

    // an int setting in the game's data_prefs file (the Easy Save stand-in: tag, int32 length 4, int32 value)
    static void SetPref(PlayerRun run, string key, int value)
    {
        var path = Path.Combine(run.DataDir, "data_prefs");
        var bytes = File.ReadAllBytes(path);
        // ASCII decoding gives one character per byte, so the string index is also the byte
        // offset. Skipping the key and its 4-byte length field lands on the value. Only the key's
        // first occurrence is changed.
        var at = Encoding.ASCII.GetString(bytes).IndexOf(key, StringComparison.Ordinal) + key.Length + 4;
        // BitConverter writes the host's byte order, which is little-endian on the usual x86 and
        // ARM hosts.
        BitConverter.GetBytes(value).CopyTo(bytes, at);
        File.WriteAllBytes(path, bytes);
    }

    [Fact]
    public void LaunchLoadsTheGameAfterTheBarAndAsksForARatingEveryThirdLaunchUntilOk()
    {
        var run = Run();
        // This is the first launch. At 2 s only the loading bar shows, with a fraction under 1. At
        // 6 s the main screen shows.
        var first = Shows(run.Play("wait 2", "show", "wait 4", "show"));
        Assert.Matches("screen -\nimgBar <bar> 0\\.\\d+\n", first[0]);
        Assert.StartsWith("screen ScreenMain\ntitle", first[1]); // no other screen left showing
        var prefs = File.ReadAllText(Path.Combine(run.DataDir, "PlayerPrefs.json"));
        Assert.Contains("\"CONFIG_ADMOB_BANNER\":\"ca-app-pub-1111111111111111/1111111111\"", prefs);
        Assert.DoesNotContain("444444444444444", prefs); // the server's id of a wrong length

        // Launches two and three are joined into one string, so a single assertion covers both.
        // The fourth launch shows the rating dialog, and "dialog OK" on it opens the store page.
        // Launches five to seven then never ask again.
        Assert.DoesNotContain("[dialog] Rate", run.Play(Launch) + run.Play(Launch));
        var fourth = run.Play("wait 6", "dialog OK");
        Assert.Contains("[dialog] Rate Cube Game: Enjoying Cube Game?", fourth);
        Assert.Contains("OpenURL: market://details?id=com.cube.flows", fourth);
        Assert.DoesNotContain("[dialog] Rate", run.Play(Launch) + run.Play(Launch) + run.Play(Launch));
    }

    [Fact]
    public void PackListShowsFreePacksWithStarsAndLocksSixSides()
    {
        // Clicking the locked "6 Sides" item must leave the pack list on screen. Its description
        // says how many stars are still missing.
        var shows = Shows(Run().Play(Cmds(Packs, "show", "click button6Sides", "wait 1", "click 6 Sides", "wait 1", "show")));
        Assert.Contains("[buttonBasic] <tab_selected>\nlabel: Classic\n[button6Sides] <tab>\nlabel: 6 Sides\n[PackListItem(Clone)]\n"
                        + "imagePieProgress <pie> 0\nimageStar <star>\ntextTitle: Classic\n"
                        + "textDescription: Three sides to fill, from 3x3 up to 5x5\ntextStars: 0 / 96\ntextPercent: 0 %", shows[0]);
        Assert.DoesNotContain("Classic Plus", shows[0]); // paid, not bought
        Assert.StartsWith("screen ScreenPackList", shows[1]); // a locked pack does not open
        Assert.Contains("[PackListItem(Clone)] (off)\nimagePieProgress <pie> 0\nimageLock <lock>\ntextTitle: 6 Sides\n"
                        + "textDescription: Get <color=#FFF>3</color> more stars to unlock", shows[1]);
    }

    [Fact]
    public void LevelBrowserPagesTheLevelsAndScrollsToTheLastOpenedOne()
    {
        // Level 30 is opened and then level 31 through Next. Back then returns to the browser on
        // the page holding 31 and 32, without 30. A rightward drag (x 100 to 900) pages back to
        // 30. Three dots means two page dots plus the moving one.
        var shows = Shows(Run().Play(Cmds(Classic, "show", "click 30", "wait 1", "click buttonNext", "wait 1", "key Escape", "wait 1",
            "show", "drag 100,1000 900,1000", "wait 1", "show")));
        Assert.Contains("title: Classic\n", shows[0]);
        Assert.Contains("[LevelBrowserCell(Clone)] <stars0>\ntextLevelNumber: 30\n", shows[0]);
        Assert.DoesNotContain("textLevelNumber: 31", shows[0]);
        Assert.Equal(3, Count(shows[0], "Dot(Clone) <dot>")); // two pages and the moving dot
        Assert.Contains("textLevelNumber: 31\n[LevelBrowserCell(Clone)] <stars0>\ntextLevelNumber: 32\n", shows[1]);
        Assert.DoesNotContain("textLevelNumber: 30\n", shows[1]);
        Assert.Contains("textLevelNumber: 30\n", shows[2]);
    }

    [Fact]
    public void DrawingConnectsThePairsWinsAndSavesTheStars()
    {
        // The first drag stops at D's dot, and the second pulls A back by a cell. The third
        // carries A on to 1:0:0, so Solve1 skips its own first drag. The two drags that go on with
        // A, the path drawn last, add no move: six drags give 4 moves. The three Backs close the
        // dialog, then open the level browser, then the pack list.
        var shows = Shows(Run().Play(Cmds(Level1, "show", "drag 0:0:0 0:1:0 0:1:1 0:2:1", "show", "drag 0:1:1 0:1:0", "show",
            "drag 0:1:0 0:2:0 1:0:0", Solve1.Skip(1).ToArray(), "show", "key Escape", "wait 1", "key Escape", "wait 1", "show", "key Escape", "wait 1", "show")));
        Assert.Contains("textMoves: 0\ntextBestMoves: Best: -\ntextFilledPaths: Filled: 0/4\n", shows[0]);
        Assert.Contains("face 0\nA..\n..D\n...\nface 1\nAB.\n...\n...\nface 2\n.D.\n.CB\n..C\n", shows[0]);
        Assert.Contains("textMoves: 1\n", shows[1]);
        Assert.Contains("face 0\nAa.\n.aD\n", shows[1]); // D's dot stops A
        Assert.Contains("face 0\nAa.\n..D\n", shows[2]); // dragging back shortens it
        Assert.Contains("popup DialogGameWon", shows[3]);
        Assert.Contains("textMoves: 4\ntextBestMoves: Best: 4\ntextFilledPaths: Filled: 4/4\n", shows[3]);
        Assert.Contains("textTitle: Perfect\ntextMoves: 4 / 4\n", shows[3]);
        Assert.Equal(3, Count(shows[3], "star <star>"));
        Assert.Contains("face 0\nAaa\nddD\nddd\nface 1\nABb\nddb\nddb\nface 2\ndDb\ndCB\ndcC\n", shows[3]);
        Assert.Contains("[LevelBrowserCell(Clone)] <stars3>\ntextLevelNumber: 1\n", shows[4]);
        // 3 stars of 96 is 3.125 %, which is shown as "3 %".
        Assert.Contains("textStars: 3 / 96\ntextPercent: 3 %", shows[5]);
    }

    [Fact]
    public void NextPreviousRestartAndTheLastLevelGoesBack()
    {
        // 96 stars at 3 a level makes 32 Classic levels, so 32 is the last one. These drags solve
        // it, and Next level then goes back to the browser.
        var solve32 = new[]
        {
            "drag 0:0:0 0:1:0 0:2:0 0:3:0 0:4:0 1:0:0 1:1:0 1:2:0 1:3:0 1:4:0 1:4:1 1:4:2 1:4:3 1:4:4 2:4:0 2:4:1 2:4:2 2:4:3 2:4:4 2:3:4",
            "drag 2:3:3 2:3:2 2:3:1 2:3:0 1:3:4 1:3:3 1:3:2 1:3:1 1:2:1 1:2:2 1:2:3 1:2:4 2:2:0 2:2:1 2:2:2 2:2:3 2:2:4 2:1:4",
            "drag 2:1:3 2:1:2 2:0:2 0:2:4 0:1:4 0:1:3", "drag 0:2:3 0:3:3 0:4:3 0:4:4", "drag 0:3:4 2:0:1 2:1:1 2:1:0 2:0:0",
            "drag 1:0:4 1:1:4 1:1:3", "drag 1:0:3 1:0:2 1:1:2", "drag 1:1:1 1:0:1 0:4:1 0:4:2 0:3:2 0:3:1 0:2:1 0:2:2 0:1:2",
            "drag 0:1:1 0:0:1 0:0:2 0:0:3 0:0:4 2:0:4", "wait 2"
        };
        // The leftward drag pages the browser to its second page, where level 32 sits.
        var shows = Shows(Run().Play(Cmds(Level1, "click buttonNext", "wait 1", "show", "click buttonPrevious", "wait 1", "show",
            Solve1, "click RestartPuzzle", "wait 1", "show", Solve1, "click buttonNextLevel", "wait 2", "show",
            "key Escape", "wait 1", "drag 900,1000 100,1000", "wait 1", "click 32", "wait 1", solve32, "click buttonNextLevel", "wait 2", "show")));
        Assert.Contains("title: Classic 2\n", shows[0]);
        Assert.Contains("[buttonPrevious]\n[buttonNext]\n", shows[0]);
        Assert.Contains("title: Classic 1\n", shows[1]);
        Assert.Contains("[buttonPrevious] (off)\n[buttonNext]\n", shows[1]);
        Assert.DoesNotContain("popup", shows[2]); // restart: the same level, empty
        Assert.Contains("title: Classic 1\n", shows[2]);
        // A restart clears the moves and paths but keeps the best of 4 from the first solve.
        Assert.Contains("textMoves: 0\ntextBestMoves: Best: 4\ntextFilledPaths: Filled: 0/4\n", shows[2]);
        Assert.Contains("title: Classic 2\n", shows[3]);
        Assert.StartsWith("screen ScreenLevelBrowser", shows[4]);
        Assert.Contains("[LevelBrowserCell(Clone)] <stars3>\ntextLevelNumber: 32\n", shows[4]);
    }

    [Fact]
    public void HintsRevealPathsCountDownAndRunOut()
    {
        // Hints start at 5, so one hint leaves 04 and three more leave 01. The hand drag plus four
        // hints make 5 moves against 4, shown in red. On level 3 the first hint spends the last
        // one, and the second opens the no-hints dialog.
        var shows = Shows(Run().Play(Cmds(Classic, "click 2", "wait 1", "drag 0:0:0 0:0:1", Hint, "show",
            Hint, Hint, Hint, "wait 2", "show", "click buttonNextLevel", "wait 2", Hint, Hint, "show")));
        Assert.Contains("textHintsCount: 04\n", shows[0]);
        Assert.Contains("face 0\nAaa\naa.\n...\nface 1\naaa\nDCA\n..B\n", shows[0]); // the path being drawn
        Assert.Contains("popup DialogGameWon", shows[1]);
        Assert.Contains("textHintsCount: 01\n", shows[1]);
        Assert.Contains("textMoves: <color=#FF3333>5</color> / 4\n", shows[1]); // a hint counts a move
        Assert.Contains("popup DialogNoHintsLeft", shows[2]);
        Assert.Contains("textHintsCount: 00\n", shows[2]);
    }

    [Fact]
    public void SettingsToggleTheSoundSpriteAndLabelsKeepingThePuzzle()
    {
        // The settings panel must not disturb the drawn path. The cube printout after the toggles
        // is the earlier one plus a labels line naming each pair's two ends.
        var shows = Shows(Run().Play(Cmds(Level1, "drag 0:0:0 0:1:0 0:2:0 1:0:0", "click ToggleSettings", "wait 1", "show",
            "click ToggleSound", "click ToggleLabels", "wait 1", "show")));
        Assert.Contains("[ToggleSound] <sound_on>", shows[0]);
        Assert.DoesNotContain("labels", shows[0]);
        Assert.Contains("[ToggleSound] <sound_off>", shows[1]);
        Assert.Equal(Cube(shows[0]) + "labels A A B B C C D D\n", Cube(shows[1]));
    }

    [Fact]
    public void SixSidesTurnsOnADragAndDrawsAfterALongPress()
    {
        var run = Run();
        // Solving level 1 earns the 3 missing stars, which unlocks 6 Sides. The swipe from y 1200
        // to 700 turns the cube. The path is drawn only by holding a press 1.2 s before moving.
        var shows = Shows(run.Play(Cmds(Level1, Solve1, "click buttonNextLevel", "wait 1", "key Escape", "wait 1", "key Escape",
            "wait 1", "click button6Sides", "wait 1", "click 6 Sides", "wait 1", "click 1", "wait 1",
            "drag 2:1:0 2:1:1 2:1:2", "show", "drag 540,1200 540,700", "wait 1",
            "press 3:2:2", "hold 1.2", "move 3:2:1", "wait 0.3", "move 3:2:0", "wait 0.3", "release 3:2:0", "wait 0.3", "show")));
        // five hints leave F; a long press on its dot, then the same press held under the no-hints dialog
        var underDialog = Shows(run.Play(Cmds("wait 6", "click ButtonPlay_Click", "wait 1", "click button6Sides", "wait 1",
            "click 6 Sides", "wait 1", "click 1", "wait 1", "drag 540,1200 540,700", "wait 1", Hint, Hint, Hint, Hint, Hint,
            "press 3:0:0", "hold 1.2", "release 3:0:0", Hint, "show", "press 3:0:0", "hold 1.2", "move 2:0:2", "wait 0.3",
            "release 2:0:2", "wait 0.3", "show")));
        Assert.Contains("title: 6 Sides 1\n", shows[0]);
        Assert.Contains("textMoves: 0\n", shows[0]); // without the long press the drag turned the cube
        Assert.Contains("face 2\n.C.\n...\n...\nface 3\nFED\nE..\n..D\nface 4\n...\n.BA\n..C\nface 5\nA..\n", shows[0]);
        Assert.Contains("textMoves: 1\ntextBestMoves: Best: -\ntextFilledPaths: Filled: 1/6\n", shows[1]);
        Assert.Contains("face 3\nFED\nE.d\n..D\n", shows[1]);
        Assert.Contains("popup DialogNoHintsLeft", underDialog[0]);
        Assert.Equal(Cube(underDialog[0]), Cube(underDialog[1])); // the dialog took the press: no select after the hold
    }

    [Fact]
    public void TimeTrialCountsDownAdvancesEndsWithTheStreakAndRestarts()
    {
        // under the ended dialog: drags along face 0 each way from every tile, so some start on a dot (the level is random)
        var snake = new[] { "0:0:0", "0:1:0", "0:2:0", "0:2:1", "0:1:1", "0:0:1", "0:0:2", "0:1:2", "0:2:2" };
        // Eight start points are taken from each end of a nine-cell snake, making sixteen drags.
        // Since the level is random, some of them begin on a dot.
        var drags = Enumerable.Range(0, 8).SelectMany(i => new[] { snake.Skip(i), snake.Reverse().Skip(i) }).Select(t => "drag " + string.Join(" ", t));
        // TrialSolvingOne spends 1 s plus 4 × 0.5 + 2 s, so 5 of the 30 seconds are used and the
        // clock reads 0:2x. "wait 30" ends the trial with one level solved, which is a new record.
        // "wait 31" ends the second trial, and Restart starts a third at level 1.
        var shows = Shows(Run().Play(Cmds(TrialSolvingOne, "show", "wait 30", drags.ToArray(), "show", "click Dismiss", "wait 1", "show",
            "click buttonTime1", "wait 31", "click RestartTimeTrial", "wait 1", "show")));
        Assert.Contains("title: Level 2\n", shows[0]);
        Assert.Equal(Cube(shows[0]), Cube(shows[1])); // the dialog took the pointer
        Assert.Matches("textTimeLeft: 0:2[0-9]\n", shows[0]);
        Assert.Contains("popup DialogTimeTrialEnded", shows[1]);
        Assert.Contains("textTimeLeft: 0:00\n", shows[1]);
        Assert.Contains("textTitle: New record\ntextMessage: Solved: 1\\nTime: 0:30\n", shows[1]);
        Assert.StartsWith("screen ScreenTimeTrial", shows[2]);
        Assert.Contains("[buttonTime1]\nlabel: 0:30\nlabel: Best: 1\n[buttonTime2]\nlabel: 1:00\nlabel: Best: 0\n", shows[2]);
        Assert.DoesNotContain("popup", shows[3]);
        Assert.Contains("title: Level 1\n", shows[3]);
        Assert.Contains("textTimeLeft: 0:29\n", shows[3]);
    }

    [Fact]
    public void DailyPuzzlesSameOnTheDayTotalStarsAndANewDayStartsOver()
    {
        var run = Run();
        // Each launch opens the daily pack past its info message and shows the browser, then level
        // 1.
        var daily = new[] { "wait 6", "click OpenDailyPuzzlePack", "wait 1", "click buttonOK", "wait 1", "show", "click 1", "wait 1", "show" };
        var first = Shows(run.Play(Cmds(daily, FourHints, "key Escape", "wait 1", "key Escape", "wait 1", "show")));
        var again = Shows(run.Play(daily));
        // Only the saved day changes, not the clock. The next launch treats it as a new day: the
        // level's stars reset but stay in the totals, and the cube drawn is the same one.
        SetPref(run, "daily_puzzles_day", 1);
        var nextDay = Shows(run.Play(daily));

        Assert.Contains("title: Daily Puzzles\n", first[0]);
        Assert.Contains("textLevelNumber: 9\n", first[0]);
        Assert.Contains("textTotalStars: <color=#BBB>Total stars:</color> 0\n", first[0]);
        Assert.Contains("title: Daily Puzzles 1\n", first[1]);
        Assert.Contains("face 2\n", Cube(first[1]));
        Assert.Equal(Cube(first[1]), Cube(again[1]));
        Assert.Contains("[LevelBrowserCell(Clone)] <stars3>\ntextLevelNumber: 1\n", first[2]);
        Assert.Contains("Total stars:</color> 3\n", first[2]);
        Assert.Contains("[LevelBrowserCell(Clone)] <stars3>\ntextLevelNumber: 1\n", again[0]);
        Assert.Contains("[LevelBrowserCell(Clone)] <stars0>\ntextLevelNumber: 1\n", nextDay[0]); // the pack starts over
        Assert.Contains("Total stars:</color> 3\n", nextDay[0]); // kept in the totals
        Assert.Equal(Cube(first[1]), Cube(nextDay[1]));
    }

    [Fact]
    public void ADailyBonusHintOncePerNewDay()
    {
        var run = Run();
        var store = new[] { "wait 7", "show", "click ScreenStore", "wait 1", "show" };
        var first = run.Play(store);
        // Changing reads_count in the saved data makes the next launch grant the daily bonus,
        // taking hints from x 5 to x 6. A third launch on the same day gives none.
        SetPref(run, "reads_count", 1);
        var nextDay = run.Play(store);
        var sameDay = run.Play(store);
        Assert.Contains("textHintsTitle: x 5", first);
        Assert.DoesNotContain("textToast", first);
        Assert.Contains("textToast: +1 hint: daily bonus!", nextDay);
        Assert.Contains("textHintsTitle: x 6", nextDay);
        Assert.DoesNotContain("textToast", sameDay);
        Assert.Contains("textHintsTitle: x 6", sameDay);
    }

    [Fact]
    public void ARestartKeepsProgressStreaksHintsSettingsAndTheLastOpenedLevel()
    {
        var run = Run();
        // The first launch solves level 1 and moves to level 2. It turns sound off and labels on,
        // then opens level 31 from the second browser page. The second launch uses four hints in
        // the trial, leaving 5 − 4 = 1, and ends it with a best of 1.
        run.Play(Cmds(Level1, Solve1, "click buttonNextLevel", "wait 1", "click ToggleSettings", "wait 1", "click ToggleSound",
            "click ToggleLabels", "key Escape", "wait 1", "drag 900,1000 100,1000", "wait 1", "click 31", "wait 1"));
        run.Play(Cmds(TrialSolvingOne, "wait 30"));
        var shows = Shows(run.Play("wait 6", "click ScreenTimeTrial", "wait 1", "show", "key Escape", "wait 1", "click ButtonPlay_Click",
            "wait 1", "show", "click Classic", "wait 1", "show", "click 31", "wait 1", "click ToggleSettings", "wait 1", "show"));
        Assert.Contains("label: 0:30\nlabel: Best: 1\n", shows[0]);
        Assert.Contains("textStars: 3 / 96\n", shows[1]);
        Assert.Contains("textLevelNumber: 31\n", shows[2]);
        Assert.DoesNotContain("textLevelNumber: 30\n", shows[2]);
        Assert.Contains("[ToggleSound] <sound_off>", shows[3]);
        Assert.Contains("textHintsCount: 01\n", shows[3]);
        Assert.Contains("\nlabels ", shows[3]);
    }

    [Fact]
    public void BackgroundPipesRunBehindTheMenusAndStopDuringPlay()
    {
        var shows = Shows(Run().Play(Cmds(Launch, "show", "wait 1", "show", "click ButtonPlay_Click", "wait 1", "click buttonOK",
            "wait 1", "click Classic", "wait 1", "click 1", "wait 1", "show", "wait 2", "show", "key Escape", "wait 1", "show")));
        // There are five shows: launch, one second later, level 1, two seconds into play, and back
        // in the browser. Each count is taken from its show's "background pipes" line.
        var pipes = shows.Select(s => int.Parse(Regex.Match(s, "background pipes: (\\d+)").Groups[1].Value)).ToArray();
        Assert.True(pipes[1] > pipes[0], string.Join(" ", pipes));
        Assert.Equal(pipes[2], pipes[3]);
        Assert.True(pipes[4] > pipes[3], string.Join(" ", pipes));
    }

    // ---- the rules these jobs rest on ----

    [Fact]
    public void StarsGoFromThreeToOneWithTheMovesAndTheBestMovesOnlyImprove()
    {
        var restart = new[] { "click RestartPuzzle", "wait 1" };
        // A stops at 0:1:0 and B is drawn before A goes on, so switching paths makes three moves.
        // Solve1's last two drags bring it to 5. Eight moves give one star, so 4, 5 and 8 moves
        // give 3, 2 and 1 stars.
        var fiveMoves = new[] { "drag 0:0:0 0:1:0", "drag 1:1:0 1:2:0 1:2:1 1:2:2 2:2:0 2:2:1", "drag 0:1:0 0:2:0 1:0:0" }
            .Concat(Solve1.Skip(2)).ToArray();
        var eightMoves = new[]
        {
            "drag 0:0:0 0:1:0", "drag 1:1:0 1:2:0", "drag 0:1:0 0:2:0 1:0:0", "drag 1:2:0 1:2:1 1:2:2 2:2:0 2:2:1", "drag 2:2:2 2:1:2",
            "drag 2:1:0 1:1:2 1:1:1", "drag 2:1:2 2:1:1",
            "drag 1:1:1 1:0:1 1:0:2 2:0:0 2:0:1 2:0:2 0:0:2 0:0:1 0:1:1 0:1:2 0:2:2 0:2:1", "wait 2"
        };
        var shows = Shows(Run().Play(Cmds(Level1, fiveMoves, "show", restart, Solve1, "show", restart, eightMoves, "show",
            "key Escape", "wait 1", "key Escape", "wait 1", "show")));
        Assert.Contains("textTitle: Solved\ntextMoves: <color=#FF3333>5</color> / 4\n", shows[0]);
        Assert.Equal(2, Count(shows[0], "star <star>"));
        Assert.Contains("textBestMoves: Best: 5\n", shows[0]);
        Assert.Contains("textTitle: Perfect\ntextMoves: 4 / 4\n", shows[1]);
        Assert.Equal(3, Count(shows[1], "star <star>"));
        Assert.Contains("textBestMoves: Best: 4\n", shows[1]);
        Assert.Contains("textTitle: Solved\ntextMoves: <color=#FF3333>8</color> / 4\n", shows[2]);
        Assert.Equal(1, Count(shows[2], "star <star>"));
        Assert.Contains("textBestMoves: Best: 4\n", shows[2]);
        // The browser keeps the three stars from the 4-move solve even though the last solve
        // earned one.
        Assert.Contains("<stars3>\ntextLevelNumber: 1\n", shows[3]);
    }

    [Fact]
    public void BackClosesPopupsFirstThenWalksBackSkippingTheInfoMessage()
    {
        // The first Back closes the won dialog and keeps the game screen. The next two walk
        // through the browser to the pack list. The one after that reaches the main screen,
        // skipping the info message. The last Back asks to exit.
        var shows = Shows(Run().Play(Cmds(Level1, Solve1, "key Escape", "wait 1", "show", "key Escape", "wait 1", "key Escape",
            "wait 1", "show", "key Escape", "wait 1", "show", "key Escape", "wait 1", "show")));
        Assert.StartsWith("screen ScreenGame\ntitle", shows[0]); // the won dialog closed
        Assert.StartsWith("screen ScreenPackList\ntitle", shows[1]);
        Assert.StartsWith("screen ScreenMain\ntitle", shows[2]); // not the info message shown before the packs
        Assert.StartsWith("screen ScreenMain\npopup PopupAskExit", shows[3]);
    }
}
