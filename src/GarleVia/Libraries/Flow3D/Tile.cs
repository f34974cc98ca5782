/*
 * Holds one cell of the cube board: its position, its type and dot color, up to four neighbors
 * keyed by direction, the colors recorded on it and, for bridge cells, links that restrict which
 * exit follows which entry. Neighbors are set once per direction through SetNeighbor.
 * RotateNeighborsClockwise later turns the directional view and the links together, while the
 * plain Neighbors list stays unchanged. IsBridge is true exactly when Links holds at least one
 * link, and GetLink and GetAllowedDirections read those links to route paths through crossing
 * cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarleVia.Libraries.Utils;

namespace GarleVia.Libraries.Flow3D
{
    public class Tile : IDijkstraNode
    {
        /// <summary>
        /// A connection through a bridge tile from one side to another; when isTwoWay is set,
        /// GetLink also matches it in reverse.
        /// </summary>
        public sealed class Link
        {
            public Direction fromDirection;
            public Direction toDirection;
            public bool isTwoWay;
        }

        /// <summary>
        /// These are slots in NeighborsByDirection, and the order Left, Top, Right, Bottom lets
        /// RotateNeighborsClockwise rotate them with a single shift.
        /// </summary>
        private const int NeighborIndex_Left = 0;
        private const int NeighborIndex_Top = 1;
        private const int NeighborIndex_Right = 2;
        private const int NeighborIndex_Bottom = 3;
        
        public CubePoint Point;
        /// <summary>
        /// Neighbors keeps tiles in SetNeighbor call order and is never reordered by rotation, so
        /// it serves membership checks such as IsAdjacentTo.
        /// </summary>
        public readonly List<Tile> Neighbors = new List<Tile>(4);
        private readonly Tile[] NeighborsByDirection = new Tile[4];
        public TileType Type;
        public int DotColor;
        /// <summary>
        /// Links is null for ordinary tiles and is created on the first AddLink, so a tile becomes
        /// a bridge as soon as it has one link.
        /// </summary>
        public List<Link> Links;
        public List<int> Colors = new List<int>(1);
        /// <summary>
        /// GetAllowedDirections hands this one list to every non-bridge tile, so callers must not
        /// modify the returned list.
        /// </summary>
        private static readonly List<Direction> AllDirectionsList = new List<Direction> { Direction.Left, Direction.Top, Direction.Right, Direction.Bottom };

        public Tile(CubePoint point)
        {
            Point = point;
        }

        public bool DijkstraNode_CanPass { get; internal set; }
        public bool IsBridge { get { return Links != null && Links.Count > 0; } }
        public int ColorCount { get { return Colors.Count; } }

        // =========================================================================================
        public void AddColor(int color)
        {
            // Adding a color that is already present does nothing, so ColorCount counts distinct
            // colors.
            if (!Colors.Contains(color))
                Colors.Add(color);
        }

        // =========================================================================================
        public bool IsAdjacentTo(Tile otherTile)
        {
            return Neighbors.Contains(otherTile);
        }

        // =========================================================================================
        public void SetNeighbor(Tile tile, Direction direction)
        {
            // Each direction may be set only once: a second call for the same direction throws,
            // and Unknown throws in DirectionAsIndex.
            int index = DirectionAsIndex(direction);
            if (NeighborsByDirection[index] != null)
                throw new Exception("Tile " + Point + ": A neighbor for " + direction + " is already defined (" + NeighborsByDirection[index].Point + ")");
            NeighborsByDirection[index] = tile;
            Neighbors.Add(tile);
        }

        // =========================================================================================
        public Tile GetNeighbor(Direction direction)
        {
            return NeighborsByDirection[DirectionAsIndex(direction)];
        }

        // =========================================================================================
        public void RotateNeighborsClockwise()
        {
            // After rotation the old Left neighbor is on Top, old Top on Right, old Right on
            // Bottom and old Bottom on Left. Link directions are turned as well, through
            // GetDirectionClockwise.
            Tile left = NeighborsByDirection[NeighborIndex_Left];
            NeighborsByDirection[NeighborIndex_Left] = NeighborsByDirection[NeighborIndex_Bottom];
            NeighborsByDirection[NeighborIndex_Bottom] = NeighborsByDirection[NeighborIndex_Right];
            NeighborsByDirection[NeighborIndex_Right] = NeighborsByDirection[NeighborIndex_Top];
            NeighborsByDirection[NeighborIndex_Top] = left;

            if (Links != null)
            {
                foreach (Link link in Links)
                {
                    link.fromDirection = link.fromDirection.GetDirectionClockwise();
                    link.toDirection = link.toDirection.GetDirectionClockwise();
                }
            }
        }

        // =========================================================================================
        public List<Direction> GetAllowedDirections(Direction fromDirection)
        {
            List<Direction> directions;
            // A bridge allows only the exits of links whose fromDirection equals the entry side,
            // so a crossing bridge entered from Left gives [Right]. Any other tile allows all four
            // directions.
            if (IsBridge)
                directions = Links.Where(link => link.fromDirection == fromDirection).Select(link => link.toDirection).ToList();
            else
                directions = AllDirectionsList;
            return directions;
        }

        // =========================================================================================
        public Link GetLink(Tile fromTile, Tile toTile)
        {
            // A tile that is not a neighbor yields Unknown; used as toDirection, Unknown acts as a
            // wildcard in the lookup below.
            Direction fromDirection = GetDirectionTo(fromTile);
            Direction toDirection = GetDirectionTo(toTile);
            return GetLink(fromDirection, toDirection);
        }

        // =========================================================================================
        public Link GetLink(Direction fromDirection, Direction toDirection)
        {
            // A link matches in its stored direction, or in reverse when isTwoWay is set, and a
            // toDirection of Unknown accepts any exit. On a crossing bridge, GetLink(Right, Left)
            // finds the Left–Right link through its reverse. Links must be non-null, so call this
            // only on bridge tiles.
            return Links.FirstOrDefault(l => 
                l.fromDirection == fromDirection && (l.toDirection == toDirection || toDirection == Direction.Unknown) ||
                (l.isTwoWay && (l.fromDirection == toDirection || toDirection == Direction.Unknown) && l.toDirection == fromDirection));
        }

        // =========================================================================================
        public void AddLink(Link link)
        {
            if (Links == null)
                Links = new List<Link>(2);
            Links.Add(link);
        }

        // =========================================================================================
        public void RemoveLinks()
        {
            // Setting Links to null makes IsBridge false and makes GetAllowedDirections return all
            // four directions again.
            Links = null;
        }

        // =========================================================================================
        public void SetupCrossingBridge()
        {
            // The two two-way links, Left–Right and Top–Bottom, let two paths cross on this tile
            // without meeting.
            AddLink(new Link { fromDirection = Direction.Left, toDirection = Direction.Right, isTwoWay = true});
            AddLink(new Link { fromDirection = Direction.Top, toDirection = Direction.Bottom, isTwoWay = true });
        }

        // =========================================================================================
        public Direction GetDirectionTo(Tile otherTile)
        {
            // The comparison is by reference over the directional slots, so the result follows the
            // current rotation; a tile found in no slot gives Unknown.
            for (int i = 0; i < NeighborsByDirection.Length; ++i)
            {
                if (otherTile == NeighborsByDirection[i])
                    return IndexAsDirection(i);
            }
            return Direction.Unknown;
        }

        // =========================================================================================
        private static int DirectionAsIndex(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left: return NeighborIndex_Left;
                case Direction.Top: return NeighborIndex_Top;
                case Direction.Right: return NeighborIndex_Right;
                case Direction.Bottom: return NeighborIndex_Bottom;
            }
            throw new ArgumentException("Unexpected direction: " + direction, "direction");
        }

        // =========================================================================================
        private static Direction IndexAsDirection(int directionIndex)
        {
            switch (directionIndex)
            {
                case NeighborIndex_Left: return Direction.Left;
                case NeighborIndex_Top: return Direction.Top;
                case NeighborIndex_Right: return Direction.Right;
                case NeighborIndex_Bottom: return Direction.Bottom;
            }
            return Direction.Unknown;
        }
    }
}
