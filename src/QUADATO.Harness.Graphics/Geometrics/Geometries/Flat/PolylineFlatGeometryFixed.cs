/*
 * Window-fixed polyline persisted as g_polylinefixed, which reads the base float width as an
 * integer LineWidth and notifies as "Weigth".
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_polylinefixed")]
	public class PolylineFlatGeometryFixed : PolylineFlatGeometry, IWindowFixedLineGeometry
	{
		public int LineWidth
		{
			// Convert.ToInt32 rounds to the nearest value and takes halves to even: 1.5 reads as
			// 2, and 2.5 also reads as 2.
			get { return Convert.ToInt32(_width); }
			set
			{
				_width = Convert.ToSingle(value);
				RaisePropertyChanged("Weigth");
			}
		}

		public PolylineFlatGeometryFixed() { }

		public PolylineFlatGeometryFixed(Point3List points, float width)
			: base(points, width) { }
	}
}
