/*
 * Models a flexible point as one polycylinder geometry: its control points are the point's path,
 * and its radius is the point's radius. The geometry is built lazily from the serialized path
 * points, or taken from the scene node if one is already attached there. Radius and PathPoints
 * read and write that geometry directly, so one of those two steps must run before they are used.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation;
using QUADATO.Harness.MathLib.Lists;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    public abstract class R3DFlexiblePoint : R3DFlexiblePointBase
    {
        /// <summary>
        /// Serialized path in local coordinates. It is read only when CreateGeometries first builds
        /// the geometry; with no points stored, the result is an empty polycylinder of radius 0.
        /// </summary>
        [Serialized("pts")]
        protected Point3List _pathPoints;

        protected PolycylinderGeometry _geometry;

        protected R3DFlexiblePoint()
        {}

        protected R3DFlexiblePoint(Point3 center, float radius, IRenderableParams param)
            : base(center, radius, param)
        {
            Radius = radius;
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
            {
                if (_pathPoints != null)
                    _geometry = new PolycylinderGeometry(_pathPoints, _radius);
                else
                    _geometry = new PolycylinderGeometry(System.Linq.Enumerable.Empty<Point3>(), 0.0f);
            }
            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            if (_geometry != null)
                return;

            var ge = _SceneNode.Geometries.ExactType<PolycylinderGeometry>();

            _geometry = ge.FirstOrDefault();
        }

        public override float Radius
        {
            get
            {
                return _geometry.Radius;
            }
            set
            {
                _geometry.Radius = value;
            }
        }

        public IEnumerable<Point3> PathPoints
        {
            get
            {
                var m = this.GetNetTransform(true);
                // Maps each local control point through the net transform into world space. The
                // projection is lazy, so the points are transformed only when the caller
                // enumerates them.
                return _geometry.ControlPoints.Select(p => m * p.Coordinates);
            }
            set
            {
                // The inverse transform turns world points back into local ones, and ToList
                // materialises them at once. With a net translation of (10,0,0), a world point
                // (12,0,0) is stored as (2,0,0).
                var m = this.GetNetTransform(true).Inverse();
                _geometry.ControlPoints = value.Select(p => new PolycylinderPoint(m * p.Coordinates)).ToList();
            }
        }
    }
}
