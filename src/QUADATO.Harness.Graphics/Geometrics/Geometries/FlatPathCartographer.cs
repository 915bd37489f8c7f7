/*
 * Turns a flat path's branches into a directed graph whose edge costs are branch lengths, then
 * answers length queries through a distance matrix built from that graph. LoadGraph must run
 * before GetLength or GetHierarchy, while GetMaximalLength loads the simplified graph itself when
 * needed. Before building edges, loading fills zero lengths on split branch points by
 * interpolating the start of each sub-branch, which writes into the geometry's points. The
 * remaining classes are serializable graph, node and edge types for FlatPoint and FlatControlPoint
 * data that share generic base classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Graph;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.Core;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries
{
    [Obfuscation]
    public class FlatPathCartographer<T> where T : FlatPoint
    {
        /// <summary>
        /// The path whose branches and points are read; Load also writes lengths into its split
        /// branch points.
        /// </summary>
        private readonly FlatPathBase<T> _geometry;

        /// <summary>
        /// Null until LoadGraph runs; each call replaces this graph and _dm together.
        /// </summary>
        private LenGraph _graph;

        private Graph<T, GraphNode<T>, GraphOrientedEdge<T, GraphNode<T>>>.DistanceMatrix _dm;

        public FlatPathCartographer(FlatPathBase<T> geometry)
        {
            _geometry = geometry;
        }

        public void LoadGraph(bool simplified = true)
        {
            _graph = Load(_geometry, simplified);
            // The matrix uses the EvaluatorLongest evaluator, so GetLength and GetMaximalLength
            // read path values produced by that evaluator rather than single edge costs.
            _dm = _graph.ToDistanceMatrix(Graph<T, GraphNode<T>, GraphOrientedEdge<T, GraphNode<T>>>.DistanceMatrix.EvaluatorLongest);
        }

        private static LenGraph Load(FlatPathBase<T> geometry, bool simplify)
        {
            var graph = new LenGraph();
            var interpol = new Interpolator(PolycylinderInterpolation.GetBreakAngle(Quality.Final));
            
            #region Reassign branch ends
            // For every fix point on every branch, visit each sub-branch recorded in its split
            // info.
            geometry.GetBranches().ForEach(bid => geometry.GetBranchPoints(bid).Where(fp => fp.Type == FoldType.FixPoint).OfType<FlatControlPoint>().ForEach(fp =>
            {
                fp.SplitInfo.GetBranchIDs().ForEach(subBranch =>
                {
                    var pUp = fp.SplitInfo.GetBranchPoint(subBranch);
                    // Only branch points whose Length is zero or negative are filled; positive
                    // lengths are kept, and so is NaN, because the comparison is false for it.
                    if (!(pUp.Length <= 0d)) return;
                    // Takes up to three leading control points of the sub-branch; at least two are
                    // required, since points[1] is read below.
                    var points = geometry.GetBranchPoints(subBranch).OfType<FlatControlPoint>().Take(3).ToArray();
                    interpol.GetPointTrajectoryOut(pUp);
                    // The third point is optional and is passed as null when the sub-branch has
                    // only two control points.
                    var segment = interpol.GetSegmentTrajectory(null, points[0], points[1], points.Length > 2 ? points[2] : null).ToArray();
                    // Example: a point length of 2 for pUp, a segment of 10 and a point length of
                    // 4 for points[1] give 0.5*2 + 10 + 0.5*4 = 13.
                    pUp.Length = 0.5d * pUp.GetPointLenght() + Point3List.ComputeLength(segment) + 0.5d * points[1].GetPointLenght();
                });
            }));
            #endregion

            if (simplify)
            {
                #region Simplify - Compute each edge once
                foreach (var bid in geometry.GetBranches())
                {
                    // Adds one edge per branch from its first to its last point; an empty branch
                    // yields null ends and is skipped.
                    double len = ComputeLength(GetBranchPoints(geometry, bid), bid, out var start, out var end);
                    if (start == null || end == null) continue;
                    graph.AddEdge(start, end, len);
                }
                #endregion
            }
            else
            {
                #region Full - Compute each Point, once simplified, to verify
                foreach (var bid in geometry.GetBranches())
                {
                    var points = GetBranchPoints(geometry, bid);
                    // Each neighbouring pair (c-1, c) becomes one edge, so a branch of n points
                    // adds n-1 edges, and none when it has fewer than two.
                    for (int c = 1; c < points.Count; ++c)
                    {
                        double len = ComputeLength(points.GetRange(c - 1, 2), bid, out var start, out var end);
                        graph.AddEdge(start, end, len);
                    }
                }
                #endregion
            }

            return graph;
        }

        private static List<T> GetBranchPoints(FlatPathBase<T> geometry, string branch)
        {
            // OfType drops points that are not of type T, so such points never become nodes or add
            // length.
            return geometry.GetBranchPoints(branch).OfType<T>().ToList();
        }

        private static T GetBranchPoint(T fp, String branch)
        {
            // At a fix point with a named branch, that branch's split point stands in, so branches
            // sharing a split each read their own length; otherwise the point itself is used.
            return (fp.Type == FoldType.FixPoint && !branch.IsNullOrWhiteSpace() ? (object)(fp as FlatControlPoint).SplitInfo.GetBranchPoint(branch) : fp) as T;
        }

        /// <summary>
        /// Sums Length over the points yielded by Skip(0, 1), resolved per branch; start and end
        /// are the first and last entries, or default for an empty list.
        /// </summary>
        private static double ComputeLength(IList<T> points, string branch, out T start, out T end)
        {
            double length = 0d;
            start = points.FirstOrDefault();
            end = points.LastOrDefault();
            foreach (T fp in points.Skip(0, 1))
            {
                length += GetBranchPoint(fp, branch).Length;
            }
            return length;
        }

        public double GetLength(T start, T end)
        {
            // Needs a loaded graph; nodes are found by the points' ID, not by reference.
            GraphNode<T> startNode = _graph.GetNodeByID(start.ID);
            GraphNode<T> endNode = _graph.GetNodeByID(end.ID);

            // Returns the First component of the matrix path result between the two nodes.
            return _dm.GetPath(startNode, endNode).First;
        }

        public double GetMaximalLength()
        {
            // Loading on demand always builds the simplified graph.
            if (_graph == null) LoadGraph();
            // Sources are nodes without incoming edges and sinks are nodes without outgoing edges.
            var startNodes = _graph.GetNodes().Where(n => _graph.GetEdgesTo(n).IsEmpty()).ToList();
            var endNodes = _graph.GetNodes().Where(n => _graph.GetEdgesFrom(n).IsEmpty()).ToList();

            // An empty graph, or one where every node has both incoming and outgoing edges, has no
            // source or sink.
            if (startNodes.IsEmpty() || endNodes.IsEmpty())
            {
                RedPillMod.Assert(false, "dev.owner", "Cartographer: no nodes - Reported length is wrong");
                return 0d;
            }
            // Evaluates every source–sink pair and keeps the largest value; two sources and three
            // sinks give six lookups.
            return startNodes.SelectMany(sn => endNodes.Select(en => _dm.GetPath(sn, en).First)).Max();
        }

        /// <summary>
        /// Builds an adjacency map from the loaded graph: each key is an edge's From point, mapped
        /// to its distinct To points in edge order. Sinks never become keys.
        /// </summary>
        public Dictionary<T, List<T>> GetHierarchy()
        {
            Dictionary<T, List<T>> level = new Dictionary<T, List<T>>();
            foreach (GraphEdge<T, GraphNode<T>> graphEdge in _graph.GetAllEdges())
            {
                List<T> node;
                if (!level.TryGetValue(graphEdge.From.Object, out node))
                {
                    node = new List<T>();
                    level.Add(graphEdge.From.Object, node);
                }
                // Parallel edges between the same two points add the target only once.
                if (!node.Contains(graphEdge.To.Object))
                {
                    node.Add(graphEdge.To.Object);
                }
            }
            return level;
        }

        [Obfuscation]
        private class LenGraph : OrientedGraph<T>
        {
            protected override Graph<T, GraphNode<T>, GraphOrientedEdge<T, GraphNode<T>>> NewInstance()
            {
                return new LenGraph();
            }

            public override GraphNode<T> CreateNode(T data, string name = null)
            {
                return new LenNode(name, data);
            }

            private class LenNode : GraphNode<T>
            {
                public LenNode() { }

                public LenNode(string name, T o, string id = null) : base(name, o, id) { }
            }
        }
    }
    #region GRAPH
    #region Control Points
    [SerializedClass("fpGraph")]
    public class FlatPathGraph : FlatPathGraphBase<FlatPoint, FlatPathGraphNode, FlatPathGraphEdge>
    {
        protected override Graph<FlatPoint, FlatPathGraphNode, FlatPathGraphEdge> NewInstance() { return new FlatPathGraph(); }
        public override FlatPathGraphNode CreateNode(FlatPoint data, string name = null) { return new FlatPathGraphNode(name, data); }
        public override FlatPathGraphEdge CreateEdge(FlatPathGraphNode n1, FlatPathGraphNode n2, double? cost) { return new FlatPathGraphEdge(n1, n2, cost); }
    }
    [SerializedClass("fpGraphEdge")]
    public class FlatPathGraphEdge : FlatPathGraphEdgeBase<FlatPoint, FlatPathGraphNode>
    {
        public FlatPathGraphEdge() { }
        public FlatPathGraphEdge(FlatPathGraphNode from, FlatPathGraphNode to, double? cost) : base(from, to, cost) { }
    }
    [SerializedClass("fpGraphNode")]
    public class FlatPathGraphNode : FlatPathGraphNodeBase<FlatPoint>
    {
        public FlatPathGraphNode() { }
        public FlatPathGraphNode(FlatPoint o) : base(o) { }
        public FlatPathGraphNode(string name, FlatPoint o, string id = null) : base(name, o, id) { }
    }
    #endregion
    #region Interpolation Points
    [SerializedClass("fpGraph_I")]
    public class FlatPathGraphInt : FlatPathGraphBase<FlatControlPoint, FlatPathGraphNodeInt, FlatPathGraphEdgeInt>
    {
        protected override Graph<FlatControlPoint, FlatPathGraphNodeInt, FlatPathGraphEdgeInt> NewInstance() { return new FlatPathGraphInt(); }
        public override FlatPathGraphNodeInt CreateNode(FlatControlPoint data, string name = null) { return new FlatPathGraphNodeInt(name, data); }
        public override FlatPathGraphEdgeInt CreateEdge(FlatPathGraphNodeInt n1, FlatPathGraphNodeInt n2, double? cost) { return new FlatPathGraphEdgeInt(n1, n2, cost); }
    }
    [SerializedClass("fpGraphEdge_I")]
    public class FlatPathGraphEdgeInt : FlatPathGraphEdgeBase<FlatControlPoint, FlatPathGraphNodeInt>
    {
        public FlatPathGraphEdgeInt() { }
        public FlatPathGraphEdgeInt(FlatPathGraphNodeInt from, FlatPathGraphNodeInt to, double? cost) : base(from, to, cost) { }
    }
    [SerializedClass("fpGraphNode_I")]
    public class FlatPathGraphNodeInt : FlatPathGraphNodeBase<FlatControlPoint>
    {
        public FlatPathGraphNodeInt() { }
        public FlatPathGraphNodeInt(FlatControlPoint o) : base(o) { }
        public FlatPathGraphNodeInt(string name, FlatControlPoint o, string id = null) : base(name, o, id) { }
    }
    #endregion
    #region Base
    /// <summary>
    /// The generic bases tie node and edge types to the same point type, so a graph cannot mix
    /// FlatPoint and FlatControlPoint nodes.
    /// </summary>
    public abstract class FlatPathGraphBase<T, NT, ET> : OrientedGraph<T, NT, ET> where T : FlatPoint where NT : FlatPathGraphNodeBase<T> where ET : FlatPathGraphEdgeBase<T, NT> { }
    public abstract class FlatPathGraphEdgeBase<T, NT> : GraphOrientedEdge<T, NT> where T : FlatPoint where NT : FlatPathGraphNodeBase<T>
    {
        public FlatPathGraphEdgeBase() { }
        public FlatPathGraphEdgeBase(NT from, NT to, double? cost) : base(from, to, cost) { }
    }
    public abstract class FlatPathGraphNodeBase<T> : GraphNode<T> where T : FlatPoint
    {
        public FlatPathGraphNodeBase() { }
        public FlatPathGraphNodeBase(T o) : base(o) { }
        public FlatPathGraphNodeBase(string name, T o, string id = null) : base(name, o, id) { }
    }
    #endregion
    #endregion
}
