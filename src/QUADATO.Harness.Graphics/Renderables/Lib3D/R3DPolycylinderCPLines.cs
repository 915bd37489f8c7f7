/*
 * Keeps a set of dashed line geometries that show the local direction at each control point of a
 * polycylinder. Each CPLineData gives two segments: one from the midpoint toward the previous
 * point up to the point, and one from the point to the midpoint toward the next point. UpdateLines
 * flattens these segments and matches them one-to-one, in order, against the cached line
 * geometries. It reuses existing geometries and then adds or removes geometries on the scene node
 * so the counts match. The `_geometries` list and `Node.Geometries` are changed together so they
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
	[SerializedClass("r3_pcLines")]
	public class R3DPolycylinderCPLines : R3DBaseTransformRenderable, IPropagatePropStopper
	{
		#region Fields
		[NonSerialized]
		private List<LineFlatGeometryFixed> _geometries;
		#endregion

		#region Constructors
		public R3DPolycylinderCPLines()
		{
		}

		public R3DPolycylinderCPLines(IEnumerable<CPLineData> controlPoints, IRenderableParams param)
			: base(param)
		{
			// Needs `_geometries` to be non-null by this point, because UpdateLines reads its
			// Count.
			UpdateLines(controlPoints);
		}
		#endregion

		#region Public Properties
		public override FlexColor Color
		{
			get
			{
				if (Style == null || Style.LineColor == null)
					return FlexColor.Invalid;

				// Alpha is always forced to 1, whatever alpha the style holds.
				return new FlexColor(Style.LineColor.Value, 1f);
			}
			set
			{
				var created = Style == null;
				// With no style yet, a temporary one is made only so a dashed, coloured copy can
				// be derived from it; that temporary is disposed below.
				var s = Style ?? new Style("pCylLines");

				using (var ns = s.ChangeLinePattern(LPattern.Dashed, true).ChangeLineColor(value, false))
					Style = ns;

				if (created)
					s.Dispose();
			}
		}
		#endregion

		#region R3DBaseTransformRenderable Implementation
		protected override RENDERABLE_TYPE RenderableType => RENDERABLE_TYPE.r3_pcLines;

		protected override IEnumerable<Geometry> CreateGeometries()
		{
			if (_geometries == null)
				_geometries = new List<LineFlatGeometryFixed>();

			return _geometries;
		}

		protected override void SetUpGeometries()
		{
			if (_geometries == null)
				_geometries = Node.Geometries.OfType<LineFlatGeometryFixed>().ToList();
		}

		protected override string GetGeneratedName(string defaultName = null)
		{
			return "Rnd: Polycylinder Lines";
		}

		#endregion

		#region Methods

		/// <summary>
		/// Example: three CPLineData give six segments. With four geometries cached, the first four
		/// get new ends and two are added. With eight cached, indices 7 and 6 are removed, going
		/// from the back.
		/// </summary>
		public void UpdateLines(IEnumerable<CPLineData> data)
		{
			var blist = data.SelectMany(d => d.LineCoords).ToList();
			var cnt = _geometries.Count;
			var cnt1 = blist.Count;
			int i;
			for (i = 0; i < cnt && i < cnt1; ++i)
			{
				_geometries[i].Start = blist[i].Item1;
				_geometries[i].End = blist[i].Item2;
			}

			if (i < cnt1)
			{
				for (; i < cnt1; ++i)
				{
					var g = new LineFlatGeometryFixed(blist[i].Item1, blist[i].Item2, 1);
					_geometries.Add(g);
					Node.Geometries.Add(g);
				}
			}
			else
			{
				// Walks backward so that RemoveAt does not shift the indices still to be removed.
				for (var j = cnt - 1; j >= i; --j)
				{
					Node.Geometries.Remove(_geometries[j]);
					_geometries.RemoveAt(j);
				}
			}
		}

		#endregion

		#region IPropagatePropStopper Members
		public bool CanSetProp(string propname)
		{
			// Stops a "material" property from propagating into these lines; every other name is
			// allowed.
			return !propname.Match("material");
		}

		#endregion

		public class CPLineData
		{
			private Point3 _prevPt;
			private Point3 _point;
			private Point3 _nextPt;

			public CPLineData(Point3 prevPoint, Point3 point, Point3 nextPoint)
			{
				_prevPt = prevPoint;
				_point = point;
				_nextPt = nextPoint;
			}

			public IEnumerable<Tuple<Point3, Point3>> LineCoords
			{
				get
				{
					// Example: prev (0,0,0), point (2,0,0) and next (2,2,0) give (1,0,0)-(2,0,0)
					// and then (2,0,0)-(2,1,0).
					yield return new Tuple<Point3, Point3>(0.5f * (_prevPt + _point), _point);
					yield return new Tuple<Point3, Point3>(_point, 0.5f * (_point + _nextPt));
				}
			}
		}
	}
}
