/*
 * Models a four-cornered, optionally filled 2D shape whose corners are stored untransformed and
 * are exposed through _pTransform.Matrix. Corners 1 and 3 form one opposite pair and corners 2 and
 * 4 the other. Create draws the closed outline 1-2-3-4 and an optional fill polygon, then centres
 * Construction on the midpoint of diagonal 1-3. Dragging a corner grip goes through ModifyPoint,
 * which rejects degenerate positions and then rebuilds the two adjacent corners with
 * RecomputeApexes so the shape stays a parallelogram. ControlPoints, RepositionPoints and
 * FlipPoints carry the corners through the base class's control-point list, transform baking and
 * mirroring.
 */
using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// Persisted and exchanged under the key r2_rect; the corner fields use the keys ap1-ap4 and
    /// the unit lists p1u-p4u.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_rect")]
    [UvcClass("r2_rect")]
    public class R2DRectangle : BaseTransform2DFilledRenderable
	{
		#region Members

		/// <summary>
		/// Z major vertex point A 
		/// </summary>
		[Serialized("ap1")]
		protected Point3 _apexpoint1;

		/// <summary>
		/// Z major vertex point B 
		/// </summary>
		[Serialized("ap2")]
		protected Point3 _apexpoint2;

		/// <summary>
		/// Z major vertex point C 
		/// </summary>
		[Serialized("ap3")]
		protected Point3 _apexpoint3;

		/// <summary>
		/// Z major vertex point D
		/// </summary>
		[Serialized("ap4")]
		protected Point3 _apexpoint4;

		/// <summary>
		/// Unit list paired with corner 1; it is passed to ToValueHolderList and
		/// FromValueHolderList when Point1_VH is read or written.
		/// </summary>
		[Serialized("p1u")]
		protected Unit2List _Point1_U;

		[Serialized("p2u")]
		protected Unit2List _Point2_U;

		[Serialized("p3u")]
		protected Unit2List _Point3_U;

		[Serialized("p4u")]
		protected Unit2List _Point4_U;

		/// <summary>
		/// Looks up the grip that CreateGripPoints added under the given option, such as
		/// Grip2DOption.ApexPoint1.
		/// </summary>
		public R2DGripPoint GetGripPointRenderable(Grip2DOption gripOption)
		{
			return _GripPoints.GetRGrips(gripOption).SingleOrDefaultSafe();
		}

		#endregion
	
		#region PropertyValueHolder
		[Editable(Name = "pgnPoint1", Description = "pgdPoint1", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POINT, Options = EditableOptions.None)]
		[ForceRefresh]
		public ValueHolderList Point1_VH
		{
			get
			{
				// Shows corner 1 in transformed coordinates, the same value ApexPoint1 returns,
				// formatted with its unit list.
				return ToValueHolderList(_pTransform.Matrix * _apexpoint1, _Point1_U);
			}

			set
			{
				// The edit is routed through ModifyPointUI with the corner's grip option instead
				// of being written to _apexpoint1 directly.
				ModifyPointUI(Grip2DOption.ApexPoint1, FromValueHolderList(value, _Point1_U));
			}
		}

		[Editable(Name = "pgnPoint2", Description = "pgdPoint2", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POINT, Options = EditableOptions.None)]
		[ForceRefresh]
		public ValueHolderList Point2_VH
		{
			get
			{
				return ToValueHolderList(_pTransform.Matrix * _apexpoint2, _Point2_U);
			}

			set 
			{
				ModifyPointUI(Grip2DOption.ApexPoint2, FromValueHolderList(value, _Point2_U));
			}
		}

		[Editable(Name = "pgnPoint3", Description = "pgdPoint3", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POINT, Options = EditableOptions.None)]
		[ForceRefresh]
		public ValueHolderList Point3_VH
		{
			get
			{
				return ToValueHolderList(_pTransform.Matrix * _apexpoint3, _Point3_U);
			}

			set 
			{
				ModifyPointUI(Grip2DOption.ApexPoint3, FromValueHolderList(value, _Point3_U));
			}
		}

		[Editable(Name = "pgnPoint4", Description = "pgdPoint4", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.POINT, Options = EditableOptions.None)]
		[ForceRefresh]
		public ValueHolderList Point4_VH
		{
			get
			{
				return ToValueHolderList(_pTransform.Matrix * _apexpoint4, _Point4_U);
			}

			set 
			{
				ModifyPointUI(Grip2DOption.ApexPoint4, FromValueHolderList(value, _Point4_U));
			}
		}

		public Unit2List Point1_U
		{
			get { return _Point1_U as Unit2List; }
		}

		public Unit2List Point2_U
		{
			get { return _Point2_U as Unit2List; }
		}

		public Unit2List Point3_U
		{
			get { return _Point3_U as Unit2List; }
		}

		public Unit2List Point4_U
		{
			get { return _Point4_U as Unit2List; }
		}

		#endregion

		#region Properties 

		public override Point3List ControlPoints
		{
			get
			{
				// Appends the four corners after whatever base.ControlPoints returns. The setter
				// reads them back from indices 3 to 6, so both sides rely on the base part holding
				// three entries.
				Point3List controlPoints = base.ControlPoints;

				controlPoints.Add(_apexpoint1);
				controlPoints.Add(_apexpoint2);
				controlPoints.Add(_apexpoint3);
				controlPoints.Add(_apexpoint4);

				return controlPoints;
			}
			set
			{
				Point3List controlPoints = value;

				// A null list, or one that is not exactly seven entries long, is ignored without
				// error, leaving the corners, geometry and grips unchanged.
				if (controlPoints != null && controlPoints.Count == 7)
				{
					base.ControlPoints = value;

					_apexpoint1 = controlPoints[3];
					_apexpoint2 = controlPoints[4];
					_apexpoint3 = controlPoints[5];
					_apexpoint4 = controlPoints[6];

					// Geometry is rebuilt and grips refreshed because all four corners were
					// replaced at once.
					this._TryUpdate(RenderableUpdateType.Geometry);
					this.UpdateGripPoints();
				}
			}
		}

		/// <summary>
		/// Reads the stored corner through the transform. The setter applies the inverse matrix so
		/// that reading back returns the value written; for example, with a translation by (10,0),
		/// writing (12,3) stores (2,3).
		/// </summary>
		public Point3 ApexPoint1
		{
			get
			{
				return _pTransform.Matrix * _apexpoint1;
			}
			set
			{
				_apexpoint1 = _pTransform.Matrix.Inverse() * value;
				this._TryUpdate(RenderableUpdateType.Geometry);
			}
		}
	
		public Point3 ApexPoint2
		{
			get
			{
				return _pTransform.Matrix * _apexpoint2;
			}
			set
			{
				_apexpoint2 = _pTransform.Matrix.Inverse() * value;
				this._TryUpdate(RenderableUpdateType.Geometry);
			}
		}
	
		public Point3 ApexPoint3
		{
			get
			{
				return _pTransform.Matrix * _apexpoint3;
			}
			set
			{
				_apexpoint3 = _pTransform.Matrix.Inverse() * value;
				this._TryUpdate(RenderableUpdateType.Geometry);
			}
		}
		
		public Point3 ApexPoint4
		{
			get
			{
				return _pTransform.Matrix * _apexpoint4;
			}
			set
			{
				_apexpoint4 = _pTransform.Matrix.Inverse() * value;
				this._TryUpdate(RenderableUpdateType.Geometry);
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Leaves the corners and unit lists at their defaults; only the content type is set, to
		/// line plus face.
		/// </summary>
		public R2DRectangle() 
		{ 
			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
		}

		/// <summary>
		/// Corners are taken in drawing order: edges join a-b, b-c, c-d and d-a, and grip editing
		/// treats a with c and b with d as opposite pairs. Registration happens only when register
		/// is true.
		/// </summary>
		public R2DRectangle(Point3 a, Point3 b, Point3 c, Point3 d, bool register)
		{
			_apexpoint1 = a;
			_apexpoint2 = b;
			_apexpoint3 = c;
			_apexpoint4 = d;

			_Point1_U= new Unit2List();
			_Point2_U = new Unit2List();
			_Point3_U= new Unit2List();
			_Point4_U = new Unit2List();

			_ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;

			if (register)
				Register();
		}

		/// <summary>
		/// Width, pattern and colour are assigned after the point constructor has run, including
		/// any registration it did.
		/// </summary>
		public R2DRectangle(Point3 a, Point3 b, Point3 c, Point3 d, float Width, LPattern Pattern, FlexColor Color, bool register) :
			this(a, b, c, d, register)
		{
			_Width = Width;
			_Pattern = Pattern;
			_Color = Color;
		}

		#endregion

		#region Protected functions

		protected override void Create()
		{
			// Nothing is drawn unless all four corners are valid.
			if ((_apexpoint1.IsValid()) && (_apexpoint2.IsValid()) && (_apexpoint3.IsValid()) && (_apexpoint4.IsValid()))
			{
                base.Create();

                // The fill polygon is inserted before the outline and is built from the same four
                // corners in order.
                if (_Fill.Enable)
                {
                    Point3List corners = new Point3List();
                    corners.Add(_apexpoint1);
                    corners.Add(_apexpoint2);
                    corners.Add(_apexpoint3);
                    corners.Add(_apexpoint4);
                    GraphicsLibrary.Instance.InsertPolygon(corners.ToArray());
                }

                GraphicsLibrary.Instance.SetLineWidth(_Width, _ZoomableLineWidth);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern);
                GraphicsLibrary.Instance.InsertLine(_apexpoint1, _apexpoint2);
                GraphicsLibrary.Instance.InsertLine(_apexpoint2, _apexpoint3);
                GraphicsLibrary.Instance.InsertLine(_apexpoint3, _apexpoint4);
                GraphicsLibrary.Instance.InsertLine(_apexpoint4, _apexpoint1);

                // Construction is translated to the midpoint of diagonal 1-3; for example, corners
                // (4,2) and (0,0) give (2,1).
                Construction.Init(Matrix4.FromTranslation(((_apexpoint1 + _apexpoint3) * 0.5f).ToVector3()));
			}
		}

		protected override void UpdateParameters()
		{
			base.UpdateParameters();
			// Face style is set only when filling is enabled, matching the polygon that Create
			// inserts.
			if (_Fill.Enable)
				GraphicsLibrary.Instance.SetFaceStyle(_Fill.Pattern, _Fill.BackgroundColor, _Fill.FillColor);
		}



		protected override void CreateKeyPoints()
		{
			base.CreateKeyPoints();
			// Each key point is half a diagonal. (a1 - a3) * 0.5 equals a1 minus the midpoint of
			// a1 and a3, so with a1 = (4,2) and a3 = (0,0) it is (2,1), the corner's offset from
			// the point Construction is centred on. In a parallelogram both diagonals share that
			// midpoint, so the same holds for corners 2 and 4.
			_KeyPoints.Add((_apexpoint1 - _apexpoint3) * 0.5f);
			_KeyPoints.Add((_apexpoint2 - _apexpoint4) * 0.5f);
			_KeyPoints.Add((_apexpoint3 - _apexpoint1) * 0.5f);
			_KeyPoints.Add((_apexpoint4 - _apexpoint2) * 0.5f);
		}

		protected override void CreateGripPoints()
		{
			base.CreateGripPoints();
			// Grips use the same centre-relative offsets as the key points and carry the corner's
			// option, which ModifyPoint switches on to know which corner was dragged.
			_GripPoints.Add((_apexpoint1 - _apexpoint3) * 0.5f, Grip2DOption.ApexPoint1);
			_GripPoints.Add((_apexpoint2 - _apexpoint4) * 0.5f, Grip2DOption.ApexPoint2);
			_GripPoints.Add((_apexpoint3 - _apexpoint1) * 0.5f, Grip2DOption.ApexPoint3);
			_GripPoints.Add((_apexpoint4 - _apexpoint2) * 0.5f, Grip2DOption.ApexPoint4);
            UpdateGripPoints();
        }

		public override void RepositionPoints()
		{
			// The current transform is baked into the stored corners before base.RepositionPoints
			// runs, so they use the matrix as it is on entry.
			_apexpoint1 = _pTransform.Matrix * _apexpoint1;
			_apexpoint2 = _pTransform.Matrix * _apexpoint2;
			_apexpoint3 = _pTransform.Matrix * _apexpoint3;
			_apexpoint4 = _pTransform.Matrix * _apexpoint4;

			base.RepositionPoints();
		}

		public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
		{
			// WLocation is compared with, and stored into, the untransformed corner fields
			// directly. A rejected move returns early, so base.ModifyPoint is not called for it.
			switch (RGrip.Options)
			{
				case Grip2DOption.ApexPoint1:
					{
						// non-coincident points
						if ((WLocation - _apexpoint2).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint3).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint4).ToVector3().Length < 1e-05f)
							return;

						// non-collinear points
						if (Math2D.AreCollinear(WLocation, _apexpoint2, _apexpoint3))
							return;
						// Each check pairs the opposite corner with one adjacent corner. If the
						// new point lay on the line through those two, the corner recomputed on
						// that line would land on the new point and the shape would collapse.
						if (Math2D.AreCollinear(WLocation, _apexpoint3, _apexpoint4))
							return;

						_apexpoint1 = WLocation;
						// Corner 3 stays fixed as the opposite corner while corners 4 and 2 are
						// rebuilt around it.
						RecomputeApexes(_apexpoint1, _apexpoint3, ref _apexpoint4, ref _apexpoint2);
						break;
					}

				case Grip2DOption.ApexPoint2:
					{
						// non-coincident points
						if ((WLocation - _apexpoint1).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint3).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint4).ToVector3().Length < 1e-05f)
							return;

						// non-collinear points
						if (Math2D.AreCollinear(WLocation, _apexpoint3, _apexpoint4))
							return;
						if (Math2D.AreCollinear(WLocation, _apexpoint1, _apexpoint4))
							return;

						_apexpoint2 = WLocation;
						// Corner 4 stays fixed while corners 1 and 3 are rebuilt.
						RecomputeApexes(_apexpoint2, _apexpoint4, ref _apexpoint1, ref _apexpoint3);

						break;
					}

				case Grip2DOption.ApexPoint3:
					{
						// non-coincident points
						if ((WLocation - _apexpoint1).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint2).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint4).ToVector3().Length < 1e-05f)
							return;

						// non-collinear points
						if (Math2D.AreCollinear(WLocation, _apexpoint1, _apexpoint2))
							return;
						if (Math2D.AreCollinear(WLocation, _apexpoint1, _apexpoint4))
							return;

						_apexpoint3 = WLocation;
						// Corner 1 stays fixed while corners 2 and 4 are rebuilt.
						RecomputeApexes(_apexpoint3, _apexpoint1, ref _apexpoint2, ref _apexpoint4);
						break;
					}

				case Grip2DOption.ApexPoint4:
					{
						// non-coincident points
						if ((WLocation - _apexpoint1).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint2).ToVector3().Length < 1e-05f)
							return;
						if ((WLocation - _apexpoint3).ToVector3().Length < 1e-05f)
							return;

						// non-collinear points
						if (Math2D.AreCollinear(WLocation, _apexpoint1, _apexpoint2))
							return;
						if (Math2D.AreCollinear(WLocation, _apexpoint2, _apexpoint3))
							return;

						_apexpoint4 = WLocation;
						// Corner 2 stays fixed while corners 3 and 1 are rebuilt.
						RecomputeApexes(_apexpoint4, _apexpoint2, ref _apexpoint3, ref _apexpoint1);
						break;
					}
			}

            // Reached after an accepted corner move, and also for any grip option the switch does
            // not handle, which changes no corners here.
            base.ModifyPoint(RGrip, WLocation); 
		}

		public override void FlipPoints(FlipMethod flip, Point3 center)
		{
			var points = new Point3[] { _apexpoint1, _apexpoint2, _apexpoint3, _apexpoint4 };
			// The centre arrives in transformed coordinates and is mapped back with the inverse
			// matrix because the corners are stored untransformed. The flipped values are then
			// copied from the array back into the fields.
			FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);
			_apexpoint1 = points[0];
			_apexpoint2 = points[1];
			_apexpoint3 = points[2];
			_apexpoint4 = points[3];

			_TryUpdate(RenderableUpdateType.Geometry);
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Keeps oposit fixed and rebuilds left and right so that oposit, left, actual and right
		/// form a parallelogram whose sides at oposit keep their original directions. Each
		/// candidate is where one side line from oposit crosses the line through actual parallel to
		/// the other side. Example: oposit (0,0), left (0,2), right (4,0) and actual (5,3) give the
		/// candidates (0,3) and (5,0).
		/// </summary>
		private void RecomputeApexes(Point3 actual, Point3 oposit, ref Point3 left, ref Point3 right)
		{
			Point3 _left2oposit = Math2D.GetCrossLinesPoint(oposit, (left - oposit).ToVector3(), actual, (right - oposit).ToVector3());
			Point3 _right2oposit = Math2D.GetCrossLinesPoint(oposit, (right - oposit).ToVector3(), actual, (left - oposit).ToVector3());

			// The pairing with the smaller total movement wins. In the example, keeping the order
			// moves left and right by 1 each, a total of 2, against about 5.39 + 5 when swapped,
			// so left becomes (0,3) and right becomes (5,0).
			if ((left - _left2oposit).ToVector3().Length + (right - _right2oposit).ToVector3().Length < (left - _right2oposit).ToVector3().Length + (right - _left2oposit).ToVector3().Length)
			{
				left = _left2oposit;
				right = _right2oposit;
			}
			else
			{
				left = _right2oposit;
				right = _left2oposit;
			}
		}

		#endregion
	}
}
