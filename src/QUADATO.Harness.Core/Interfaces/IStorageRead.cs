using System.Collections.Generic;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Serialization.Managers;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Read access to the part library storage: each part (a <see cref="GUIDVer"/>) is opened as a file id (fid)
    /// and holds named chunks of data.
    /// </summary>
    public interface IStorageRead
    {
        /// <summary>Opens the part for reading; returns its file id (above 0), or -1 when the part is not stored.</summary>
        int StorageOpenRead(GUIDVer part);

        /// <summary>Closes the file id; <paramref name="commit"/> keeps the changes made through it.</summary>
        void StorageClose(int fid, bool commit = false);

        /// <summary>The data of the chunk, or null when the part has no such chunk.</summary>
        /// <param name="fid">The file id of the part.</param>
        /// <param name="name">The chunk name.</param>
        /// <param name="permanentOnly">Read only what is saved permanently, not pending changes.</param>
        byte[] StorageGetDataBuffer(int fid, string name, bool permanentOnly = false);

        /// <summary>The data of the chunks by name (null for a missing chunk).</summary>
        Dictionary<string, byte[]> StorageGetDataBuffers(int fid, IEnumerable<string> names, bool permanentOnly);

        /// <summary>
        /// Names of the chunks of the part: with <paramref name="cached"/> false those saved permanently, with true those only pending in a cache.
        /// </summary>
        IEnumerable<string> StorageGetAllChunks(int fid, bool cached = false);

        /// <summary>
        /// Reads all chunks of the part into one buffer: <paramref name="data"/> gets their bytes one after the other,
        /// <paramref name="positions"/> where each chunk lies in it.
        /// </summary>
        void StorageFillAllChunks(int fid, ref FlexMemoryStream data, ref Dictionary<string, PositionInfo> positions);
    }
}
