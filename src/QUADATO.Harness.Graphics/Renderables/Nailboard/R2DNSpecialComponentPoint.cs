/*
 * Base for nailboard special components that switch between a normal control-point look and a
 * splice view. Color and Size keep a separate value for each mode and read or write whichever mode
 * is current. Changing SpliceView or the splice size requests a geometry update. In splice view
 * Create sets the line width and pattern and CreateGraphics draws nothing, which leaves subclasses
 * to insert their symbols through RotateAndTranslatePoint.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard {
    public abstract class R2DNSpecialComponentPoint : R2DControlPoint {

        [Serialized("col")]
        protected FlexColor _color;

        [Serialized("splview")]
        protected bool _spliceView;

        [Serialized("splsize")]
        protected float _spliceSize;

        [Serialized("slpcol")]
        protected FlexColor _spliceColor;

        [Serialized("specialcomponentrotation")]
        protected float _rotation;

        public virtual bool SpliceView
        {
            set
            {
                _spliceView = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
            get
            {
                return _spliceView;
            }
        } 


        public override FlexColor Color {
            get {
                return _spliceView ? _spliceColor : _color;
            }
            // base.Color is always updated, and the value is then kept for the current mode only,
            // so switching modes later brings back the other mode's stored color.
            set {
                base.Color = value;
                if (_spliceView)
                    _spliceColor = value;
                else _color = value;
            }
        }

        public override float Size
        {
            get {
                return _spliceView ? _spliceSize : _size;
            }
            set
            {
                // Only the splice branch requests a geometry update here, and the normal branch
                // hands the value to base.Size.
                if (_spliceView)
                {
                    _spliceSize = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
                else
                    base.Size = value;
            }
        }

        public R2DNSpecialComponentPoint() {
           
        }

        public R2DNSpecialComponentPoint(Point3 center, float size, float rotation, bool spliceView, float spliceSize, FlexColor spliceColor, bool register)
            : base(center, size, register)
        {
            // Copies whatever color the base constructor left in _Color as the normal-mode color,
            // and a NaN rotation is stored as 0.
            _color = _Color;
            _spliceView = spliceView;
            _spliceSize = spliceSize;
            _spliceColor = spliceColor;
            _rotation = !rotation.IsNaN() ? rotation : 0f;
        }

        /// <summary>
        /// Rotates about the origin first and then adds _center, so symbol geometry is given
        /// relative to the component. With rotation 0 and center (10,5,0), the point (1,2,0)
        /// becomes (11,7,0).
        /// </summary>
        protected Point3 RotateAndTranslatePoint(Point3 toBeTransformed)
        {
            toBeTransformed = Matrix3.FromRotation(_rotation) * toBeTransformed;
            toBeTransformed += _center;
            return toBeTransformed;
        }

        protected override void Create() {
            if (_spliceView)
            {
                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.FlatCap, LCap.FlatCap);
            }
            base.Create();
        }

        protected override void CreateGraphics()
        {
            if (_spliceView)
            {
                return;
            }
            base.CreateGraphics();
        }
    }
}
