/*
 * An ordered run of tiles drawn in one colour. Each add gives the tile the path's colour through
 * AddColor, and each clear takes that colour out of the tile's Colors before the tiles are
 * dropped, so every tile knows which paths lie on it. Solution holds the expected tiles, and
 * RevealSolution swaps the drawn tiles for them. Clearing by tile or by offset funnels into
 * ClearRange, where a tile that isn't found turns the call into a no-op.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarleVia.Libraries.Utils;
using PelnoNor.Utils;

namespace GarleVia.Libraries.Flow3D
{
    public class Path : IEnumerable<Tile>
    {
        /// <summary>
        /// The number added to each tile's colours on add and removed again when the tile is
        /// cleared.
        /// </summary>
        public int Color;
        public readonly List<Tile> Tiles = new List<Tile>();

        public Path(int color)
        {
            Color = color;
        }

        public IList<Tile> Solution { get; set; }

        public int Length { get { return Tiles.Count; } }
        public Tile this[int index] { get { return Tiles[index]; } }
        /// <summary>
        /// Null rather than an exception on an empty path, as with LastTile.
        /// </summary>
        public Tile FirstTile { get { return Tiles.Count > 0 ? Tiles[0] : null; } }
        public Tile LastTile { get { return Tiles.Count > 0 ? Tiles[Tiles.Count - 1] : null; } }
        /// <summary>
        /// Needs two or more tiles, so a lone starting dot doesn't count; only the last tile's type
        /// is checked.
        /// </summary>
        public bool IsConnected { get { return Tiles.Count >= 2 && Tiles[Tiles.Count - 1].Type == TileType.Dot; } }

        // =========================================================================================
        public void AddTile(Tile tile)
        {
            Tiles.Add(tile);
            tile.AddColor(Color);
        }

        // =========================================================================================
        public void AddTileBefore(int index, Tile tile)
        {
            Tiles.Insert(index, tile);
            tile.AddColor(Color);
        }

        // =========================================================================================
        public void InsertTileFromEnd(int offsetFromEnd, Tile tile)
        {
            // Offset 0 appends; with 5 tiles and offset 2 the tile goes to index 3, ahead of the
            // last two.
            Tiles.Insert(Tiles.Count - offsetFromEnd, tile);
            tile.AddColor(Color);
        }

        // =================================================================================
        public bool Contains(Tile tileToFind)
        {
            return Tiles.Contains(tileToFind);
        }

        // =================================================================================
        public bool RevealSolution()
        {
            // A missing or empty solution leaves the drawn tiles as they are.
            if (Solution == null || Solution.Count == 0)
                return false;

            // Clearing first takes the colour off tiles that aren't in the solution, which would
            // otherwise stay marked.
            Clear();
            foreach (Tile tile in Solution)
                AddTile(tile);

            return true;
        }

        // =================================================================================
        public void Clear()
        {
            // Clearing from the first tile removes the whole path.
            if (Tiles.Count > 0)
                ClearFromTile(Tiles[0]);
        }

        // =================================================================================
        public void ClearSolution()
        {
            if (Solution != null)
                Solution.Clear();
        }

        // =================================================================================
        public void ClearFromTile(Tile startTile)
        {
            // A tile not on the path gives -1, and ClearRange then does nothing.
            int startIndex = Tiles.IndexOf(startTile);
            ClearRange(startIndex, Tiles.Count - 1);
        }

        // =================================================================================
        public void ClearToTile(Tile toTile)
        {
            // Clears from the start through toTile itself.
            ClearRange(0, Tiles.IndexOf(toTile));
        }

        // =================================================================================
        public void ClearTilesFromEnd(int offsetFromEnd, int count)
        {
            // With 6 tiles, offset 1 and count 2 this clears indexes 3 and 4. A count of 0 gives a
            // range whose start is past its end and throws.
            int startIndex = Tiles.Count - offsetFromEnd - count;
            ClearRange(startIndex, startIndex + count - 1);
        }

        // =================================================================================
        private void ClearRange(int from, int to)
        {
            // A negative bound comes from a tile that IndexOf didn't find.
            if (from < 0 || to < 0) return;
            if (from > to)
                throw new ArgumentException("from > to");

            // Colours come off while the indexes still point at these tiles, before RemoveRange
            // shifts the list.
            for (int i = from; i <= to; ++i)
                Tiles[i].Colors.Remove(Color);

            Tiles.RemoveRange(from, to - from + 1);
        }

        // =================================================================================
        public List<Tile> GetTilesFrom(Tile tileToFind)
        {
            // Holds tileToFind and every tile after it, or nothing when it isn't on the path.
            List<Tile> list = new List<Tile>();
            bool found = false;

            for (int index = 0; index < Tiles.Count; index++)
            {
                Tile tile = Tiles[index];
                if (!found && tile == tileToFind)
                    found = true;

                if (found)
                    list.Add(tile);
            }

            return list;
        }

        // =================================================================================
        public Tile GetTileAfter(Tile tileToFind)
        {
            // Stopping one short of the end makes the last tile, which has no successor, give null
            // like a tile that isn't found.
            for (int index = 0; index < Tiles.Count - 1; index++)
            {
                Tile tile = Tiles[index];
                if (tile == tileToFind)
                    return Tiles[index + 1];
            }

            return null;
        }

        // =================================================================================
        public void ReversePath()
        {
            // Only the order changes; the tiles keep their colour, and IsConnected then checks the
            // new last tile.
            Tiles.Reverse();
        }

        // =================================================================================
        public IEnumerator<Tile> GetEnumerator()
        {
            return Tiles.GetEnumerator();
        }

        // =================================================================================
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // =================================================================================
        public override string ToString()
        {
            // Tile strings joined by single spaces.
            return Tiles.Count > 0
                ? Tiles.Select(s => s.ToString()).Aggregate((i, j) => i + " " + j)
                : "[Empty]";
        }
    }
}
