/*
 * Represents a circular wedge whose radius and end angle live on a CircularWedgeGeometry, with its
 * rotation on the scene node. CreateGeometries makes that geometry with zero radius and angle, or
 * SetUpGeometries finds it on the node. The Radius and EndAngle properties then read and write
 * that single instance directly.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core.Props.Collections;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Geometrics.Geometries;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
    using QUADATO.Harness.Graphics.Operators;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.Styling;

    [Serializable, SerializedClass("r3_wedge")]
    public class R3DWedge : R3DBaseTransformRenderable
    {
        private CircularWedgeGeometry _geometry;

        protected R3DWedge()
            : base()
        {
        }

        public R3DWedge(float radius, float angle, Vector3 rotation, bool register, IRenderableParams param)
                : base(param)
        {
            // register before anything, which will make Renderable ID available
            if (register)
            {
                this.Register();
            }

            // Radius and EndAngle write straight to _geometry, so the geometry must already exist
            // at this point.
            this.Radius = radius;
            this.EndAngle = angle;
            _SceneNode.Orientation = rotation;
        }

        public float Radius
        {
            get { return _geometry.Radius; }
            set { _geometry.Radius = value; }
        }

        public float EndAngle
        {
            get { return _geometry.EndAngle; }
            set { _geometry.EndAngle = value; }
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_wedge; }
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Each call replaces _geometry with a new instance that has zero radius and zero end
            // angle.
            _geometry = new CircularWedgeGeometry(0, 0);
            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            // An existing geometry is kept. Otherwise the first CircularWedgeGeometry on the node
            // is used, or null if there is none.
            if (_geometry == null)
            {
                _geometry = _SceneNode.Geometries.OfType<CircularWedgeGeometry>().FirstOrDefault();
            }
        }
    }
}
