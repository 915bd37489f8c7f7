namespace QUADATO.Harness.Core.Library
{
    /// <summary>
    /// Where a chunk lies in a buffer of chunks: its start position and its length in bytes.
    /// </summary>
    public struct PositionInfo
    {
        /// <summary>Creates the position information.</summary>
        public PositionInfo(int position, int length)
        {
            Position = position;
            Length = length;
        }

        /// <summary>Start of the chunk in the buffer.</summary>
        public int Position { get; private set; }

        /// <summary>Length of the chunk in bytes.</summary>
        public int Length { get; private set; }
    }
}
