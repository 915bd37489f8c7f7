using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.LibEntities;

namespace QUADATO.Harness.Core.Library.Interfaces
{
    /// <summary>
    /// Read and write access to a part library.
    /// </summary>
    public interface ILibraryProvider : ILibraryProviderRead
    {
        /// <summary>The features the library supports.</summary>
        SupportedFeatures SupportedFeatures { get; }

        /// <summary>Whether the library may not be changed.</summary>
        bool IsLibraryReadOnly { get; }

        /// <summary>The storage of the library, for reading and writing (null when it cannot be written).</summary>
        IStorage GetStorageReadWrite();

        /// <summary>Whether the entity has to be saved after it is loaded (its stored data are out of date).</summary>
        bool IsSaveNeedAfterLoad(LibEntity entity);
    }
}
