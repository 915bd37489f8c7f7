/*
 * Abstract base for flexible renderables whose shape is a FlatPathGeometry, a path of flat points
 * that each carry coordinates, orientation, width and height. The geometry is set up in one of two
 * ways. CreateGeometries makes it and fills it from the serialized oriented-point list using the
 * stored width and height. When the node already holds geometries, SetUpGeometries takes the
 * FlatPathGeometry found there. PathPoints reads points across all branches, and on assignment it
 * replaces them with one new branch in node-local coordinates. After deserialization the node
 * orientation is rebuilt from the stored orientation pair.
 */
namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    using System.Collections.Generic;
    using System.Linq;
    using QUADATO.Harness.Common;
    using QUADATO.Harness.Common.Extensions;
    using QUADATO.Harness.Common.Interfaces;
    using QUADATO.Harness.Common.Persistence;
    using QUADATO.Harness.Core.Attributes;
    using QUADATO.Harness.Core.Library;
    using QUADATO.Harness.Core.Props.Collections;
    using QUADATO.Harness.Core.Settings;
    using QUADATO.Harness.Graphics.Geometrics;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
    using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
    using QUADATO.Harness.Graphics.Renderables.Common;
    using QUADATO.Harness.Input;
    using QUADATO.Harness.MathLib;
    using QUADATO.Harness.MathLib.Interpolation.Flat;
    using QUADATO.Harness.MathLib.Lists;
    using QUADATO.Harness.MathLib.Utils;

    public abstract class R3DFlexibleFlatPoint : R3DFlexiblePointBase
    {
        [Serialized("d_h")] protected float _dim_height;
        [Serialized("d_w")] protected float _dim_width;

        protected static readonly Vector3Pair Orientation_V3 = Vector3Pair.UnitXZ;

        [Serialized("orient")] protected Vector3Pair _orientationPair;
        [Serialized("opList")] protected List<OrientedPoint> _opList;

        protected FlatPathGeometry _geometry;

        protected R3DFlexibleFlatPoint()
                : base()
        {
            InitializeRemovedFields();
        }

        protected R3DFlexibleFlatPoint(Point3 center, float height, float width, Vector3Pair orientation, IRenderableParams param)
                : base(center, width, param)
        {
            // Scale is reset to ones, and the orientation becomes the rotation that turns
            // R3DFlatPoint.DEFAULT_ORIENTATION into the given orientation pair.
            Node.Scale = Vector3.Ones;
            Node.Orientation = Matrix4.FromRotation(R3DFlatPoint.DEFAULT_ORIENTATION, orientation).Rotation;

            InitializeRemovedFields();
        }

        private void InitializeRemovedFields()
        {
            // Both constructors register "pts", of type Point3List, as a removed serialized field.
            this.AddRemovedField("pts", typeof(Point3List));
        }

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
            {
                _geometry = new FlatPathGeometry();

                if (_opList != null)
                {
                    // When _opList is null, the new geometry keeps an empty path.
                    PathPoints = _opList.Select(op => new FlatPoint(op.Coordinates, op.Orientation, _dim_width, _dim_height));
                }
            }

            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            // If CreateGeometries already made the geometry, it is kept and the node is not
            // searched.
            if (_geometry != null)
            {
                return;
            }

            _geometry = _SceneNode.Geometries.ExactType<FlatPathGeometry>().FirstOrDefault();
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();

            // The stored pair is rotated by the current node orientation. The node orientation is
            // then set to the rotation from DEFAULT_ORIENTATION to that rotated pair.
            Vector3Pair v3p = Matrix4.FromRotation(this.Node.Orientation) * _orientationPair;

            this.Node.Orientation = Matrix4.FromRotation(R3DFlatPoint.DEFAULT_ORIENTATION, v3p).Rotation;
        }

        public IEnumerable<FlatPoint> PathPoints
        {
            get
            {
                // Points from all branches are joined in the order GetBranches returns them.
                return _geometry.GetBranches().SelectMany(b => _geometry.GetBranchPoints(b));
            }
            set
            {
                // All points are cleared first, so assigning null or an empty sequence leaves an
                // empty path.
                _geometry.ClearAllPoints();

                if (value == null || value.IsEmpty())
                {
                    return;
                }

                // The inverse net transform maps the incoming points into the node's local space
                // before they are stored.
                Matrix4 m = this.GetNetTransform(true).Inverse();
                // Each assignment creates a new branch ID, so every point set goes into a single
                // fresh branch.
                string branch = GuidUtils.GenerateGUID();

                // The first point only anchors the chain. For points P0, P1, P2, the calls are
                // AddPointAfter(P0, P1) and then AddPointAfter(P1, P2). A single point produces no
                // calls. First and Skip each enumerate value.
                FlatPoint earlier = m * value.First(), later;

                foreach (FlatPoint fp in value.Skip(1))
                {
                    later = m * fp;
                    _geometry.AddPointAfter(earlier, later, branch);
                    earlier = later;
                }
            }
        }

        public override bool ExportMeAsShell
        {
            get { return true; }
        }
    }
}
