using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Appearance
{
    /// <summary>
    /// Base of the appearance items of the library (materials, fill patterns): identity, version and name.
    /// </summary>
    [Serializable]
    public abstract class AppearanceBase
    {
        [Serialized("id")]
        private Guid _id;

        [Serialized("ver")]
        private int _version;

        [Serialized("name")]
        private string _name;

        /// <summary>
        /// Creates an item with a new identity, version 1.
        /// </summary>
        protected AppearanceBase()
        {
            _id = Guid.NewGuid();
            _version = 1;
        }

        /// <summary>
        /// Creates an item with the given identity, version and name.
        /// </summary>
        protected AppearanceBase(Guid id, int version, string name)
        {
            _id = id;
            _version = version;
            _name = name;
        }

        /// <summary>
        /// Identity of the item.
        /// </summary>
        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Version of the item.
        /// </summary>
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Name of the item.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The name of the item.
        /// </summary>
        public override string ToString()
        {
            return _name ?? _id.ToString();
        }
    }
}
