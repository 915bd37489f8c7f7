namespace QUADATO.Harness.Core.Serialization.Interfaces
{
    /// <summary>
    /// Reads the named chunks of a Flex file.
    /// </summary>
    public interface IFlexReader : IFlexFile
    {
        /// <summary>The data of the chunk, or null when there is no such chunk.</summary>
        byte[] ReadChunk(string name);

        /// <summary>Starts reading the chunk in one piece; returns its length (0 when there is no such chunk).</summary>
        int BeginReadBuffer(string name);

        /// <summary>Ends the read started by <see cref="BeginReadBuffer"/>.</summary>
        void EndReadBuffer();
    }
}
