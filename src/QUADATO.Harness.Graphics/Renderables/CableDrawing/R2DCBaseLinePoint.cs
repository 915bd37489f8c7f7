/*
 * Holds the shared styling and key-point logic for small symbols drawn on a line. Size, line
 * pattern, line width, control-path thickness and color live in serialized fields, and each setter
 * asks for a geometry update, or a full update for color. Create pushes color, width and pattern
 * into the graphics library before subclasses add their lines, so an override must call
 * base.Create first. Key points are computed once on demand and kept in a cached list that both
 * Prepare methods share.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    public abstract class R2DCBaseLinePoint : BaseTransform2DFixedGripRenderable, IR2DBaseLinePoint
    {
        /// <summary>
        /// Starts at 0, and the Size setter never writes a value of zero or below, so any nonzero
        /// size here is positive.
        /// </summary>
        [Serialized("size")]
        protected float _size = 0;

        [Serialized("lpattern")]
        protected LPattern _linePattern;
        [Serialized("lwidth")]
        protected float _lineWidth;
        [Serialized("cpobesity")]
        protected float _controlPathObesity;

        public R2DCBaseLinePoint()
        {
            Init();
        }

        protected virtual void Init()
        {
            _Color = FlexColor.Black;
            _linePattern = LPattern.SOLID;
            _lineWidth = 0.00025f;
        }

        public float ControlPathObesity
        {
            get => _controlPathObesity;
            set
            {
                _controlPathObesity = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public virtual float Size
        {
            get => _size;
            set
            {
                // Zero or negative values are dropped silently, leaving the previous size and
                // skipping the update.
                if (value > 0.0f)
                {
                    _size = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public LPattern LinePattern
        {
            get => _linePattern;
            set
            {
                _linePattern = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float LineWidth
        {
            get => _lineWidth;
            set
            {
                _lineWidth = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public override FlexColor Color
        {
            get => _Color;
            set
            {
                // An equal color with the same alpha returns early, so no update is queued.
                if (value == _Color && _Color.A == value.A)
                    return;
                _Color = value;
                // Color asks for a full update rather than a geometry-only one.
                _TryUpdate(RenderableUpdateType.All);
            }
        }

        public virtual Point2 Center
        { //uses the position to calculate the center of the descendants
            // Center is the translation of Position with z dropped.
            get => Position.Translation.ToPoint3().ToPoint2();
            set
            {
                // Moves by the difference between the target and the current translation, so the
                // translation ends up equal to the value; for example, current (2,3) and value
                // (5,3) gives a move of (3,0).
                var tmp = Position.Translation;
                Position.TranslateBy(value.ToPoint3().ToVector3() - tmp);
                // Forces an immediate geometry rebuild through Update and then clears the pending
                // flag, instead of queuing the update through _TryUpdate.
                _needUpdate = RenderableUpdateType.Geometry;
                Update();
                _needUpdate = RenderableUpdateType.None;
            }
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.ALL, Color);
            GraphicsLibrary.Instance.SetLineWidth(_lineWidth);
            GraphicsLibrary.Instance.SetLinePattern(LinePattern);
        }

        protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
        {
            return new R2DKeyPoint(position, parent, index);
        }

        protected virtual IEnumerable<Point3> CalculateKeyPoints()
        {
            // Yields three points: the center, then the left and right edges of the bounding box
            // at the translation's height, both mapped back through the inverse transform.
            MathLib.Geometries.Box bbox = this.BoundingBox;
            yield return Center.ToPoint3();
            yield return Transform.Matrix.Inverse() * (Point3)new Point2(bbox.min.x, Transform.Translation.y);
            yield return Transform.Matrix.Inverse() * (Point3)new Point2(bbox.max.x, Transform.Translation.y);
        }

        protected void FillKeyPoints()
        {
            _KeyPoints = new List<Point3>();
            _KeyPoints.AddRange(CalculateKeyPoints());
        }

        private void EnsureKeyPointsExist()
        {
            // The list is refilled only when it is null or empty; otherwise the cached points are
            // returned as they are.
            if (_KeyPoints == null || _KeyPoints.Count <= 0)
                FillKeyPoints();
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            EnsureKeyPointsExist();
            return _KeyPoints;
        }

        public override List<int> PrepareKeyPointsOffsets(FMouseEventArgs e)
        {
            /// key points are not part of the children (as they are not visible), but we return the appropriate offsets
            EnsureKeyPointsExist();
            // Offsets are just the list indices, so three key points give 0, 1, 2.
            List<int> offsets = new List<int>();
            for (int i = 0; i < _KeyPoints.Count; i++)
            {
                offsets.Add(i);
            }

            return offsets;
        }
    }
}
