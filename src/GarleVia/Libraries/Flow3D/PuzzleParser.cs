/*
 * Reads and writes Flow3D puzzles in two formats: a bit-packed binary pack and a line-based text
 * pack. The binary pack starts with a version, a puzzle count and a table of byte offsets,
 * followed by each puzzle encoded on its own. ParseLevelBinary uses that table to jump straight to
 * one level. The text pack is an optional @FormatVersion header followed by one line per puzzle,
 * or two lines for text versions 1 and 2, and ParseLevelText skips lines to reach a level before
 * handing off to the parser for that version. Both writers renumber colors to 1..n in ascending
 * order, and each reader builds a CubePuzzle, sets tile types, attaches paths with SetPath and
 * calls Initialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PelnoNor.Utils;

namespace GarleVia.Libraries.Flow3D
{
    public class PuzzleParser
    {
        // "PACK" file constants
        private const int ParserVersion = 2;

        /// <summary>
        /// Header field widths in bits: a byte offset can be at most 2^24-1, the pack can hold at
        /// most 65535 puzzles, and the version takes 8 bits.
        /// </summary>
        private const int OffsetBits = 24;
        private const int PuzzleCountBits = 16;
        private const int VersionBits = 8;

        /// <summary>
        /// Per-puzzle field widths: size and X/Y coordinates must be 0–63 and faces 0–15. Point
        /// lists, path counts and path lengths can hold at most 255 entries, and a color ID at most
        /// 255.
        /// </summary>
        private const int ColorBits = 8;
        private const int PointFaceBits = 4;
        private const int PointBits = 6;
        private const int TileCountBits = 8;
        private const int PathLenBits = 8;

        // Text files constants
        private const int ParserTextVersion = 3;

        /// <summary>
        /// A character's index in ColorChars is its color ID, with '.' at index 0 meaning an empty
        /// tile, so 'A' is color 1 and 'Z' is color 26. CoordChars maps 'a' to coordinate 0, which
        /// limits text coordinates to 0–25.
        /// </summary>
        private const string ColorChars = ".ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string CoordChars = "abcdefghijklmnopqrstuvwxyz";
        private const char BridgeChar = '+';
        private const char BlockChar = '#';

        // =========================================================================================
        public static void PackLevelsBinary(List<CubePuzzle> puzzles, Stream packStream)
        {
            // The header is 8 + 16 + 24 bits per puzzle, which is always a whole number of bytes.
            // The puzzle data that follows therefore starts on a byte boundary, and byte offsets
            // can address it.
            BitWriter writer = new BitWriter(packStream);
            writer.Write(ParserVersion, VersionBits);

            writer.Write(puzzles.Count, PuzzleCountBits);
            int byteOffset = 0;
            foreach (CubePuzzle puzzle in puzzles)
            {
                // Each entry is the puzzle's byte offset from the end of the offset table,
                // measured by first encoding the puzzle into a scratch buffer. For example, three
                // puzzles of 20, 31 and 12 bytes give the entries 0, 20 and 51.
                writer.Write(byteOffset, OffsetBits);
                byteOffset += ConvertSingleBinary(puzzle).Length;
            }

            // The second pass writes the same encodings in the same order. The offsets written
            // above stay valid only if ConvertSingleBinary produces the same bytes for a puzzle
            // each time it runs.
            foreach (CubePuzzle puzzle in puzzles)
                ConvertSingleBinary(puzzle, writer);
        }

        // =========================================================================================
        private static byte[] ConvertSingleBinary(CubePuzzle puzzle)
        {
            // Encodes one puzzle into its own stream so its byte length can be measured; 128 is
            // only the stream's initial capacity.
            MemoryStream stream = new MemoryStream(128);
            BitWriter writer = new BitWriter(stream);
            ConvertSingleBinary(puzzle, writer);
            return stream.ToArray();
        }
        // =========================================================================================
        private static void ConvertSingleBinary(CubePuzzle puzzle, BitWriter writer)
        {
            // Create new dot IDs from 1
            Dictionary<int, int> colors = new Dictionary<int, int>();
            // in order, so that holes in the IDs sequence close: "1, 5" becomes "1, 2"
            foreach (int colorId in puzzle.ColorsUsed.OrderBy(c => c))
                colors[colors.Count + 1] = colorId;

            // Record layout: size, face count, block point list, bridge point list, path count,
            // then for each path a renumbered color, a length and its points. ParseLevelBinary
            // reads the fields back in exactly this order.
            writer.Write(puzzle.Size, PointBits);
            writer.Write(puzzle.Faces, PointFaceBits);

            List<CubePoint> blocks = puzzle.AllTiles.Where(t => t.Type == TileType.Block).Select(t => t.Point).ToList();
            List<CubePoint> bridges = puzzle.AllTiles.Where(t => t.IsBridge).Select(t => t.Point).ToList();
            WritePointListBinary(writer, blocks);
            WritePointListBinary(writer, bridges);

            // The reader loops this many times reading path records, so this count must equal the
            // number of paths written below.
            writer.Write(puzzle.TotalPaths, TileCountBits);

            foreach (Path path in puzzle.Paths.OrderBy(p => p.Color))
            {
                path.RevealSolution();
                // Writes the renumbered key for the path's original color. With ColorsUsed {1, 5}
                // the map is {1→1, 2→5}, so a path of color 5 is written as 2. First throws
                // InvalidOperationException if a path's color is missing from ColorsUsed.
                writer.Write(colors.First(c => c.Value == path.Color).Key, ColorBits);
                writer.Write(path.Length, PathLenBits);
                foreach (Tile tile in path)
                    WritePointBinary(writer, tile.Point);
            }
            // Flush ends each record, so the puzzle's bits reach the stream before the scratch
            // stream is read with ToArray.
            writer.Flush();
        }

        // =========================================================================================
        public static CubePuzzle ParseLevelBinary(Stream packStream, int level)
        {
            // level is a zero-based index into the offset table.
            BitReader reader = new BitReader(packStream);
            ulong fileVersion = reader.Read(VersionBits);

            // Version 1 packs share the count and offset-table layout but use a different record
            // format, so the same reader continues in ParseLevelBinary_V1.
            if (fileVersion == 1)
                return ParseLevelBinary_V1(reader, level);
            if (fileVersion != ParserVersion)
                throw new System.Exception("Parser version not supported");

            int levelCount = (int) reader.Read(PuzzleCountBits);

            // Skip the map (optimization to access only "level" entry)
            reader.Skip(level * OffsetBits);
            // Example: with 10 levels and level 3, the reader skips 3×24 bits, reads entry 3, then
            // skips 6×24 bits to reach the end of the table.
            int offset = (int) reader.Read(OffsetBits);
            reader.Skip((levelCount - level - 1) * OffsetBits);
            // The offset counts bytes from the end of the table, so it is multiplied by 8 bits;
            // VersionBits is 8 and serves as the bits-per-byte factor here.
            reader.Skip(offset * VersionBits);

            int boardSize = (int) reader.Read(PointBits);
            int boardFaces = (int) reader.Read(PointFaceBits);
            CubePuzzle puzzle = new CubePuzzle(boardSize, boardFaces);

            // Blocks and bridges are read in the order ConvertSingleBinary wrote them: blocks
            // first, then bridges.
            List<CubePoint> blockPoints = ReadPointListBinary(reader);
            foreach (CubePoint point in blockPoints)
                puzzle.GetTile(point).Type = TileType.Block;

            // Create bridges
            List<CubePoint> bridgePoints = ReadPointListBinary(reader);
            foreach (CubePoint point in bridgePoints)
                puzzle.GetTile(point).SetupCrossingBridge();

            // Create dots and paths
            int pathCount = (int) reader.Read(TileCountBits);
            for (int pathIndex = 0; pathIndex < pathCount; pathIndex++)
            {
                // This is the renumbered ID 1..n produced by the writer, not the puzzle's original
                // color ID.
                int color = (int) reader.Read(ColorBits);
                int tileCount = (int) reader.Read(PathLenBits);

                List<Tile> tiles = new List<Tile>(tileCount);
                for (int tileIndex = 0; tileIndex < tileCount; tileIndex++)
                {
                    CubePoint point = ReadPointBinary(reader);
                    tiles.Add(puzzle.GetTile(point));
                }
                puzzle.SetPath(color, tiles);
            }

            // Initialize runs only after every block, bridge and path is in place.
            puzzle.Initialize();
            TestPuzzleValid(puzzle, level);
            return puzzle;
        }

        // =========================================================================================
        private static void WritePointListBinary(BitWriter writer, IList<CubePoint> points)
        {
            // The count uses 8 bits, so a list can hold at most 255 points.
            writer.Write(points.Count, TileCountBits);
            foreach (CubePoint point in points)
                WritePointBinary(writer, point);
        }

        // =========================================================================================
        private static List<CubePoint> ReadPointListBinary(BitReader reader)
        {
            int pointCount = (int) reader.Read(TileCountBits);
            List<CubePoint> points = new List<CubePoint>(pointCount);
            for (int index = 0; index < pointCount; index++)
                points.Add(ReadPointBinary(reader));
            return points;
        }

        // =========================================================================================
        private static void WritePointBinary(BitWriter writer, CubePoint point)
        {
            // Each point takes 16 bits: 4 for the face and 6 each for X and Y. ReadPointBinary
            // reads them back in the same order.
            writer.Write(point.Face, PointFaceBits);
            writer.Write(point.X, PointBits);
            writer.Write(point.Y, PointBits);
        }

        // =========================================================================================
        private static CubePoint ReadPointBinary(BitReader reader)
        {
            int face = (int) reader.Read(PointFaceBits);
            int x = (int) reader.Read(PointBits);
            int y = (int) reader.Read(PointBits);
            return new CubePoint(face, x, y);
        }

        // =========================================================================================
        private static void TestPuzzleValid(CubePuzzle puzzle, int level)
        {
        }

        // *****************************************************************************************
        public static string ConvertSingleText(CubePuzzle puzzle)
        {
            // Create new dot IDs from 1
            Dictionary<int, int> colors = new Dictionary<int, int>();
            // in order, so that holes in the IDs sequence close: "1, 5" becomes "1, 2"
            foreach (int colorId in puzzle.ColorsUsed.OrderBy(c => c))
                colors[colors.Count + 1] = colorId;

            // Convert the puzzle to string
            StringBuilder writer = new StringBuilder();
            // Output line layout: size, a space, one character per tile over all faces, a space,
            // then one 'Letter(...)' group per solved path, each followed by a space, and finally
            // a newline. ParseSingleText_V3 reads this layout.
            writer.Append(puzzle.Size).Append(' ');
            // Tiles are written face by face and row y by row, with x varying fastest; the V2 and
            // V3 parsers consume them in the same order.
            for (int face = 0; face < puzzle.Faces; face++)
            {
                for (int y = 0; y < puzzle.Size; y++)
                {
                    for (int x = 0; x < puzzle.Size; x++)
                    {
                        Tile tile = puzzle.GetTile(face, x, y);

                        // The bridge check comes first, so a bridge tile is written as '+'
                        // whatever its Type. A dot is written as the letter of its renumbered
                        // color, which means only 26 colors fit in ColorChars.
                        if (tile.IsBridge)
                            writer.Append(BridgeChar);
                        else if (tile.Type == TileType.Block)
                            writer.Append(BlockChar);
                        else if (tile.Type == TileType.Dot)
                            writer.Append(ColorChars[colors.First(kvp => kvp.Value == tile.DotColor).Key]);
                        else
                            writer.Append('.');
                    }
                }
            }
            writer.Append(' ');

            // Convert the puzzle solution to string
            foreach (Path path in puzzle.Paths.OrderBy(p => p.Color))
            {
                // Paths with no solution tiles are left out entirely.
                if (path.Solution != null && path.Solution.Count != 0)
                {
                    writer.Append(ColorChars[colors.First(kvp => kvp.Value == path.Color).Key]).Append('(');
                    // Each solution tile becomes a face number followed by X and Y as letters, so
                    // face 0, X 1, Y 2 gives '0bc'. The parsers read the face as a single digit,
                    // so faces must stay within 0–9.
                    foreach (Tile tile in path.Solution)
                        writer.Append(tile.Point.Face)
                            .Append(CoordChars[tile.Point.X])
                            .Append(CoordChars[tile.Point.Y]);
                    // The trailing space after every group leaves an empty last field when the
                    // parser splits on spaces, and the parser's empty-field check stops there.
                    writer.Append(") ");
                }
            }
            writer.Append("\n");

            return writer.ToString();
        }

        // =========================================================================================
        public static string PackLevelsText(IEnumerable<CubePuzzle> puzzles)
        {
            StringBuilder builder = new StringBuilder();
            // The header declares version 3, so ParseLevelText skips one line per level when
            // reading this output.
            builder.Append("@FormatVersion=" + ParserTextVersion + "\n");
            foreach (CubePuzzle puzzle in puzzles)
                builder.Append(ConvertSingleText(puzzle));
            return builder.ToString();
        }

        // *****************************************************************************************
        public static CubePuzzle ParseLevelText(TextReader reader, int level)
        {
            int version = ParserTextVersion;
            // The header is optional; without it the text is read as version 3.
            if (reader.Peek() == '@')
            {
                // The header must be '@FormatVersion=<number>'. Any other key throws, and a line
                // with no '=' makes header[1] throw IndexOutOfRangeException.
                string[] header = reader.ReadLine().Split("=".ToCharArray());
                if (header[0] != "@FormatVersion")
                    throw new System.Exception("Unexpected header: " + header[0]);
                version = int.Parse(header[1]);
            }

            // Versions 1 and 2 use two lines per puzzle (board and solution) and version 3 uses
            // one. For example, level 2 skips 4 lines in version 2 and 2 lines in version 3; lines
            // are counted after the header.
            for (int i = 0; i < (version < 3 ? 2 * level : level); ++i)
                reader.ReadLine();

            CubePuzzle puzzle = ParseSingleTextWithSpecificVersion(reader, version);
            TestPuzzleValid(puzzle, level);
            return puzzle;
        }

        // *****************************************************************************************
        public static CubePuzzle ParseSingleTextWithSpecificVersion(TextReader reader, int version)
        {
            switch (version)
            {
                case 1:
                    return ParseSingleText_V1(reader);

                case 2:
                    return ParseSingleText_V2(reader);

                case 3:
                    return ParseSingleText_V3(reader);

                default:
                    throw new System.Exception("Unsupported text parser version: " + version);
            }
        }

        // *****************************************************************************************
        public static CubePuzzle ParseSingleTextWithSpecificVersion(string text, int version)
        {
            // Only the first puzzle in the text is parsed, and the StringReader is disposed
            // afterwards.
            using (StringReader reader = new StringReader(text))
                return ParseSingleTextWithSpecificVersion(reader, version);
        }

        // =========================================================================================
        public static CubePuzzle ParseSingleText_V3(TextReader reader)
        {
            // Fields are: [0] the size, [1] the board, and [2..] one path group each.
            string[] fields = reader.ReadLine().Split(" ".ToCharArray()); // board string + other fields
            int size = int.Parse(fields[0]);
            string board = fields[1];
            // The face count comes from the board length: size 5 with 150 board characters gives 6
            // faces. Any characters left over that don't fill a whole face are not read.
            int faces = board.Length / (size * size);

            CubePuzzle puzzle = new CubePuzzle(size, faces);

            // Parse board
            int indexInString = 0;
            for (int face = 0; face < puzzle.Faces; face++)
            {
                for (int y = 0; y < puzzle.Size; y++)
                {
                    for (int x = 0; x < puzzle.Size; x++)
                    {
                        Tile tile = puzzle.GetTile(face, x, y);
                        char ch = board[indexInString++];

                        if (ch == BlockChar)
                            tile.Type = TileType.Block;
                        else if (ch == BridgeChar)
                        {
                            tile.Type = TileType.Empty;
                            tile.SetupCrossingBridge();
                        }
                        else
                        {
                            // Any character other than '#' and '+' is looked up in ColorChars. '.'
                            // and unknown characters give 0 and an empty tile, while 'A'..'Z' give
                            // dot colors 1..26.
                            int index = Math.Max(0, ColorChars.IndexOf(ch));
                            tile.Type = index == 0 ? TileType.Empty : (index == -1 ? TileType.Block : TileType.Dot);

                            if (tile.Type == TileType.Dot)
                                tile.DotColor = index;
                        }
                    }
                }
            }

            // Initialize runs once the board is filled, before the solution paths are attached.
            puzzle.Initialize();

            // Parse paths
            for (int pathIndex = 2; pathIndex < fields.Length; pathIndex++)
            {
                string path = fields[pathIndex];
                // An empty field, such as the one after the writer's trailing space, ends the path
                // list.
                if (path.Length == 0)
                    break;

                int color = ColorChars.IndexOf(path[0]);
                List<Tile> tiles = new List<Tile>();
                // The color letter comes first, and the points lie between '(' and the last
                // character, three characters per point. For example, 'B(0ab1cd)' gives color 2
                // with points (0,0,1) and (1,2,3).
                for (int index = path.IndexOf('(') + 1; index < path.Length - 1; index += 3)
                {
                    int face = int.Parse(string.Empty + path[index]);
                    int x = (CoordChars.IndexOf(path[index + 1]));
                    int y = (CoordChars.IndexOf(path[index + 2]));
                    tiles.Add(puzzle.GetTile(face, x, y));
                }

                puzzle.SetPath(color, tiles);
            }
            return puzzle;
        }

        // =========================================================================================
        private static int ParseColor(char ch)
        {
            // returns -1 if ch == BLOCK
            return ch == BlockChar ? -1 : Math.Max(0, ColorChars.IndexOf(ch));
        }

        // =========================================================================================
        private static CubePuzzle ParseLevelBinary_V1(BitReader reader, int level)
        {
            // This is the same count and offset table as version 2, read right after the version
            // field that the caller already consumed.
            int levelCount = (int) reader.Read(PuzzleCountBits);

            // Skip the map (optimization to access only "level" entry)
            reader.Skip(level * OffsetBits);
            int offset = (int) reader.Read(OffsetBits);
            reader.Skip((levelCount - level - 1) * OffsetBits);
            reader.Skip(offset * 8);

            // Version 1 records use 8-bit fields throughout and always three faces. Points are
            // stored as 2D X/Y pairs and mapped onto the cube by CubePoint.FromOld2DPoint.
            int boardSize = (int) reader.Read(8);
            var puzzle = new CubePuzzle(boardSize, 3);

            // Version 1 has no bridge list, so the blocks are followed directly by the path count.
            int blockCount = (int) reader.Read(8);
            for (int index = 0; index < blockCount; index++)
            {
                int x = (int) reader.Read(8);
                int y = (int) reader.Read(8);
                Tile tile = puzzle.GetTile(CubePoint.FromOld2DPoint(x, y, boardSize));
                tile.Type = TileType.Block;
            }

            // Create dots and paths
            int pathCount = (int) reader.Read(8);
            for (int pathIndex = 0; pathIndex < pathCount; pathIndex++)
            {
                int color = (int) reader.Read(8);
                int tileCount = (int) reader.Read(8);

                var tiles = new List<Tile>(tileCount);
                for (int tileIndex = 0; tileIndex < tileCount; tileIndex++)
                {
                    int x = (int) reader.Read(8);
                    int y = (int) reader.Read(8);
                    tiles.Add(puzzle.GetTile(CubePoint.FromOld2DPoint(x, y, boardSize)));
                }
                puzzle.SetPath(color, tiles);
            }

            puzzle.Initialize();
            TestPuzzleValid(puzzle, level);
            return puzzle;
        }

        // =========================================================================================
        private static CubePuzzle ParseSingleText_V1(TextReader reader)
        {
            // The first line is the size, a space, then the tiles of three faces; the second line
            // holds the solution.
            string firstLine = reader.ReadLine();
            int whiteSpaceIndex = firstLine.IndexOf(' ');
            int boardSize = int.Parse(firstLine.Substring(0, whiteSpaceIndex));

            // Create the board
            var puzzle = new CubePuzzle(boardSize, 3);
            int face = 0;
            int rowIndex = 0;
            int colIndex = 0;
            // Tiles fill with rowIndex (passed as the X argument) varying fastest, then colIndex,
            // then face. For size 2 the visit order is (0,0,0), (0,1,0), (0,0,1), (0,1,1), (1,0,0)
            // and so on.
            for (int index = whiteSpaceIndex + 1; index < firstLine.Length; index++)
            {
                char colorChar = firstLine[index];
                // '#' gives -1 and a block, letters give dot colors 1..26, and '.' or any other
                // character gives 0 and an empty tile.
                int colorIndex = colorChar == BlockChar ? -1 : Math.Max(0, ColorChars.IndexOf(colorChar));

                // Create tile
                Tile tile = puzzle.GetTile(face, rowIndex, colIndex);
                tile.Type = colorIndex > 0 ? TileType.Dot : (colorIndex < 0 ? TileType.Block : TileType.Empty);
                if (tile.Type == TileType.Dot)
                    tile.DotColor = colorIndex;

                // Go to next tile
                rowIndex++;
                if (rowIndex == boardSize)
                {
                    colIndex++;
                    rowIndex = 0;
                    if (colIndex == boardSize)
                    {
                        rowIndex = 0;
                        colIndex = 0;
                        face++;
                    }
                }
            }
            puzzle.Initialize();

            // Parse solution
            string path = reader.ReadLine();
            // Paths are separated by spaces, and an empty field ends the list.
            foreach (string singlePath in path.Split(' '))
            {
                if (singlePath.Length == 0)
                    break;

                int color = ColorChars.IndexOf(singlePath[0]);
                var tiles = new List<Tile>();
                // Version 1 points are two letters each, X then Y in the old 2D layout, so the
                // loop steps by 2.
                for (int i = singlePath.IndexOf('(') + 1; i < singlePath.Length - 1; i += 2)
                {
                    rowIndex = CoordChars.IndexOf(singlePath[i]);
                    colIndex = CoordChars.IndexOf(singlePath[i + 1]);
                    tiles.Add(puzzle.GetTile(CubePoint.FromOld2DPoint(rowIndex, colIndex, boardSize)));
                }
                puzzle.SetPath(color, tiles);
            }

            return puzzle;
        }

        // =========================================================================================
        // Parse a single puzzle from the given data stream
        // The first line of the puzzle is a string of our format that contains: Size + Board Layout
        // The second line is the solution
        // =========================================================================================
        public static CubePuzzle ParseSingleText_V2(TextReader reader)
        {
            string firstLine = reader.ReadLine();
            int whiteSpaceIndex = firstLine.IndexOf(' ');
            int boardSize = int.Parse(firstLine.Substring(0, whiteSpaceIndex));
            // Faces are derived from the board length as in V3: size 4 with 48 board characters
            // gives 3 faces.
            int boardFaces = (firstLine.Length - (whiteSpaceIndex + 1)) / (boardSize * boardSize);

            CubePuzzle puzzle = new CubePuzzle(boardSize, boardFaces);

            // Parse board
            int origin = whiteSpaceIndex + 1;
            for (int face = 0; face < puzzle.Faces; face++)
            {
                for (int y = 0; y < puzzle.Size; y++)
                {
                    for (int x = 0; x < puzzle.Size; x++)
                    {
                        Tile tile = puzzle.GetTile(face, x, y);
                        char colorChar = firstLine[origin++];

                        if (colorChar == BlockChar)
                            tile.Type = TileType.Block;
                        else if (colorChar == BridgeChar)
                        {
                            tile.Type = TileType.Empty;
                            tile.SetupCrossingBridge();
                        }
                        else
                        {
                            // Characters outside ColorChars give index 0 and an empty tile, just
                            // as '.' does.
                            int colorIndex = Math.Max(0, ColorChars.IndexOf(colorChar));
                            tile.Type = colorIndex == 0 ? TileType.Empty : (colorIndex == -1 ? TileType.Block : TileType.Dot);

                            if (tile.Type == TileType.Dot)
                                tile.DotColor = colorIndex;
                        }
                    }
                }
            }

            puzzle.Initialize();

            // Parse paths
            firstLine = reader.ReadLine();
            foreach (string path in firstLine.Split(' '))
            {
                if (path.Length == 0)
                    break;

                int dotColorId = ColorChars.IndexOf(path[0]);
                List<Tile> tiles = new List<Tile>();
                for (int index = path.IndexOf('(') + 1; index < path.Length - 1; index += 3)
                {
                    int pointFace = int.Parse(string.Empty + path[index]);
                    int pointX = (CoordChars.IndexOf(path[index + 1]));
                    int pointY = (CoordChars.IndexOf(path[index + 2]));
                    tiles.Add(puzzle.GetTile(pointFace, pointX, pointY));
                }

                puzzle.SetPath(dotColorId, tiles);
            }
            return puzzle;
        }
    }
}
