/*
 * Zoomable marker persisted as g_markerflatgeometryzoomable; LineWeight reads and writes the
 * stored float width directly, with no rounding, and announces changes as "Weigth".
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_markerflatgeometryzoomable")]
	public class MarkerFlatGeometryZoomable : MarkerFlatGeometry, IZoomableLineGeometry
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

		public MarkerFlatGeometryZoomable() { }
		public MarkerFlatGeometryZoomable(Point3 center, float width)
			: base(center, width) { }
	}
}
