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

        /// <summary>Creates the position of <paramref name="length"/> bytes at <paramref name="position"/>.</summary>
        public StreamPosition(long position, long length)
        {
            Position = position;
            Length = length;
        }

        /// <summary>Start of the data.</summary>
        public long Position { get; set; }

        /// <summary>Length of the data in bytes.</summary>
        public long Length { get; set; }
    }
}
