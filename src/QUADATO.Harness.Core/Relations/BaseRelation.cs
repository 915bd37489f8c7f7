using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Relations
{
    /// <summary>
    /// Base of the relation ends; derived classes find the related object from its identifier.
    /// </summary>
    public abstract class BaseRelation : IRelation
    {
        [Serialized("id")]
        protected string _ID;

        [Serialized("type")]
        protected RelationType _type;

        [Serialized("order")]
        protected int _order;

        [Serialized("actions")]
        protected List<RelationAction> _actions = new List<RelationAction>();

        [Serialized("data")]
        protected object _data;

        /// <summary>Creates an empty relation end (for deserialization).</summary>
        protected BaseRelation()
        {
        }

        /// <summary>Creates the relation end of the object <paramref name="ID"/>.</summary>
        protected BaseRelation(string ID, RelationType type)
        {
            _ID = ID;
            _type = type;
        }

        /// <inheritdoc />
        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <inheritdoc />
        public RelationType Type
        {
            get { return _type; }
        }

        /// <inheritdoc />
        public int Order
        {
            get { return _order; }
            set { _order = value; }
        }

        /// <inheritdoc />
        public List<RelationAction> RelationSupportedActions
        {
            get { return _actions; }
            set { _actions = value ?? new List<RelationAction>(); }
        }

        /// <inheritdoc />
        public object Data
        {
            get { return _data; }
            set { _data = value; }
        }

        /// <inheritdoc />
        public abstract object GetObject();

        /// <summary>Creates an empty instance of the derived class, filled by <see cref="Clone"/>.</summary>
        protected abstract BaseRelation CreateCloneInstance();

        /// <inheritdoc />
        public IRelation Clone()
        {
            BaseRelation clone = CreateCloneInstance();
            clone._ID = _ID;
            clone._type = _type;
            clone._order = _order;
            clone._actions = new List<RelationAction>(_actions);
            clone._data = _data;
            return clone;
        }

        /// <summary>Shows the kind and the object identifier.</summary>
        public override string ToString()
        {
            return _type + ": " + _ID;
        }
    }
}
