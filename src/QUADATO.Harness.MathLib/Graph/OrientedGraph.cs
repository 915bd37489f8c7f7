using System;

namespace QUADATO.Harness.MathLib.Graph
{
    /// <summary>
    /// A graph whose edges are directed.
    /// </summary>
    [Serializable]
    public abstract class OrientedGraph<T, NT, ET> : Graph<T, NT, ET>
        where NT : GraphNode<T>
        where ET : GraphOrientedEdge<T, NT>
    {
    }

    /// <summary>
    /// A directed graph with plain nodes and edges.
    /// </summary>
    [Serializable]
    public class OrientedGraph<T> : OrientedGraph<T, GraphNode<T>, GraphOrientedEdge<T, GraphNode<T>>>
    {
        /// <inheritdoc/>
        protected override Graph<T, GraphNode<T>, GraphOrientedEdge<T, GraphNode<T>>> NewInstance()
        {
            return new OrientedGraph<T>();
        }

        /// <inheritdoc/>
        public override GraphNode<T> CreateNode(T data, string name = null)
        {
            return new GraphNode<T>(name, data);
        }

        /// <inheritdoc/>
        public override GraphOrientedEdge<T, GraphNode<T>> CreateEdge(GraphNode<T> n1, GraphNode<T> n2, double? cost)
        {
            return new GraphOrientedEdge<T, GraphNode<T>>(n1, n2, cost);
        }
    }
}
