/*
 * A weighted directed graph for routing between nodes. Each node's outgoing edges are given all at
 * once with AddNode, keyed by target, and an Edge can list nodes it crosses without stopping.
 * FindShortestPath runs Dijkstra with a plain list as the open set, skipping impassable nodes and
 * any route longer than maxLength.
 */
using System.Collections.Generic;

namespace GarleVia.Libraries.Utils
{
    public class DijkstraGraph<T> where T : IDijkstraNode
    {
        public sealed class Edge
        {
            public readonly int Length;
            /// <summary>
            /// The nodes an edge passes over without stopping (e.g. bridges), in order.
            /// </summary>
            public readonly List<T> IntermediateNodes;

            public Edge(int length, List<T> intermediateNodes)
            {
                Length = length;
                IntermediateNodes = intermediateNodes;
            }
        }

        private readonly Dictionary<T, Dictionary<T, Edge>> _edges = new Dictionary<T, Dictionary<T, Edge>>();

        public void AddNode(T node, Dictionary<T, Edge> edges)
        {
            // Replaces any edges given earlier for this node. Every node the search reaches must
            // have been added, or the lookup when it is expanded throws.
            _edges[node] = edges;
        }

        public Edge GetEdge(T from, T to)
        {
            // Throws when either node or the edge between them is missing.
            return _edges[from][to];
        }

        /// <summary>
        /// Returns the nodes after "from" up to "to" of the shortest path going only through nodes that can be
        /// passed, or null when no such path is at most maxLength long.
        /// </summary>
        public List<T> FindShortestPath(T from, T to, int maxLength)
        {
            var distances = new Dictionary<T, int> { { from, 0 } };
            var previous = new Dictionary<T, T>();
            var open = new List<T> { from };

            while (open.Count > 0)
            {
                // A linear scan picks the open node with the smallest known distance.
                T node = open[0];
                foreach (T n in open)
                {
                    if (distances[n] < distances[node])
                        node = n;
                }
                open.Remove(node);
                // Once the target is the nearest open node, its distance can't improve.
                if (node.Equals(to))
                    break;

                foreach (var pair in _edges[node])
                {
                    int distance = distances[node] + pair.Value.Length;
                    int known;
                    // The target must be passable too, or no path to it is found.
                    if (!pair.Key.DijkstraNode_CanPass || distance > maxLength
                        || (distances.TryGetValue(pair.Key, out known) && known <= distance))
                        continue;

                    distances[pair.Key] = distance;
                    previous[pair.Key] = node;
                    if (!open.Contains(pair.Key))
                        open.Add(pair.Key);
                }
            }

            // Asking for a path from a node to itself gives null, since the start never gets an
            // entry here while edge lengths aren't negative.
            if (!previous.ContainsKey(to))
                return null;

            var path = new List<T>();
            // Walks back through previous, prepending, so the list runs from the node after from
            // up to to.
            for (T node = to; !node.Equals(from); node = previous[node])
                path.Insert(0, node);
            return path;
        }
    }
}
