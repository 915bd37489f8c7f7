namespace QUADATO.Harness.Core.Serialization.Interfaces
{
    /// <summary>
    /// Writes the named chunks of a Flex file (opened for update, so it reads them too).
    /// </summary>
    public interface IFlexWriter : IFlexReader
    {
        /// <summary>
        /// Writes the chunk, replacing an existing one; null data deletes the chunk.
        /// <paramref name="system"/> puts the chunk into the system group.
        /// </summary>
        void Write(string name, byte[] data, bool system);

        /// <summary>Starts writing a data chunk in pieces; <paramref name="length"/> is its expected length.</summary>
        void BeginUpdateChunk(string name, int length);

        /// <summary>Appends the first <paramref name="count"/> bytes of the buffer to the chunk being written.</summary>
        void UpdateChunk(string name, byte[] buffer, int count);

        /// <summary>Ends writing the chunk started by <see cref="BeginUpdateChunk"/>; it replaces an existing one.</summary>
        void EndUpdateChunk(string name);
    }
}
