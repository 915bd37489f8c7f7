using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.MathLib.Graph
{
    /// <summary>
    /// An edge of a graph between two nodes, with an optional cost.
    /// </summary>
    [Serializable]
    public class GraphEdge<T, NT> where NT : GraphNode<T>
    {
        [Serialized("from")]
        private NT _from;

        [Serialized("to")]
        private NT _to;

        [Serialized("cost")]
        private double? _cost;

        [Serialized("guid")]
        private string _guid;

        /// <summary>Creates an empty edge (for deserialisation).</summary>
        public GraphEdge()
        {
            GUID = Guid.NewGuid().ToString();
        }

        /// <summary>Creates an edge between two nodes.</summary>
        public GraphEdge(NT from, NT to, double? cost)
            : this()
        {
            From = from;
            To = to;
            Cost = cost;
        }

        /// <summary>Start node.</summary>
        public NT From
        {
            get { return _from; }
            set { _from = value; }
        }

        /// <summary>End node.</summary>
        public NT To
        {
            get { return _to; }
            set { _to = value; }
        }

        /// <summary>Cost (length) of the edge; none counts as 1.</summary>
        public double? Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }

        /// <summary>Unique identifier of the edge.</summary>
        public string GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        /// <summary>True when the edge touches the node.</summary>
        public virtual bool Touches(NT node)
        {
            return ReferenceEquals(From, node) || ReferenceEquals(To, node);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return From + " -> " + To;
        }
    }
}
