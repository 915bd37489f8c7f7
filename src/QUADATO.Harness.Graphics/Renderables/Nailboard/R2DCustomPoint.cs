/*
 * Control-point renderable with an optional alternative marker. When the serialized flag is set,
 * it draws a cross of two lines through the center plus a small ellipse; otherwise it uses the
 * inherited drawing. Changing the flag through the property requests a geometry rebuild, while the
 * constructors set it without one.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_custompt")]
    public class R2DCustomPoint : R2DControlPoint
    {
        [SerializedAttribute("cstview")]
        protected bool _customView;

        public bool CustomPointView
        {
            get { return _customView; }
            set { _customView = value; _TryUpdate( RenderableUpdateType.Geometry); }
        }

        public R2DCustomPoint() : base() { }

        public R2DCustomPoint(Point3 center, float size, bool customView, bool register)
            : base(center, size, register)
        {
            this._customView = customView;
        }

        public R2DCustomPoint(Point3 center, float size, bool customView, float width, LPattern pattern, FlexColor color, bool register)
            : base(center, size, width, pattern, color, register)
        {
            this._customView = customView;
        }

        protected override void CreateGraphics()
        {
            if (_customView)
            {
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(-_size, 0, 0), _center + new Vector3(_size, 0, 0));
                GraphicsLibrary.Instance.InsertLine(_center + new Vector3(0, -_size, 0), _center + new Vector3(0, _size, 0));                
                // With size 10, each line runs from -10 to +10 around the center and the ellipse
                // has radii of 3 (0.3 × size).
                GraphicsLibrary.Instance.InsertEllipticalArc(_center, _center + new Vector3(_size * 0.3f, 0, 0), _center + new Vector3(0, _size * 0.3f, 0), 0f, 1);
            }
            else
            {
                base.CreateGraphics();
            }
        }
    }
}
