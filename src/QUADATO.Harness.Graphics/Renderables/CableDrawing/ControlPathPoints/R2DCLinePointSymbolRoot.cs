/*
 * A line point in a cable drawing that groups a symbol with a drawing child. It forwards Color,
 * ControlPathObesity, LinePattern, LineWidth and Size to the first child that is an
 * R2DCBaseLinePoint. With no such child, reads return black or defaults and writes are ignored.
 * Moving Center applies the geometry update at once. Key points are built lazily into _KeyPoints:
 * the center and the bounding box's left and right x at the translation's y, each mapped through
 * the inverse transform. The cache is rebuilt only while it is null or empty.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Symbols;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.ControlPathPoints
{
    /// <summary>
    /// Represents the root of a LinePoint with a Symbol in the CableDrawing.
    /// </summary>
    [SerializedClass("r2dlinepointsymbolroot")]
    public class R2DCLinePointSymbolRoot : BaseTransform2DLayerRenderable, IR2DBaseLinePoint
    {

        #region Constructor / Destructor

        public R2DCLinePointSymbolRoot()
        {
            Initialize();
        }
        public R2DCLinePointSymbolRoot(FlexColor color) : this()
            => _Color = color;

        private void Initialize()
        {
            _childrenZOrder = true;
        }

        #endregion

        #region Properties
        #region Home


        /// <summary>
        /// Both lookups search Children again on every access and return null when no child of that
        /// type exists.
        /// </summary>
        public R2DCSymbol SymbolRndr => (R2DCSymbol)Children.FirstOrDefault(rndr => rndr is R2DCSymbol);
        public R2DCBaseLinePoint DrawingRndr => (R2DCBaseLinePoint)Children.FirstOrDefault(rndr => rndr is R2DCBaseLinePoint);

        #endregion

        #region IR2DLinePoint members
        /// <summary>
        /// Center point of this line point.
        /// <para>Will adjust by translation transformation</para>
        /// </summary>
        public Point2 Center
        {
            get => Position.Translation.ToPoint3().ToPoint2();
            // Moves by the difference from the current translation, then forces a geometry update
            // through Update and resets _needUpdate to None.
            set
            {
                Vector3 diff = Position.Translation;
                Position.TranslateBy(value.ToPoint3().ToVector3() - diff);
                _needUpdate = RenderableUpdateType.Geometry;
                Update();
                _needUpdate = RenderableUpdateType.None;
            }
        }
        /// <summary>
        /// Each forwarding property finds the drawing child on each get and set.
        /// </summary>
        public FlexColor Color { get => DrawingRndr?.Color ?? FlexColor.Black; set { if (DrawingRndr != null) DrawingRndr.Color = value; } }
        public float ControlPathObesity { get => DrawingRndr?.ControlPathObesity ?? default(float); set { if (DrawingRndr != null) DrawingRndr.ControlPathObesity = value; } }
        public LPattern LinePattern { get => DrawingRndr?.LinePattern ?? default(LPattern); set { if (DrawingRndr != null) DrawingRndr.LinePattern = value; } }
        public float LineWidth  { get => DrawingRndr?.LineWidth ?? default(float); set { if (DrawingRndr != null) DrawingRndr.LineWidth = value; } }
        public float Size  { get => DrawingRndr?.Size ?? default(float); set { if (DrawingRndr != null) DrawingRndr.Size = value; } }

        #endregion IR2DLinePoint members
        #endregion Properties

        #region KeyPoints
        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        => new R2DKeyPoint(position, parent, index);

        protected virtual IEnumerable<Point3> CalculateKeyPoints()
        {
            Box bbox = BoundingBox;
            // For example, with a box x range of -3 to 5 and a translation of (2,1), the points
            // before the inverse transform are (2,1), (-3,1) and (5,1).
            yield return Transform.Matrix.Inverse() * this.Center.ToPoint3();
            yield return Transform.Matrix.Inverse() * (Point3)new Point2(bbox.min.x, Transform.Translation.y);
            yield return Transform.Matrix.Inverse() * (Point3)new Point2(bbox.max.x, Transform.Translation.y);
        }

        /// <summary>
        /// Replaces _KeyPoints with a new list rather than appending to the old one.
        /// </summary>
        protected virtual List<Point3> FillKeyPoints()
        {
            _KeyPoints = new List<Point3>();
            _KeyPoints.AddRange(CalculateKeyPoints());
            return _KeyPoints;
        }

        private void EnsureKeyPointsExist()
        {
            // Refills the cache only while it is missing or empty; a non-empty cache is reused as
            // it is.
            if (_KeyPoints == null || _KeyPoints.Count <= 0) FillKeyPoints();
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();
            return _KeyPoints;
        }

        /// <summary>
        /// The mouse arguments are not used. The offsets are simply 0 to Count-1, so three key
        /// points give [0,1,2].
        /// </summary>
        public override List<int> PrepareKeyPointsOffsets(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();
            List<int> retList = new List<int>();
            for (int i = 0; i < _KeyPoints.Count; i++)
            {
                retList.Add(i);
            }
            return retList;
        }

        #endregion

    }
}
