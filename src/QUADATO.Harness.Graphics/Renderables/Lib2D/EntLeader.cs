/*
 * Holds a leader as an ordered list of points and treats it as an open polyline everywhere. Create
 * inserts it into the GraphicsLibrary singleton, ToGeometry builds a zoomable flat polyline using
 * the renderer's line weight, and ToRenderable wraps one R2DPolyline in a group. FlipPoints and
 * TransformBy replace the point list with an edited copy.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using System;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// The leader entity, drawn as a polyline through its points.
    /// </summary>
    [Serializable, SerializedClass("e_leader")]
    public class EntLeader : BaseEntity
    {
        [Serialized("pts")]
        private Point3List _points;
        // Whether to draw the arrowhead at the end.
        [Serialized("earr")]
        private bool _endArrow;

        public EntLeader()
        {
            _type = EntityType.PolyLine;
            // Registers the serialized field name "annot" with type EntText through
            // AddRemovedField.
            this.AddRemovedField("annot", typeof(EntText));
        }

        /// <summary>
        /// Chains to the array-and-flag constructor with no end arrow; the Point3List overload
        /// converts to an array and then comes here.
        /// </summary>
        public EntLeader(MathLib.Point3[] Points) : this(Points, false) { }
        public EntLeader(Point3List Points) : this(Points.ToArray()) { }
        public EntLeader(MathLib.Point3[] points, bool endArrow) : this()
        {
            // Copies the incoming points into a new list.
            _points = new Point3List(points);
            _endArrow = endArrow;
        }

        public override void Create() => GraphicsLibrary.Instance.InsertPolyline(_points.ToArray());
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            var p = _points.ToArray();
            // Flips a copy in place, then swaps in a new list built from it.
            Utils.FlipPoints(flip, center, p);
            _points = new Point3List(p);
        }

        /// <summary>
        /// Returns a new list holding the leader points, not the stored list itself.
        /// </summary>
        public override Point3List CreateKeyPoints() => new Point3List(_points);
        public override void TransformBy(Matrix4 m) => _points = _points.ToTransformed(m);
        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd)
        {
            float lw = GetLineWeight(rnd);
            return new PolylineFlatGeometryZoomable(_points, lw);
        }

        public override IRenderable ToRenderable()
        {
            R2DGroup grp = new R2DGroup();
            var pl = new R2DPolyline(this._points, true);
            grp.Add(pl);
            return grp;
        }
    }
}
