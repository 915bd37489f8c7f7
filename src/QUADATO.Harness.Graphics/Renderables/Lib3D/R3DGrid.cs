/*
 * Draws a rectangular grid in its local XY plane. Cell size (window width and height) and cell
 * counts live in one RectangularGridGeometry, and nearly every member reads or writes it, so _geom
 * must already be assigned by CreateGeometries or SetUpGeometries. Building from four corner
 * points derives orientation and translation through R3DBasePlane.FromPoints. Resizing keeps the
 * cell size and recomputes the counts; changing the cell size keeps the overall extent and
 * recomputes the counts. Mouse keypoints are projected onto the grid plane and rounded to the
 * nearest grid node.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [System.Serializable]
    [SerializedClass("r3_grid")]
    public class R3DGrid : R3DBaseTransformRenderable, IPlanar, IDynamicKeypoints
    {
        [Serialized("gridpoints")]
        protected Point3List _gridPoints;

        [Serialized("cornerpoints")]
        protected Point3List _CornerPoints;

        [Serialized("freeplanenormal")]
        protected Vector3 _freePlaneNormal;

        /// <summary>
        /// Entries [0] and [1] give the cell width and height; they are read only in
        /// CreateGeometries, and only when _size has entries.
        /// </summary>
        [Serialized("distance")]
        protected ValueHolderList _distance;

        /// <summary>
        /// Entries [0] and [1] are divided by the matching _distance entries to give the line
        /// counts.
        /// </summary>
        [Serialized("size")]
        protected ValueHolderList _size;

        [Serialized("constructing")]
        protected bool _constructing;

        /// <summary>
        /// The single grid geometry that all count, distance and point members go through.
        /// </summary>
        private RectangularGridGeometry _geom;

        R3DGrid()
        {
            DelayedKeyPoints = false;
            OwnCalculateKeyPoints = true;
        }

        public R3DGrid(Point3 p1, Point3 p2, Point3 p3, Point3 p4, float distanceX, float distanceY, IRenderableParams param)
            : base(param)
        {
            DelayedKeyPoints = false;
            OwnCalculateKeyPoints = true;
            // Dereferences _geom, so the base constructor must already have assigned it, or these
            // lines throw.
            _geom.WindowWidth = distanceX;
            _geom.WindowHeight = distanceY;

            Point3 center;
            float width, height;
            Vector3 rotation;
            // Only the centre and rotation are used here; width and height are not applied, so the
            // counts keep whatever values the geometry already had.
            R3DBasePlane.FromPoints(p1, p2, p3, p4, out center, out width, out height, out rotation);
            _SceneNode.Orientation = rotation;
            _SceneNode.Translation = (Vector3) center;
            // The style comes from the library grid colour and alpha, not from param.
            Style = GetStyleByColor(new FlexColor(Geometrics.Style.LibraryGrids.Color.Value, Geometrics.Style.LibraryGrids.Alpha.Value));
            Register();
        }

        /// <summary>
        /// Recovers the existing grid geometry from the scene node on the first call; later calls
        /// do nothing because _geom is already set.
        /// </summary>
        protected override void SetUpGeometries()
        {
            if (_geom != null)
                return;
            _geom = _SceneNode.Geometries.ExactType<RectangularGridGeometry>().FirstOrDefault();
        }

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // Re-derives the style from library settings, replacing the loaded style.
            Style = GetStyleByColor(new FlexColor(Geometrics.Style.LibraryGrids.Color.Value, Geometrics.Style.LibraryGrids.Alpha.Value));
        }

        protected override RENDERABLE_TYPE RenderableType
        {
            get { return RENDERABLE_TYPE.r3_grid; }
        }

        /// <summary>
        /// Builds the geometry only once. Example: _size[0] = 1 and _distance[0] = 0.25 give hCount
        /// = 4. Without stored sizes the default is 0.1 × 0.1 cells, 4 by 4.
        /// </summary>
        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geom == null)
            {
                if (_size != null && _size.Count > 0)
                {
                    var hCount = _size[0].NumVal / _distance[0].NumVal;
                    var wCount = _size[1].NumVal / _distance[1].NumVal;

                    _geom = new RectangularGridGeometry((float) _distance[0].NumVal, (float) _distance[1].NumVal, (int) hCount, (int) wCount, 1);
                }
                else
                    _geom = new RectangularGridGeometry(0.1f, 0.1f, 4, 4, 1);
            }

            yield return _geom;
        }

        [Editable(Name = "pgnHorizontal", Description = "pgdHorizontal", Category = "pgcAdvanced")]
        public int HorizontalCount
        {
            get { return _geom.HorizontalCount; }
            set { _geom.HorizontalCount = value; }
        }

        [Editable(Name = "pgnVertical", Description = "pgdVertical", Category = "pgcAdvanced")]
        public int VerticalCount
        {
            get { return _geom.VerticalCount; }
            set { _geom.VerticalCount = value; }
        }

        [Editable(Name = "pgnColor", Description = "pgdColor", Category = "pgcGeneral")]
        public override RendColor ColorCMD
        {
            get { return base.ColorCMD; }
        }

        [Editable(Name = "pgnGridDistance", Description = "pgdGridDistance", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POSITIVE_DIST)]
        public ValueHolderList Distance_VH
        {
            // Returns a fresh list on every read, so editing the returned list does not change the
            // grid until it is assigned back.
            get
            {
                return new ValueHolderList(new ValueHolder[]
                                           {
                                               _geom.WindowWidth_V, _geom.WindowHeight_V
                                           });
            }

            set
            {
                // The assigned list needs at least two entries. Unlike DistanceX and DistanceY,
                // this setter does not recompute the counts.
                _geom.WindowWidth_V = (ValueHolderLight) value[0];
                _geom.WindowHeight_V = (ValueHolderLight) value[1];
            }
        }

        /// <summary>
        /// Changes the cell size while keeping the overall extent. Example: a 0.1-wide cell × 4
        /// gives an extent of 0.4; a new width of 0.15 makes the count (int)(0.4 / 0.15) = 2.
        /// Truncation can make a count 0 when the new cell is larger than the extent.
        /// </summary>
        private void ChangeWindow(float winW, float winH, int? unitW, int? unitH)
        {
            // Magnitudes below 1e-5 are raised to 1e-5 with their sign kept (zero becomes +1e-5),
            // which keeps the divisions below finite.
            if (Math.Abs(winW) < 1E-05f)
                winW = 1E-05f*(winW < 0 ? -1 : 1);
            if (Math.Abs(winH) < 1E-05f)
                winH = 1E-05f*(winH < 0 ? -1 : 1);

            var oldW = _geom.WindowWidth;
            var oldH = _geom.WindowHeight;
            // The old extent has to be captured before the window values are overwritten further
            // down.
            var oldSz = new SizeF(oldW*_geom.HorizontalCount, oldH*_geom.VerticalCount);

            _geom.HorizontalCount = (int) (oldSz.Width/winW);
            _geom.VerticalCount = (int) (oldSz.Height/winH);

            // When a unit is given, the width is stored as a value holder carrying that unit;
            // otherwise only the plain number is set.
            if (unitW != null)
                _geom.WindowWidth_V = new ValueHolderLight(winW, (int) unitW);
            else
                _geom.WindowWidth = winW;
            if (unitH != null)
                _geom.WindowHeight_V = new ValueHolderLight(winH, (int) unitH);
            else
                _geom.WindowHeight = winH;
        }

        public float DistanceY
        {
            get { return _geom.WindowHeight; }
            // Passes the current DistanceX so that only the height changes.
            set { ChangeWindow(DistanceX, value, null, null); }
        }

        public float DistanceX
        {
            get { return _geom.WindowWidth; }
            set { ChangeWindow(value, DistanceY, null, null); }
        }

        /// <summary>
        /// The local z = 0 plane carried through the renderable's transform.
        /// </summary>
        public Plane FreePlane => GraphicsLibrary.Instance.TransformPlane(new Plane(Vector3.UnitZ, 0), Transform.Matrix);
        /// <summary>
        /// Midpoint of the local extent (count × cell size, halved) mapped through the scene node
        /// matrix.
        /// </summary>
        public Point3 PlaneCenter => _SceneNode.Matrix*new Point3(_geom.HorizontalCount*_geom.WindowWidth/2f,
                                                                  _geom.VerticalCount*_geom.WindowHeight/2f, 0);
        public Vector3 PlaneNormal => FreePlane.Normal;
        /// <summary>
        /// Corners in order: origin, end of the +X edge, end of the +Y edge, far corner.
        /// </summary>
        public Point3[] Points => new[] {Point3.Zero, new Point3(_geom.HorizontalCount*_geom.WindowWidth, 0, 0),
                                         new Point3(0, _geom.VerticalCount*_geom.WindowHeight, 0),
                                         new Point3(_geom.HorizontalCount*_geom.WindowWidth, _geom.VerticalCount*_geom.WindowHeight, 0)
                                  }.Select(p => _SceneNode.Matrix*p).ToArray();

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            // Sets the clip plane on the event itself, so the caller's ClipLoc lies on the grid
            // plane.
            e.ClipPlane = FreePlane;
            var lToThis = Transform.Matrix.Inverse()*e.ClipLoc;
            // Points at negative local X or Y yield no keypoint; there is no check against the
            // upper extent.
            if (lToThis.x < 0 || lToThis.y < 0)
                return new List<Point3>();
            var winW = _geom.WindowWidth;
            var winH = _geom.WindowHeight;
            // Rounds to the nearest node. Example: cell width 0.1 and local x = 0.26 give
            // round(2.6) = 3, so x becomes 0.3.
            var roundPt = new Point3((int) Math.Round(lToThis.x/winW)*winW, (int) Math.Round(lToThis.y/winH)*winH, 0);
            return new List<Point3>(new[] {roundPt});
        }

        protected override Style GetStyleByColor(FlexColor color)
        {
            return R3DSupportPlane.GetStyleByColor(_SceneNode, Geometrics.Style.LibraryGrids, color);
        }

        public override bool ShowProperty(string name)
        {
            if (name == "Material") return false;
            // Shown explicitly, unlike in the coordinate system.
            if (name == "ColorCMD") return true;
            return base.ShowProperty(name);
        }

        /// <summary>
        /// Keeps the cell size and truncates the counts, with a minimum of 1 each. Example: width
        /// 0.35 with 0.1 cells gives 3.
        /// </summary>
        private void ChangeSize(float width, float height)
        {
            var horCount = (int) (width/_geom.WindowWidth);
            if (horCount == 0) horCount = 1;
            var vertCount = (int) (height/_geom.WindowHeight);
            if (vertCount == 0) vertCount = 1;
            _geom.HorizontalCount = horCount;
            _geom.VerticalCount = vertCount;
        }

        public void ChangeParameters(Point3 origin, float width, float height, Vector3 rotation)
        {
            // Both zero and negative sizes are raised to 1e-5 before the counts are computed.
            if (width < 1E-05f)
                width = 1E-05f;
            if (height < 1E-05f)
                height = 1E-05f;
            _SceneNode.Orientation = rotation;
            _SceneNode.Translation = (Vector3) origin;
            ChangeSize(width, height);
        }

        public void ChangeParameters(Point3List points)
        {
            // Fewer than four points are ignored; any points beyond the fourth are unused.
            if (points.Count > 3)
                ChangeParameters(points[0], points[1], points[2], points[3]);
        }

        public void ChangeParameters(Point3 p1, Point3 p2, Point3 p3, Point3 p4)
        {
            float width, height;
            Point3 origin;
            Vector3 rotation;
            R3DBasePlane.FromPoints(p1, p2, p3, p4, out origin, out width, out height, out rotation);
            // The translation becomes p2, not the centre computed by FromPoints, which is
            // discarded here.
            ChangeParameters(p2, width, height, rotation);
        }

        public static int MAX_LINES = 1000;
    }
}
