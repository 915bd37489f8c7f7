using System;
using System.Linq;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern
{
	[Serializable, QUADATO.Harness.Common.Persistence.SerializedClass("r2_patfill")]
	public class R2DPatternFill : R2DPatternBase
	{
		[NonSerialized]
		protected R2DPatternHatch hatchLine1 = null;

		[NonSerialized]
		protected R2DPatternHatch hatchLine2 = null;

		[NonSerialized]
		protected R2DPatternOutline outline = null;

		#region Constructors

		public R2DPatternFill()
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;

			_Highlightable = true;
			_Selectable = true;
			_TransferSelectionAct = true;
		}

		public R2DPatternFill(Core.Appearance.Pattern ptrn) : base(ptrn)
		{
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;

			_Highlightable = true;
			_Selectable = true;
			_TransferSelectionAct = true;

			// Only this constructor creates children. The parameterless constructor relies on
			// AfterEstablished to find existing ones.
			CreateRenderables();

			Register();
		}

		#endregion Constructors

		protected void CreateRenderables()
		{
			hatchLine1 = new R2DPatternHatch(FillPattern, 0);
			Add(hatchLine1);

			hatchLine2 = new R2DPatternHatch(FillPattern, 1);
			Add(hatchLine2);

			// Only the first outline of the pattern is passed on. p is null when FillPattern is
			// null or has no outlines, because the null-conditional skips the whole chain.
			PatternOutline p = FillPattern?.Outlines.FirstOrDefault();
			outline = new R2DPatternOutline(FillPattern, p);
			Add(outline);
		}

		protected void DeleteRenderables()
		{
			// Each existing child is destroyed and then disposed, but the fields still refer to it
			// afterwards.
			if (hatchLine1 != null)
			{
				hatchLine1.Destroy();
				hatchLine1.Dispose();
			}
			if (hatchLine2 != null)
			{
				hatchLine2.Destroy();
				hatchLine2.Dispose();
			}
			if (outline != null)
			{
				outline.Destroy();
				outline.Dispose();
			}
		}

		#region Overwrite R2DPatternBase

		public override void SetFillPattern(Core.Appearance.Pattern fillPattern)
		{
			base.SetFillPattern(fillPattern);

			UpdateChildren();

			// The children receive the new pattern before the full update of this renderable runs.
			_TryUpdate(RenderableUpdateType.All);
		}

		public override void SetComputedPts(ComputesPts s1, ComputesPts s2, ComputesPts e1, ComputesPts e2, Point3 startPoint, Point3 endPoint)
		{
			base.SetComputedPts(s1, s2, e1, e2, startPoint, endPoint);

			UpdateChildren();
		}

		public void SetObesity(float obesity)
		{
			outline.Obesity = obesity;
		}

		/// <summary>
		/// This hides the base method with new, so a call made through an R2DPatternBase reference
		/// sets only this object's flag and does not reach the children.
		/// </summary>
		public new void SetValidBR(bool validBr)
		{
			validBR = validBr;

			if (outline != null)
			{
				outline.SetValidBR(validBr);
			}

			if (hatchLine1 != null)
			{
				hatchLine1.SetValidBR(validBr);
			}

			if (hatchLine2 != null)
			{
				hatchLine2.SetValidBR(validBr);
			}
		}

		protected override void Create()
		{
			base.Create();
		}

		private void UpdateChildren()
		{
			UpdateChild(hatchLine1);
			UpdateChild(hatchLine2);
			UpdateChild(outline);
		}

		private void UpdateChild(R2DPatternBase patternBase)
		{
			if (patternBase == null)
			{
				return;
			}

			// When this fill is disabled, or a parent channel has its own pattern, the child's
			// Disable is set before its geometry arrives. The update that SetComputedPts triggers
			// then runs in that state. The assignment after it copies Disable in every case.
			if (Disable || IsPatternSetInParentChannel)
			{
				patternBase.Disable = Disable;
			}

			patternBase.Visible = Visible;
			patternBase.SetFillPattern(FillPattern);
			// The child receives the same four point sets and end points, so all children outline
			// the same region.
			patternBase.SetComputedPts(_cptsS1, _cptsS2, _cptsE1, _cptsE2, _startPoint, _endPoint);
			patternBase.Disable = Disable;
		}

		public override bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				// Changing Visible, and likewise Disable, re-sends the pattern and geometry to
				// every child as well.
				base.Visible = value;
				UpdateChildren();
			}
		}

		public override void FlipPoints(FlipMethod flip, Point3 center)
		{

		}

		public override bool Disable
		{
			get
			{
				return base.Disable;
			}
			set
			{
				base.Disable = value;
				UpdateChildren();
			}
		}

		/// <summary>
		/// Hatch children are taken in Children order: the first becomes hatchLine1 and any later
		/// one is stored in hatchLine2.
		/// </summary>
		public override void AfterEstablished()
		{
			base.AfterEstablished();

			foreach (IRenderable child in Children.OfType<R2DPatternHatch>())
			{
				if (hatchLine1 == null)
				{
					hatchLine1 = (R2DPatternHatch)child;
				}
				else
				{
					hatchLine2 = (R2DPatternHatch)child;
				}
			}

			outline = Children.OfType<R2DPatternOutline>().FirstOrDefault();
		}
		#endregion
	}
}
