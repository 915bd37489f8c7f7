/*
 * Abstract flat polyline holding a serialized point list and a float Width in the inherited
 * _width; its setters notify through RaisePropertyChanged, while the polygon and NURBS bases use
 * OnPropertyChanged.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	public abstract class PolylineFlatGeometry : FlatGeometry
	{
		[SerializedAttribute("pts")]
		protected Point3List _points;

		public float Width
		{
			get { return _width; }
			set
			{
				_width = value;
				RaisePropertyChanged("Width");
			}
		}

		public Point3List Points
		{
			get { return _points; }
			set
			{
				_points = value;
				RaisePropertyChanged("Points");
			}
		}

		public PolylineFlatGeometry() { }

		/// <summary>
		/// Stores the given list as is; unlike PolygonGeometryBase, it does not convert the input
		/// through ToPoint3List.
		/// </summary>
		public PolylineFlatGeometry(Point3List points, float width)
		{
			_points = points;
			_width = width;
		}
	}
}
