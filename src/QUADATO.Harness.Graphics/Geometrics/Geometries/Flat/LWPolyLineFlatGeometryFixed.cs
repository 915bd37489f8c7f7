/*
 * Exposes the float _width of LWPolyLineFlatGeometry as a whole-number LineWidth for the
 * window-fixed line contract, persisted under the tag g_lwpolylinefixed; both constructors leave
 * all setup to the base class.
 */
using System;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_lwpolylinefixed")]
	public class LWPolyLineFlatGeometryFixed : LWPolyLineFlatGeometry, IWindowFixedLineGeometry
	{
		public int LineWidth
		{
			// Convert.ToInt32 rounds half to even, so a stored width of 2.5 reads back as 2 and
			// 3.5 as 4.
			get { return Convert.ToInt32(_width); }
			set
			{
				_width = Convert.ToSingle(value);
				RaisePropertyChanged("Weigth");
			}
		}

		public LWPolyLineFlatGeometryFixed() { }
		public LWPolyLineFlatGeometryFixed(Point3ListList pointsListList, ArcValList avlist, float width)
			: base(pointsListList, avlist, width) { }
	}
}
