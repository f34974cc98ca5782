/*
 * What an edit lays on a tile: a path, a block or a bridge.
 */
namespace GarleVia.Libraries.Flow3D
{
    public enum EditingTool
    {
        Path,
        Block,
        Bridge
    }
}
