using System;

namespace QUADATO.Harness.Core.Enums
{
    /// <summary>
    /// Features a library provider supports (flags).
    /// </summary>
    [Flags]
    public enum SupportedFeatures
    {
        None = 0,
        /// <summary>Library entities may be saved right after they are loaded (to bring them up to date).</summary>
        CanAutoSaveAfterLoad = 1,
        /// <summary>Library entities may hold imported 3D geometry.</summary>
        MayContainGeometry = 2
    }
}
