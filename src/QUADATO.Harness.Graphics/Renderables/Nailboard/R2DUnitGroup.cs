/*
 * Draws a dashed, axis-aligned rectangle from a left-bottom and a right-top corner held in local
 * coordinates. The corners are not serialized; they travel through ControlPoints, which appends
 * them after the base points and, on set, reads them back from positions 3 and 4. Editing goes
 * through a single Move grip that shifts both corners together, because translate, rotate, scale,
 * delete, group and flip actions are disabled. RepositionPoints bakes the current transform into
 * the corners before the base class repositions.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable, SerializedClass("r2_harness")]
    public class R2DUnitGroup : BaseTransform2DVHSyncRenderable
    {
        [NonSerialized]
        private Point3 _leftBottom;

        [NonSerialized]
        private Point3 _rightTop;

        public override Point3List ControlPoints
        {
            get
            {
                Point3List controlPoints = base.ControlPoints;
                controlPoints.Add(this._leftBottom);
                controlPoints.Add(this._rightTop);
                return controlPoints;
            }
            set
            {
                Point3List list = value;
                // A list that is null or not exactly five points long is ignored, leaving both
                // base and corner state untouched.
                if (list == null || ((System.Collections.Generic.List<Point3>)list).Count != 5)
                    return;
                base.ControlPoints = value;
                this._leftBottom = ((System.Collections.Generic.List<Point3>)list)[3];
                this._rightTop = ((System.Collections.Generic.List<Point3>)list)[4];
                this._TryUpdate(Common.RenderableUpdateType.Geometry);
                this.UpdateGripPoints();
            }
        }

        public Point3 LeftBottom
        {
            // Reads and writes go through _pTransform.Matrix, so callers work in world space while
            // the field stays local.
            get => this._pTransform.Matrix * this._leftBottom;
            set
            {
                this._leftBottom = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }

        public Point3 RightBottom
        {
            get => this._pTransform.Matrix * this._rightTop;
            set
            {
                this._rightTop = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }

        public R2DUnitGroup()
        {
            this.mu = false;
            this._leftBottom = Point3.Zero;
            this._rightTop = Point3.Zero;
            this._ContentType = GRAPH_TYPE.LINE;
        }

        public R2DUnitGroup(Point3 leftBottom, Point3 rightTop, bool register)
        {
            this.mu = false;
            this._leftBottom = leftBottom;
            this._rightTop = rightTop;
            if (register)
                this.Register();
            this._ContentType = GRAPH_TYPE.LINE;
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetLineWidth(this._Width);
            GraphicsLibrary.Instance.SetLinePattern(LPattern.Dash4, LCap.Round, LCap.Round);
            // The other two corners mix the coordinates: left-bottom (0,0) and right-top (10,5)
            // give (0,5) and (10,0), and the four lines go round the rectangle in that order with
            // Z fixed at 0.
            Point3 point1 = new Point3(this._leftBottom.X, this._rightTop.Y, 0.0f);
            Point3 point2 = new Point3(this._rightTop.X, this._leftBottom.Y, 0.0f);
            GraphicsLibrary.Instance.InsertLine(this._leftBottom, point1);
            GraphicsLibrary.Instance.InsertLine(point1, this._rightTop);
            GraphicsLibrary.Instance.InsertLine(this._rightTop, point2);
            GraphicsLibrary.Instance.InsertLine(point2, this._leftBottom);
            this.Construction.Init(Matrix4.FromTranslation((Vector3)this._leftBottom));
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // The Move grip is added at the origin and UpdateGripPoints is called afterwards;
            // ModifyPoint recognises this grip by its Move option.
            this._GripPoints.Add(Point3.Zero, Grip2DOption.Move);
            this.UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // The corners are multiplied by the transform before base.RepositionPoints runs, so
            // they use the matrix still in effect.
            this._leftBottom = this._pTransform.Matrix * this._leftBottom;
            this._rightTop = this._pTransform.Matrix * this._rightTop;
            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            if (RGrip.Options == Grip2DOption.Move)
            {
                // The left-bottom corner jumps to the drop location and the right-top corner moves
                // by the same offset, keeping the size: corners (0,0) and (10,5) dropped at (3,2)
                // become (3,2) and (13,7). The base handler runs for every grip.
                Vector3 vector3 = (WLocation - this._leftBottom).ToVector3();
                this._leftBottom = WLocation;
                this._leftBottom.Z = 0.0f;
                this._rightTop += vector3;
                this._rightTop.Z = 0.0f;
            }
            base.ModifyPoint(RGrip, WLocation);
        }

        protected override void SetDisabledActions() => this._disabledActions = Common.RenderableActionType.Translate | Common.RenderableActionType.Rotate | Common.RenderableActionType.Scale | Common.RenderableActionType.Delete | Common.RenderableActionType.Group | Common.RenderableActionType.FlipVertical | Common.RenderableActionType.FlipHorizontal;

        public void SetBoundingBox(Box bbox)
        {
            // Corners are taken from the box as given, without the inverse-transform mapping the
            // property setters apply and without requesting a geometry update.
            this._leftBottom = bbox.min;
            this._rightTop = bbox.max;
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
