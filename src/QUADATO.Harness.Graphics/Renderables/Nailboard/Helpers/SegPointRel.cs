/*
 * Defines a value type that pairs a position with an obesity and an angle, plus a list subclass of
 * it that can be persisted. ComputeAngle and Recompute return new values instead of changing the
 * current one, so callers must keep the result. Invalid is a shared value whose position is
 * Point3.Invalid; it is built once in the static constructor.
 */
using System.Collections.Generic;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers
{
	[System.Serializable, QUADATO.Harness.Common.Persistence.SerializedClass("segptrel")]
	public struct SegPointRel
	{
		[QUADATO.Harness.Common.Persistence.Serialized("angle")] public float Angle;
		[QUADATO.Harness.Common.Persistence.Serialized("pos")] public Point3 Position;
		[QUADATO.Harness.Common.Persistence.Serialized("obez")] public float Obesity;


		private static SegPointRel _Invalid;

		static SegPointRel()
		{
			_Invalid = new SegPointRel();
			_Invalid.Position = Point3.Invalid;
		}

		/// <summary>
		/// Angle starts at 0 here. The three-argument overload chains to this one and then
		/// overwrites it.
		/// </summary>
		public SegPointRel(Point3 position, float obesity)
		{
			Position = position;
			Obesity = obesity;
			Angle = 0;
		}

		public SegPointRel(Point3 position, float obesity, float angle) : this(position, obesity)
		{
			Angle = angle;
		}

		/// <summary>
		/// The angle is taken from center to Position by Math2D.GetAngleFromXAxis. Position and
		/// Obesity carry over unchanged.
		/// </summary>
		public SegPointRel ComputeAngle(Point3 center) => new SegPointRel(Position, Obesity, Math2D.GetAngleFromXAxis(center, Position));

		/// <summary>
		/// Only Position goes through the matrix. Angle is kept as it was, so after a rotation it
		/// stays stale until ComputeAngle is called again.
		/// </summary>
		public SegPointRel Recompute(Matrix4 posMtx) => new SegPointRel(posMtx * Position, Obesity, Angle);

		/// <summary>
		/// The property returns a copy of the struct, so changing the returned value does not
		/// change the shared one.
		/// </summary>
		public static SegPointRel Invalid => _Invalid;
	}


	[QUADATO.Harness.Common.Persistence.SerializedClass("segpointrellist")]
	public class SegPointRelList : List<SegPointRel>
	{
		public SegPointRelList() { }

		public SegPointRelList(IEnumerable<SegPointRel> sr) : base(sr) { }
	}
}
