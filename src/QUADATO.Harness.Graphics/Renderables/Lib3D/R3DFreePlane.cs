/*
 * Represents a rectangular free plane. Its four corners are kept in a PlanePointGeometry in
 * node-local coordinates at z = 0, and the node's translation and orientation place the rectangle
 * in the scene. ChangeParameters rebuilds the rectangle from four points, centering it on the
 * local origin. ChangePlanePoints moves corner A or corner C and adjusts the two neighboring
 * corners so that the local edges stay parallel to the axes. Points returns the corners mapped by
 * the node matrix, while the key points use the local corners.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core.Interfaces;
    using QUADATO.Harness.Core.Library;
    using QUADATO.Harness.Core.Props.Collections;
    using QUADATO.Harness.Core.Settings;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
    using static QUADATO.Harness.Graphics.Geometrics.Style;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.Styling;

    [SerializedClass("r3_frplane")]
    public class R3DFreePlane : R3DBaseTransformRenderable, IPlanar, IR3DImportedGeometry
    {
        private PlanePointGeometry _planeGeometry = null;

        protected R3DFreePlane()
        {
        }

        public R3DFreePlane(Point3 a, Point3 b, Point3 c, Point3 d, IRenderableParams param)
            : base(param)
        {
            // The plane registers itself before its style and corners are set.
            this.Register();

            // The style color and alpha come from the SupportObjects settings.
            _SceneNode.Style = GetStyleByColor(new FlexColor(SupportObjects.Color.Value, SupportObjects.Alpha.Value));

            this.ChangeParameters(a, b, c, d);
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_planeGeometry == null)
            {
                _planeGeometry = new PlanePointGeometry(true);
            }

            yield return _planeGeometry;
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_frplane; }
        }

        private PlanePointGeometry Plane
        {
            // When the geometry was not created here, the first PlanePointGeometry already on the
            // node is used and cached.
            get { return _planeGeometry ?? (_planeGeometry = _SceneNode.Geometries.OfType<PlanePointGeometry>().FirstOrDefault()); }
        }

        /// <summary>
        /// Gets the planes normal
        /// </summary>
        public Vector3 PlaneNormal
        {
            // The normal is the local Z axis rotated by the node orientation.
            get { return Matrix4.FromRotation(_SceneNode.Orientation) * Vector3.UnitZ; }
        }

        /// <summary>
        /// Gets a point on Renderable
        /// </summary>
        public Point3 PlaneCenter
        {
            get
            {
                return (Point3)_SceneNode.Translation;
            }
        }

        public Point3[] Points
        {
            get
            {
                // Corners are returned in the order A, B, C, D, mapped from local space by the
                // node matrix.
                return new Point3[] { Plane.A, Plane.B, Plane.C, Plane.D }.Select(p => _SceneNode.Matrix * p).ToArray();
            }
        }

        public void ChangeParameters(Point3 p1, Point3 p2, Point3 p3, Point3 p4)
        {
            float wt, ht;
            Point3 c;
            Vector3 n;
            R3DBasePlane.FromPoints(p1, p2, p3, p4, out c, out wt, out ht, out n);

            // These are half extents. For example, wt = 4 and ht = 2 give A(2,1), B(-2,1),
            // C(-2,-1) and D(2,-1), all at z = 0.
            float w = (wt / 2);
            float h = (ht / 2);

            Plane.A = new Point3(w, h, 0);
            Plane.B = new Point3(-w, h, 0);
            Plane.C = new Point3(-w, -h, 0);
            Plane.D = new Point3(w, -h, 0);

            // Orientation and translation take the normal and center returned by FromPoints.
            _SceneNode.Orientation = n;
            _SceneNode.Translation = (Vector3)c;
        }

        public void ChangePlanePoints(Point3? a, Point3? c)
        {
            // Exactly one of a and c must have a value. Otherwise the assertion is raised and the
            // method returns without changing anything.
            bool b = new[] { a, c }.Count(p => p.HasValue) == 1;
            RedPillMod.Assert(b, "dev.user", "ChangePlanePoints expects exactly one input point. ", true, false, false);

            if (!b)
            {
                return;
            }

            // The inverse net matrix converts the world point into local plane space.
            Matrix4 n = _SceneNode.NetMatrix.Inverse();

            if (a.HasValue)
            {
                Point3 a_ = n * a.Value;
                // The point is projected onto the plane by dropping its local z.
                a_.z = 0;
                // B shares A's y and D shares A's x, so B moves by dv.y and D by dv.x. For
                // example, moving A from (2,1) to (3,2) gives dv = (1,1), B goes to (-2,2), D goes
                // to (2+1,-1), and C stays. The translation is not updated, so the rectangle need
                // not stay centered on the local origin.
                Vector3 dv = new Vector3(Plane.A, a_);

                Plane.A = a_;
                Plane.B += new Point3(0, dv.y, 0);
                Plane.D += new Point3(dv.x, 0, 0);
            }
            else if (c.HasValue)
            {
                Point3 c_ = n * c.Value;
                c_.z = 0;

                Plane.C = c_;
                // C shares its x with B and its y with D, so those coordinates follow the new C.
                Plane.B = new Point3(c_.x, Plane.B.y, 0);
                Plane.D = new Point3(Plane.D.x, c_.y, 0);
            }
        }

        public Vector3 ManipulatorOrigin
        {
            // The manipulator is placed at the bounding sphere center.
            get { return (Vector3)BoundingSphere.center; }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            // The four local corners are appended after the key points from the base class.
            _KeyPoints.AddRange(new Point3[] { Plane.A, Plane.B, Plane.C, Plane.D });
        }
    }
}
