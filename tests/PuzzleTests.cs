// The puzzle core in-process: puzzle files, editing and cloud save data, and the rules that play, hints and daily puzzles rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarleVia.Libraries.Flow3D;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PuzzleTests
{
    // A 2x2 3-face level with a block, in the v3 text the writer gives
    const string Small = "2 A.B..A.BC.#C A(0aa0ba1aa1ba) B(0ab0bb1ab1bb) C(2aa2ba2bb) \n";

    /// <summary>
    /// Looks up a built-in level by pack sku and zero-based index, so Level("classic", 0) is the
    /// level the service tests open with "click 1": its path 1 solution is the first drag of their
    /// Solve1.
    /// </summary>
    static CubePuzzle Level(string sku, int n) => LevelPacks.GetBySku(sku).GetLevel(n);
    /// <summary>
    /// Every test compares puzzles through this single-level v3 text, so two puzzles count as equal
    /// when their texts match exactly.
    /// </summary>
    static string Text(CubePuzzle p) => PuzzleParser.ConvertSingleText(p);
    static CubePuzzle Parse(string s) => PuzzleParser.ParseSingleTextWithSpecificVersion(s, 3);
    /// <summary>
    /// Reads one level, by zero-based index, from a whole text pack, skipping the pack's header
    /// line and the levels before it.
    /// </summary>
    static CubePuzzle ParseText(string s, int level) => PuzzleParser.ParseLevelText(new StringReader(s), level);
    static CubePuzzle ParseBinary(byte[] b, int level) => PuzzleParser.ParseLevelBinary(new MemoryStream(b), level);

    /// <summary>
    /// Works like one finger drag: select the first tile, move through the rest, release. The
    /// result is true only if the select and every move succeeded. &amp;= keeps a false once seen,
    /// but every later move is still attempted.
    /// </summary>
    static bool Draw(CubePuzzle p, IList<Tile> tiles)
    {
        bool ok = p.Select(tiles[0]);
        foreach (Tile t in tiles.Skip(1))
            ok &= p.MoveTo(t);
        p.Deselect();
        return ok;
    }

    /// <summary>
    /// Draws each path's stored solution over a snapshot of Paths and returns how often GameWon
    /// fired. A solvable puzzle gives 1.
    /// </summary>
    static int Solve(CubePuzzle p)
    {
        int won = 0;
        p.GameWon += () => won++;
        foreach (var path in p.Paths.ToList())
            Assert.True(Draw(p, path.Solution));
        return won;
    }

    [Fact]
    public void PuzzleFiles_ReadEveryFormat_WriteBinaryAndText()
    {
        // The v3 text of a shipped level. It is larger than Small, so both pack writers are
        // checked on more than the tiny case.
        string big = Text(Level("classic_plus", 1)); // blocks and a bridge
        // text v1/v2 packs: two lines a level, so level 1 starts on the third line
        string v2 = "2 A.B..A.BC.#C\nA(0aa0ba1aa1ba) B(0ab0bb1ab1bb) C(2aa2ba2bb)\n";
        // The same level as v2 in the v1 path notation. Both must parse to exactly the same v3
        // text as Small.
        string v1 = "2 A.B..A.BC.#C\nA(aabacada) B(abbbcbdb) C(ccdcdd)\n";
        // Each pack holds the level twice after its header, so index 1 reads the second copy.
        Assert.Equal(Small, Text(ParseText("@FormatVersion=2\n" + v2 + v2, 1)));
        Assert.Equal(Small, Text(ParseText("@FormatVersion=1\n" + v1 + v1, 1)));

        // binary v1: two levels, the first blank, so level 1 is found only through its offset
        byte[] level = { 2, 1, 2, 3, 3, 1, 4, 0, 0, 1, 0, 2, 0, 3, 0, 2, 4, 0, 1, 1, 1, 2, 1, 3, 1, 3, 3, 2, 2, 3, 2, 3, 3 };
        // A header, then 33 zero bytes as the blank first level, then the 33-byte level.
        Assert.Equal(Small, Text(ParseBinary(new byte[] { 1, 0, 2, 0, 0, 0, 0, 0, 33 }.Concat(new byte[33]).Concat(level).ToArray(), 1)));

        var pack = new MemoryStream();
        // MemoryStream.ToArray returns everything written, whatever the stream position, so the
        // pack is read back without rewinding.
        PuzzleParser.PackLevelsBinary(new List<CubePuzzle> { Parse(big), Parse(Small) }, pack);
        Assert.Equal(big, Text(ParseBinary(pack.ToArray(), 0)));
        Assert.Equal(Small, Text(ParseBinary(pack.ToArray(), 1)));

        // The text pack must give back each level by index, just as the binary pack does.
        string text = PuzzleParser.PackLevelsText(new[] { Parse(big), Parse(Small) });
        Assert.Equal(big, Text(ParseText(text, 0)));
        Assert.Equal(Small, Text(ParseText(text, 1)));
    }

    [Fact]
    public void Editing_PlacesBridgeBlockDotsAndPaths_PacksAndParsesBack_DataManagerKeepsLevels()
    {
        // In editing mode, Select applies the current EditingTool to the tile, and a drag with the
        // Path tool lays a path of EditingColor.
        var p = new CubePuzzle(3, 3) { EditingMode = true };
        p.EditingTool = EditingTool.Bridge;
        p.Select(p.GetTile(0, 1, 1));
        p.EditingTool = EditingTool.Block;
        p.Select(p.GetTile(0, 2, 2));
        p.EditingTool = EditingTool.Path;
        // Colour 1 runs through the bridge at 0:1:1 along one axis and colour 3 along the other,
        // so both cross it straight. Colour 4 lies on face 1 only.
        foreach (int color in new[] { 1, 3, 4 }) // written as colours 1, 2, 3
        {
            p.EditingColor = color;
            Assert.True(Draw(p, color == 1 ? new[] { p.GetTile(0, 0, 1), p.GetTile(0, 1, 1), p.GetTile(0, 2, 1) }
                : color == 3 ? new[] { p.GetTile(0, 1, 0), p.GetTile(0, 1, 1), p.GetTile(0, 1, 2) }
                : new[] { p.GetTile(1, 0, 0), p.GetTile(1, 1, 0) }));
        }
        string text = Text(p);
        // Twenty-seven cells, three faces of nine. Face 0 holds the bridge as + in its centre and
        // the block as # in its last cell, face 1 opens with C's two dots, and the last 16 cells
        // are empty.
        Assert.Equal("3 .B.A+A.B#CC" + new string('.', 16) + " A(0ab0bb0cb) B(0ba0bb0bc) C(1aa1ba) \n", text);
        // Parsing the written text and writing it again must not change a character.
        Assert.Equal(text, Text(Parse(text)));

        // The path is saved and restored in finally, so later engine tests in this collection do
        // not write into the temp folder.
        string old = Application.persistentDataPath;
        try
        {
            // A new empty folder, so the DataManager starts with no editor levels and the first
            // added level gets index 0.
            Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
            ES2Init.Init();
            Assert.Equal(0, new GameObject().AddComponent<DataManager>().AddEditorLevel(text));
            // A second DataManager on a new GameObject still lists the level, so it was stored and
            // loaded back rather than held by the first instance.
            Assert.Equal(new[] { text }, new GameObject().AddComponent<DataManager>().editorLevels);
        }
        finally
        {
            Application.persistentDataPath = old;
        }
    }

    [Fact]
    public void CloudSave_PacksParsesAndMergesProgress()
    {
        var saved = new PlayerProgress();
        saved.GetPack("classic", 3)[1].MergeResult(7, 2);
        saved.GetPack("sixsides", 1)[0].MergeResult(9, 3);
        // This pack is recorded, but it must not survive packing and parsing: only the two known
        // skus come back.
        saved.GetPack("nosuchpack", 1)[0].MergeResult(4, 1);
        var parser = new CloudDataParser();
        var loaded = parser.ParsePlayerProgress(parser.PackPlayerProgress(saved));
        Assert.Equal(new[] { "classic", "sixsides" }, loaded.Packs.Keys);
        Assert.Equal(new[] { 9, 3 }, new[] { loaded.Packs["sixsides"][0].BestMoves, loaded.Packs["sixsides"][0].Stars });

        var local = new PlayerProgress();
        // Local classic has 2 levels and the cloud has 3, so the merge grows the pack to 3. Level
        // 1 is 5 moves/1 star here and 7 moves/2 stars there, which gives 5 moves and 2 stars.
        local.GetPack("classic", 2)[1].MergeResult(5, 1);
        local.GetPack("classic", 2)[0].MergeResult(7, 3);
        local.MergeWithProgress(loaded);
        var l = local.Packs["classic"];
        Assert.Equal(new[] { 3, 5, 2 }, new[] { l.Count, l[1].BestMoves, l[1].Stars }); // fewest moves, most stars
        Assert.Equal(new[] { 7, 3 }, new[] { l[0].BestMoves, l[0].Stars }); // unsolved there: the record stays
    }

    [Fact]
    public void Play_SelectMoveDeselect_CountsMovesAndFilledPaths_WinsOnce()
    {
        var p = Level("classic", 0);
        int won = 0;
        p.GameWon += () => won++;
        // An empty tile has no dot to start a path from, so selecting it fails.
        Assert.False(p.Select(p.AllTiles.First(t => t.Type == TileType.Empty)));

        var a = p.GetPath(1).Solution;
        Assert.True(p.Select(a[0]));
        Assert.True(p.MoveTo(a[1]));
        p.Deselect();
        // One drag with one step is one move. The path is not complete, so FilledPaths stays 0,
        // and after Deselect no colour is selected.
        Assert.Equal(new[] { 1, 0, 0 }, new[] { p.Moves, p.FilledPaths, p.SelectedColor });

        foreach (var path in p.Paths.ToList())
        {
            Assert.True(Draw(p, path.Solution));
            // won stays 0 while any path is unfilled and becomes 1 in the same step that fills the
            // last one.
            Assert.Equal(won == 0, p.FilledPaths < p.TotalPaths);
        }
        Assert.Equal(1, won);
        Assert.Equal(p.TotalPaths, p.Moves); // going on with the last path is no new move
    }

    [Fact]
    public void Play_DraggingBackShortensPath()
    {
        var p = Level("classic", 0);
        var a = p.GetPath(1).Solution;
        p.Select(a[0]);
        // Walks the whole solution, so path 1 is connected and counts as filled.
        foreach (Tile t in a.Skip(1))
            p.MoveTo(t);
        Assert.Equal(1, p.FilledPaths);
        // Moving back onto a tile the path already holds cuts the path there. Tile a[2] loses its
        // colour and the path is no longer filled.
        Assert.True(p.MoveTo(a[1]));
        Assert.Equal(a.Take(2), p.SelectedPath.Tiles);
        Assert.Empty(a[2].Colors);
        Assert.Equal(0, p.FilledPaths);
    }

    [Fact]
    public void Play_BlocksStopPaths_BridgesCrossStraight()
    {
        var p = Level("classic_plus", 1); // block at 1:2:3, bridge at 2:1:0 crossed by D (2:0:0-2:2:0) and B (1:1:3-2:1:1)
        Tile bDot = p.GetTile(1, 1, 3), bridge = p.GetTile(2, 1, 0), below = p.GetTile(2, 1, 1);
        // Selecting B's dot and then stepping onto the block tile is refused.
        Assert.True(p.Select(bDot));
        Assert.False(p.MoveTo(p.GetTile(1, 2, 3)));

        Assert.True(p.Select(p.GetTile(2, 0, 0)));
        Assert.True(p.MoveTo(bridge));
        Assert.False(p.MoveTo(below)); // no turn on a bridge
        Assert.True(p.MoveTo(p.GetTile(2, 2, 0)));
        // B enters the bridge from 1:1:3 and leaves straight down to 2:1:1, crossing D's pipe at a
        // right angle.
        Assert.True(Draw(p, new[] { bDot, bridge, below }));
        Assert.Equal(2, bridge.ColorCount); // D keeps its pipe under B's
    }

    [Fact]
    public void Play_PathfindingFillsGapsUpToMaxLength()
    {
        var p = Level("classic", 0);
        var a = p.GetPath(1).Solution; // 0:0:0 0:1:0 0:2:0 1:0:0, the only way
        p.Select(a[0]);
        // With the default setting, a jump of two steps from a[0] to a[2] is refused.
        Assert.False(p.MoveTo(a[2]));
        p.MaxPathfindingPathLength = 2;
        // With a limit of 2, a[2] is reachable but a[3] is three steps away, so it is refused.
        Assert.False(p.MoveTo(a[3]));
        Assert.True(p.MoveTo(a[2]));
        Assert.Equal(a.Take(3), p.SelectedPath.Tiles);
        p.Select(a[0]);
        p.MaxPathfindingPathLength = 3;
        // With a limit of 3, the three-step gap to a[3] is filled, giving the whole solution.
        Assert.True(p.MoveTo(a[3]));
        Assert.Equal(a, p.SelectedPath.Tiles);
    }

    [Fact]
    public void Hint_RevealsLastSelectedThenFirstUnsolvedPath_AndLocksIt()
    {
        var p = Level("classic", 0);
        int won = 0;
        p.GameWon += () => won++;
        var b = p.GetPath(2);
        // Two tiles of path 2 are drawn, making colour 2 the last selected.
        Draw(p, b.Solution.Take(2).ToList());
        Assert.True(p.RevealLastSelectedPath(true));
        Assert.Equal(b.Solution, b.Tiles);
        Assert.Contains(2, p.LockedColors);
        // The drag counted one move, so the reveal adds one more.
        Assert.Equal(2, p.Moves);
        // A locked colour's dot can no longer be selected.
        Assert.False(p.Select(b.Solution[0]));

        // With no path left selected, the reveal goes to the first unsolved one, path 1.
        Assert.True(p.RevealLastSelectedPath());
        Assert.True(p.GetPath(1).IsConnected);
        // Reveals until none is left. The last reveal fills the final path and fires GameWon
        // exactly once.
        while (p.RevealLastSelectedPath()) { }
        Assert.Equal(p.TotalPaths, p.FilledPaths);
        Assert.Equal(1, won);
    }

    [Fact]
    public void DailyRef_RotatesAndRecolours_SameSeedSamePuzzle_StillSolvable()
    {
        // RandomValue drives the turning and recolouring, so a fixed value gives a repeatable
        // puzzle.
        var r = new DailyPuzzleRef { Sku = "classic_plus", Number = 1, RandomValue = 36963 };
        string text = Text(r.LoadPuzzle());
        Assert.Equal(text, Text(r.LoadPuzzle()));
        Assert.Equal(text, Text(Parse(text))); // dots and paths took the same new colours
        // The result must differ from the source level, so a transform did take place.
        Assert.NotEqual(Text(Level("classic_plus", 1)), text);
        // Solving with the stored solutions must still win, both from the loaded puzzle and from
        // its reparsed text.
        Assert.Equal(1, Solve(r.LoadPuzzle()));
        Assert.Equal(1, Solve(Parse(text))); // the turned tiles sit where the cube's geometry puts them
    }

    [Fact]
    public void DailyPuzzles_LoadPuzzleRefs_SamePicksForADay_OthersNextDay()
    {
        var m = new GameObject().AddComponent<DailyPuzzlesManager>();
        m.dailyPuzzleCounts = new[] { 3, 3, 3 };
        byte[] file = Resources.Load<TextAsset>("pkdaily_2").bytes;
        // Each call gets a fresh stream over the same bytes, so every pick starts reading from the
        // start of the file.
        Func<DateTime, List<DailyPuzzleRef>> picks = d => m.LoadPuzzleRefs(new MemoryStream(file), d, 3);
        var day = new DateTime(2026, 3, 1);
        // Twenty-three hours later is still the same day, so the picks match. The next day gives
        // other picks.
        Assert.Equal(string.Join(",", picks(day)), string.Join(",", picks(day.AddHours(23))));
        Assert.NotEqual(string.Join(",", picks(day)), string.Join(",", picks(day.AddDays(1))));
        foreach (var r in picks(day))
            Assert.NotNull(r.LoadPuzzle());
    }
}
