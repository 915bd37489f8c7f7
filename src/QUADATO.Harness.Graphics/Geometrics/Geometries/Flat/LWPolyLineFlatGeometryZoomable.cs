/*
 * Exposes the float _width of LWPolyLineFlatGeometry unchanged as LineWeight for the zoomable line
 * contract, persisted under the tag g_lwpolylinezoom.
 */
using System;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_lwpolylinezoom")]
	public class LWPolyLineFlatGeometryZoomable : LWPolyLineFlatGeometry, IZoomableLineGeometry
	{
		public float LineWeight
		{
			get { return _width; }
			set
			{
				_width = value;
				// The change is raised under the name "Weigth", so listeners filtering by property
				// name must match that exact string.
				RaisePropertyChanged("Weigth");
			}
		}

		public LWPolyLineFlatGeometryZoomable() { }

		public LWPolyLineFlatGeometryZoomable(Point3ListList pointsListList, ArcValList avlist, float width)
			: base(pointsListList, avlist, width) { }
	}
}
