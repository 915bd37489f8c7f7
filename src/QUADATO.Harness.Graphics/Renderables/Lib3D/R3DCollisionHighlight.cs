/*
 * Builds a translucent highlight around collision intersection polylines: a unit sphere is scaled
 * and moved to enclose all intersection points, and the polylines are drawn inside it as dotted
 * lines. The constructor finds the average of the points and the largest distance from it, then
 * pads that radius. The polylines are mapped into the sphere's unit space so that the renderable's
 * Scale and Translation put them back at their world positions. A static helper groups polylines
 * whose padded bounding spheres lie near each other, and each group it returns has the
 * constructor's input type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	public class R3DCollisionHighlight : BaseRenderable_New
	{
		const float ALPHA = 0.4f;
		const float LSIZE = 2f;
		const float SIZEMULT = 1.3f; // "padding" for bounding sphere
		const float MERGEFACT = 2f;
		const int QUALITY = 2;
		const double MIN_SPHERE_RADIUS = 0.001;

		public R3DCollisionHighlight(Point3ListList intersect, FlexColor color, IRenderableParams param)
			: base(param)
		{
			var all = intersect.SelectMany(pl => pl).ToPoint3List();
			var center = all.Average();
			// The radius is the distance of the farthest point from the average, padded by 30%, so
			// a farthest distance of 10 gives 13.
			var radius = all.Select(p => Math3D.DistanceD(p, center)).Max() * SIZEMULT;
			// The floor keeps a single-point or coincident intersection at a nonzero scale and
			// keeps the 1/radius below finite.
			radius = Math.Max(radius, MIN_SPHERE_RADIUS);

			_SceneNode.Geometries.AddRange(CreateLineGeometries(intersect, center, radius));
			Style = new Style("CollHighlight")
				.ChangeDiffuse(color, true)
				.ChangeLineColor(color)
				.ChangeAlpha(ALPHA)
				.ChangeLinePattern(LPattern.Dotted, false);

			Scale = (float)radius * Vector3.Ones;
			Translation = center;
		}

		static IEnumerable<Geometry> CreateLineGeometries(IEnumerable<IEnumerable<Point3>> intersect, Point3 center, double radius)
		{
			// Maps world points into the sphere's local unit space, undoing the Scale and
			// Translation set in the constructor.
			var m = Matrix4.FromScale(1f / (float) radius * Vector3.Ones) * Matrix4.FromTranslation(-1f * center);
			return intersect.Select(pl => new PolylineFlatGeometryFixed(m * pl.ToPoint3List(), LSIZE));
		}

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			yield return new SphereGeometry();
		}

		/// <summary>
		/// groups near polylines using bounding sphere algorithm
		/// </summary>
		public static IEnumerable<Point3ListList> MergeIntersectionPolylines(IEnumerable<Point3List> intersect)
		{
			var spheres = new List<Sphere>();
			var polylines = new List<Point3ListList>();

			//compute bounding spheres for each polyline and add them to the result

			foreach (var pl in intersect)
			{
				// Each polyline needs at least one point, since its first element seeds the
				// bounds.
				var min = pl[0]; var max = pl[0];

				for (int i = 1; i < pl.Count; i++)
				{
					if (min.X > pl[i].X) min.X = pl[i].X;
					if (max.X < pl[i].X) max.X = pl[i].X;
					if (min.Y > pl[i].Y) min.Y = pl[i].Y;
					if (max.Y < pl[i].Y) max.Y = pl[i].Y;
					if (min.Z > pl[i].Z) min.Z = pl[i].Z;
					if (max.Z < pl[i].Z) max.Z = pl[i].Z;
				}

				// The sphere sits at the midpoint of the axis-aligned box, with half the box
				// diagonal as its radius, padded by SIZEMULT.
				spheres.Add(new Sphere(0.5f * (max + min), Math3D.Distance(max, min) * 0.5f * SIZEMULT));
				polylines.Add(new Point3ListList(new[] { pl }));
			}

			//merge until no more merge needed

			var newPolylines = new List<Point3ListList>();
			for (var i = 0; i < spheres.Count; i++)
			{
				var newSpheres = new List<Sphere>(spheres.Count);
				var mergeSpheres = new List<Sphere>(spheres.Count);
				newPolylines = new List<Point3ListList>(polylines.Count);
				var lines = new Point3ListList(polylines.Count);

				for (int k = 0; k < spheres.Count; k++)
				{
					// Two spheres count as near when their centers are closer than twice their
					// summed radii; sphere i always matches itself.
					if (Math3D.Distance(spheres[i].center, spheres[k].center) < MERGEFACT * (spheres[i].radius + spheres[k].radius))
					{
						mergeSpheres.Add(spheres[k]);
						lines.AddRange(polylines[k]);
					}
					else
					{
						newSpheres.Add(spheres[k]);
						newPolylines.Add(polylines[k]);
					}
				}

				// Only sphere i matched, so there is nothing to merge.
				if (mergeSpheres.Count <= 1) continue;

				var s = new Sphere();
				s.center = Point3.Zero;
				s.radius = 0;

				foreach (var x in mergeSpheres) s.center += x.center;
				s.center = s.center / mergeSpheres.Count;
				foreach (var x in mergeSpheres)
				{
					// Strips the padding from each radius and adds half of that sphere's distance
					// to the merged center.
					float r = 0.5f * Math3D.Distance(x.center, s.center) + x.radius / SIZEMULT; // 1/2 distance and padding
					if (s.radius < r) s.radius = r;
				}
				s.radius *= SIZEMULT;

				newSpheres.Add(s);
				newPolylines.Add(lines);

				spheres = newSpheres;
				polylines = newPolylines;

				// The scan restarts because the merged sphere may now reach others, and it ends
				// because each merge lowers the sphere count.
				if (mergeSpheres.Count > 1) i = -1; //start loop from beginning
			}

			return polylines;
		}
	}
}
