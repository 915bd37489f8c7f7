using System;

namespace QUADATO.Harness.MathLib.Graph
{
    /// <summary>
    /// A directed edge: it leads from From to To.
    /// </summary>
    [Serializable]
    public class GraphOrientedEdge<T, NT> : GraphEdge<T, NT> where NT : GraphNode<T>
    {
        /// <summary>Creates an empty edge (for deserialisation).</summary>
        public GraphOrientedEdge()
        {
        }

        /// <summary>Creates a directed edge.</summary>
        public GraphOrientedEdge(NT from, NT to, double? cost)
            : base(from, to, cost)
        {
        }
    }
}
