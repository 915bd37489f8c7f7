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
    public class R2DWirePolygonSegment : BaseWorkStatic2DRenderable
    {
        /// <summary>The polygon segments of the wire (computed by the wire, not stored).</summary>
        [NonSerialized]
        private List<WirePolygonSegment> _polygonSegments;

        /// <summary>The polygon segments of the wire; setting them redraws the renderable.</summary>
        public List<WirePolygonSegment> PolygonSegments
        {
            get { return _polygonSegments; }
            set
            {
                _polygonSegments = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>Creates an unregistered renderable (deserialization).</summary>
        public R2DWirePolygonSegment()
        {
            Init();
        }

        /// <summary>Creates the renderable, registering it when <paramref name="register"/> is true.</summary>
        public R2DWirePolygonSegment(bool register)
        {
            Init();
            if (register)
                Register();
        }

        private void Init()
        {
            _ContentType = GRAPH_TYPE.FACE;
            _TransferSelectionAct = true;
            _Highlightable = true;
            _Selectable = true;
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

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
