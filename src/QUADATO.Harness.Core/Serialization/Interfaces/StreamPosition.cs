namespace QUADATO.Harness.Core.Serialization.Interfaces
{
    /// <summary>
    /// Where a piece of data lies in a stream: its start position and its length in bytes.
    /// </summary>
    public class StreamPosition
    {
        /// <summary>Creates an empty position.</summary>
        public StreamPosition()
        {
        }

        /// <summary>Start of the data.</summary>
        public long Position { get; set; }

        /// <summary>Length of the data in bytes.</summary>
        public long Length { get; set; }
    }
}
