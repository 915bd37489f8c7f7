/*
 * Holds the serialized definition of a flat NURBS curve: degree, start and end angles, weights,
 * knots and control points, plus a float line weight kept in the inherited _width. Each setter
 * stores its value and then raises a change notification, and IsValid checks that the counts fit
 * together.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.MathLib.Extensions;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	public abstract class NurbsCurveGeometryBase : FlatGeometry
	{
		[SerializedAttribute("degr")]
		protected int _degree;

		[SerializedAttribute("sa")]
		protected float _startAng;

		[SerializedAttribute("ea")]
		protected float _endAng;

		[SerializedAttribute("w")]
		protected RealList _weights;

		[SerializedAttribute("kn")]
		protected RealList _knots;

		[SerializedAttribute("cps")]
		protected Point3List _cpoints;

		/// <summary>
		/// Reads outside 0..Count-1, or with no control-point list, return Point3.Invalid instead
		/// of throwing; such writes are ignored and raise no notification. A valid write to index 2
		/// raises "ControlPoint 2".
		/// </summary>
		public Point3 this[int index]
		{
			get
			{
				if (index < 0 || null == _cpoints || index >= _cpoints.Count)
					return Point3.Invalid;

				return _cpoints[index];
			}
			set
			{
				if (index < 0 || null == _cpoints || index >= _cpoints.Count)
					return;

				_cpoints[index] = value;
				OnPropertyChanged("ControlPoint {0}".FormatMe(index));
			}
		}

		public int Degree
		{
			get => _degree;
			set
			{
				_degree = value;
				OnPropertyChanged("Degree");
			}
		}

		public float StartAngle
		{
			get => _startAng;
			set
			{
				_startAng = value;
				OnPropertyChanged("Start");
			}
		}

		public float EndAngle
		{
			get => _endAng;
			set
			{
				_endAng = value;
				OnPropertyChanged("End");
			}
		}

		/// <summary>
		/// Returns the live list, so edits made through it raise no change notification, unlike
		/// edits made through the indexer.
		/// </summary>
		public Point3List ControlPoints => _cpoints;

		public RealList Weights
		{
			get => _weights;
			set
			{
				_weights = value;
				OnPropertyChanged("Weights");
			}
		}

		public RealList Knots
		{
			get => _knots;
			set
			{
				_knots = value;
				OnPropertyChanged("Knots");
			}
		}

		public float LineWeight
		{
			get => _width;
			set
			{
				_width = value;
				OnPropertyChanged("LineWeight");
			}
		}

		protected NurbsCurveGeometryBase() { }

		protected NurbsCurveGeometryBase(int degree, IEnumerable<Point3> ctrlPoints, IEnumerable<float> weights, IEnumerable<float> knots, float startAngle, float endAngle, float lineWeight)
				: base(true, lineWeight)
		{
			_degree = degree;
			// Null inputs become empty lists, so after this constructor none of the three lists is
			// null.
			_cpoints = ctrlPoints.EmptyIfNull().ToPoint3List();
			_weights = weights.EmptyIfNull().ToRealList();
			_knots = knots.EmptyIfNull().ToRealList();
			_startAng = startAngle;
			_endAng = endAngle;
		}

		/// <summary>
		/// The knot count must equal the number of control points plus degree plus one; for
		/// example, degree 3 with 4 control points needs 8 knots. Weights may be empty or one per
		/// control point.
		/// </summary>
		public bool IsValid()
		{
			var cpoints = _cpoints.Count;
			var min = _degree + 1; //min

			return _degree > 0 &&
				_startAng >= 0 &&
				_endAng >= 0 &&
				(_weights.Count == 0 || _weights.Count == cpoints) &&
				cpoints >= min &&
				_knots.Count == min + cpoints;
		}
	}
}
