/*
 * The four sides of a tile; None is the same value as Unknown.
 */
namespace GarleVia.Libraries.Flow3D
{
    public enum Direction
    {
        Left,
        Top,
        Right,
        Bottom,
        Unknown,
        None = Unknown
    }
}
