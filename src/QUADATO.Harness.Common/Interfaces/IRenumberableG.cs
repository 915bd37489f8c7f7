using System;

namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// An object whose GUID can be replaced by a new one (e.g. when a copy is loaded).
    /// </summary>
    public interface IRenumberableG
    {
        /// <summary>
        /// The identifier.
        /// </summary>
        Guid ID { get; set; }

        /// <summary>
        /// Gives the object a new identifier, recording the old-to-new pair in <paramref name="renum"/>.
        /// </summary>
        void Renumber(RenumberDictionary renum);
    }
}
