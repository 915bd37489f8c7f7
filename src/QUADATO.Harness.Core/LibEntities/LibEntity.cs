using System;
using System.Text;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Controls;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// An entity of the part library: a stored part identified by its <see cref="GUIDVer"/>, with a name kept in the
    /// part's <see cref="ENTITY_CHUNK"/> chunk.
    /// </summary>
    [SerializedClass("libentity")]
    [Serializable]
    public class LibEntity
    {
        /// <summary>Name of the chunk holding the entity's own data.</summary>
        public const string ENTITY_CHUNK = "LibEntity";

        [Serialized("gv")]
        private GUIDVer _guidVer;

        [Serialized("name")]
        private string _name;

        /// <summary>Identifier of the part.</summary>
        public GUIDVer GuidVer
        {
            get { return _guidVer; }
            set { _guidVer = value; }
        }

        /// <summary>Name of the part.</summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Loads the entity's data from the part opened as <paramref name="fid"/>; <paramref name="progress"/> (optional) is told when done.
        /// </summary>
        public virtual void Load(int fid, IStorageRead storage, ProgressHandler progress)
        {
            byte[] data = storage.StorageGetDataBuffer(fid, ENTITY_CHUNK);
            if (data != null)
            {
                _name = Encoding.UTF8.GetString(data);
            }
            progress?.Invoke(this, 1f);
        }

        /// <summary>
        /// Saves the entity's data to the part opened for writing as <paramref name="fid"/>.
        /// </summary>
        public virtual void Save(int fid, IStorage storage)
        {
            storage.StorageSaveImmediately(fid, ENTITY_CHUNK, Encoding.UTF8.GetBytes(_name ?? string.Empty), false);
        }

        /// <summary>The name and the identifier.</summary>
        public override string ToString()
        {
            return _name + " (" + _guidVer + ")";
        }
    }
}
