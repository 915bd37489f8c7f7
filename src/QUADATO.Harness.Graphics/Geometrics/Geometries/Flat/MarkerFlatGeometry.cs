/*
 * Abstract marker base that stores its origin point and width in the FlatGeometry fields _origin
 * and _width; subclasses add the fixed or zoomable width contract.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Geometrics.Geometries.Flat
{
	[Serializable]
	[SerializedClass("g_flatmarker")]
	public abstract class MarkerFlatGeometry : FlatGeometry
	{
		public MarkerFlatGeometry() { }

		public MarkerFlatGeometry(Point3 origin, float width)
		{
			_origin = origin;
			_width = width;
		}
	}
}
