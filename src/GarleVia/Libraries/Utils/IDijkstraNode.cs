namespace GarleVia.Libraries.Utils
{
    public interface IDijkstraNode
    {
        /// <summary>
        /// False for a node that paths may not go through.
        /// </summary>
        bool DijkstraNode_CanPass { get; }
    }
}
