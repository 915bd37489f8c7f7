using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// A scale applied around a center point.
    /// </summary>
    public struct ScaleAroundCenter
    {
        /// <summary>The scale factors.</summary>
        public Vector3 Scale;

        /// <summary>The center of the scaling.</summary>
        public Point3 Center;
    }
}
