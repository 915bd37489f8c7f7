/*
 * Draws a shrink-tubing outline as one or two offset polylines around an editable closed polygon
 * held in local coordinates. The polygon starts as a box rectangle with evenly spaced extra points
 * on each side. It is then shifted so its first point sits at the local origin, and that shift
 * moves into the transform. On each Create, every vertex yields a bend point offset to one side by
 * the outer offset and to the other side by the inner offset; the outer points feed a solid child
 * polyline and, when ShowInner is set, the inner points feed a dashed one. Grips and key points
 * share one index layout: n vertices followed by n edge midpoints, matched to Grip2DOption values
 * by position. Point edits are recorded for undo under the key FullPath + "G".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Collections;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using Point3 = QUADATO.Harness.MathLib.Point3;
using Utils = QUADATO.Harness.Core.Utils.Utils;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Core;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
	[SerializedClass("r2dcshrinktubingoverlap")]
	public class R2DShrinkTubingOverlap : BaseTransform2DGripRenderable
	{
		protected const string INNER_RECT_NAME = "InnerRect";
		protected const string OUTER_RECT_NAME = "OuterRect";
		/// <summary>
		/// Bit 0 of _flags; ModifyPoint sets it and SetSizeAndPosition clears it, and
		/// ModifiedByUser reads it.
		/// </summary>
		protected const byte MODIFIED_FLAG = 0b00000001;

		/// <summary>
		/// One offset vertex: the corner pushed out to the outer line and the matching corner on
		/// the inner line.
		/// </summary>
		private class BendPoint
		{
			public Point2 InnerPoint;
			public Point2 OuterPoint;

			/// <summary>
			/// Builds a new BendPoint holding the same two points, so Close can append the first
			/// entry again as a separate item.
			/// </summary>
			public BendPoint Clone()
			{
				return new BendPoint()
				       {
				          OuterPoint = this.OuterPoint,
				          InnerPoint = this.InnerPoint
				       };
			}
		}

		private class BendPoints : List<BendPoint>
		{
			/// <summary>
			/// Makes the list end where it starts so the polyline returns to its first point. An
			/// empty list is left as is. If the first and last entries already match within 1e-5 on
			/// both the outer and inner point, nothing is added; otherwise a copy of the first
			/// entry is appended.
			/// </summary>
			public void Close()
			{
				if (Count > 0)
				{
					if (Count > 1 && Math2D.GetPointPointDistance(this[0].OuterPoint, this[this.Count - 1].OuterPoint) <= 1e-05f
					    && Math2D.GetPointPointDistance(this[0].InnerPoint, this[this.Count - 1].InnerPoint) <= 1e-05f)
					{
						return;
					}

					Add(this[0].Clone());
				}
			}

			public List<Point2> OuterPoints2D => this.Select(bendPoint => bendPoint.OuterPoint).ToList();
			public List<Point2> InnerPoints2D => this.Select(bendPoint => bendPoint.InnerPoint).ToList();
			public Point3List OuterPoints3D => this.Select(bendPoint => bendPoint.OuterPoint.ToPoint3()).ToPoint3List();
			public Point3List InnerPoints3D => this.Select(bendPoint => bendPoint.InnerPoint.ToPoint3()).ToPoint3List();
		}

		/// <summary>
		/// Polygon vertices in local space and in drawing order; the edge from the last point back
		/// to index 0 closes the shape. Create needs at least two points.
		/// </summary>
		[Serialized("pnts")]
		protected Point2List _points;

		[Serialized("out_offset")]
		protected float _outerOffset;
		[Serialized("inn_offset")]
		protected float _innerOffset;
		[Serialized("showinner")]
		protected bool _showInner;
		/// <summary>
		/// Number of extra points for each of the four box sides, in the order used by
		/// CreatePointsFromBox.
		/// </summary>
		[Serialized("middlepts")]
		protected IntList _middlePoints;
		[Serialized("flags")]
		protected byte _flags;
		[Serialized("lwidth")]
		protected float _lineWidth;
		/// <summary>
		/// Maps a midpoint grip index (n to 2n-1) to the local edge midpoint recorded when the
		/// grips were last created; ModifyPoint measures a midpoint drag from this stored value.
		/// </summary>
		protected Dictionary<int, Point2> _oldMiddlePointPositions;
		/// <summary>
		/// Shared by all instances and filled lazily on first use: usable Grip2DOption values,
		/// where the array index equals the grip index.
		/// </summary>
		private static Grip2DOption[] _gripPointsValues;

		public R2DShrinkTubingOverlap()
		{
			Initialize();
		}

		/// <summary>
		/// Initialize runs first so the offsets, colour and lists exist; after that, every side
		/// gets the same number of middle points and the box is turned into points anchored at the
		/// local origin.
		/// </summary>
		public R2DShrinkTubingOverlap(Box box, int middlePoints)
		{
			Initialize();
			_middlePoints = new IntList() { middlePoints, middlePoints, middlePoints, middlePoints };
			_points = CreatePointsFromBox(box, _middlePoints);
			MovePointsToZero();
		}

		private void Initialize()
		{
			_disabledActions = RenderableActionType.Translate;
			_flags = 0;
			_outerOffset = 0.005f;
			_innerOffset = 0.005f;
			_lineWidth = 0.0025f;
			_showInner = true;
			// Keeps any existing point list, for example one already assigned before Initialize
			// runs, and creates an empty one only when none is set.
			_points = _points ?? new Point2List();
			_middlePoints = new IntList() { 0, 0, 0, 0 };
			ContentType |= GRAPH_TYPE.LINE;
			Color = FlexColor.Black;
			TransferSelection = false;
			_oldMiddlePointPositions = new Dictionary<int, Point2>();
			_disabledActions |= _disabledActions;
		}

		/// <summary>
		/// Enum.GetValues returns the values sorted by their numeric value, so grip index i is the
		/// i-th valid option in that order once Invalid and FullInvalid are skipped.
		/// </summary>
		private static void InitializeGrip2DOption()
		{
			var values = new List<Grip2DOption>();
			foreach (Grip2DOption value in Enum.GetValues(typeof(Grip2DOption)))
			{
				if (value == Grip2DOption.Invalid || value == Grip2DOption.FullInvalid)
				{
					continue;
				}

				values.Add(value);
			}

			_gripPointsValues = values.ToArray();
		}

		private static bool Grip2DOptionInitialized => _gripPointsValues != null;

		/// <summary>
		/// Rebuilds the rectangle from the box using the current per-side middle-point counts,
		/// which discards any user edits, and clears the modified flag.
		/// </summary>
		public void SetSizeAndPosition(Box box)
		{
			var result = CreatePointsFromBox(box, _middlePoints);
			_points = result;
			MovePointsToZero();
			_flags = Utils.SetFlag(_flags, MODIFIED_FLAG, false);
			_TryUpdate(RenderableUpdateType.Geometry);
		}

		/// <summary>
		/// Returns world positions of the vertices only; the edge midpoints are not included.
		/// </summary>
		public List<Point2> GetGripPoints()
		{
			var transform = this.Transform.Matrix;
			return this._points
				   .Select(point => (transform * point.ToPoint3()).ToPoint2())
				   .ToList();
		}

		private void SetModified(bool value)
		{
			if (value)
			{
				_flags |= MODIFIED_FLAG;
			}
			else
			{
				_flags = (byte)(_flags & ~MODIFIED_FLAG);
			}
		}

		/// <summary>
		/// Translates every local point so that point 0 lands at the origin, then moves the
		/// transform by a vector from its current translation to the old point 0. This keeps the
		/// points anchored at the local origin.
		/// </summary>
		private void MovePointsToZero()
		{
			int indexLBP = GetLeftBottomPointIndex();

			Point2 left = _points[indexLBP];

			Vector2 translation = -1 * left.ToVector2();

			for (int i = 0, len = _points.Count; i < len; i++)
			{
				_points[i] = _points[i] + translation;
			}

			TranslateBy(new Vector3(Transform.Translation.ToPoint3(), left.ToPoint3()));
		}

		private int GetLeftBottomPointIndex()
		{
			return 0;
		}

		private Point2List CreatePointsFromBox(Box box, IntList middlePoints)
		{
			// Corner order is min corner, then (max.x, min.y), then the max corner, then (min.x,
			// max.y). Edges follow that loop, and middlePoints[k] fills edge k.
			Point2 center = new Point2(box.max.x, box.min.y);
			Point2 right = box.max.ToPoint2();
			Point2 nl = new Point2(box.min.x, box.max.y);
			Point2 left = box.min.ToPoint2();

			// Example: box (0,0)-(4,2) with one middle point per side gives
			// (0,0),(2,0),(4,0),(4,1),(4,2),(2,2),(0,2),(0,1).
			var points = new Point2List();
			points.Add(left);
			points.AddRange(CreateMiddlePoints(left, center, middlePoints[0]));
			points.Add(center);
			points.AddRange(CreateMiddlePoints(center, right, middlePoints[1]));
			points.Add(right);
			points.AddRange(CreateMiddlePoints(right, nl, middlePoints[2]));
			points.Add(nl);
			points.AddRange(CreateMiddlePoints(nl, left, middlePoints[3]));
			return points;
		}

		private IEnumerable<Point2> CreateMiddlePoints(Point2 start, Point2 end, int numOfPoints)
		{
			var startToEnd = new Vector2(start, end);
			float lengthStartToEnd = startToEnd.Length;

			// Splits the edge into numOfPoints + 1 equal parts and yields only the inner division
			// points. For example, length 4 with 3 points gives steps of 1 at distances 1, 2 and
			// 3. A count of 0 yields nothing.
			var segmentLength = lengthStartToEnd / (numOfPoints + 1);

			startToEnd.Normalize();

			for (var i = 1; i <= numOfPoints; i++)
			{
				yield return start + i * segmentLength * startToEnd;
			}
		}

		private Grip2DOption PointToGripOption(int index)
		{
			if (!Grip2DOptionInitialized)
			{
				InitializeGrip2DOption();
			}

			// The index must be below the number of usable enum values, or the array lookup
			// throws.
			return _gripPointsValues[index];
		}

		private int GripOptionToPoint(Grip2DOption grip)
		{
			if (!Grip2DOptionInitialized)
			{
				InitializeGrip2DOption();
			}

			for (int i = 0, len = _gripPointsValues.Length; i < len; i++)
			{
				if (_gripPointsValues[i] == grip)
				{
					return i;
				}
			}

			// A grip whose option is not in the table gives -1, and ModifyPoint then ignores the
			// point update.
			return -1;
		}

		private Tuple<R2DPolyline, R2DPolyline> EnsurePolylines()
		{
			var points = new Point3List();
			var childPolys = Children
							 .OfType<R2DPolyline>()
							 .ToList();

			// The outer polyline is always required; a second one, for the inner line, is required
			// only while ShowInner is true.
			int requiredCount = (ShowInner) ? 2 : 1;

			if (childPolys.Count < requiredCount)
			{
				for (int i = 0, len = (requiredCount - childPolys.Count); i < len; i++)
				{
					childPolys.Add(new R2DPolyline(points, true));
				}
			}
			else if (childPolys.Count > requiredCount)
			{
				for (int i = 0, len = (childPolys.Count - requiredCount); i < len; i++)
				{
					// Extra polylines are taken from the end of the list: each is detached from
					// this renderable, disposed and then dropped from the local list.
					Remove(childPolys[childPolys.Count - 1]);
					childPolys[childPolys.Count - 1].Dispose();
					childPolys.RemoveAt(childPolys.Count - 1);
				}
			}

			foreach (var poly in childPolys)
			{
				if (poly.Parent == null)
				{
					Add(poly);
				}

				// Every polyline, whether new or existing, passes selection on, and parentless
				// ones are attached as children.
				poly.TransferSelection = true;
			}

			if (ShowInner)
			{
				return new Tuple<R2DPolyline, R2DPolyline>(childPolys[0], childPolys[1]);
			}

			// Item2 is null when the inner line is hidden, and Create checks for that case.
			return new Tuple<R2DPolyline, R2DPolyline>(childPolys[0], null);
		}

		/// <summary>
		/// Offsets the corner at current along the bisector of its two edges. The outer point goes
		/// one way and the inner point the opposite way.
		/// </summary>
		private BendPoint CalculateOffsetBend(Point2 previous, Point2 current, Point2 next, float offsetOuter, float offsetInner)
		{
			var pc = new Vector2(previous, current);
			var cn = new Vector2(current, next);

			Vector2 offsetDirection = Vector2.Undefined,
					oppositeDirection = Vector2.Undefined;

			float outerOffsetFactor, innerOffsetFactor;

			// On a straight run, the offset is perpendicular to the edge and the distance equals
			// the offset itself.
			if (pc.IsParallelWith(cn))
			{
				offsetDirection = pc.GetRotated(-1.5707963705062866).ToNormalized();
				oppositeDirection = pc.GetRotated(1.5707963705062866).ToNormalized();
				outerOffsetFactor = offsetOuter;
				innerOffsetFactor = offsetInner;
			}
			else
			{
				// phi is the signed turning angle. alpha = (π - |phi|) / 2 is half the interior
				// angle, and rotating cn by alpha toward the corner's side gives the bisector. The
				// sign of phi chooses which rotation is the outer one.
				double phi = pc.GetMinimalAngleTo(cn);
				double alpha = 0.5 * (3.1415927410125732 - Math.Abs(phi));

				if (phi > 0)
				{
					oppositeDirection = cn.GetRotated(alpha).ToNormalized();
					offsetDirection = oppositeDirection.ToOpposite();
				}
				else
				{
					offsetDirection = cn.GetRotated(-1 * alpha).ToNormalized();
					oppositeDirection = offsetDirection.ToOpposite();
				}

				// gamma equals alpha. Dividing by sin(gamma) stretches the offset along the
				// bisector so that both edges end up exactly the offset away. Example: at a
				// right-angle corner phi = ±π/2, so gamma = π/4 and an offset of 0.005 becomes
				// about 0.00707.
				double gamma = 1.5707963705062866 - 0.5 * Math.Abs(phi);

				outerOffsetFactor = offsetOuter / MathUtils.Sin((float)Math.Abs(gamma));
				innerOffsetFactor = offsetInner / MathUtils.Sin((float)Math.Abs(gamma));
			}

			return new BendPoint()
			       {
			          InnerPoint = current + innerOffsetFactor * oppositeDirection,
			          OuterPoint = current + outerOffsetFactor * offsetDirection
			       };
		}

		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();

			// Adds key points in the same layout as the grips: all n vertices first, then one
			// midpoint for each edge, ending with the closing edge from the last point to 0.
			_KeyPoints.AddRange(this._points.Select(point => point.ToPoint3()));

			for (int i = 0, last = this._points.Count - 1; i < this._points.Count; i++)
			{
				var next = i + 1;

				if (next > last)
				{
					next = 0;
				}

				var midPoint = Math2D.GetCenterPoint(this._points[i], this._points[next]);
				_KeyPoints.Add(midPoint.ToPoint3());
			}
		}

		protected override IKeyPoint GetNewKeyPoint(Point3 position, IRenderable parent, int index)
		{
			return new R2DKeyPoint(position, parent, index);
		}

		public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
		{
			_flags = Utils.SetFlag(_flags, MODIFIED_FLAG, true);

			var inverseTransform = Transform.Matrix.Inverse();

			int indexPoint = GripOptionToPoint(RGrip.Options);

			// Both the grip location and the stored points are in local space, so the world
			// position is mapped back through the inverse transform.
			Point3 newPoint = Transform.Matrix.Inverse() * WLocation;

			if (indexPoint >= 0 && indexPoint < _points.Count)
			{
				//points of the rectangle
				_points[indexPoint] = newPoint.ToPoint2();
			}
			else if (indexPoint >= _points.Count && indexPoint < (2 * _points.Count))
			{
				// Midpoint grip n+k belongs to the edge from point k to point k+1, and the edge
				// wraps to 0 after the last point.
				int i1 = (indexPoint - _points.Count);
				int i2 = i1 + 1;
				if (i2 == _points.Count)
				{
					i2 = 0;
				}

				// middle points of the rectangle's sides
				Point2 old = _oldMiddlePointPositions[indexPoint];
				// Both endpoints of the edge move by the drag offset, so the edge shifts without
				// changing its direction.
				Vector2 oldtonew = new Vector2(old, newPoint);

				if (i1 % 2 == 0)
				{
					_points[i1] = _points[i1] + oldtonew;
					_points[i2] = _points[i2] + oldtonew;
				}
				else
				{
					_points[i1] = _points[i1] + oldtonew;
					_points[i2] = _points[i2] + oldtonew;
				}

			}

			base.ModifyPoint(RGrip, WLocation);
		}

		public override void RepositionPoints()
		{
			if (_GripPoints.GripGroup != null && _GripPoints.GripGroup.Parent != null)
			{
				// Only a grip group that is attached to a parent has its position reset.
				_GripPoints.GripGroup.Position.Reset();
			}
		}

		public override Vector3 Translation
		{
			get
			{
				return base.Translation;
			}
			set
			{
				base.Translation = value;

				// Grips are moved after the base translation so they follow the new transform.
				MoveGripPoints();
			}
		}

		protected override void Create()
		{
			base.Create();
			// Sets the library line width before the children draw.
			GraphicsLibrary.Instance.SetLineWidth(_lineWidth);

			var color = this.Color;
			foreach (var child in this.Children)
			{
				((R2DPolyline)child).Color = color;
			}

			BendPoints result = new BendPoints();
			BendPoint bendPoint = null;
			// Bends for vertices 1 to n-2 come first, then vertex n-1 (wrapping to 0), then vertex
			// 0. For a four-point rectangle the order is 1, 2, 3, 0, and Close then appends 1
			// again.
			for (int i = 1, len = (_points.Count - 1); i < len; i++)
			{
				Point2 pPrevious = _points[i - 1];
				Point2 pCurrent = _points[i];
				Point2 pNext = _points[i + 1];
				bendPoint = CalculateOffsetBend(pPrevious, pCurrent, pNext, _outerOffset, _innerOffset);

				result.Add(bendPoint);
			}

			// last
			bendPoint = CalculateOffsetBend(_points[_points.Count - 2],
											_points[_points.Count - 1],
											_points[0],
											_outerOffset,
											_innerOffset);

			result.Add(bendPoint);

			// first
			bendPoint = CalculateOffsetBend(_points[_points.Count - 1],
											_points[0],
											_points[1],
											_outerOffset,
											_innerOffset);
			result.Add(bendPoint);

			result.Close();

			// Polylines are matched to the current ShowInner value only after the bend points
			// exist; the outer line is always Item1.
			var polylines = EnsurePolylines();

			polylines.Item1.Pattern = LPattern.Solid;
			polylines.Item1.Points = result.OuterPoints3D;

			if (ShowInner)
			{
				if (polylines.Item2 != null)
				{
					polylines.Item2.Pattern = LPattern.Dashed;
					polylines.Item2.Points = result.InnerPoints3D;
				}
			}
		}

		public override void AfterFullLoad()
		{
			base.AfterFullLoad();
			// If any stored point is invalid, the shape is rebuilt from Box.Zero and the old child
			// polylines are removed and disposed. The next Create then builds new polylines
			// through EnsurePolylines.
			if (this._points.Any(p => !p.IsValid()))
			{
				this.SetSizeAndPosition(Box.Zero);

				var existingRectangles = Children.OfType<R2DPolyline>().ToList();
				foreach (var rectangle in existingRectangles)
				{
					Remove(rectangle);
					rectangle.Dispose();
				}
			}
		}

		protected override void CreateGripPoints()
		{
			base.CreateGripPoints();
			_oldMiddlePointPositions = new Dictionary<int, Point2>();

			// Grip i is vertex i; the grip option comes from the shared table by index.
			for (int i = 0, len = _points.Count; i < len; i++)
			{
				_GripPoints.Add(_points[i], PointToGripOption(i));
			}

			Point2 p0 = _points[0],
				   p1 = Point2.Invalid,
				   center = Point2.Invalid;

			int indexMiddlePoint = _points.Count;

			// Midpoint grips continue from index n, one for each edge in order, and each position
			// is stored for ModifyPoint.
			for (int i = 1, len = _points.Count; i < len; i++)
			{
				p1 = _points[i];

				center = Math2D.GetCenterPoint(p0, p1);

				_GripPoints.Add(center, PointToGripOption(indexMiddlePoint));
				_oldMiddlePointPositions.Add(indexMiddlePoint++, center);

				p0 = p1;
			}

			// The closing edge from the last point back to point 0 gets the final midpoint grip,
			// index 2n-1.
			center = Math2D.GetCenterPoint(_points[_points.Count - 1], _points[0]);
			_GripPoints.Add(center, PointToGripOption(indexMiddlePoint));
			_oldMiddlePointPositions.Add(indexMiddlePoint++, center);

			UpdateGripPoints();
		}

		public override void AddToTransformUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			base.AddToTransformUndoList(changeItems);

			// The "G" suffix keeps this entry apart from the base class entries. It is added only
			// once, with the current points as the old value and an empty Point3List until the
			// matching Fill method sets the new value.
			if (!changeItems.ContainsKey(this.FullPath + "G"))
			{
				changeItems.Add(this.FullPath + "G", new ChangedItem(this, "Points", this.Points, new Point3List(), false));
			}
		}

		public override void AddToModifyUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			base.AddToModifyUndoList(changeItems);

			if (!changeItems.ContainsKey(this.FullPath + "G"))
			{
				changeItems.Add(this.FullPath + "G", new ChangedItem(this, "Points", this.Points, new Point3List(), false));
			}
		}

		public override void FillModifyUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			base.FillModifyUndoList(changeItems);

			if (changeItems.ContainsKey(this.FullPath + "G"))
			{
				// Fills in the points after the edit as the new value, but only if the matching
				// Add method created the entry.
				changeItems[this.FullPath + "G"].NewValue = this.Points;
			}
		}

		public override void FillTransformUndoList(Dictionary<string, ChangedItem> changeItems)
		{
			base.FillTransformUndoList(changeItems);

			if (changeItems.ContainsKey(this.FullPath + "G"))
			{
				changeItems[this.FullPath + "G"].NewValue = this.Points;
			}
		}

		public virtual float LineWidth
		{
			get
			{
				return _lineWidth;
			}
			set
			{
				// Zero and negative widths are ignored; a positive width is also pushed to every
				// child polyline.
				if (value > 0)
				{
					_lineWidth = value;

					Children
						.OfType<R2DPolyline>()
						.ForEach((childPoly) => childPoly.Width = value);

					_TryUpdate(RenderableUpdateType.All);
				}
			}
		}

		public override FlexColor Color
		{
			get
			{
				return base.Color;
			}

			set
			{
				base.Color = value;
				_TryUpdate(RenderableUpdateType.All);
			}
		}

		/// <summary>
		/// True after a grip edit through ModifyPoint, until SetSizeAndPosition rebuilds the shape.
		/// </summary>
		public bool ModifiedByUser => Utils.TestFlag(_flags, MODIFIED_FLAG);
		public float OuterOffset
		{
			get
			{
				return _outerOffset;
			}

			set
			{
				_outerOffset = value;
				_TryUpdate(RenderableUpdateType.All);
			}
		}

		public float InnerOffset
		{
			get
			{
				return _innerOffset;
			}

			set
			{
				_innerOffset = value;
				_TryUpdate(RenderableUpdateType.All);
			}
		}

		public bool ShowInner
		{
			get
			{
				return _showInner;
			}

			set
			{
				_showInner = value;
				_TryUpdate(RenderableUpdateType.All);
			}
		}

		public int PointsCount => (_points != null) ? this._points.Count : 0;

		public Point2List PointsLocal => new Point2List(_points);

		/// <summary>
		/// Vertices mapped through the current transform into world space.
		/// </summary>
		public Point2List PointsGlobal
		{
			get
			{
				var transform = Transform.Matrix;
				return PointsLocal
					   .Select(point => transform * (Point3)point)
					   .ToPoint2List();
			}
		}

		/// <summary>
		/// Used by the undo entries under the name "Points". Assigning it replaces the point list
		/// and requests a redraw.
		/// </summary>
		private Point2List Points
		{
			get
			{
				return new Point2List(_points);
			}

			set
			{
				_points = new Point2List(value);
				_needUpdate = RenderableUpdateType.Geometry;
				_TryUpdate(RenderableUpdateType.All);
			}
		}
	}
}
