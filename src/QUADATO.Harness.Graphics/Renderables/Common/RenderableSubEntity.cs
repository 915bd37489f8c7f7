using System.Collections.Generic;

using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.MathLib.Geometries;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
	///<summary>Renderable sub-entity like hatch</summary>
	public class RenderableSubEntity
	{
		///<summary>Edge edge</summary>
		public Edge Edge;

		///<summary>Plane. For ease of use.</summary>
		public Plane Plane;

		///<summary>Face centroid</summary>
		public Point3 Center;

		///<summary>Point list consisting of points</summary>
		public Point3List Points;

		///<summary>Offsets in point list. Ie. it is array of polygons, where Points and Offsets[i+1]-Offset[i] gives count of points for i-th polygon and Offset[i] gives index into the index</summary>
		public List<int> Offsets;

		///<summary>The geometry</summary>
		public Geometry Geometry;

		///<summary>Constructor</summary>
		///<param name="plane">Plane</param>
		///<param name="center">Center</param>
		///<param name="pts">Points</param>
		///<param name="offsets">Offsets</param>
		public RenderableSubEntity(Plane plane, Point3 center, Point3List pts, List<int> offsets)
		{
			// Edge and Geometry are left null.
			Plane = plane;
			Center = center;
			// Points are copied into a new list, so later changes to the caller's list do not show
			// here. A null input gives an empty list.
			Points = new Point3List();
			if (pts != null)
				Points.AddRange(pts);
			// Example: offsets [0, 4, 7] with 9 points give polygon 0 as points 0-3, polygon 1 as
			// 4-6 and the last as 7-8.
			Offsets = new List<int>();
			if (offsets != null)
				Offsets.AddRange(offsets);
		}
	}
}
