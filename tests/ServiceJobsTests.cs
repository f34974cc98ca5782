/*
 * The service jobs (store, about, leaderboard, change name, rate, info messages, remote settings, ads, exit popup)
 * played as a user would against the stand-in server, then the rules they rest on.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The "server" collection gives every test here the single shared ServerFixture, passed in through
/// the constructor, and xUnit does not run these tests in parallel with each other.
/// </summary>
[Collection("server")]
public class ServiceJobsTests
{
    // classic level 1 from a fresh data folder (the server's info message first), and its solution
    static readonly string[] OpenLevel1 = { "wait 6", "click ButtonPlay_Click", "wait 1", "click buttonOK", "wait 1", "click Classic", "wait 1", "click 1", "wait 1" };
    /// <summary>
    /// Each drag is one path's tiles in order, the solution that PuzzleTests reads for classic
    /// level 0. The last wait gives the won dialog time to show.
    /// </summary>
    static readonly string[] Solve1 =
    {
        "drag 0:0:0 0:1:0 0:2:0 1:0:0", "drag 1:1:0 1:2:0 1:2:1 1:2:2 2:2:0 2:2:1", "drag 2:1:1 2:1:2 2:2:2",
        "drag 0:2:1 1:0:1 1:1:1 1:1:2 2:1:0", "wait 2"
    };
    // back on level 1 from the next one, solved again, won dialog's next
    static readonly string[] ReplayNext = new[] { "click buttonPrevious", "wait 1" }.Concat(Solve1).Concat(new[] { "click buttonNextLevel", "wait 2" }).ToArray();
    // from the won dialog back to the main screen
    static readonly string[] ToMain = { "key Escape", "wait 1", "key Escape", "wait 1", "key Escape", "wait 1", "key Escape", "wait 1" };
    /// <summary>
    /// The exact line the player prints when it shows the server-configured interstitial. Tests
    /// count its occurrences.
    /// </summary>
    const string Interstitial = "[ad] interstitial ca-app-pub-3333333333333333/4444444444";

    readonly ServerFixture _fixture;

    public ServiceJobsTests(ServerFixture fixture) => _fixture = fixture;

    /// <summary>
    /// Flattens strings and string arrays into one command list in the given order. Any other type
    /// fails at the string cast.
    /// </summary>
    static string[] Cmds(params object[] parts) => parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray();

    /// <summary>
    /// Counts the non-overlapping occurrences of part. Escape makes characters such as [ ] ( ) and
    /// . literal.
    /// </summary>
    static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    // a server of its own on a free port, serving a copy of the data files that the test may change
    static Server OwnServer(out string dir)
    {
        // A fresh folder per call, so tests that rewrite data files never touch the shared
        // server's files.
        dir = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Only the top-level files of data are copied, each under its own name.
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        // A new free port, so this server runs beside the shared one. The caller owns it and must
        // dispose it.
        return Server.Start(ServerFixture.FreePort(), dir);
    }

    [Fact]
    public void StoreAsksTheBillingWhichAnswersUnpaidAndTheFreeHintCreditsOnce()
    {
        // A fresh player with unpaid billing tries three purchases, then asks for a free hint
        // twice within a few seconds.
        var output = new PlayerRun(_fixture.Server.Url).Play("wait 6", "click ScreenStore", "wait 1", "click RequestPurchaseHints10",
            "click StorePackItem(Clone)", "click buttonBuyPacks", "wait 1", "click buttonFreeHint", "wait 3", "show",
            "click buttonFreeHint", "wait 3", "show");

        // With no purchase hook set, billing answers each of the three skus as not paid.
        foreach (var sku in new[] { "hints_10", "pack_classic_plus", "all_packs" })
            Assert.Contains("[Billing] purchase " + sku + ": not paid", output);
        // Each free hint click plays a video ad to the end, even the second one, which credits
        // nothing.
        Assert.Equal(2, Count(output, "[Unity Ads] video ad shown to the end"));
        Assert.Equal(2, Count(output, "textHintsTitle: x 6")); // 5 to start, +1 hint, not a second within 5 s
        // Both show commands list Classic Plus and the all-packs price, because nothing was
        // bought.
        Assert.Equal(2, Count(output, "CategoryTitle(Clone): Classic\n[StorePackItem(Clone)]\ntextTitle: Classic Plus"));
        Assert.Equal(2, Count(output, "[buttonBuyPacks]\ntextAllAccessPassPrice: $0.99"));
    }

    [Fact]
    public void CloudSyncShowsWhatIsStoredAndResetClearsOnlyOnOk()
    {
        // Each reset opens the about screen, prints it and asks for confirmation. The first one is
        // cancelled, the second confirmed.
        var reset = new[] { "click ScreenAbout", "wait 1", "show", "click ResetPackProgress" };
        var toPacks = new[] { "key Escape", "wait 1", "click ButtonPlay_Click", "wait 1", "show" };
        // The cloud sync switch is turned on first, then level 1 is solved for 3 stars, so there
        // is progress to clear.
        var output = new PlayerRun(_fixture.Server.Url).Play(Cmds("wait 6", "click ScreenAbout", "wait 1", "click buttonCloudSync",
            "key Escape", OpenLevel1, Solve1, ToMain, reset, "dialog Cancel", toPacks, "key Escape", "wait 1", reset, "dialog OK", toPacks));

        Assert.Contains("imageOn <cloud_on>", output.Split("screen ScreenAbout")[1]); // stored on by the click, shown on return
        Assert.Equal(2, Count(output, "[dialog] Reset all your progress?"));
        // lists[0] is printed after Cancel and lists[1] after OK. The 3 stars survive the cancel
        // and are gone after OK.
        var lists = output.Split("screen ScreenPackList").Skip(1).ToArray();
        Assert.Contains("textStars: 3 / 96", lists[0]);
        Assert.Contains("textStars: 0 / 96", lists[1]);
    }

    [Fact]
    public void LeaderboardSubmitsTheStarsAndListsTheRanking()
    {
        var output = new PlayerRun(_fixture.Server.Url).Play(Cmds(OpenLevel1, Solve1, ToMain, "click LeaderboardController", "wait 2", "show"));

        Assert.Contains("popup LeaderboardController", output);
        // The rank may be any number because other tests submit to the same server. The name is
        // the default Guest and the score is the 3 stars from level 1.
        Assert.Matches(@"_myRankTxt: Ranke Me: \d+\n_myNameTxt: Guest\n_myScoreTxt: 3\n", output);
        // Between one and ten ranking rows must be listed.
        Assert.InRange(Count(output, "_txtRank: "), 1, 10);
        Assert.Contains("_txtScore: 3", output);
    }

    [Fact]
    public void RenameRefusesAnEmptyNameAndSavesAnAcceptedOne()
    {
        // The name is 15 characters. The extra characters typed after it are cut off by the field,
        // so the saved name is exactly name.
        var name = "N" + Guid.NewGuid().ToString("N").Substring(0, 14); // typed with 5 more characters than the field holds
        var run = new PlayerRun(_fixture.Server.Url);
        // The first submit has nothing typed, so the popup must refuse it with a message.
        var output = run.Play("wait 6", "click LeaderboardController", "wait 2", "click _changeNameBtn", "wait 1",
            "type ChangeNameController/_myInput", "click ChangeNameController/BtnClick0", "wait 1", "show",
            "type ChangeNameController/_myInput " + name + "Robin", "click ChangeNameController/BtnClick0", "wait 2", "show",
            "key Escape", "wait 1", "show");

        Assert.DoesNotContain("PopupAskExit", output); // the reopened board took the back key
        Assert.Contains("popup ChangeNameController", output);
        Assert.Contains("_myTxtMessage: Please enter your name!", output);
        // Only the text after the last leaderboard popup is checked, because that is the board
        // reloaded after the rename.
        var reloaded = output.Split("popup LeaderboardController").Last();
        Assert.Contains("_myNameTxt: " + name + "\n", reloaded);
        Assert.Contains("_txtName: " + name + "\n", reloaded);
        // A second launch on the same data folder still shows the name, so it was stored and not
        // just displayed.
        Assert.Contains("_myNameTxt: " + name + "\n", run.Play("wait 6", "click LeaderboardController", "wait 2", "show"));
    }

    [Fact]
    public void RatePopupOnTheThirdMainScreenAndFiveStarsOpenTheStore()
    {
        // Each store visit ends back on the main screen. Launch plus two returns puts the first
        // show on the third main screen.
        var storeAndBack = new[] { "click ScreenStore", "wait 1", "key Escape", "wait 1" };
        var output = new PlayerRun(_fixture.Server.Url).Play(Cmds("wait 6", storeAndBack, storeAndBack, "show", "click Rate4", "wait 1",
            storeAndBack, storeAndBack, storeAndBack, "show"));

        // The output is split at each main screen print. The first section must hold the rate
        // popup and the second must not.
        var shows = output.Split("screen ScreenMain").Skip(1).ToArray();
        Assert.Contains("popup RateController", shows[0]);
        Assert.Contains("[Rate4]", shows[0]);
        // Clicking Rate4 opens the store page of the app.
        Assert.Contains("OpenURL: market://details?id=com.cube.flows", shows[0]);
        Assert.DoesNotContain("RateController", shows[1]); // answered: not on the sixth
    }

    [Fact]
    public void InfoMessageBeforeThePackListAndNeverAgainAfterOk()
    {
        var run = new PlayerRun(_fixture.Server.Url);
        // Both runs share one data folder, so the second launch sees that the message was
        // acknowledged.
        var output = run.Play("wait 6", "click ButtonPlay_Click", "wait 1", "show", "click buttonOK", "wait 1", "show");
        var again = run.Play("wait 6", "click ButtonPlay_Click", "wait 1", "show");

        Assert.Contains("screen ScreenInfoMessageFullscreen\ntitle: \ntextTitle: New puzzles every day\n"
                        + "textMessage: Play today's daily puzzles and keep your streak going!\n[buttonOK]\ntextButtonOK: OK", output);
        // OK opens the message's action URL and then goes on to the pack list.
        Assert.Contains("OpenURL: https://example.com/news\nscreen ScreenPackList", output);
        Assert.Contains("screen ScreenPackList", again);
        Assert.DoesNotContain("InfoMessage", again);

        // a second message, with its own id and no actions: shown on the next launch, its button still leads on
        using var server = OwnServer(out var dir);
        var messages = Path.Combine(dir, "messages.json");
        // The new entry is spliced in before the array's closing bracket. This relies on the exact
        // line break and indentation in the copied file.
        File.WriteAllText(messages, File.ReadAllText(messages).Replace("\n    ]", ",\n      { \"id\": 2, \"title\": \"Second\", \"description\": \"No actions\", "
            + "\"actions\": [], \"first_display_after_launches\": 1, \"max_view_count\": 1 }\n    ]"));
        var second = new PlayerRun(server.Url);
        // The first launch shows and dismisses message 1, so message 2 is due on the next launch.
        second.Play("wait 6", "click ButtonPlay_Click", "wait 1", "click buttonOK", "wait 1");
        var next = second.Play("wait 6", "click ButtonPlay_Click", "wait 1", "show", "click buttonOK", "wait 1", "show");
        Assert.Contains("textTitle: Second\ntextMessage: No actions\n[buttonOK]\ntextButtonOK: OK", next);
        Assert.Contains("screen ScreenPackList", next);
    }

    [Fact]
    public void RemoteSettingsTimeTheInterstitials()
    {
        // the scene's timings (30 s + 30 s on a first launch) would not load one before the second dismiss;
        // the server's (20 s + 10 s) show one there
        var trial = new[] { "click ScreenTimeTrial", "wait 1", "click buttonTime1", "wait 32", "show", "click Dismiss", "wait 2" };
        // An extra five seconds after startup, then two time trials, each ending in a dismissed
        // popup.
        var output = new PlayerRun(_fixture.Server.Url).Play(Cmds("wait 6", "wait 5", trial, trial));

        Assert.Equal(2, Count(output, "popup DialogTimeTrialEnded"));
        Assert.Equal(1, Count(output, Interstitial));
        // The interstitial comes after the second time-trial popup, at the second dismiss.
        Assert.True(output.IndexOf(Interstitial) > output.LastIndexOf("popup DialogTimeTrialEnded"));
    }

    [Fact]
    public void BannerAndInterstitialsAfterTheWonDialogAndTheMediation()
    {
        var output = new PlayerRun(_fixture.Server.Url).Play(Cmds(OpenLevel1, "wait 30", Solve1, "click buttonNextLevel", "wait 2",
            ReplayNext, "show", "key Escape", "wait 1", "key Escape", "wait 1", "key Escape", "wait 1",
            "click ScreenStore", "wait 1", "key Escape", "wait 1", "click ScreenStore", "wait 1", "key Escape", "wait 3"));

        // The banner id is checked only by its shape, 16 X and 10 Z characters, and its position
        // must be top or bottom.
        Assert.Matches(@"\[ad\] banner ca-app-pub-X{16}/Z{10} shown at (Top|Bottom)", output);
        Assert.Equal(1, Count(output, Interstitial));
        // The single interstitial appears before the player reaches Classic 2.
        Assert.Contains("title: Classic 2", output.Substring(output.IndexOf(Interstitial)));
        Assert.Contains("[ad] interstitial ca-app-pub-1111111111111111/2222222222", output); // the mediation, leaving the store
    }

    [Fact]
    public void ExitPopupShowsMoreGamesInstallLogsAndQuitEnds()
    {
        // Escape on the main screen opens the exit popup. ClickedInstall opens the listed game's
        // link, and BtnClick1 quits.
        var output = new PlayerRun(_fixture.Server.Url).Play("wait 6", "key Escape", "wait 1", "show", "click ClickedInstall", "wait 1",
            "click BtnClick1", "wait 1", "show");

        Assert.Contains("popup PopupAskExit", output);
        Assert.Contains("_txtName: Pipe Garden\n_txtScript: Connect the pipes to water the garden.", output);
        // Three page dots are shown under the game list.
        Assert.Contains("circle0 <dot>\ncircle1 <dot>\ncircle2 <dot>", output);
        Assert.EndsWith("OpenURL: market://details?id=com.example.pipegarden\n", output); // quit: nothing more
        Assert.Contains("1 1", _fixture.Server.BannerViews);

        // icons that fail to download are not kept in the cache
        using var server = OwnServer(out var dir);
        var games = Path.Combine(dir, "more-games.json");
        // All icon URLs now point at paths the server does not serve, while the banner URLs are
        // left unchanged.
        File.WriteAllText(games, File.ReadAllText(games).Replace("images/icon", "missing/icon"));
        var run = new PlayerRun(server.Url);
        run.Play("wait 6", "key Escape", "wait 1", "show");
        // Failed icon downloads must leave no icon file in the data folder, while banners are
        // still cached.
        Assert.Empty(Directory.GetFiles(run.DataDir, "icon*.png"));
        Assert.NotEmpty(Directory.GetFiles(run.DataDir, "banner*.png"));
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void InfoMessageShowsFromItsLaunchCountUntilItsViewCount()
    {
        using var server = OwnServer(out var dir);
        var messages = File.ReadAllText(Path.Combine(dir, "messages.json"))
            .Replace("\"prevents_future_displays\": true", "\"prevents_future_displays\": false")
            .Replace("\"first_display_after_launches\": 1", "\"first_display_after_launches\": 2");
        File.WriteAllText(Path.Combine(dir, "messages.json"), messages);
        var run = new PlayerRun(server.Url);

        // Four launches on one data folder. Each one opens the pack list and records whether the
        // info message was shown.
        var shown = Enumerable.Range(0, 4).Select(_ => run.Play("wait 6", "click ButtonPlay_Click", "wait 1", "show", "click buttonOK", "wait 1"))
            .Select(o => o.Contains("screen ScreenInfoMessageFullscreen")).ToArray();

        // The message is skipped on launch 1, shown on launches 2 and 3, and then stops once its
        // view count is used up.
        Assert.Equal(new[] { false, true, true, false }, shown);
    }

    [Fact]
    public void RemoteSettingsAreNotFetchedAgainWithin12HoursAndTheFirstLaunchDelaysInterstitials()
    {
        using var server = OwnServer(out var dir);
        var run = new PlayerRun(server.Url);
        // two won dialogs at about 26 s and 34 s of the session: the first loads, the second shows
        var play = Cmds(OpenLevel1, "wait 15", Solve1, "click buttonNextLevel", "wait 2", ReplayNext);

        // The first run fetches the remote settings and stores them in the data folder.
        var first = run.Play(play);
        // The server's interval list is changed to 100 s. A refetch within 12 hours would stop the
        // interstitial in the second run.
        File.WriteAllText(Path.Combine(dir, "remote-settings.json"), File.ReadAllText(Path.Combine(dir, "remote-settings.json"))
            .Replace("\"20,40,60\"", "\"100\""));
        var second = run.Play(play);

        Assert.DoesNotContain(Interstitial, first); // 20 s + 10 s on the first launch: the second only loads it
        Assert.Contains(Interstitial, second); // 20 s kept from the first fetch
    }

    [Fact]
    public void InterstitialsKeepTheirSpacingAndTheSessionLimit()
    {
        // server settings: 20, 40, 60 s apart (10 s more before the first), at most 3 a session
        var output = new PlayerRun(_fixture.Server.Url).Play(Cmds(OpenLevel1, "wait 30", Solve1, "click buttonNextLevel", "wait 2",
            ReplayNext, ReplayNext, "wait 40", ReplayNext, "wait 60", ReplayNext, "wait 60", ReplayNext));

        // Six won dialogs, each after waiting out the interval due, yet only three interstitials:
        // the session cap.
        Assert.Equal(3, Count(output, Interstitial));
    }

    [Fact]
    public void LeaderboardRanksWhatWasSubmittedKeepsTheHighScoreAndSaysDataErrorWhenDown()
    {
        // No using here: this server is disposed partway through and restarted on the same port.
        var server = OwnServer(out var dir);
        // The port is kept so the restarted server has the URL both runs already hold.
        var port = new Uri(server.Url).Port;
        var star = new PlayerRun(server.Url);
        // This player solves level 1 and submits 3 stars.
        star.Play(Cmds(OpenLevel1, Solve1, ToMain, "click LeaderboardController", "wait 2"));
        // A fresh player submits 0, so the board shows both entries.
        var other = new PlayerRun(server.Url).Play("wait 6", "click LeaderboardController", "wait 2", "show");
        server.Dispose();
        // the server starts over empty: the stored HighScore is submitted though progress is reset
        using (server = Server.Start(port, dir))
            Assert.Matches(@"_myRankTxt: Ranke Me: 1\n_myNameTxt: Guest\n_myScoreTxt: 3\n", star.Play("wait 6", "click ScreenAbout",
                "wait 1", "click ResetPackProgress", "dialog OK", "key Escape", "wait 1", "click LeaderboardController", "wait 2", "show"));
        // The using block has disposed the restarted server, so this launch finds the leaderboard
        // down.
        var down = star.Play("wait 6", "click LeaderboardController", "wait 2", "show");

        // The 3-star player ranks first and the fresh player second.
        Assert.Contains("_myRankTxt: Ranke Me: 2\n_myNameTxt: Guest\n_myScoreTxt: 0\n"
                        + "_txtRank: 1\n_txtName: Guest\n_txtScore: 3\n_txtRank: 2\n_txtName: Guest\n_txtScore: 0\n", other);
        Assert.Contains("_txtLoading: Data error!", down);
        Assert.DoesNotContain("_txtRank", down);
    }

    [Fact]
    public void RenameTheServerRefusesKeepsTheOldName()
    {
        // A unique name, so only the first player in this test can have taken it.
        var name = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        var rename = new[] { "wait 6", "click LeaderboardController", "wait 2", "click _changeNameBtn", "wait 1",
            "type ChangeNameController/_myInput " + name, "click ChangeNameController/BtnClick0", "wait 2", "show" };
        // Another player takes the name first.
        new PlayerRun(_fixture.Server.Url).Play(rename);
        var run = new PlayerRun(_fixture.Server.Url);

        var output = run.Play(Cmds(rename, "click ChangeNameController/BtnClick1", "wait 2", "show"));

        // The server refuses the duplicate, and the popup reports the failure.
        Assert.Contains("_myTxtMessage: Change name fail", output);
        Assert.Contains("_myNameTxt: Guest", output.Split("popup LeaderboardController").Last());
        // Even after a relaunch, the refused name was never stored.
        Assert.Contains("_myNameTxt: Guest", run.Play("wait 6", "click LeaderboardController", "wait 2", "show"));
    }

    [Fact]
    public void ExitPopupShowsAtMostThreeGamesWithAnAndroidLink()
    {
        using var server = OwnServer(out var dir);
        // Five games. G1 has an empty Android link, and each game points at its own icon and
        // banner images.
        var games = Enumerable.Range(1, 5).Select(i => "{ \"id\": \"" + i + "\", \"nameadv\": \"G" + i + "\", \"desadv\": \"\", \"iconadv\": \"{server}images/i"
            + i + ".png\", \"imageadv\": \"{server}images/b" + i + ".png\", \"linkandroid\": \"" + (i == 1 ? "" : "market://details?id=g" + i) + "\" }");
        File.WriteAllText(Path.Combine(dir, "more-games.json"), "{ \"return\": true, \"data\": [" + string.Join(",", games) + "] }");
        var run = new PlayerRun(server.Url);

        var output = run.Play("wait 6", "key Escape", "wait 2", "show", "click ClickedInstall", "key Escape", "wait 1");

        Assert.Contains("_txtName: G2", output); // G1 has no Android link
        Assert.Contains("OpenURL: market://details?id=g2", output);
        // each listed game fetches and keeps its icon
        Assert.Equal(new[] { "icon2.png", "icon3.png", "icon4.png" },
            Directory.GetFiles(run.DataDir, "icon*.png").Select(Path.GetFileName).OrderBy(f => f));
    }
}

// In-process: the billing test hook and the cameras. Keep every in-process engine test of this file here.
[Collection("engine")]
public class ServiceJobsTestsInProcess
{
    static Player Start()
    {
        // a store controller from an earlier start in this process would answer that start's manager
        typeof(PurchaseManager).GetField("_storeController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // A free port with nothing listening, so both servers are unreachable.
        var url = "http://127.0.0.1:" + ServerFixture.FreePort() + "/";
        var player = Player.Start(new[] { "--data", Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N")),
            "--apps-server", url, "--game-server", url });
        // Gives the player time to start up before the tests drive it.
        player.Run("wait 6");
        return player;
    }

    [Fact]
    public void PaidPurchasesAreCreditedAndBoughtPacksLeaveTheStore()
    {
        var player = Start();
        // The hook makes every purchase pay. It is cleared in finally so later engine tests get
        // unpaid billing again.
        UnityPurchasing.TestHookPurchasePays = p => true;
        try
        {
            player.Run("click ScreenStore");
            player.Run("wait 1");
            Assert.Contains("[Billing] purchase hints_25: paid", player.Run("click RequestPurchaseHints25"));
            player.Run("wait 1");
            // 25 bought hints on top of the 5 to start make 30.
            Assert.Contains("textHintsTitle: x 30", player.Run("show"));
            player.Run("click StorePackItem(Clone)");
            player.Run("wait 1");
            var store = player.Run("show");
            // Buying the only pack removes it from the store list.
            Assert.DoesNotContain("Classic Plus", store);
            Assert.DoesNotContain("buttonBuyPacks", store); // no pack left: no all-packs offer
        }
        finally
        {
            UnityPurchasing.TestHookPurchasePays = null;
        }
    }

    [Fact]
    public void BannerShrinksTheCamerasByItsHeight()
    {
        Start();
        var ads = PelnoNor.Ads.AdsManager.current;
        var rect = App.current.gameCamera.pixelRect;

        Assert.True(ads.BannerHeight > 0);
        // The game camera loses exactly the banner height.
        Assert.Equal(Screen.height - ads.BannerHeight, rect.height);
        // y is 0 or the banner height, depending on whether the banner sits at the top or the
        // bottom.
        Assert.Contains(rect.y, new[] { 0f, ads.BannerHeight });
        // The background camera gets the same rectangle, so both layers stay aligned.
        Assert.Equal(rect, App.current.backgroundCamera.pixelRect);
    }
}
