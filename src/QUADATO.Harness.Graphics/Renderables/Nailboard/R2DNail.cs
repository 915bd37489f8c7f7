/*
 * Draws a nail marker: a circle of radius _size around a center point, crossed by two
 * perpendicular diameters and four further chords, all emitted as line geometry through
 * GraphicsLibrary in Create. The center is stored in local coordinates. The Center property maps
 * it through the transform matrix, while RepositionPoints bakes the transform into both the center
 * and the radius. The center is also appended to the inherited control points and exposed as one
 * translation grip, so editing that list or dragging the grip moves the nail. Grouping and
 * flipping are disabled and FlipPoints does nothing.
 */
using System;

using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_nail")]
    public class R2DNail : BaseTransform2DVHSyncRenderable
    {
        #region Fields
        /// <summary> 中心点 </summary>
        [Serialized("centr")] protected Point3 _center;
        /// <summary> 半径大小 </summary>
        [Serialized("size")] protected float _size;
        #endregion
        #region Public Properties
        /// <summary> 控制点 </summary>
        public override Point3List ControlPoints
        {
            get
            {
                // The center is appended last; the setter expects four points and takes the fourth
                // as the center.
                Point3List pointList = base.ControlPoints;
                pointList.Add(_center);
                return pointList;
            }
            set
            {
                Point3List lineParams = value;
                // A list that is null or not exactly four points long is ignored without error and
                // leaves the shape unchanged.
                if (lineParams == null || lineParams.Count != 4)
                    return;
                base.ControlPoints = value;
                _center = lineParams[3];
                _TryUpdate(RenderableUpdateType.Geometry);
                UpdateGripPoints();
            }
        }
        /// <summary> 中心点 </summary>
        public Point3 Center
        {
            get
            {
                // The stored center is local: the getter returns it mapped through the current
                // transform, and the setter applies the inverse, so reading back returns the point
                // that was set.
                return _pTransform.Matrix * _center;
            }
            set
            {
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        /// <summary> 半径大小 </summary>
        public float Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }
        #endregion
        #region Public Constructors
        /// <summary> 默认构造 </summary>
        public R2DNail()
        {
            _ContentType = GRAPH_TYPE.LINE;
        }
        /// <summary> 按中心点和半径构造 </summary>
        public R2DNail(Point3 center, float size, bool register)
        {
            _center = center;
            _size = size;
            _ContentType = GRAPH_TYPE.LINE;
            if (register)
                Register();
        }
        /// <summary> 按中心点、半径和线型构造 </summary>
        public R2DNail(Point3 center, float size, float width, LPattern pattern, FlexColor color, bool register)
            : this(center, size, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }
        #endregion
        #region Protected Methods
        /// <summary> 创建图元 </summary>
        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.LAP_BUTT, LCap.LAP_BUTT);
            // Each InsertLine joins two points on the circle. PI/4 to 5PI/4 and 3PI/4 to 7PI/4 are
            // diameters forming an X, and the next four pairs are chords. For center (0,0) and
            // size 2, angle PI/4 gives about (1.414, 1.414).
            GraphicsLibrary.Instance.InsertLine(GetCirclePt((float)Math.PI / 4), GetCirclePt((float)Math.PI * 5 / 4));
            GraphicsLibrary.Instance.InsertLine(GetCirclePt((float)Math.PI * 3 / 4), GetCirclePt((float)Math.PI * 7 / 4));
            GraphicsLibrary.Instance.InsertLine(GetCirclePt((float)Math.PI / 16), GetCirclePt((float)Math.PI * 23 / 16));
            GraphicsLibrary.Instance.InsertLine(GetCirclePt((float)Math.PI * 7 / 16), GetCirclePt((float)Math.PI * 17 / 16));
            GraphicsLibrary.Instance.InsertLine(GetCirclePt((float)Math.PI * 9 / 16), GetCirclePt((float)Math.PI * 31 / 16));
            GraphicsLibrary.Instance.InsertLine(GetCirclePt((float)Math.PI * 15 / 16), GetCirclePt((float)Math.PI * 25 / 16));
            // The full circle is drawn as an elliptical arc with equal axes of length _size along
            // X and Y.
            GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_size, 0, 0), _center + new Vector3(0, _size, 0), 0, 1);
            Construction.Init(Matrix4.FromTranslation((Vector3)_center));
        }
        /// <summary> 计算边界上的点 </summary>
        private Point3 GetCirclePt(float angle)
        {
            // Z is always 0, whatever the center's Z.
            return new Point3(
                _center.X + _size * MathUtils.Cos(angle),
                _center.Y + _size * MathUtils.Sin(angle),
                0f);
        }
        /// <summary> 获取动态绘图点 </summary>
        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // The translation grip is added at the origin and then positioned by UpdateGripPoints.
            _GripPoints.Add(Point3.Zero, Grip2DOption.TRANSLATION);
            UpdateGripPoints();
        }
        /// <summary> 转换坐标系下的点  根据缩放调整大小 </summary>
        public override void RepositionPoints()
        {
            // The transform is read before the base call. Size scales by the X factor only, so
            // radius 2 under scale (3,1,1) becomes 6.
            _center = _pTransform.Matrix * _center;
            Vector3 scale = _pTransform.Scale;
            _size *= scale.X;
            base.RepositionPoints();
        }
        /// <summary> 根据夹点位置修改中心点 </summary>
        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Only the translation grip moves the center, which is set directly to the world
            // location.
            if (RGrip.Options == Grip2DOption.TRANSLATION)
                _center = WLocation;
            base.ModifyPoint(RGrip, WLocation);
        }
        /// <summary> 设置屏蔽的操作 </summary>
        protected override void SetDisabledActions()
        {
            // Flips are disabled here, which matches the empty FlipPoints.
            _disabledActions = RenderableActionType.Group | RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;
        }
        #endregion
        #region Public Methods
        /// <summary> 响应镜像事件 </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
        #endregion
    }
}
