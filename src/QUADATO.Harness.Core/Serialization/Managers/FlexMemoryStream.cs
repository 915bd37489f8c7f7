using System.IO;

namespace QUADATO.Harness.Core.Serialization.Managers
{
    /// <summary>
    /// In-memory stream of Flex data (for example all chunks of a storage entry, one after the other,
    /// located by <c>PositionInfo</c>).
    /// </summary>
    public class FlexMemoryStream : MemoryStream
    {
        /// <summary>Creates an empty, growable stream.</summary>
        public FlexMemoryStream()
        {
        }
    }
}
