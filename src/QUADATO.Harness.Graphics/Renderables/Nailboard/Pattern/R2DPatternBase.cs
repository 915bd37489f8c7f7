/*
 * Base class for renderables that draw a fill pattern inside a region bounded at each end by two
 * computed point sets and an end point. SetComputedPts stores that geometry and requests a
 * geometry update. RegionPoints then turns it into one ordered outline: the S2 side, the start
 * point, the S1 side, then the E1 side, the end point and the E2 side. Where an end is rounded,
 * bend points are inserted on that end's sides. IsPatternSetInParentChannel walks up the parent
 * chain to the nearest R2DChannel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern
{
	public abstract class R2DPatternBase : BaseTransform2DVHSyncRenderable
	{
		[QUADATO.Harness.Common.Persistence.Serialized("fillPattern")]
		protected Core.Appearance.Pattern FillPattern;

		/// <summary>
		/// The four computed point sets and the end points are not persisted. They hold data only
		/// once SetComputedPts has been called.
		/// </summary>
		[NonSerialized]
		protected ComputesPts _cptsS1;

		[NonSerialized]
		protected ComputesPts _cptsS2;

		[NonSerialized]
		protected ComputesPts _cptsE1;

		[NonSerialized]
		protected ComputesPts _cptsE2;

		[NonSerialized]
		protected Point3 _startPoint;

		[NonSerialized]
		protected Point3 _endPoint;

		[NonSerialized]
		protected bool validBR;

		#region Constructors

		protected R2DPatternBase()
		{
			_Highlightable = true;
			_Selectable = true;
			_TransferSelectionAct = true;

			validBR = true;
		}

		protected R2DPatternBase(Core.Appearance.Pattern ptrn)
		{
			FillPattern = ptrn;

			_Highlightable = true;
			_Selectable = true;
			_TransferSelectionAct = true;

			validBR = true;

			// Only this constructor requests a full update; the parameterless one does not.
			_TryUpdate(RenderableUpdateType.All);
		}

		#endregion Constructors

		public void SetValidBR(bool validBr)
		{
			validBR = validBr;
		}

		public virtual void SetComputedPts(ComputesPts s1, ComputesPts s2, ComputesPts e1, ComputesPts e2, Point3 startPoint, Point3 endPoint)
		{
			_cptsS1 = s1;
			_cptsS2 = s2;
			_cptsE1 = e1;
			_cptsE2 = e2;

			_startPoint = startPoint;
			_endPoint = endPoint;

			// Only the geometry is updated here; the pattern and flags are left as they are.
			_TryUpdate(RenderableUpdateType.Geometry);
		}

		public virtual void SetFillPattern(Core.Appearance.Pattern fillPattern)
		{
			FillPattern = fillPattern;
		}

		protected Point3List RegionPoints
		{
			get
			{
				// When all four cross points equal Point3.Zero, the geometry counts as not yet
				// computed and null is returned. R2DPatternHatch.Create stops on that null.
				if (_cptsS1.CrossPt == Point3.Zero && _cptsS2.CrossPt == Point3.Zero &&
					_cptsE1.CrossPt == Point3.Zero && _cptsE2.CrossPt == Point3.Zero)
				{
					return null;
				}

				Point3List pts = new Point3List();

				// If either side of an end is rounded, both sides of that end get two bend points,
				// so the count stays fixed. With no rounded end there are 6 points, with one
				// rounded end 10, and with both 14.
				bool bStart = IsStartRounded();
				bool bEnd = IsEndRounded();

				if (bStart)
				{
					pts.AddRange(GetRegionForBend(_cptsS2));
				}

				pts.Add(_cptsS2.CrossPt);
				pts.Add(_startPoint);
				pts.Add(_cptsS1.CrossPt);

				if (bStart)
				{
					// The S1 bend points are reversed so that they mirror the S2 order. The
					// outline then runs bend, cross point, start point, cross point, bend without
					// doubling back.
					pts.AddRange(GetRegionForBend(_cptsS1).Reverse());
				}

				if (bEnd)
				{
					pts.AddRange(GetRegionForBend(_cptsE1));
				}

				pts.Add(_cptsE1.CrossPt);
				pts.Add(_endPoint);
				pts.Add(_cptsE2.CrossPt);

				if (bEnd)
				{
					pts.AddRange(GetRegionForBend(_cptsE2).Reverse());
				}

				return pts;
			}
		}

		private IEnumerable<Point3> GetRegionForBend(ComputesPts compPts)
		{
			// A rounded side yields its BendPt, then the point Math2D.GetRelativePoint gives for
			// the bend center, cross point and bend radius. A side that is not rounded yields its
			// cross point twice, so every side fills two slots.
			if (IsRounded(compPts))
			{
				yield return compPts.BendPt;
				yield return Math2D.GetRelativePoint(compPts.BendC, compPts.CrossPt, compPts.BendR);
			}
			else
			{
				yield return compPts.CrossPt;
				yield return compPts.CrossPt;
			}
		}

		protected bool IsStartRounded()
		{
			return IsRounded(_cptsS1) || IsRounded(_cptsS2);
		}

		protected bool IsEndRounded()
		{
			return IsRounded(_cptsE1) || IsRounded(_cptsE2);
		}

		private static bool IsRounded(ComputesPts compPts)
		{
			// A side counts as rounded only if both its bend point and its bend center are valid.
			return compPts.BendPt.IsValid() && compPts.BendC.IsValid();
		}

		protected bool IsPatternSetInParentChannel
		{
			get
			{
				IRenderable parent = Parent;

				// This stops at the first R2DChannel or at the root. The result is true only if a
				// channel was found and it has a FillPattern.
				while (parent != null && !(parent is R2DChannel))
				{
					parent = parent.Parent;
				}

				if (parent is R2DChannel channel && channel.FillPattern != null)
				{
					return true;
				}

				return false;
			}
		}
	}
}
