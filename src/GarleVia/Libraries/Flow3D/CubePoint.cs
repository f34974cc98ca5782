namespace GarleVia.Libraries.Flow3D
{
    public struct CubePoint
    {
        public readonly int Face;
        public readonly int X;
        public readonly int Y;

        public CubePoint(int face, int x, int y)
        {
            Face = face;
            X = x;
            Y = y;
        }

        /// <summary>
        /// Maps a point of the old 2D layout of a 3-face cube, an L twice the size wide: face 0 on the left,
        /// face 1 on its right and face 2 under face 1.
        /// </summary>
        public static CubePoint FromOld2DPoint(int x, int y, int size)
        {
            if (x < size)
                return new CubePoint(0, x, y);
            return y < size ? new CubePoint(1, x - size, y) : new CubePoint(2, x - size, y - size);
        }

        public override string ToString()
        {
            return Face + ":" + X + ":" + Y;
        }
    }
}
