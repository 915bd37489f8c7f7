/*
 * Draws one line of a fill pattern, chosen by PtLnIndex in FillPattern.Lines, as straight hatch
 * segments inside the region from RegionPoints. Create rotates the region and the bend centers so
 * the segment lies along the X axis. Hatching.GenerateLinePoints then yields point pairs in that
 * frame, and Create rotates them back and inserts each pair as a line. Nothing is drawn when the
 * geometry is unset, the pattern is missing, or the line is not enabled.
 */
using System.Collections.Generic;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Algorithms;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using Color3 = QUADATO.Harness.MathLib.Styling.Color3;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern
{
	[QUADATO.Harness.Common.Persistence.SerializedClass("r2_pathatch")]
	public class R2DPatternHatch : R2DPatternBase
	{
		[QUADATO.Harness.Common.Persistence.Serialized("ptLineIndex")]
		protected int PtLnIndex;

		/// <summary>
		/// This is null when no pattern is set, and Create then returns early.
		/// </summary>
		private PatternLine PtrnLn => FillPattern == null ? null : FillPattern.Lines[PtLnIndex];

		#region Constructors

		public R2DPatternHatch()
		{
			_ContentType = GRAPH_TYPE.LINE;
		}

		public R2DPatternHatch(Core.Appearance.Pattern ptrn, int patternLineIndex) : base(ptrn)
		{
			_ContentType = GRAPH_TYPE.LINE;
			PtLnIndex = patternLineIndex;
			_TreeNodeVisible = false;
			Register();
		}
		#endregion


		protected override void Create()
		{
			if (RegionPoints == null)
			{
				return;
			}

			if (PtrnLn == null)
			{
				return;
			}

			// A line whose Enabled has no value counts as disabled.
			if (!PtrnLn.Enabled.HasValue || !PtrnLn.Enabled.Value)
			{
				return;
			}

			base.Create();

			Point3List pts;
			Point3List regionPts = RegionPoints;
			// Bend centers and radii are listed in the order S2, S1, E1, E2, the same order in
			// which RegionPoints walks the sides.
			Point3List sePoints = new Point3List { _cptsS2.BendC, _cptsS1.BendC, _cptsE1.BendC, _cptsE2.BendC };
			List<float> rayRotation = new List<float>(new[] { _cptsS2.BendR, _cptsS1.BendR, _cptsE1.BendR, _cptsE2.BendR });

			// Only the Z component is kept from the rotation that maps the vector between the two
			// end points onto the X axis. The hatch frame therefore differs from the drawing frame
			// by an in-plane turn alone.
			Matrix4 tmRotation = Matrix4.FromRotation(Vector3.UnitZ * Matrix4.FromRotation(new Vector3(_endPoint, _startPoint), Vector3.UnitX).Rotation.z);

			regionPts = tmRotation * regionPts;
			sePoints = tmRotation * sePoints;

			bool bStartSp = !IsStartRounded();
			bool bEndSp = !IsEndRounded();
			// The two centers of an end are compared only when that end is rounded. On a square
			// end both flags stay false.
			bool bStrtIdentical = !bStartSp && Math3D.PointEqual(_cptsS1.BendC, _cptsS2.BendC);
			bool bEndIdentical = !bEndSp && Math3D.PointEqual(_cptsE2.BendC, _cptsE1.BendC);

			// An angle, spacing, thickness or offset that is not set counts as 0 in SI units.
			float angle = 0;
			if (PtrnLn.Angle.HasValue)
			{
				angle = PtrnLn.Angle.Value.SIValue;
			}

			float spacing = 0;
			if (PtrnLn.Spacing.HasValue)
			{
				spacing = PtrnLn.Spacing.Value.SIValue;
			}

			float thickness = 0;
			if (PtrnLn.Thickness.HasValue)
			{
				thickness = PtrnLn.Thickness.Value.SIValue;
			}

			float offset = 0;
			if (PtrnLn.Offset.HasValue)
			{
				offset = PtrnLn.Offset.Value.SIValue;
			}

			pts = Hatching.GenerateLinePoints(regionPts, sePoints, rayRotation, angle, spacing, bStartSp, bEndSp, bStrtIdentical, bEndIdentical, offset);

			if (PtrnLn.Color.HasValue)
			{
				Color3 cr = PtrnLn.Color.Value;
				_Color = new FlexColor(cr.R, cr.G, cr.B);
				GraphicsLibrary.Instance.SetColor(GRAPH_TYPE.ALL, Color);
			}
			if (Visible && !Disable)
			{
				GraphicsLibrary.Instance.SetLineWidth(thickness, true);
				GraphicsLibrary.Instance.SetLinePattern(LPattern.SOLID, LCap.SQUARE, LCap.SQUARE);

				// The generated points are rotated back with the inverse matrix, so they land in
				// drawing coordinates.
				pts = tmRotation.Inverse() * pts;

				for (int i = 0; i < pts.Count - 1; i += 2)
				{
					GraphicsLibrary.Instance.InsertLine(pts[i], pts[i + 1]);
				}

				// When the bend radius is invalid, the color is set to red. This happens after the
				// lines and the color call above.
				if (!validBR)
				{
					_Color = FlexColor.Red;
				}
			}
		}

		#region Overwrite R2DPatternBase

		public override void FlipPoints(FlipMethod flip, Point3 center) { }

		#endregion
	}
}
