/*
 * Draws a 2D wire's stripes. On each geometry update, Create walks the segments set through the
 * base class's PolygonSegments setter and inserts one filled polygon per strip item that
 * WirePolygonHelper computes from a segment's points and this part's width. The segments are not
 * serialized, so a loaded strip adds no stripes until they are set again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Stripes across a 2D wire: small filled quads repeated along each visible polygon segment of the wire.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_wireStrip")]
    public class R2DWireStrip : R2DWireSegmentsRenderable
    {
        /// <summary>Creates an unregistered renderable (deserialization).</summary>
        public R2DWireStrip()
            : base(GRAPH_TYPE.FACE)
        {
            // Black by default, like the contour; the body sets no colour of its own.
            _Color = FlexColor.Black;
        }

        protected override void Create()
        {
            base.Create();
            if (_polygonSegments == null)
                return;
            foreach (WirePolygonSegment segment in _polygonSegments)
            {
                // This is the same filter as R2DWirePolygonSegment.CreateContour, so the helper
                // only receives visible, valid segments with at least two points.
                if (segment == null || !segment.IsValid || !segment.Visible || segment.Points == null
                    || segment.Points.Count() < 2)
                    continue;
                foreach (WireStripItem strip in WirePolygonHelper.CreateStripsFromPoints(segment.Points, Width))
                    GraphicsLibrary.Instance.InsertPolygon(strip.ToPoints());
            }
        }
    }
}
