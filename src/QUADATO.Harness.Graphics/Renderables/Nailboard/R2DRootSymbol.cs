/*
 * Groups child primitives into one symbol that moves, flips and hooks up as a unit. Key points are
 * gathered from the children, leaving out arc centers, and reduced to extreme points. A single
 * grip at the local origin exists only when there are children, and dragging it sets the
 * translation. Flipping is passed on to the children, and the hook-up point is the topmost key
 * point mapped to world space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard {
	[Serializable]
	[SerializedClass("r2_rootsy")]
	public class R2DRootSymbol : R2DRoot {

		/// <summary/>
		public R2DRootSymbol() { }

		/// <param name="register"/>
		public R2DRootSymbol(bool register) {
			if (register)
				Register();
		}

		#region def/operator

		/// <inheritdoc />
		public override Point3List ControlPoints {
			get { return base.ControlPoints; }
			set {
				base.ControlPoints = value;
				// Grips are refreshed right after the new control points are stored, so they match
				// them.
				UpdateGripPoints();
			}
		}

		#endregion

		#region Grip/Key-points offset

		/// <inheritdoc />
		public override void RepositionPoints() {

		}

		/// <inheritdoc />
		public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation) {
			// grip point to translate the whole symbol
			Translation = (Vector3)WLocation;
		}

		#endregion

		protected override void CreateKeyPoints() {
			base.CreateKeyPoints();

			Point3List interestingPoints = new Point3List();
			foreach (var child in Children) {
				if (child is R2DCircularArc cArc) {
					// Arc centers are excluded so only points on the arc itself count toward the
					// extremes.
					interestingPoints.AddRange(cArc.KeyPoints.Where(kP => !kP.EqualsWithEps(cArc.Center)));	// suppress center
				}
				else if (child is R2DEllipticalArc eArc) {
					interestingPoints.AddRange(eArc.KeyPoints.Where(kP => !kP.EqualsWithEps(eArc.Center)));
				}
				else if (child is ITransformRenderable child1) {
					interestingPoints.AddRange(((IWithAbsolutPositionedKeypoints)child1).KeyPoints);
				}
			}

			_KeyPoints.AddRange(FindExtremeKeyPoints(interestingPoints));
		}

		protected override void CreateGripPoints() {
			base.CreateGripPoints();

			if (this.ChildCount > 0) {
				// grip point on insert point
				_GripPoints.Add(Point3.Zero, Grip2DOption.eStrechXY);
			}

			UpdateGripPoints();
		}

		/// <inheritdoc />
		public override void FlipPoints(FlipMethod flip, Point3 center) {
			foreach (IRenderable child in Children) {
				if (child is BaseTransform2DVHSyncRenderable trf) {
					// The flip center arrives in world coordinates, and the inverse transform maps
					// it into this symbol's local frame before each child flips.
					trf.FlipPoints(flip, _pTransform.Matrix.Inverse() * center);
				}
			}
		}

		/// <inheritdoc />
		public override Point3 GetOptimalHookUpPoint(HookUpOption option) {
			if (_KeyPoints != null && _KeyPoints.Count > 0) {
				// Starting at float.MinValue lets the first key point win. With equal Y the
				// earlier point is kept, so (0,2), (3,5), (1,5) gives (3,5).
				Point3 maxPoint = new Point3(0f, float.MinValue, 0f);
				foreach (Point3 keyPt in _KeyPoints)
					if (keyPt.Y > maxPoint.Y)
						maxPoint = keyPt;
				return _pTransform.Matrix * maxPoint;
			}

			return base.GetOptimalHookUpPoint(option);
		}

		/// <inheritdoc />
		public RenderableActionType DisabledActionsChildren {
			get {
				RenderableActionType da = RenderableActionType.None;
				// The flags are OR-ed, so an action counts as disabled if any child disables it.
				// With no children the result stays None.
				foreach (var child in Children)
					da |= child.DisabledActions;
				return da;
			}
		}
	}
}
