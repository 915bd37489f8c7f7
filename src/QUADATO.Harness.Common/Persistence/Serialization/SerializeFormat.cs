namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Encoding of a serialized object graph.
    /// </summary>
    public enum SerializeFormat
    {
        /// <summary>JSON text (UTF-8).</summary>
        Json,

        /// <summary>Compact binary.</summary>
        Binary,

        /// <summary>Binary for in-memory copies (same encoding as <see cref="Binary"/>).</summary>
        FlexMemory
    }
}
