using System;
using System.Collections;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// A node of the saved scene structure: the ID of a renderable, its flags and the nodes of its children.
    /// Enumerating the node gives its children.
    /// </summary>
    [SerializedClass("idflagtn")]
    [Serializable]
    public class ID_flag_TreeNode : IEnumerable<ID_flag_TreeNode>
    {
        [Serialized("id")]
        private string _id;

        [Serialized("f")]
        private int _flags;

        [Serialized("ch")]
        private List<ID_flag_TreeNode> _children = new List<ID_flag_TreeNode>();

        /// <summary>
        /// Creates an empty node (for loading).
        /// </summary>
        public ID_flag_TreeNode()
        {
        }

        /// <summary>
        /// Creates a node of the renderable ID with its flags.
        /// </summary>
        public ID_flag_TreeNode(string id, int flags)
        {
            _id = id;
            _flags = flags;
        }

        /// <summary>
        /// ID of the renderable.
        /// </summary>
        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Flags of the renderable.
        /// </summary>
        public int Flags
        {
            get { return _flags; }
        }

        /// <summary>
        /// Nodes of the children.
        /// </summary>
        public List<ID_flag_TreeNode> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Adds the node of a child.
        /// </summary>
        public void AddChild(ID_flag_TreeNode child)
        {
            _children.Add(child);
        }

        /// <summary>
        /// Enumerates the nodes of the children.
        /// </summary>
        public IEnumerator<ID_flag_TreeNode> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
