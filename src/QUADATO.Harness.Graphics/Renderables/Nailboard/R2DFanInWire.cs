/*
 * Draws a single straight wire between a fan point and a fan-in pin, both kept in the renderable's
 * local frame. The public centre properties convert through _pTransform.Matrix, so callers read
 * and write world positions while the fields stay local, and each setter then requests a geometry
 * rebuild. Create draws from the stored local points with the inherited width and pattern, and
 * anchors the construction frame at the wire's midpoint. Length and obesity are persisted and also
 * trigger rebuilds.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable, SerializedClass("r2_faninwire")]
    public class R2DFanInWire : BaseWorkStatic2DRenderable
    {
        [Serialized("pt")]
        private Point3 _fanPt;

        [Serialized("pin")]
        private Point3 _fanInPin;

        [Serialized("len")]
        private float _length;

        [Serialized("obeza")]
        private float _obesity;

        public Point3 FanPointCenter
        {
            get => this._pTransform.Matrix * this._fanPt;
            set
            {
                // Applying the inverse matrix stores the world-space value in local coordinates,
                // so the getter's forward multiply returns the same point.
                this._fanPt = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 FanInPinCenter
        {
            get => this._pTransform.Matrix * this._fanInPin;
            set
            {
                this._fanInPin = this._pTransform.Matrix.Inverse() * value;
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float Length
        {
            get => this._length;
            set
            {
                this._length = value;
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float Obesity
        {
            get => this._obesity;
            set
            {
                this._obesity = value;
                this._TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public R2DFanInWire() => this._ContentType = GRAPH_TYPE.LINE;

        public R2DFanInWire(
          Point3 fanPoint,
          Point3 fanInPin,
          float length,
          float obesity,
          bool register)
        {
            this._fanPt = fanPoint;
            this._fanInPin = fanInPin;
            this._length = length;
            this._obesity = obesity;
            this._ContentType = GRAPH_TYPE.LINE;
            // Fields are assigned before Register, so registration already sees the complete
            // geometry; with register false the wire is built but left unregistered.
            if (!register)
                return;
            this.Register();
        }

        public R2DFanInWire(
          Point3 fanPoint,
          Point3 fanInPin,
          float length,
          float obesity,
          float width,
          LPattern pattern,
          FlexColor color,
          bool register)
          : this(fanPoint, fanInPin, length, obesity, register)
        {
            // These style fields are set only after the chained constructor has finished,
            // including any registration it performed.
            this._Width = width;
            this._Pattern = pattern;
            this._Color = color;
        }

        protected override void Create()
        {
            base.Create();
            GraphicsLibrary.Instance.SetLineWidth(this._Width, true);
            GraphicsLibrary.Instance.SetLinePattern(this._Pattern, LCap.Round, LCap.Round);
            GraphicsLibrary.Instance.InsertLine(this._fanPt, this._fanInPin);
            // The construction frame sits at the midpoint: fan point (0,0,0) and pin (4,2,0) give
            // a translation of (2,1,0).
            this.Construction.Init(Matrix4.FromTranslation((Vector3)((this._fanPt + this._fanInPin) / 2f)));
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
