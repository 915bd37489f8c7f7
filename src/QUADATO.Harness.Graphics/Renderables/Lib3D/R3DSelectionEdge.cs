/*
 * A selectable two-point line. Its endpoints live in a Line3DGeometry of width 2.5, which
 * CreateGeometries creates or SetUpGeometries finds on the scene node. The constructor and the
 * factory set StartPoint and EndPoint, which read and write the geometry's A and B directly.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    /// <summary>
    /// A draw class whose only function is to be a selectable line.
    /// </summary>
    public class R3DSelectionEdge : BaseRenderable_New
    {
        public R3DSelectionEdge(Point3 p1, Point3 p2, IRenderableParams param)
            : base(param)
        {
            // Dereferences _geometry through the property, so the geometry must exist by the time
            // the constructor body runs.
            StartPoint = p1;
            EndPoint = p2;
        }

        private Line3DGeometry _geometry;

        public Point3 StartPoint { get { return _geometry.A; } set { _geometry.A = value; } }
        public Point3 EndPoint { get { return _geometry.B; } set { _geometry.B = value; } }

        protected override void SetUpGeometries()
        {
            if (_geometry != null) return;

            _geometry = _SceneNode.Geometries.ExactType<Line3DGeometry>().FirstOrDefault();
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Starts as a zero-length line at the origin until the endpoints are assigned.
            if (_geometry == null)
                _geometry = new Line3DGeometry(Point3.Zero, Point3.Zero) { Width = 2.5f };
            
            yield return _geometry;
        }

        /// <summary>
        /// Factory method for creation with a point list.
        /// </summary>
        public static R3DSelectionEdge CreateLine(Point3 p1, Point3 p2, IRenderableParams param)
        {
            // Same as calling the constructor directly.
            return new R3DSelectionEdge(p1, p2, param);
        }
    }
}
