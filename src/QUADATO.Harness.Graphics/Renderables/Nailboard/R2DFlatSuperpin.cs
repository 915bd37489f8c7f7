/*
 * Renders a control point that draws as a cross overlaid with a square when its flat view flag is
 * set, and otherwise falls back to the base control point graphics; toggling the flag through the
 * property requests a geometry rebuild.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable, SerializedClass("r2_flatpt")]
    public class R2DFlatSuperpin : R2DControlPoint
    {
        [Serialized("flatview")]
        protected bool _flatView;

        public bool FlatSuperpinView
        {
            get => this._flatView;
            set
            {
                this._flatView = value;
                this._TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }

        public R2DFlatSuperpin()
        {
        }

        public R2DFlatSuperpin(Point3 center, float size, bool flatView, bool register)
          : base(center, size, register)
        {
            this._flatView = flatView;
        }

        public R2DFlatSuperpin(
          Point3 center,
          float size,
          bool flatView,
          float width,
          LPattern pattern,
          FlexColor color,
          bool register)
          : base(center, size, width, pattern, color, register)
        {
            this._flatView = flatView;
        }

        protected override void CreateGraphics()
        {
            if (this._flatView)
            {
                // The two lines form a cross reaching size in each direction from the centre, so
                // size 10 spans -10 to 10 on both X and Y.
                GraphicsLibrary.Instance.InsertLine(this._center + new Vector3(-this._size, 0.0f, 0.0f), this._center + new Vector3(this._size, 0.0f, 0.0f));
                GraphicsLibrary.Instance.InsertLine(this._center + new Vector3(0.0f, -this._size, 0.0f), this._center + new Vector3(0.0f, this._size, 0.0f));
                // The square is inset to 0.7 of size, so size 10 gives corners at ±7, and the
                // first corner is repeated as the fifth point to close the polyline.
                float num = this._size * 0.7f;
                Point3[] points = new Point3[5]
                {
          this._center+ new Vector3(num, num, 0.0f),
          this._center+ new Vector3(num, -num, 0.0f),
          this._center+ new Vector3(-num, -num, 0.0f),
          this._center+ new Vector3(-num, num, 0.0f),
          this._center + new Vector3(num, num, 0.0f)
                };
                GraphicsLibrary.Instance.InsertPolyline(points);
            }
            else
                base.CreateGraphics();
        }
    }
}
