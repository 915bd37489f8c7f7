/*
 * Window-fixed polygon persisted as g_polygonFixed; LineWidth is an integer view over LineWeight,
 * and its getter truncates, so 2.7 reads as 2.
 */
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[SerializedClass("g_polygonFixed")]
	public class PolygonGeometryFixed : PolygonGeometryBase, IWindowFixedLineGeometry
	{
		public PolygonGeometryFixed() { }

		public PolygonGeometryFixed(IEnumerable<Point3> points, float width)
			: base(points, width) { }

		public int LineWidth
		{
			get { return (int)LineWeight; }
			set { LineWeight = value; }
		}
	}
}
