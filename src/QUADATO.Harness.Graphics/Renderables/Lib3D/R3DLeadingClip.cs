using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// A clip on a 3D leading path: a control point of the path where the bundle is fastened.
    /// The scene structure marks it with its own flag when the scene is saved.
    /// </summary>
    [Serializable]
    [SerializedClass("r3_lclip")]
    public class R3DLeadingClip : R3DNonOrientedControlPoint
    {
        /// <summary>Creates a clip (deserialization).</summary>
        public R3DLeadingClip()
        {
        }
    }
}
