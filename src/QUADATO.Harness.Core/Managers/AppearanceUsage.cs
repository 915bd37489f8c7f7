using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Managers
{
    /// <summary>
    /// An appearance (material or other appearance) used by an item, by its identifier.
    /// </summary>
    [SerializedClass("appusage")]
    [Serializable]
    public class AppearanceUsage
    {
        /// <summary>Identifier of the appearance.</summary>
        [Serialized("id")]
        public Guid Id { get; set; }

        /// <summary>Whether the appearance is a material.</summary>
        [Serialized("mat")]
        public bool IsMaterial { get; set; }
    }
}
