using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Common
{
    /// <summary>
    /// A rotation (Euler angles, radians) applied around a center point.
    /// </summary>
    public struct RotationAroundCenter
    {
        /// <summary>The rotation angles.</summary>
        public Vector3 Rotation;

        /// <summary>The center of the rotation.</summary>
        public Point3 Center;
    }
}
