/*
 * Zoomable polyline persisted as g_polylinezoom; LineWeight reads and writes the same _width as
 * the base Width property but announces the change as "Weigth" instead of "Width".
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_polylinezoom")]
	public class PolylineFlatGeometryZoomable : PolylineFlatGeometry, IZoomableLineGeometry
	{
		public float LineWeight
		{
			get { return _width; }
			set
			{
				_width = value;
				RaisePropertyChanged("Weigth");
			}
		}

		public PolylineFlatGeometryZoomable() { }

		public PolylineFlatGeometryZoomable(Point3List points, float width)
			: base(points, width) { }
	}
}
