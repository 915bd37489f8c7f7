namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// A storage that keeps pending changes in a cache before saving them permanently.
    /// </summary>
    public interface ICachedStorage
    {
        /// <summary>Whether the chunk has pending changes in the cache.</summary>
        bool IsChunkCached(int fid, string name);

        /// <summary>Whether the chunk is saved in the permanent storage.</summary>
        bool IsChunkInPermanentStorage(int fid, string name);
    }
}
