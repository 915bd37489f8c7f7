/*
 * Zoomable polygon persisted as g_polygonZoom; the base float LineWeight fulfils
 * IZoomableLineGeometry, so this class adds only constructors that forward to the base.
 */
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[SerializedClass("g_polygonZoom")]
	public class PolygonGeometryZoomable : PolygonGeometryBase, IZoomableLineGeometry
	{
		public PolygonGeometryZoomable() { }

		public PolygonGeometryZoomable(IEnumerable<Point3> points, float width)
			: base(points, width) { }
	}
}
