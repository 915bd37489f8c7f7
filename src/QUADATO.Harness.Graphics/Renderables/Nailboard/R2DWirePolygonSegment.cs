using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// The body of a 2D wire: each visible polygon segment of the wire filled as a band of the wire's width.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_wirePolygonSegment")]
    public class R2DWirePolygonSegment : R2DWireSegmentsRenderable
    {
        /// <summary>Creates an unregistered renderable (deserialization).</summary>
        public R2DWirePolygonSegment()
            : base(GRAPH_TYPE.FACE)
        {
        }

        /// <summary>Creates the renderable, registering it when <paramref name="register"/> is true.</summary>
        public R2DWirePolygonSegment(bool register)
            : this()
        {
            if (register)
                Register();
        }

        /// <summary>
        /// Outline of a polygon segment widened to <paramref name="width"/>; null or empty when it has nothing to show.
        /// </summary>
        internal static Point3[] CreateContour(WirePolygonSegment segment, float width)
        {
            if (segment == null || !segment.IsValid || !segment.Visible || segment.Points == null
                || segment.Points.Count() < 2)
                return null;
            return WirePolygonHelper.CreateContourFromPoints(segment.Points, segment.PointLockVector,
                segment.PointObesity, width, segment.Length);
        }

        protected override void Create()
        {
            base.Create();
            if (_polygonSegments == null)
                return;
            foreach (WirePolygonSegment segment in _polygonSegments)
            {
                Point3[] contour = CreateContour(segment, Width);
                if (contour != null && contour.Length > 2)
                    GraphicsLibrary.Instance.InsertPolygon(contour);
            }
        }
    }
}
