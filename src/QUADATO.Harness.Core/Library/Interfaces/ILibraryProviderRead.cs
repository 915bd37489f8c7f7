using System;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Interfaces;

namespace QUADATO.Harness.Core.Library.Interfaces
{
    /// <summary>
    /// Read access to a part library: its storage and its materials.
    /// </summary>
    public interface ILibraryProviderRead
    {
        /// <summary>The storage of the library, for reading.</summary>
        IStorageRead StorageRead { get; }

        /// <summary>The material of the library with the identifier, or null.</summary>
        Material GetMaterial(Guid id);
    }
}
