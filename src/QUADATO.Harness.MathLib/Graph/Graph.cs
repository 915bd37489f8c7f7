using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.MathLib.Graph
{
    /// <summary>
    /// A graph of nodes carrying objects of type T and edges between them.
    /// </summary>
    [Serializable]
    public abstract class Graph<T, NT, ET>
        where NT : GraphNode<T>
        where ET : GraphEdge<T, NT>
    {
        [Serialized("nodes")]
        private List<NT> _nodes = new List<NT>();

        [Serialized("edges")]
        private List<ET> _edges = new List<ET>();

        /// <summary>Creates a new empty graph of the same kind.</summary>
        protected abstract Graph<T, NT, ET> NewInstance();

        /// <summary>Creates (does not add) a node for the object.</summary>
        public abstract NT CreateNode(T data, string name = null);

        /// <summary>Creates (does not add) an edge between two nodes.</summary>
        public abstract ET CreateEdge(NT n1, NT n2, double? cost);

        /// <summary>Creates (does not add) an edge without cost between two nodes.</summary>
        public ET CreateEdge(NT n1, NT n2)
        {
            return CreateEdge(n1, n2, null);
        }

        /// <summary>Adds a node (once).</summary>
        public void AddNode(NT node)
        {
            if (node != null && !_nodes.Contains(node))
            {
                _nodes.Add(node);
            }
        }

        /// <summary>Adds an edge (once), adding its nodes too.</summary>
        public void AddEdge(ET edge)
        {
            if (edge == null || _edges.Contains(edge))
            {
                return;
            }
            AddNode(edge.From);
            AddNode(edge.To);
            _edges.Add(edge);
        }

        /// <summary>Adds an edge with a cost between the nodes of two objects (creating the nodes when missing).</summary>
        public ET AddEdge(T from, T to, double cost)
        {
            NT n1 = GetNode(from) ?? CreateNode(from);
            NT n2 = GetNode(to) ?? CreateNode(to);
            ET edge = CreateEdge(n1, n2, cost);
            AddEdge(edge);
            return edge;
        }

        /// <summary>Removes an edge; with removeLonelyNodes also its nodes that are left without edges.</summary>
        public void RemoveEdge(ET edge, bool removeLonelyNodes)
        {
            if (!_edges.Remove(edge) || !removeLonelyNodes)
            {
                return;
            }
            foreach (NT n in new[] { edge.From, edge.To })
            {
                if (!GetAllEdges(n).Any())
                {
                    _nodes.Remove(n);
                }
            }
        }

        /// <summary>Removes a node with all its edges.</summary>
        public void RemoveNode(NT node)
        {
            _edges.RemoveAll(e => e.Touches(node));
            _nodes.Remove(node);
        }

        /// <summary>Removes all nodes and edges.</summary>
        public void Clear()
        {
            _edges.Clear();
            _nodes.Clear();
        }

        /// <summary>All nodes.</summary>
        public IEnumerable<NT> GetNodes()
        {
            return _nodes;
        }

        /// <summary>The node with the given ID, or null.</summary>
        public NT GetNodeByID(string id)
        {
            return _nodes.FirstOrDefault(n => n.ID == id);
        }

        /// <summary>The node carrying the object, or null.</summary>
        public NT GetNode(T data)
        {
            return _nodes.FirstOrDefault(n => EqualityComparer<T>.Default.Equals(n.Object, data));
        }

        /// <summary>All edges.</summary>
        public IEnumerable<ET> GetAllEdges()
        {
            return _edges;
        }

        /// <summary>All edges touching the node.</summary>
        public IEnumerable<ET> GetAllEdges(NT node)
        {
            return _edges.Where(e => e.Touches(node));
        }

        /// <summary>Edges that start at the node.</summary>
        public IEnumerable<ET> GetEdgesFrom(NT node)
        {
            return _edges.Where(e => ReferenceEquals(e.From, node));
        }

        /// <summary>Edges that end at the node.</summary>
        public IEnumerable<ET> GetEdgesTo(NT node)
        {
            return _edges.Where(e => ReferenceEquals(e.To, node));
        }

        /// <summary>True when the edge belongs to the graph.</summary>
        public bool HasEdge(ET edge)
        {
            return _edges.Contains(edge);
        }

        /// <summary>The edge with the given GUID, or null.</summary>
        public ET GetEdgeByGuid(string guid)
        {
            return _edges.FirstOrDefault(e => e.GUID == guid);
        }

        /// <summary>Computes the best path lengths between all nodes, "best" as the evaluator tells.</summary>
        public DistanceMatrix ToDistanceMatrix(Func<double, double, bool> evaluator)
        {
            return new DistanceMatrix(this, evaluator);
        }

        /// <summary>
        /// Best path lengths (and paths) between every two nodes of a graph, following the edge directions.
        /// </summary>
        public class DistanceMatrix
        {
            /// <summary>Prefers longer paths (graph without cycles).</summary>
            public static readonly Func<double, double, bool> EvaluatorLongest = (candidate, current) => candidate > current;

            private readonly List<NT> _nodes;
            private readonly double[,] _dist;
            private readonly int[,] _next;

            /// <summary>Builds the matrix (Floyd-Warshall with the given preference).</summary>
            public DistanceMatrix(Graph<T, NT, ET> graph, Func<double, double, bool> evaluator)
            {
                _nodes = graph.GetNodes().ToList();
                int n = _nodes.Count;
                _dist = new double[n, n];
                _next = new int[n, n];
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < n; j++)
                    {
                        _dist[i, j] = i == j ? 0d : double.NaN;
                        _next[i, j] = i == j ? j : -1;
                    }
                }
                foreach (ET e in graph.GetAllEdges())
                {
                    int i = _nodes.IndexOf(e.From);
                    int j = _nodes.IndexOf(e.To);
                    if (i < 0 || j < 0 || i == j)
                    {
                        continue;
                    }
                    double c = e.Cost ?? 1d;
                    if (double.IsNaN(_dist[i, j]) || evaluator(c, _dist[i, j]))
                    {
                        _dist[i, j] = c;
                        _next[i, j] = j;
                    }
                }
                for (int k = 0; k < n; k++)
                {
                    for (int i = 0; i < n; i++)
                    {
                        if (double.IsNaN(_dist[i, k]) || i == k)
                        {
                            continue;
                        }
                        for (int j = 0; j < n; j++)
                        {
                            if (double.IsNaN(_dist[k, j]) || j == k || i == j)
                            {
                                continue;
                            }
                            double c = _dist[i, k] + _dist[k, j];
                            if (double.IsNaN(_dist[i, j]) || evaluator(c, _dist[i, j]))
                            {
                                _dist[i, j] = c;
                                _next[i, j] = _next[i, k];
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The path from start to end: First is its length (NaN when end can't be reached),
            /// Second the nodes along it.
            /// </summary>
            public PathResult GetPath(NT start, NT end)
            {
                int i = _nodes.IndexOf(start);
                int j = _nodes.IndexOf(end);
                var path = new List<NT>();
                if (i < 0 || j < 0 || _next[i, j] < 0)
                {
                    return new PathResult(double.NaN, path);
                }
                path.Add(_nodes[i]);
                int guard = _nodes.Count;
                while (i != j && guard-- > 0)
                {
                    i = _next[i, j];
                    path.Add(_nodes[i]);
                }
                return new PathResult(_dist[_nodes.IndexOf(start), j], path);
            }

            /// <summary>A path: its length (First) and nodes (Second).</summary>
            public class PathResult : Tuple<double, List<NT>>
            {
                /// <summary>Creates a path result.</summary>
                public PathResult(double length, List<NT> nodes)
                    : base(length, nodes)
                {
                }

                /// <summary>Length of the path.</summary>
                public double First
                {
                    get { return Item1; }
                }
            }
        }
    }
}
