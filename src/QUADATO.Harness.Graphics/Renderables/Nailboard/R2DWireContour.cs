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
    /// The border of a 2D wire: a thin closed line around each visible polygon segment of the wire.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_wireContour")]
    public class R2DWireContour : R2DWireSegmentsRenderable
    {
        /// <summary>Line width of the border.</summary>
        private const float ContourLineWidth = 0.00025f;

        /// <summary>Creates an unregistered renderable (deserialization).</summary>
        public R2DWireContour()
            : base(GRAPH_TYPE.LINE)
        {
            _Color = FlexColor.Black;
        }

        /// <summary>Creates the renderable, registering it when <paramref name="register"/> is true.</summary>
        public R2DWireContour(bool register)
            : this()
        {
            if (register)
                Register();
        }

        protected override void Create()
        {
            base.Create();
            if (_polygonSegments == null)
                return;
            GraphicsLibrary.Instance.SetLinePattern(LPattern.Solid, LCap.Flat, LCap.Flat);
            GraphicsLibrary.Instance.SetLineWidth(ContourLineWidth, false);
            foreach (WirePolygonSegment segment in _polygonSegments)
            {
                Point3[] contour = R2DWirePolygonSegment.CreateContour(segment, Width);
                if (contour == null || contour.Length < 2)
                    continue;
                List<Point3> boundary = new List<Point3>(contour);
                boundary.Add(new Point3(contour.First()));
                GraphicsLibrary.Instance.InsertPolyline(boundary.ToArray());
            }
        }
    }
}
