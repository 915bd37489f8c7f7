using System;
using System.Collections.Generic;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.LibEntities;
using QUADATO.Harness.Core.Library.Interfaces;

namespace QUADATO.Harness.Core.Library
{
    /// <summary>
    /// A part library kept in a folder on disk (through a <see cref="FolderStorage"/>), with the materials registered in it.
    /// </summary>
    public class FolderLibraryProvider : ILibraryProvider
    {
        private readonly FolderStorage _storage;
        private readonly Dictionary<Guid, Material> _materials = new Dictionary<Guid, Material>();

        /// <summary>Opens the library in the folder.</summary>
        public FolderLibraryProvider(string folder)
        {
            _storage = new FolderStorage(folder);
        }

        /// <inheritdoc />
        public IStorageRead StorageRead
        {
            get { return _storage; }
        }

        /// <summary>The folder library stores everything at once and may hold imported geometry.</summary>
        public SupportedFeatures SupportedFeatures
        {
            get { return SupportedFeatures.MayContainGeometry; }
        }

        /// <inheritdoc />
        public bool IsLibraryReadOnly
        {
            get { return false; }
        }

        /// <inheritdoc />
        public IStorage GetStorageReadWrite()
        {
            return _storage;
        }

        /// <inheritdoc />
        public Material GetMaterial(Guid id)
        {
            return _materials.TryGetValue(id, out Material material) ? material : null;
        }

        /// <summary>Stored entities are always up to date: none needs saving after loading.</summary>
        public bool IsSaveNeedAfterLoad(LibEntity entity)
        {
            return false;
        }
    }
}
