// Stand-in for Gamelogic Grids as the level browser uses it: a rectangular grid of cells, the map that
// places its points in the world, the shape-info types and the UI image cell base class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic.Grids
{
    public struct RectPoint
    {
        public readonly int X, Y;

        public RectPoint(int x, int y) { X = x; Y = y; }

        public static RectPoint Zero { get { return new RectPoint(0, 0); } }
    }

    public struct IntRect
    {
        public int x, y, width, height;
    }

    // width x height cells; enumerates its points row by row (Y outer, X inner).
    public class RectGrid<TCell> : IEnumerable<RectPoint>
    {
        readonly TCell[,] _cells;

        public RectGrid(int width, int height) { _cells = new TCell[width, height]; }

        public static RectGrid<TCell> Rectangle(int width, int height) { return new RectGrid<TCell>(width, height); }

        public TCell this[RectPoint point]
        {
            get { return _cells[point.X, point.Y]; }
            set { _cells[point.X, point.Y] = value; }
        }

        public IEnumerator<RectPoint> GetEnumerator()
        {
            for (int y = 0; y < _cells.GetLength(1); y++)
                for (int x = 0; x < _cells.GetLength(0); x++)
                    yield return new RectPoint(x, y);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ShapeStorageInfo<TPoint>
    {
        public readonly IntRect storageRect;
        public readonly Func<TPoint, bool> contains;

        public ShapeStorageInfo(IntRect storageRect, Func<TPoint, bool> contains)
        {
            this.storageRect = storageRect;
            this.contains = contains;
        }
    }

    public class RectShapeInfo<TCell>
    {
        readonly ShapeStorageInfo<RectPoint> _info;

        public RectShapeInfo(ShapeStorageInfo<RectPoint> info) { _info = info; }

        public RectShapeInfo<TCell> Translate(RectPoint offset)
        {
            var r = _info.storageRect;
            r.x += offset.X;
            r.y += offset.Y;
            return new RectShapeInfo<TCell>(new ShapeStorageInfo<RectPoint>(r,
                p => _info.contains(new RectPoint(p.X - offset.X, p.Y - offset.Y))));
        }
    }

    public interface IMap3D<TPoint>
    {
        Vector3 this[TPoint point] { get; }
    }

    // Maps grid points to the centres of cells of the given size; each call adds a step.
    public class RectMap
    {
        readonly Func<RectPoint, Vector2> _map;
        readonly Rect _window;

        public RectMap(Vector2 cellDimensions) : this(p => new Vector2(p.X * cellDimensions.x, p.Y * cellDimensions.y), new Rect()) { }

        RectMap(Func<RectPoint, Vector2> map, Rect window)
        {
            _map = map;
            _window = window;
        }

        RectMap Then(Func<Vector2, Vector2> step)
        {
            var map = _map;
            return new RectMap(p => step(map(p)), _window);
        }

        // Points already map to cell centres.
        public RectMap AnchorCellMiddleCenter() { return this; }

        public RectMap WithWindow(Rect window) { return new RectMap(_map, window); }

        // Moves the grid so that the middle of its points is the middle of the window.
        public RectMap AlignMiddleCenter(IEnumerable<RectPoint> grid)
        {
            var points = grid.Select(_map).ToList();
            var middle = new Vector2((points.Min(v => v.x) + points.Max(v => v.x)) / 2f,
                (points.Min(v => v.y) + points.Max(v => v.y)) / 2f);
            var offset = _window.center - middle;
            return Then(v => v + offset);
        }

        public RectMap TranslateX(float x) { return Then(v => new Vector2(v.x + x, v.y)); }

        public RectMap Scale(Vector2 scale) { return Then(v => new Vector2(v.x * scale.x, v.y * scale.y)); }

        public IMap3D<RectPoint> To3DXY() { return new Map3DXY(_map); }

        sealed class Map3DXY : IMap3D<RectPoint>
        {
            readonly Func<RectPoint, Vector2> _map;

            public Map3DXY(Func<RectPoint, Vector2> map) { _map = map; }

            public Vector3 this[RectPoint point] { get { var v = _map(point); return new Vector3(v.x, v.y, 0f); } }
        }
    }

    // A UI cell; Dimensions is the size of its RectTransform.
    public class UIImageCell : MonoBehaviour
    {
        public Vector2 Dimensions { get { return GetComponent<RectTransform>().sizeDelta; } }
    }

    public static class VectorExtensions
    {
        public static Vector2 HadamardMul(this Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
    }
}
