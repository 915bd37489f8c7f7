using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Graphicals
{
    /// <summary>
    /// Camera data: where it stands, where it looks, its up direction and the size of the viewed field.
    /// </summary>
    [SerializedClass("cameraBase")]
    [Serializable]
    public class CameraBase
    {
        /// <summary>Position of the camera.</summary>
        [Serialized("pos")]
        public Point3 Position;

        /// <summary>Point the camera looks at.</summary>
        [Serialized("target")]
        public Point3 Target;

        /// <summary>Up direction of the camera.</summary>
        [Serialized("up")]
        public Vector3 Up = new Vector3(0f, 1f, 0f);

        /// <summary>Width of the viewed field.</summary>
        [Serialized("width")]
        public float Width = 1f;

        /// <summary>Height of the viewed field.</summary>
        [Serialized("height")]
        public float Height = 1f;

        /// <summary>
        /// The viewing direction, from the position to the target, normalized.
        /// </summary>
        public Vector3 AsVector()
        {
            Vector3 dir = new Vector3(Position, Target);
            if (dir.Length > 0f)
            {
                dir.Normalize();
            }
            return dir;
        }
    }
}
