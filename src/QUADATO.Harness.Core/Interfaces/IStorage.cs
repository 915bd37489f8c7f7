using QUADATO.Harness.Core.Common;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Read and write access to the part library storage.
    /// </summary>
    public interface IStorage : IStorageRead
    {
        /// <summary>Opens the part for writing, creating it when it is not stored yet; returns its file id.</summary>
        int StorageOpenWrite(GUIDVer part);

        /// <summary>
        /// Writes the whole chunk at once; null data removes the chunk.
        /// </summary>
        /// <param name="fid">The file id of the part.</param>
        /// <param name="name">The chunk name.</param>
        /// <param name="data">The chunk data, or null to remove the chunk.</param>
        /// <param name="permanent">Write to the permanent storage at once, past any cache.</param>
        void StorageSaveImmediately(int fid, string name, byte[] data, bool permanent);

        /// <summary>Starts writing the chunk in parts; <paramref name="size"/> is its expected length.</summary>
        void StorageBeginSave(int fid, string name, int size);

        /// <summary>Writes the first <paramref name="count"/> bytes of the buffer to the chunk being written.</summary>
        void StorageSave(int fid, string name, byte[] buffer, int count);

        /// <summary>Ends writing the chunk and stores it.</summary>
        void StorageEndSave(int fid, string name);
    }
}
