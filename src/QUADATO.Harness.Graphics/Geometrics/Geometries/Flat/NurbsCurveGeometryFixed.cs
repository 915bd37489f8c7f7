/*
 * Window-fixed NURBS curve persisted as g_nCruveFixed; LineWidth is an integer view of the base
 * LineWeight, so writes go through LineWeight's change notification.
 */
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[SerializedClass("g_nCruveFixed")]
	public class NurbsCurveGeometryFixed : NurbsCurveGeometryBase, IWindowFixedLineGeometry
	{
		public NurbsCurveGeometryFixed() { }

		public NurbsCurveGeometryFixed(int degree, IEnumerable<Point3> ctrlPoints, IEnumerable<float> weights, IEnumerable<float> knots, float startAngle, float endAngle, float lineWeight)
				: base(degree, ctrlPoints, weights, knots, startAngle, endAngle, lineWeight) { }

		public int LineWidth
		{
			// The cast truncates toward zero, so a weight of 2.9 reads as 2.
			get { return (int)LineWeight; }
			set { LineWeight = value; }
		}
	}
}
