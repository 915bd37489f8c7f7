using System.Collections.Generic;
using QUADATO.Harness.Core.Serialization.FlexStream;

namespace QUADATO.Harness.Core.Serialization.Interfaces
{
    /// <summary>
    /// A Flex file: a container of named chunks. Chunks are kept in two groups: data chunks and system chunks
    /// (such as the "version" chunk).
    /// </summary>
    public interface IFlexFile
    {
        /// <summary>True once the file was finalized (closed).</summary>
        bool IsFileClosed { get; }

        /// <summary>The header entry of the chunk, or null when there is no such chunk.</summary>
        FlexHeaderEntry GetHeaderEntry(string name);

        /// <summary>The header entries of the system chunks (true) or of the data chunks (false), by name.</summary>
        IEnumerable<KeyValuePair<string, FlexHeaderEntry>> GetFlexHeaderEntries(bool system);
    }
}
