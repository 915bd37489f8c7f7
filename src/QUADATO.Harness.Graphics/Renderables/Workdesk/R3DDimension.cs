/*
 * Two workdesk renderables that show measurements in 3D. R3DDimensionalHelper draws a start-to-end
 * measurement in a local frame: the frame is placed at the start point and turned so that local X
 * follows the dimension direction and local Z follows the plane normal. Inside that frame it draws
 * a horizontal leg plus either a vertical leg (Cartesian) or an arc (Polar). Setting either end
 * runs UpdateDimensions, which moves the node, maps both ends into local coordinates and refits
 * the legs, arc and label together. R3DActiveDimension is a serializable wrapper around one
 * zoomable linear dimension geometry: it exposes that geometry's ends, text and line weight, and
 * places its text at a given distance beside the segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;

namespace QUADATO.Harness.Graphics.Renderables.Workdesk
{
    /// <summary>
    /// Highlighting and selection are switched off in the constructor. The three geometries are
    /// created once and kept across style changes, so the stored end point survives switching
    /// between Cartesian and Polar.
    /// </summary>
    public class R3DDimensionalHelper : R3DBaseTransformRenderable
    {
        #region Fields

        /// <summary>
        /// Decides whether _gVertical or _gArc is attached as the second geometry, and how
        /// ComputeCornerPoint places the corner.
        /// </summary>
        private DisplayStyle _style;
        /// <summary>
        /// Leg from the local start to the corner; DimensionStart reads its start point back.
        /// </summary>
        private MeasureLinearGeometry _gHorizontal;
        /// <summary>
        /// Leg from the corner to the local end. Its end point stores the dimension end even in
        /// Polar style, when this geometry is not attached to the node.
        /// </summary>
        private MeasureLinearGeometry _gVertical;
        /// <summary>
        /// Radius is the start-end distance and end angle is the angle of the end from local X;
        /// attached only in Polar style.
        /// </summary>
        private Arc3DGeometry _gArc;

        #endregion

        #region Construction

        public R3DDimensionalHelper(IRenderableParams param)
            : base(param)
        {
            // The list starts empty, so the first DimensionStyle assignment rebuilds it even when
            // the style equals the current value.
            Init();
            Highlightable = Selectable = false;
        }

        public void Init()
        {
            _SceneNode.Geometries.Clear();
        }

        /// <summary>
        /// Order matters. DimensionStyle comes first because it creates the geometries every later
        /// getter reads. The direction is set after the start, and DimensionEnd is set last, so its
        /// UpdateDimensions maps the end with the final orientation.
        /// </summary>
        public void Init(Point3 start, Point3 end, Vector3 direction, Vector3 planeNormal, DisplayStyle style)
        {
            DimensionStyle = style;
            // The plane is set before the direction: its setter projects the current direction
            // into the new plane, and the direction assignment then keeps this normal.
            PlaneNormal = planeNormal;

            DimensionStart = start;
            DimensionDirection = direction;
            DimensionEnd = end;
        }

        #endregion

        #region Base overrides

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.None;

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            // Created once and reused, so rebuilding the list on a style change keeps the last
            // fitted points, radius and angle.
            if (_gArc == null) _gArc = new Arc3DGeometry(0, 0, 1);
            if (_gHorizontal == null) _gHorizontal = new MeasureLinearGeometry(Point3.Zero, Point3.UnitX);
            if (_gVertical == null) _gVertical = new MeasureLinearGeometry(Point3.Zero, Point3.UnitY);

            yield return _gHorizontal;

            // Only one of the two geometries is attached, but UpdateDimensions keeps both of them
            // current.
            if (_style == DisplayStyle.Cartesian)
            {
                yield return _gVertical;
            }
            else
            {
                yield return _gArc;
            }

        }

        #endregion

        #region Properties

        public Point3 DimensionStart
        {
            // The node matrix maps the local start of the horizontal leg back to world
            // coordinates.
            get => _SceneNode.Matrix * _gHorizontal.StartPoint;
            // Keeps the current world end while moving the start.
            set => UpdateDimensions(value, DimensionEnd);
        }


        public Point3 DimensionEnd
        {
            // Read from the vertical leg, whose end UpdateDimensions sets in both styles.
            get => _SceneNode.Matrix * _gVertical.EndPoint;
            set => UpdateDimensions(DimensionStart, value);
        }

        public DisplayStyle DimensionStyle
        {
            get => _style;
            set
            {
                // Skips only when the style is unchanged and geometries already exist.
                if(_style == value && _SceneNode.Geometries.Count > 0) return;

                _style = value;
                Node.Geometries.Clear();
                Node.Geometries.AddRange(CreateGeometries());
            }
        }

        private Vector3 DimensionDirection
        {
            get => GetOrientation(_SceneNode.Orientation, Vector3.UnitX);
            // Changes only the rotation and keeps the current plane normal; the end points are not
            // refitted here.
            set => UpdateSceneNodeRotation(PlaneNormal, value);
        }

        private Vector3 PlaneNormal
        {
            // The node's local Z axis, expressed in world orientation.
            get => (Matrix4.FromRotation(_SceneNode.Orientation)) * Vector3.UnitZ;
            set
            {
                // The old direction is projected onto the new plane so that it stays perpendicular
                // to the new normal.
                UpdateSceneNodeRotation(value, Math3D.ProjectVectorToPlane(DimensionDirection, value));
            }
        }

        #endregion

        #region Methods

        private void UpdateSceneNodeRotation(Vector3 planeNorm, Vector3 dimDirection)
        {
            // Built from the pairs UnitX/dimDirection and UnitZ/planeNorm; only the rotation part
            // becomes the node orientation.
            _SceneNode.Orientation = Matrix4.FromRotation(Vector3.UnitX, Vector3.UnitZ, dimDirection, planeNorm).Rotation;
        }

        private float GetAngle(Point3 start, Point3 end)
        {
            // Angle of the end, seen from the start, against local X, passed through
            // AngleWrapToPi. For example, local (0,0) to (3,4) gives about 0.927 rad.
            return AngleUtils.AngleWrapToPi(Math2D.GetAngleFromXAxis(start, end));
        }

        private float GetRadius(Point3 start, Point3 end)
        {
            // Used both as the arc radius and as the Polar length of the horizontal leg.
            return Math3D.Distance(start, end);
        }

        private void UpdateHorizontalLabel(DisplayStyle style, float radius, float ang)
        {
            // Cartesian clears the custom text. Polar shows the length and the angle together on
            // the horizontal leg, joined by " | ".
            _gHorizontal.CustomText = style == DisplayStyle.Cartesian ? null : GetAngleDispValue(radius, ang);
        }

        private void UpdateCornerPoint(Point3 start, Point3 end)
        {
            // One computed corner is shared by the end of the horizontal leg and the start of the
            // vertical leg, so the two legs stay joined.
            _gVertical.StartPoint = _gHorizontal.EndPoint = ComputeCornerPoint(start, end);
            _gHorizontal.StartPoint = start;
        }

        private Point3 ComputeCornerPoint(Point3 start, Point3 end)
        {
            // The corner keeps the start's y and has z 0. With local start (0,0,0) and end
            // (3,4,0), Cartesian gives (3,0,0), splitting the measurement into dx 3 and dy 4.
            // Polar gives (5,0,0): a leg as long as the radius 5, from which the arc swings to the
            // end angle.
            return new Point3(_style == DisplayStyle.Cartesian ? end.x : start.x + GetRadius(start, end), start.y, 0);
        }

        private string GetAngleDispValue(float len, float ang)
        {
            return MeasureBaseGeometry.Length2string(len) + " | " + MeasureBaseGeometry.Angle2string(ang);
        }

        private void UpdateDimensions(Point3 start, Point3 end)
        {
            // The translation is set first so that the inverse matrix below maps world points into
            // the frame anchored at the new start.
            _SceneNode.Translation = start;
            Matrix4 t = _SceneNode.Matrix.Inverse();

            Point3 ghs = t * start;
            Point3 ghe = t * end;

            // Stored in local coordinates; DimensionEnd maps it back with the node matrix.
            _gVertical.EndPoint = ghe;

            var radius = GetRadius(ghs, ghe);
            var angle = GetAngle(ghs, ghe);

            _gArc.Radius = radius;
            _gArc.EndAngle = angle;

            // The corner and label come after the arc because they use the radius and angle just
            // computed.
            UpdateCornerPoint(ghs, ghe);
            UpdateHorizontalLabel(_style, radius, angle);
        }

        #endregion

        #region Sub-Types

        public enum DisplayStyle
        {
            Cartesian,
            Polar
        }
        #endregion
    }


    /// <summary>
    /// All renderable actions are disabled and Color is inert. The single DimensionLinearZoomable
    /// holds the end points, text position, text and line weight.
    /// </summary>
    [Serializable]
    [SerializedClass("r3_ActDim")]
    public class R3DActiveDimension : R3DBaseTransformRenderable
    {

        #region Fields

        /// <summary>
        /// The only geometry; created by CreateGeometries or found again in SetUpGeometries.
        /// </summary>
        private DimensionLinearZoomable _geometry;

        #endregion



        #region Construction

        /// <summary>
        /// <attention>Only for serialization problems</attention>
        /// </summary>
        protected R3DActiveDimension()
        {
            ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            _disabledActions = RenderableActionType.All;
        }

        /// <summary>
        /// Initialization constructor
        /// </summary>
        /// <param name="A">The start point.</param>
        /// <param name="B">The end point.</param>
        /// <param name="textPosition">The text position.</param>
        /// <param name="value">The displayed value.</param>
        /// <param name="param">The renderable parameter</param>
        public R3DActiveDimension(Point3 A, Point3 B, Point3 textPosition, string value, IRenderableParams param) :
            base(param)
        {
            //Init dimension
            ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.TEXT;
            _disabledActions = RenderableActionType.All;
            // The assignments below dereference _geometry, so it must exist once Register returns.
            Register();

            _geometry.DimensionStart = A;
            _geometry.DimensionEnd = B;
            _geometry.TextPosition = textPosition;
            _geometry.Text = value;
        }
        #endregion

        #region Base overrides

        public override void AfterDeserialize()
        {
            base.AfterDeserialize();
            // With an identity node matrix, the points stored in the geometry act as world
            // coordinates with no node transform on top.
            _SceneNode.Matrix = Matrix4.Identity;
        }

        protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_ActDim;

        protected override IEnumerable<Geometry> CreateGeometries()
        {
            if (_geometry == null)
            {
                _geometry = new DimensionLinearZoomable();
            }

            yield return _geometry;
        }

        protected override void SetUpGeometries()
        {
            base.SetUpGeometries();
            // Recovers the field from the node's existing geometry list. If no entry is a
            // DimensionLinearZoomable, _geometry is null, so CreateGeometries makes a fresh one
            // and it replaces the list.
            _geometry = _SceneNode.Geometries.OfType<DimensionLinearZoomable>().FirstOrDefault();
            if (_geometry == null)
            {
                _SceneNode.Geometries.Clear();
                _SceneNode.Geometries.AddRange(CreateGeometries());
            }
        }

        public override FlexColor Color
        {
            // Always Invalid; the setter discards any assigned colour.
            get => FlexColor.Invalid;
            set { }
        }
        #endregion

        #region Properties
        public Point3 PointA
        {
            get => _geometry.DimensionStart;

            set => _geometry.DimensionStart = value;

        }

        public Point3 PointB
        {
            get => _geometry.DimensionEnd;

            set => _geometry.DimensionEnd = value;

        }

        /// <summary>
        /// Gets or sets the dimension text.
        /// </summary>
        /// <value>
        /// The dimension text.
        /// </value>
        public string DimensionText
        {
            get => _geometry.Text;
            set => _geometry.Text = value;
        }
        /// <summary>
        /// Gets or sets the text distance.
        /// </summary>
        /// <value>
        /// The text distance.
        /// </value>
        public float TextDistance
        {
            // Perpendicular distance from the text position to the line through PointA and PointB.
            get => Math3D.GetPointToLineDistance(_geometry.TextPosition, PointA, PointB);
            set => SetTextDistance(value, true);
        }

        public float LineWidth
        {
            get => _geometry.LineWeight;
            set => _geometry.LineWeight = value;
        }
        #endregion

        #region Methods

        private static Point3 ComputeTextPosition(Point3 A, Point3 B, Vector3 normal, float distance)
        {
            //Return InValid Result with Invalid Input
            if (!A.IsValid() || !B.IsValid() || !normal.IsValid() || !distance.IsValid()) return Point3.Invalid;
            // The unit vector along the segment is turned a quarter turn about the normal, scaled
            // by distance and added to the midpoint. For example, A (0,0,0), B (4,0,0), normal Z
            // and distance 2 give midpoint (2,0,0) shifted 2 along ±Y, depending on the rotation
            // sense.
            Vector3 dimVec = (Vector3)(B - A);
            dimVec.Normalize();
            return (Point3)(distance * (Matrix4.FromRotation(MathUtils.PIHalf, normal) * (dimVec))) + 0.5f * (A + B);
        }

        /// <summary>
        /// Recomputes the normal.
        /// </summary>
        /// <param name="pA">The start point.</param>
        /// <param name="pB">The end point.</param>
        /// <returns></returns>
        private Vector3 RecomputeNormal(Point3 pA, Point3 pB)
        {
            //Return the z-axis with Invalid Parameters
            if (!pA.IsValid() || !pB.IsValid()) return Vector3.UnitZ;
            Vector3 dVec = new Vector3(pA, pB);
            // dVecRot is the segment's projection onto the XY plane.
            Vector3 dVecRot = new Vector3(dVec.x, dVec.y, 0);
            Matrix4 newRot;
            //If direction vector is parallel with z-axes, rotate by 90° on x-axes 
            if (dVecRot.Length.EqualsWithEps(0))
            {
                // Vertical segment: the quarter turn about X replaces the projection, and the sign
                // of dVec.z chooses its sense.
                newRot = Matrix4.FromRotation(MathUtils.Sgn(dVec.z) * MathUtils.PIHalf, Vector3.UnitX);
            }
            else
            {
                // Rotation from the flat projection to the real direction; for a segment parallel
                // to XY the two vectors match, so the normal stays Z.
                newRot = Matrix4.FromRotation(dVecRot, dVec);
            }
            //It is not matrix rotated, it is vector
            return newRot * Vector3.UnitZ;
        }

        /// <summary>
        /// Sets the text distance.
        /// </summary>
        /// <param name="dist">The new distance.</param>
        /// <param name="updateGeometry">if set to <c>true</c> [update geometry].</param>
        private void SetTextDistance(float dist, bool updateGeometry)
        {
            // The sign is dropped, so -3 and 3 give the same position; the side is fixed by the
            // quarter turn in ComputeTextPosition.
            if (dist < 0) dist = -dist;
            // The normal is recomputed from the current points, so the text follows the segment's
            // tilt.
            Point3 txtPos = ComputeTextPosition(PointA, PointB, RecomputeNormal(PointA, PointB), dist);
            _geometry.TextPosition = txtPos;
        }
        #endregion
    }

}
