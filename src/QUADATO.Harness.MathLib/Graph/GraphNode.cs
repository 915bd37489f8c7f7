using System;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.MathLib.Graph
{
    /// <summary>
    /// A node of a graph carrying an object. Its ID is the given one, else the ID of the
    /// object (when it has one), else a new GUID.
    /// </summary>
    [Serializable]
    public class GraphNode<T>
    {
        [Serialized("id")]
        private string _id;

        [Serialized("name")]
        private string _name;

        [Serialized("obj")]
        private T _object;

        /// <summary>Creates an empty node (for deserialisation).</summary>
        public GraphNode()
        {
        }

        /// <summary>Creates a node carrying an object.</summary>
        public GraphNode(T o)
            : this(null, o)
        {
        }

        /// <summary>Creates a named node carrying an object.</summary>
        public GraphNode(string name, T o, string id = null)
        {
            Name = name;
            Object = o;
            ID = id ?? (o as IIDentifiable)?.ID ?? Guid.NewGuid().ToString();
        }

        /// <summary>Identifier of the node.</summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>Name of the node.</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>The object carried by the node.</summary>
        public T Object
        {
            get { return _object; }
            set { _object = value; }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return Name ?? ID;
        }
    }
}
