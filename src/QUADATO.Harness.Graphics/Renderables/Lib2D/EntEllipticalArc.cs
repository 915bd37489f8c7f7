/*
 * Holds an elliptical arc as a single ElArcVals value, serialized under "av", and every operation
 * reads or changes that value. The default constructor also registers delegates for the keys "c",
 * "mj", "mi", "sa" and "ea", each writing one part (center, major, minor, start, end) into the
 * same value. ToRenderable treats Start and End as fractions of a full turn and multiplies them by
 * 2π. ToGeometry and ToRenderable each sort the shape into circle, ellipse or arc cases:
 * ToGeometry with exact float comparisons, ToRenderable through DetermineTypeOfArc with epsilon
 * comparisons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using Point3 = QUADATO.Harness.MathLib.Point3;
using Point3List = QUADATO.Harness.MathLib.Lists.Point3List;
using Vector3 = QUADATO.Harness.MathLib.Vector3;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
	/// <summary>
	/// It is a subset of the Ellipse. Starting angle and ending angle are given.
	/// </summary>
	[Serializable]
	[SerializedClass("e_earc")]
	public class EntEllipticalArc : BaseEntity,INURBSConvertible
	{
        /// <summary>
        /// http://docs.autodesk.com/ACD/2011/ENU/AutoCAD%202011%20User%20Documentation/index.html?url=WS1a9193826455f5ff18cb41610ec0a2e719-42be.htm,topicNumber=d0e99183
        /// </summary>
        [Serialized("av")]
        private MathLib.DataHolders.ElArcVals _arc;

        /// <summary>
        /// Creates an empty value first so the delegates below have an object to write into. Each
        /// delegate unboxes the incoming object to the exact registered type, so a boxed double
        /// arriving for "sa" or "ea" would throw InvalidCastException.
        /// </summary>
        public EntEllipticalArc()
        {
            _arc = new MathLib.DataHolders.ElArcVals();

			this.AddRemovedField("c", typeof(Point3), delegate(object value)
            {
                _arc.Center = (Point3) value;
            });
			this.AddRemovedField("mj", typeof(Point3), delegate(object value)
            {
                _arc.Major = (Point3) value;
            });
			this.AddRemovedField("mi", typeof(Point3), delegate(object value)
            {
                _arc.Minor = (Point3) value;
            });
			this.AddRemovedField("sa", typeof(float), delegate(object value)
			{
				_arc.Start = (float ) value;
			});
			this.AddRemovedField("ea", typeof(float), delegate(object value)
			{
				_arc.End = (float) value;
			});
		}

		/// <summary>
		/// Chains to the default constructor so the key delegates are registered, then replaces the
		/// empty value with the given one. Only this constructor sets the entity type.
		/// </summary>
		public EntEllipticalArc(MathLib.DataHolders.ElArcVals eav):this()
        {
            _type=EntityType.EllipticalArc;
            _arc = eav;
        }

        public override void Create()
        {
            // Major and minor axes are passed as absolute points (center plus offset), while Start
            // and End are passed unchanged as stored.
            GraphicsLibrary.Instance.InsertEllipticalArc(_arc.Center,_arc.Center+_arc.MajorOffset,_arc.Center+_arc.MinorOffset,_arc.Start,_arc.End);
        }

        /// <summary>
        /// Any flip method other than Horizontal takes the vertical path.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            if (_arc != null)
            {
                if (flip == FlipMethod.Horizontal)
                {
                    _arc.FlipPointsHorizontal(center);
                }
                else
                {
                    _arc.FlipPointsVertical(center);
                }
            }
        }

        /// <summary>
        /// The center is the only key point, and an empty list is returned when no arc is set.
        /// </summary>
        public override Point3List CreateKeyPoints()
        {
            if (_arc != null)
            {
                return new Point3List(new[] { _arc.Center });
            }
            return new Point3List();
        }

        public override void TransformBy(Matrix4 m)
        {
            _arc.TransformBy(m);         
        }


        /// <summary>
        /// Returns null when r is not an R3DImportedVectorSubSymbolGraphics, because the line width
        /// comes from that type.
        /// </summary>
        public override Geometry ToGeometry(Common.IImportedVectorSubSymbol r)
        {
            FlatGeometry fg = null;
            Renderables.Workdesk.R3DImportedVectorSubSymbolGraphics rnd = r as Renderables.Workdesk.R3DImportedVectorSubSymbolGraphics;
            if (rnd != null)
            {
                // Exact comparisons: a full range whose axis lengths differ only by rounding falls
                // into the ellipse branch here, while DetermineTypeOfArc would call it a circle.
                if (_arc.Start == 0 && _arc.End == 1 && _arc.MajorOffset.Length == _arc.MinorOffset.Length)
                {
                    float radius = _arc.MajorOffset.Length;
                    // The plane normal is the cross product of the two axis directions; a major
                    // offset along +X and a minor offset along +Y give +Z.
                    Vector3 normal = _arc.MajorOffset.ToNormalized().CrossProduct(_arc.MinorOffset.ToNormalized()).ToNormalized();
                    fg = new CircleFlatGeometryZoomable(_arc.Center, normal, radius, rnd.Width);
                }
                else if (_arc.Start == 0 && _arc.End == 1 && _arc.MajorOffset.Length != _arc.MinorOffset.Length)
                {
                    // The ellipse geometry takes the minor offset before the major offset, the
                    // reverse of the arc call below.
                    fg = new EllipseFlatGeometryZoomable(_arc.Center, _arc.MinorOffset, _arc.MajorOffset, rnd.Width);
                }
                else
                {
                    // Any range other than exactly 0 to 1 goes here, whether the axes are equal or
                    // not.
                    fg = new ArcFlatGeometryZoomable(_arc.Center, _arc.MajorOffset, _arc.MinorOffset, _arc.Start, _arc.End, rnd.Width);
                }

            }

            return fg;

        }


        public override string ToDebugString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("EllipticalArc");
            sb.Append("Center ").Append(_arc.Center.ToString()).Append(" MajorOffset ").Append(_arc.MajorOffset)
                .Append(" MinorOffset ").Append(_arc.MinorOffset.ToString()).Append(" Start ")
                .Append(_arc.Start.ToString()).Append(" End ").Append(_arc.End.ToString());
            return sb.ToString();
        }


        public override IRenderable ToRenderable()
        {
            EllipticArcType type = DetermineTypeOfArc(_arc);

            if (type == EllipticArcType.Circle)
            {
                // Radius falls back first to MajorOffset.X when positive, then to MajorOffset.Y;
                // with Radius 0 and MajorOffset (0,5,0) the circle gets radius 5.
                return new R2DCircle(_arc.Center, _arc.Radius > 0 ? _arc.Radius : _arc.MajorOffset.X > 0 ? _arc.MajorOffset.X : _arc.MajorOffset.Y, true);
            }

            if (type == EllipticArcType.Ellipse)
            {
                // The ellipse is built from the Major and Minor points, not from the offsets that
                // the geometry path uses.
                return new R2DEllipse(_arc.Center, _arc.Major, _arc.Minor, true);
            }

            if (type == EllipticArcType.CircularArc)
            {
                // Our arc should be determined by 3 points - start, middle and end.

                float beginningOfArc = _arc.Start * 2 * (float)Math.PI;
                // Despite its name this is the end angle in radians, not a sweep length.
                float lengthOfArc = _arc.End * 2 * (float)Math.PI;

                float middleOfArc;

                // Start 0.25 and End 0.75 give π/2 and 3π/2, so the middle is π/2 + π/2 = π.
                if (beginningOfArc < lengthOfArc)
                {
                    middleOfArc = beginningOfArc + Math.Abs(lengthOfArc - beginningOfArc) * 0.5f;
                }
                else
                {
                    // When the arc wraps past zero, a full turn is added to the end before
                    // halving; Start 0.75 and End 0.25 give 3π/2 + (π/2 + 2π − 3π/2)/2 = 2π, the
                    // same direction as angle 0.
                    middleOfArc = beginningOfArc + (lengthOfArc + 2 * (float)Math.PI - beginningOfArc) * 0.5f;
                }

                // For a circular arc the major offset's length is the radius, so rotating it gives
                // the offsets of the three points from the center.
                Vector3 firstPointOffset = _arc.MajorOffset.Rotate2D(beginningOfArc);
                Vector3 middlePointOffset = _arc.MajorOffset.Rotate2D(middleOfArc);
                Vector3 endPointOffset = _arc.MajorOffset.Rotate2D(lengthOfArc);


                var p1 = Math2D.GetRelativePoint(_arc.Center, firstPointOffset);
                var p2 = Math2D.GetRelativePoint(_arc.Center, middlePointOffset);
                var p3 = Math2D.GetRelativePoint(_arc.Center, endPointOffset);

                return new R2DCircularArc(p1, p2, p3, true);

            }

            if (type == EllipticArcType.EllipticalArc)
            {

                float beginning = _arc.Start * 2 * (float)Math.PI;
                float end = _arc.End * 2 * (float)Math.PI;

                // The elliptical arc receives its angles in radians, converted from the stored
                // fractions.
                return new R2DEllipticalArc(_arc.Center, _arc.Major, _arc.Minor, beginning, end, true);
            }

            return null;

        }

        /// <summary>
        /// Checks run in a fixed order: full range with equal axes is a Circle, full range with
        /// unequal axes is an Ellipse, and any other range is a CircularArc or EllipticalArc
        /// depending on the axis lengths. Full range means Start ≈ 0 and End ≈ 1 within
        /// EqualsWithEps; Start 0, End 0.5 with equal axes returns CircularArc.
        /// </summary>
        private EllipticArcType DetermineTypeOfArc(MathLib.DataHolders.ElArcVals ArcVals)
        {

            if (ArcVals.Start.EqualsWithEps(0) && ArcVals.End.EqualsWithEps(1))
            {

                if (ArcVals.MajorOffset.Length.EqualsWithEps(ArcVals.MinorOffset.Length))
                {
                    return EllipticArcType.Circle;
                }

            }

            if (ArcVals.Start.EqualsWithEps(0) && ArcVals.End.EqualsWithEps(1))
            {
                if (!(ArcVals.MajorOffset.Length.EqualsWithEps(ArcVals.MinorOffset.Length)))
                {
                    return EllipticArcType.Ellipse;
                }
            }

            if (ArcVals.MajorOffset.Length.EqualsWithEps(ArcVals.MinorOffset.Length))
            {
                return EllipticArcType.CircularArc;
            }

            return EllipticArcType.EllipticalArc;
        }


        public IEnumerable<NurbsCurveParameters> ToNURBSParams() => _arc.ToNURBSParams();
    }
}
