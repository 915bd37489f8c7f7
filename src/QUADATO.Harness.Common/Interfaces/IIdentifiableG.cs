using System;

namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// An object identified by a GUID.
    /// </summary>
    public interface IIdentifiableG
    {
        /// <summary>
        /// The identifier.
        /// </summary>
        Guid ID { get; }
    }
}
