using System;
using System.Collections.Generic;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Base of the parts of a 2D wire (body, border, stripes) that draw the visible polygon segments of the wire.
    /// </summary>
    [Serializable]
    public abstract class R2DWireSegmentsRenderable : BaseWorkStatic2DRenderable
    {
        /// <summary>The polygon segments of the wire (computed by the wire, not stored).</summary>
        [NonSerialized]
        protected List<WirePolygonSegment> _polygonSegments;

        /// <summary>Sets the content type; selecting the part selects the wire.</summary>
        protected R2DWireSegmentsRenderable(GRAPH_TYPE contentType)
        {
            _ContentType = contentType;
            _TransferSelectionAct = true;
            _Highlightable = true;
            _Selectable = true;
        }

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

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }
    }
}
