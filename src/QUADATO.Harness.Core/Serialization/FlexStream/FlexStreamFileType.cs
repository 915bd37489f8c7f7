namespace QUADATO.Harness.Core.Serialization.FlexStream
{
    /// <summary>
    /// Kind of a Flex file; written into the file header. The uncompressed kinds store their chunk
    /// table as is, the others compress it.
    /// </summary>
    public enum FlexStreamFileType
    {
        /// <summary>Stored scene instances (compressed).</summary>
        Instances,

        /// <summary>Plain data, not compressed (for example imported scenes).</summary>
        UncompressedData4,

        /// <summary>Temporary file of a clone operation, not compressed.</summary>
        ei_bc_temp
    }
}
