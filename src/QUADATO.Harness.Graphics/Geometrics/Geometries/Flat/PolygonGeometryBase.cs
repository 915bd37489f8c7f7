/*
 * Base for flat polygons: a serialized point list, a float LineWeight held in the inherited
 * _width, and an origin set through RotationZ; each setter raises a change notification naming
 * what changed.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	public abstract class PolygonGeometryBase : FlatGeometry
	{
		[SerializedAttribute("pts")]
		protected Point3List _points;

		public float LineWeight
		{
			get => _width;
			set
			{
				_width = value;
				OnPropertyChanged("LineWeight");
			}
		}

		/// <summary>
		/// Out-of-range reads return Point3.Invalid, and out-of-range writes are dropped silently;
		/// a valid write to index 1 raises "Point 1".
		/// </summary>
		public Point3 this[int index]
		{
			get => null == _points || index < 0 || index >= _points.Count ? Point3.Invalid : _points[index];
			set
			{
				if (null != _points && index >= 0 && index < _points.Count)
				{
					_points[index] = value;
					OnPropertyChanged("Point {0}".FormatMe(index));
				}
			}
		}

		public Point3List Points
		{
			get => _points;
			set
			{
				_points = value;
				OnPropertyChanged("Points (all)");
			}
		}

		/// <summary>
		/// Gets and sets the inherited _origin point, and announces the change as "Origin".
		/// </summary>
		public Point3 RotationZ
		{
			get => _origin;
			set
			{
				_origin = value;
				OnPropertyChanged("Origin");
			}
		}

		protected PolygonGeometryBase() { }

		/// <summary>
		/// Places the polygon at Point3.Zero with zero rotation.
		/// </summary>
		protected PolygonGeometryBase(IEnumerable<Point3> points, float width)
			: this(points, width, Point3.Zero, 0f) { }

		protected PolygonGeometryBase(IEnumerable<Point3> points, float width, Point3 origin, float rotationZ)
			: base(true, origin, rotationZ, width) => _points = points.ToPoint3List();
	}
}
