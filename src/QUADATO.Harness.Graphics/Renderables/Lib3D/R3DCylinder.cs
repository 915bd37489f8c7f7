/*
 * Cylinder renderable that reuses the cone's constructor parameters for centre, radius, height and
 * rotation. It differs from the cone only in its type tag and in producing a single
 * CylinderGeometry.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [System.Serializable]
    [SerializedClass("r3_cylinder")]
    public class R3DCylinder : R3DCone
    {
        /// <summary>
        /// Parameterless and private; the public constructors below are the only ones open to
        /// outside code.
        /// </summary>
        R3DCylinder()
        {
        }

        public R3DCylinder(Point3 center, float radius, float height, bool register, IRenderableParams param)
            : this(center, radius, height, Vector3.Zero, register, param)
        {
        }

        public R3DCylinder(Point3 center, float radius, float height, Vector3 rotation, bool register, IRenderableParams param)
            : base(center, radius, height, rotation, register, param)
        {
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_cylinder; }
        }

        /// <summary>
        /// Replaces the cone's geometry entirely with one cylinder.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            yield return new CylinderGeometry();
        }
    }
}
