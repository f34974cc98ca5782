namespace GarleVia.Libraries.Flow3D
{
    public enum TileType
    {
        /// <summary>
        /// Normal is another name for Empty.
        /// </summary>
        Empty,
        Dot,
        Block,
        Normal = Empty
    }
}
