/*
 * Renders a wire as a continuous, round-capped polyline from its local start point, through its
 * bend points, to its local end point, with the line width taken from Obesity.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Enums;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    [SerializedClass("r2dcwire")]
    public class R2DCWire : R2DCControlPathSegment
    {
        public R2DCWire()
        {
            Initialize();
        }

        /// <summary>
        /// Wires default to black and add line, face and edge to the content flags.
        /// </summary>
        private void Initialize()
        {
            Color = FlexColor.Black;
            ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// This override has an empty body, so no line colour is set here for a wire.
        /// </summary>
        protected override void SetLineColor()
        {
        }

        /// <summary>
        /// A positive Obesity is used as the width, with the second argument true. Zero or negative
        /// values set a width of 0.
        /// </summary>
        protected override void SetLineWidth()
        {
            if (Obesity > 0)
                GraphicsLibrary.Instance.SetLineWidth(Obesity, true);
            else
                GraphicsLibrary.Instance.SetLineWidth(0);
        }

        protected override void SetLinePattern()
        {
            GraphicsLibrary.Instance.SetLinePattern(LPattern.CONT, LCap.ROUND, LCap.ROUND);
        }

        /// <summary>
        /// Draws consecutive segments from StartPointLocal through each bend point in order and
        /// finishes at EndPointLocal. With no bend points, this is a single segment from start to
        /// end. The initial pointEnd value is replaced before it is used.
        /// </summary>
        protected override void DoRender()
        {
            Point2 pointStart = StartPointLocal;
            Point2 pointEnd = EndPointLocal;

            for (int i = 0; i < _bendPoints.Count; i++)
            {
                pointEnd = _bendPoints[i];
                GraphicsLibrary.Instance.InsertLine(pointStart.ToPoint3(), pointEnd.ToPoint3());
                pointStart = pointEnd;
            }

            pointEnd = EndPointLocal;
            GraphicsLibrary.Instance.InsertLine(pointStart.ToPoint3(), pointEnd.ToPoint3());
        }

        /// <summary>
        /// The getter reads through base.Obesity, while the setter writes the _obesity field
        /// directly without calling the base setter.
        /// </summary>
        public override float Obesity
        {
            get
            {
                return base.Obesity;
            }

            set
            {
                _obesity = value;
            }

        }
    }
}
