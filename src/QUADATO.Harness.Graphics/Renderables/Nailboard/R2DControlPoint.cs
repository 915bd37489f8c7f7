/*
 * Draws a static control-point cross: two lines reaching size on each side of the centre, plus an
 * elliptical arc whose axes are half the size, using the stored line width and pattern. The centre
 * is kept in local coordinates and converted through _pTransform on every read and write, and each
 * property change requests a geometry update. A key point sits at the local origin, and a
 * translate grip is added there only when SpecialGrips is on.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Represents a static control point (cross) within a nailboard.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_cp")]
    public class R2DControlPoint : BaseWorkStatic2DTextRenderable
    {
        [Serialized("centr")]
        protected Point3 _center;

        [Serialized("size")]
        protected float _size;

        [NonSerialized]
        protected bool _specialGrips;

        /// <summary>
        /// The setter applies the inverse matrix, so reading Center returns the value just written,
        /// within float rounding.
        /// </summary>
        public virtual Point3 Center { get { return this._pTransform.Matrix * _center; } set { _center = _pTransform.Matrix.Inverse() * value; _TryUpdate(RenderableUpdateType.Geometry); } }
        public virtual float Size { get { return this._size; } set { _size = value; _TryUpdate(RenderableUpdateType.Geometry); } }

        /// <summary>
        /// Write-only; the flag is marked NonSerialized, so it is not stored with the point.
        /// </summary>
        public bool SpecialGrips { set { _specialGrips = value; _TryUpdate(RenderableUpdateType.Geometry); } }

        public R2DControlPoint()
        {
            _specialGrips = false;
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DControlPoint(Point3 center, float size, bool register)
        {
            _specialGrips = false;

            _center = center;
            _size = size;
            _ContentType = GRAPH_TYPE.LINE;

            if (register)
            {
                Register();
            }
        }

        public R2DControlPoint(Point3 center, float size, float width, LPattern pattern, FlexColor color, bool register)
            : this(center, size, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        protected override void Create()
        {
            base.Create();

            // Width and pattern are set before the shapes are inserted so that the lines use them.
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Flat, LCap.Flat);

            CreateGraphics();
            Construction.Init(Matrix4.FromTranslation(_center));
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();

            if (_specialGrips)
            {
                _GripPoints.Add(Point3.Zero, Core.Grip2DOption.Translate);
                UpdateGripPoints();
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            _KeyPoints.Add(Point3.Zero);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            // nothing: must be prevented
        }

        /// <summary>
        /// With size 2 and centre (0,0,0), the lines run from (-2,0) to (2,0) and from (0,-2) to
        /// (0,2), and the arc's axes end at (1,0) and (0,1).
        /// </summary>
        protected virtual void CreateGraphics()
        {
            GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_size, 0, 0), _center + new Vector3(_size, 0, 0));
            GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_size, 0), _center + new Vector3(0, _size, 0));
            GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_size * 0.5f, 0, 0), _center + new Vector3(0, _size * 0.5f, 0),
                                                0, 1);
        }
    }
}
