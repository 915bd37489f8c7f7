/*
 * Carries a wire end's start and end points with an optional stripping length and coating length,
 * where null means the length is absent. The setters are private, so the values are fixed once the
 * constructor has run.
 */
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers
{
	public class WireEndData
	{
		#region Public properties

		public Point3 StartPoint { get; private set; }
		public Point3 EndPoint { get; private set; }
		public float? StrippingLength { get; private set; }
		public float? CoatingLength { get; private set; }

		#endregion

		#region Constructors

		public WireEndData(Point3 startPoint, Point3 endPoint, float? strippingLength, float? coatingLength)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
			StrippingLength = strippingLength;
			CoatingLength = coatingLength;
		}

		#endregion
	}
}
