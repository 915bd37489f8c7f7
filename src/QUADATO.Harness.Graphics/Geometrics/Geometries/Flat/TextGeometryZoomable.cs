/*
 * Zoomable text persisted as g_textZoom; it adds only constructors, marks the type with
 * IZoomableTextGeometry, and forwards text, position and direction to the base.
 */
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[SerializedClass("g_textZoom")]
	public class TextGeometryZoomable : TextGeometryBase, IZoomableTextGeometry
	{
		public TextGeometryZoomable() { }

		public TextGeometryZoomable(string text, Point3 txtPos, float direction) 
			: base(text, txtPos, direction) { }
	}
}
