/*
 * A clip marker for a cable drawing. Its geometry is an arc of the inner radius plus two crossing
 * lines, each running from minus to plus the outer radius along x and y. The outer radius is
 * always twice the inner radius. _size starts as NaN, which means "unset", and in that case the
 * inner radius follows ControlPathObesity.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Styling;
using System.Collections.Generic;
namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.ControlPathPoints
{
    /// <summary>
    /// Represents a clip in the CableDrawing.
    /// </summary>
    [SerializedClass("r2dcclip")]
    public class R2DCClip : R2DCBaseLinePoint
    {

        public R2DCClip()
        {
            // NaN marks the size as unset, so Create and the Size getter fall back to
            // ControlPathObesity.
            _size =  float.NaN;
            _ContentType |= GRAPH_TYPE.LINE;
        }

        protected override void Create()
        {
            base.Create();

            float innerRadius, outerRadius;

            // For example, _size 3 gives an inner radius of 3 and lines from -6 to 6. Unset with
            // an obesity of 2 gives a radius of 2 and lines from -4 to 4.
            if (_size.IsValid())
            {
                innerRadius = _size;
                outerRadius = innerRadius * 2f;
            }
            else
            {
                innerRadius = ControlPathObesity;
                outerRadius = innerRadius * 2f;
            }



            GraphicsLibrary.Instance.InsertEllipticalArc(new Point3(0, 0, 0), new Point3(innerRadius, 0, 0), new Point3(0, innerRadius, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(-1.0f * outerRadius, 0, 0), new Point3(outerRadius, 0, 0));
            GraphicsLibrary.Instance.InsertLine(new Point3(0, -1.0f * outerRadius, 0), new Point3(0, outerRadius, 0));



        }



        protected override IEnumerable<Point3> CalculateKeyPoints()
        {
            // The single key point is the center, with no transform applied.
            yield return Center.ToPoint3();
        }

        public override float Size
        {
            get
            {
                // When _size is unset, the reported size is 2 × ControlPathObesity. An obesity of
                // 2 reports 4.
                if (_size.IsValid())
                    return _size;
                else
                    return 2 * ControlPathObesity;
            }

            set
            {
                // Storing the value is left to the base Size setter.
                base.Size = value;
            }
        }

    }
}
