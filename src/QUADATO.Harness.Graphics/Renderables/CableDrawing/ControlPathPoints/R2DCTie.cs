/*
 * A tie marker in a cable drawing. It draws a small cross and two arcs sharing one center. The arc
 * radii are half of ControlPathObesity and 0.8 of that value, so the arc named outer is actually
 * the smaller one. The cross half-length is a tenth of the obesity, and the single key point is
 * the center.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.ControlPathPoints
{
    /// <summary>
    /// Represents a tie draw component in the cable drawing.
    /// </summary>
    [SerializedClass("r2dctie")]
    public class R2DCTie : R2DCBaseLinePoint
    {
        public R2DCTie()
        {
            _ContentType |= GRAPH_TYPE.LINE;
        }

        protected override void Create()
        {
            base.Create();


            // For example, an obesity of 10 gives arcs of radius 5 and 4 and a cross from -1 to 1.
            float innerRadius = ControlPathObesity * 0.5f;
            float outerRadius = innerRadius * 0.8f;

            // The cross reads the _controlPathObesity field directly, while the radii above use
            // the ControlPathObesity property.
            GraphicsLibrary.Instance.InsertLine(new Point3(-1.0f * _controlPathObesity * 0.1f, 0, 0), new Point3(_controlPathObesity * 0.1f, 0, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(0, -1.0f * _controlPathObesity * 0.1f, 0), new Point3(0, _controlPathObesity * 0.1f, 0));

            GraphicsLibrary.Instance.InsertEllipticalArc(new Point3(0, 0, 0), new Point3(innerRadius, 0, 0), new Point3(0, innerRadius, 0));

            GraphicsLibrary.Instance.InsertEllipticalArc(new Point3(0, 0, 0), new Point3(outerRadius, 0, 0), new Point3(0, outerRadius, 0));
        }

        protected override IEnumerable<Point3> CalculateKeyPoints()
        {
            yield return Center.ToPoint3();
        }
    }
}
