using System;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Helpers for unique identifiers.
    /// </summary>
    public static class GuidUtils
    {
        /// <summary>A new unique identifier as text, e.g. for a new branch.</summary>
        public static string GenerateGUID()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
