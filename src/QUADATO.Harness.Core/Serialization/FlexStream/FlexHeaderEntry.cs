namespace QUADATO.Harness.Core.Serialization.FlexStream
{
    /// <summary>
    /// Header entry of one chunk of a Flex file.
    /// </summary>
    public class FlexHeaderEntry
    {
        /// <summary>Creates the entry.</summary>
        public FlexHeaderEntry(string name, int length, bool system)
        {
            Name = name;
            Length = length;
            IsSystem = system;
        }

        /// <summary>Chunk name.</summary>
        public string Name { get; }

        /// <summary>Chunk length in bytes.</summary>
        public int Length { get; }

        /// <summary>True for chunks of the system group.</summary>
        public bool IsSystem { get; }
    }
}
