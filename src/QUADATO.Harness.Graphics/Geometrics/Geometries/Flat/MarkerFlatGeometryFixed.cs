/*
 * Window-fixed marker persisted as g_flatmarkerfixed; the int width passed in is widened to float
 * for storage, and LineWidth reads it back rounded through Convert.ToInt32.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_flatmarkerfixed")]
	public class MarkerFlatGeometryFixed : MarkerFlatGeometry, IWindowFixedLineGeometry
	{
		public int LineWidth
		{
			get { return Convert.ToInt32(_width); }
			set
			{
				_width = Convert.ToSingle(value);
				// Notifies under the name "Weigth", not "LineWidth".
				RaisePropertyChanged("Weigth");
			}
		}

		public MarkerFlatGeometryFixed() { }
		public MarkerFlatGeometryFixed(Point3 center, int width)
			: base(center, Convert.ToSingle(width)) { }
	}
}
