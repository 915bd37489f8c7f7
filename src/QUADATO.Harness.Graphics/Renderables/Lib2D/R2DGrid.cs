/*
 * Draws a grid of straight lines inside a four-cornered region given by four apex points, with
 * Count12 divisions between apex 1 and apex 2 and Count14 divisions between apex 1 and apex 4. The
 * apexes are stored in the renderable's local frame; the public and editable properties apply the
 * transform matrix on read and its inverse on write. Create emits the lines, CreateKeyPoints emits
 * every lattice point, and CreateGripPoints exposes the four apexes as grips. Dragging one grip
 * through ModifyPoint moves that apex, keeps the opposite one, and recomputes the other two so the
 * shape stays a parallelogram.
 */
using System;

using QUADATO.Harness.Common.Uvp;

using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [SerializedClass("r2_grid")]
    [UvcClass("r2_grid")]
    [Serializable]
    public class R2DGrid : BaseTransform2DVHSyncRenderable
    {
        #region Attributes
        /// <summary>
        /// Apex points in local coordinates, before _pTransform.Matrix is applied. They go around
        /// the quadrilateral in order 1-2-3-4, so apex 3 is opposite apex 1 and apex 4 is opposite
        /// apex 2.
        /// </summary>
        [Serialized("ap1")]
        protected Point3 _apexpoint1;
        [Serialized("ap2")]
        protected Point3 _apexpoint2;
        [Serialized("ap3")]
        protected Point3 _apexpoint3;
        [Serialized("ap4")]
        protected Point3 _apexpoint4;
        /// <summary>
        /// _count12 sets how many segments sides 1→2 and 4→3 are split into, and _count14 does the
        /// same for sides 1→4 and 2→3. Create draws nothing unless both are greater than zero.
        /// </summary>
        [Serialized("cnt12")]
        protected int _count12;
        [Serialized("cnt14")]
        protected int _count14;

        /// <summary>
        /// Per-apex unit lists used by ToValueHolderList and FromValueHolderList when an apex is
        /// shown or typed in the property grid. Only the full constructor creates them.
        /// </summary>
        [Serialized("p1u")]
        protected Unit2List _Point1_U;
        [Serialized("p2u")]
        protected Unit2List _Point2_U;
        [Serialized("p3u")]
        protected Unit2List _Point3_U;
        [Serialized("p4u")]
        protected Unit2List _Point4_U;
        #endregion

        #region Editable properties
        [Editable(Name = "pgnPoint1", Description = "pgdPoint1", Category = "pgcAdvanced", Options = EditableOptions.INPUT, UnitClass = Harness.Common.UNIT_CLASS.SENSITIVE)]
        [ForceRefresh]
        public ValueHolderList Point1_VH
        {
            // Shows the apex in world coordinates, because the local point is multiplied by the
            // transform before conversion.
            get { return ToValueHolderList(_pTransform.Matrix * _apexpoint1, _Point1_U); }
            // Input goes through the same grip path as a mouse drag, via ModifyPointUI with
            // GRIP_APEX1, so the neighbouring apexes get recomputed as well.
            set { ModifyPointUI(Grip2DOption.GRIP_APEX1, FromValueHolderList(value, _Point1_U)); }
        }
        [Editable(Name = "pgnPoint2", Description = "pgdPoint2", Category = "pgcAdvanced", Options = EditableOptions.INPUT, UnitClass = Harness.Common.UNIT_CLASS.SENSITIVE)]
        [ForceRefresh]
        public ValueHolderList Point2_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _apexpoint2, _Point2_U); }
            set { ModifyPointUI(Grip2DOption.GRIP_APEX2, FromValueHolderList(value, _Point2_U)); }
        }
        [Editable(Name = "pgnPoint3", Description = "pgdPoint3", Category = "pgcAdvanced", Options = EditableOptions.INPUT, UnitClass = Harness.Common.UNIT_CLASS.SENSITIVE)]
        [ForceRefresh]
        public ValueHolderList Point3_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _apexpoint3, _Point3_U); }
            set { ModifyPointUI(Grip2DOption.GRIP_APEX3, FromValueHolderList(value, _Point3_U)); }
        }
        [Editable(Name = "pgnPoint4", Description = "pgdPoint4", Category = "pgcAdvanced", Options = EditableOptions.INPUT, UnitClass = Harness.Common.UNIT_CLASS.SENSITIVE)]
        [ForceRefresh]
        public ValueHolderList Point4_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _apexpoint4, _Point4_U); }
            set { ModifyPointUI(Grip2DOption.GRIP_APEX4, FromValueHolderList(value, _Point4_U)); }
        }
        [Editable(Name = "pgnDividing1", Description = "pgdDividing1", Category = "pgcGeneral")]
        [ForceRefresh]
        public int Dividing1UI
        {
            get { return _count12; }
            set
            {
                // Clamps UI input to 1..100 before it reaches Count12, which does no clamping
                // itself. For example, 0 becomes 1 and 250 becomes 100.
                if (value <= 0) value = 1;
                if (value > 100) value = 100;
                Count12 = value;
            }
        }
        [Editable(Name = "pgnDividing2", Description = "pgdDividing2", Category = "pgcGeneral")]
        [ForceRefresh]
        public int Dividing2UI
        {
            get { return _count14; }
            set
            {
                if (value <= 0) value = 1;
                if (value > 100) value = 100;
                Count14 = value;
            }
        }
        #endregion

        #region Overrides
        public override Point3List ControlPoints
        {
            get
            {
                // Packs the grid after the base control points in this order: apex 1 to 4 in local
                // coordinates, then one point carrying the two division counts.
                Point3List oPointList = base.ControlPoints;
                oPointList.Add(_apexpoint1);
                oPointList.Add(_apexpoint2);
                oPointList.Add(_apexpoint3);
                oPointList.Add(_apexpoint4);
                // The counts travel as X and Y of a dummy point so they fit in a Point3List; Z is
                // unused.
                oPointList.Add(new Point3(_count12, _count14, 0));
                return oPointList;
            }
            set
            {
                Point3List aPointList = value;
                // Only an 8-entry list is accepted (base entries 0–2, apexes 3–6, counts 7); any
                // other length or null is silently ignored. The base setter still receives the
                // whole list.
                if (aPointList != null && aPointList.Count == 8)
                {
                    base.ControlPoints = value;
                    _apexpoint1 = aPointList[3];
                    _apexpoint2 = aPointList[4];
                    _apexpoint3 = aPointList[5];
                    _apexpoint4 = aPointList[6];
                    // The cast truncates, so a stored X of 3.9 restores 3 divisions.
                    _count12 = (int)aPointList[7].X;
                    _count14 = (int)aPointList[7].Y;
                    _TryUpdate(Common.RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }
        #endregion

        #region Properties
        public Point3 ApexPoint1
        {
            get { return _pTransform.Matrix * _apexpoint1; }
            set
            {
                // World input is taken back to local space with the inverse matrix, so the
                // getter's result matches the value that was set.
                _apexpoint1 = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }
        public Point3 ApexPoint2
        {
            get { return _pTransform.Matrix * _apexpoint2; }
            set
            {
                _apexpoint2 = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }
        public Point3 ApexPoint3
        {
            get { return _pTransform.Matrix * _apexpoint3; }
            set
            {
                _apexpoint3 = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }
        public Point3 ApexPoint4
        {
            get { return _pTransform.Matrix * _apexpoint4; }
            set
            {
                _apexpoint4 = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }
        public int Count12
        {
            get { return _count12; }
            set
            {
                _count12 = value;
                _TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }
        public int Count14
        {
            get { return _count14; }
            set
            {
                _count14 = value;
                _TryUpdate(Common.RenderableUpdateType.Geometry);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Only the content type is set here; apexes, counts and unit lists are left for the
        /// persistence layer to fill.
        /// </summary>
        public R2DGrid() 
        {
            _ContentType = GRAPH_TYPE.LINE;
        }
        public R2DGrid(Point3 A, Point3 B, Point3 C, Point3 D, int CountAB, int CountAD, Boolean register)
        {
            _apexpoint1 = A;
            _apexpoint2 = B;
            _apexpoint3 = C;
            _apexpoint4 = D;
            _count12 = CountAB;
            _count14 = CountAD;
            _Point1_U = new Unit2List();
            _Point2_U = new Unit2List();
            _Point3_U = new Unit2List();
            _Point4_U = new Unit2List();
            _ContentType = GRAPH_TYPE.LINE;
            // Register is called only after every grid field is assigned.
            if (register) Register();
        }
        public R2DGrid(Point3 A, Point3 B, Point3 C, Point3 D, int CountAB, int CountAD, float Width, LPattern Pattern, FlexColor Color, Boolean register)
            : this(A, B, C, D, CountAB, CountAD, register)
        {
            // Line style is assigned after the chained constructor, so it happens after Register
            // when register is true.
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }

        #endregion

        #region Private Helpers
        /// <summary>
        /// Creates a new grid
        /// </summary>
        protected override void Create()
        {
            // Invalid apexes or a non-positive count skip everything, including base.Create, so
            // nothing is drawn.
            if (_apexpoint1.IsValid() && _apexpoint2.IsValid() && _apexpoint3.IsValid() && _apexpoint4.IsValid() &&
                _count12 > 0 && _count14 > 0)
            {
                base.Create();

                GraphicsLibrary.Instance.SetLineWidth(_Width);

                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.ROUND, LCap.ROUND);

                Vector3 hVector, tVector;

                // Opposite sides 1→2 and 4→3 get separate step lengths, so a non-parallelogram
                // still has its lines meeting both sides at equal fractions.
                float l12 = (_apexpoint2 - _apexpoint1).ToVector3().Length / _count12;
                float l34 = (_apexpoint3 - _apexpoint4).ToVector3().Length / _count12;

                // This loop draws _count12 + 1 lines, so both borders are included. For example,
                // with apexes (0,0),(4,0),(4,2),(0,2) and _count12 = 2, the steps are 2 and the
                // lines are x=0, x=2 and x=4.
                for (int i = 0; i <= _count12; i++)
                {
                    hVector = i * l12 * (_apexpoint2 - _apexpoint1).ToVector3().ToNormalized();
                    tVector = i * l34 * (_apexpoint3 - _apexpoint4).ToVector3().ToNormalized();

                    GraphicsLibrary.Instance.InsertLine(_apexpoint1 + hVector, _apexpoint4 + tVector);
                }

                // The second family works the same way, joining evenly spaced points on side 1→4
                // to matching points on side 2→3.
                float l14 = (_apexpoint4 - _apexpoint1).ToVector3().Length / _count14;
                float l23 = (_apexpoint3 - _apexpoint2).ToVector3().Length / _count14;

                for (int i = 0; i <= _count14; i++)
                {
                    hVector = i * l14 * (_apexpoint4 - _apexpoint1).ToVector3().ToNormalized();
                    tVector = i * l23 * (_apexpoint3 - _apexpoint2).ToVector3().ToNormalized();

                    GraphicsLibrary.Instance.InsertLine(_apexpoint1 + hVector, _apexpoint2 + tVector);
                }

                // The construction is centred on the midpoint of diagonal 1–3.
                Construction.Init(Matrix4.FromTranslation((Vector3)((_apexpoint1 + _apexpoint3) / 2.0f)));
            }
        }
        /// <summary>
        /// Creates the points needed for intersections
        /// </summary>
        protected override void CreateKeyPoints()
        {
            // The step lengths repeat those in Create, so the key points fall on the drawn lines.
            float l12 = (_apexpoint2 - _apexpoint1).ToVector3().Length / _count12;
            float l34 = (_apexpoint3 - _apexpoint4).ToVector3().Length / _count12;

            // Key points and grips are stored relative to the crossing point of diagonals 1–3 and
            // 2–4.
            Point3 origin = Math2D.GetCrossLinesPoint(_apexpoint1, _apexpoint3, _apexpoint2, _apexpoint4);

            Vector3 hVector, tVector, diff;
            Point3 insPoint, endPoint;
            float d;

            base.CreateKeyPoints();

            for (int i = 0; i <= _count12; i++)
            {
                hVector = i * l12 * (_apexpoint2 - _apexpoint1).ToVector3().ToNormalized();
                tVector = i * l34 * (_apexpoint3 - _apexpoint4).ToVector3().ToNormalized();

                insPoint = _apexpoint1 + hVector;
                endPoint = _apexpoint4 + tVector;

                d = (endPoint - insPoint).ToVector3().Length / _count14;
                diff = (endPoint - insPoint).ToVector3().ToNormalized();

                for (int j = 0; j <= _count14; j++)
                {
                    // Each drawn line from side 1→2 to side 4→3 is cut into _count14 equal parts,
                    // giving (_count12 + 1) × (_count14 + 1) points. For example, counts 2 and 3
                    // give 12 points.
                    _KeyPoints.Add(insPoint + j * d * diff - origin);
                }
            }

        }
        /// <summary>
        /// Creates the points needed for rendering grips
        /// </summary>
        protected override void CreateGripPoints()
        {
            Point3 origin = Math2D.GetCrossLinesPoint(_apexpoint1, _apexpoint3, _apexpoint2, _apexpoint4);

            base.CreateGripPoints();

            // Each grip carries its GRIP_APEXn option, which ModifyPoint switches on to know which
            // apex was dragged.
            _GripPoints.Add(_apexpoint1 - origin, Grip2DOption.GRIP_APEX1);
            _GripPoints.Add(_apexpoint2 - origin, Grip2DOption.GRIP_APEX2);
            _GripPoints.Add(_apexpoint3 - origin, Grip2DOption.GRIP_APEX3);
            _GripPoints.Add(_apexpoint4 - origin, Grip2DOption.GRIP_APEX4);
            
            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Bakes the current transform into the stored apexes before the base step, so their
            // world position is held in the points themselves.
            _apexpoint1 = _pTransform.Matrix * _apexpoint1;
            _apexpoint2 = _pTransform.Matrix * _apexpoint2;
            _apexpoint3 = _pTransform.Matrix * _apexpoint3;
            _apexpoint4 = _pTransform.Matrix * _apexpoint4;

            base.RepositionPoints();
        }
        #endregion

        #region Operations

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            switch (RGrip.Options)
            {
                case Grip2DOption.GRIP_APEX1:
                    // A drop within 1e-5 of the opposite apex is ignored and returns before the
                    // base call, because it would collapse diagonal 1–3.
                    if ((WLocation - _apexpoint3).ToVector3().Length < 1e-05f) return;
                    _apexpoint1 = WLocation;
                    // The moved apex and its opposite stay fixed; the two neighbours are rebuilt
                    // by RecomputeApexes.
                    RecomputeApexes(_apexpoint1, _apexpoint3, ref _apexpoint4, ref _apexpoint2);
                    break;
                case Grip2DOption.GRIP_APEX2:
                    if ((WLocation - _apexpoint4).ToVector3().Length < 1e-05f) return;
                    _apexpoint2 = WLocation;
                    RecomputeApexes(_apexpoint2, _apexpoint4, ref _apexpoint1, ref _apexpoint3);
                    break;
                case Grip2DOption.GRIP_APEX3:
                    if ((WLocation - _apexpoint1).ToVector3().Length < 1e-05f) return;
                    _apexpoint3 = WLocation;
                    RecomputeApexes(_apexpoint3, _apexpoint1, ref _apexpoint2, ref _apexpoint4);
                    break;
                case Grip2DOption.GRIP_APEX4:
                    if ((WLocation - _apexpoint2).ToVector3().Length < 1e-05f) return;
                    _apexpoint4 = WLocation;
                    RecomputeApexes(_apexpoint4, _apexpoint2, ref _apexpoint3, ref _apexpoint1);
                    break;
            }

            // The base step runs only for accepted moves, after the apexes are already updated.
            base.ModifyPoint(RGrip, WLocation);
        }
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] apexpoints = 
            {
                _apexpoint1,
                _apexpoint2,
                _apexpoint3,
                _apexpoint4,
            };

            // The centre is moved into local space with the inverse matrix, because the apexes are
            // stored untransformed.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, apexpoints);

            _apexpoint1 = apexpoints[0];
            _apexpoint2 = apexpoints[1];
            _apexpoint3 = apexpoints[2];
            _apexpoint4 = apexpoints[3];

            _TryUpdate(Common.RenderableUpdateType.Geometry);
        }
        /// <summary>
        /// Rebuilds the two neighbours so that actual and oposit become a diagonal of a
        /// parallelogram whose sides at oposit keep their previous directions. The ref arguments
        /// are overwritten.
        /// </summary>
        private void RecomputeApexes(Point3 actual, Point3 oposit, ref Point3 left, ref Point3 right)
        {
            // pointA lies on the line from oposit toward the old left and on the line through
            // actual parallel to oposit→right; pointB is the mirror case. For example, with oposit
            // (0,0), left (0,1), right (1,0) and actual (2,3), pointA is (0,3) and pointB is
            // (2,0).
            Point3 pointA = Math2D.GetCrossLinesPoint(oposit, (left - oposit).ToVector3(), actual, (right - oposit).ToVector3());
            Point3 pointB = Math2D.GetCrossLinesPoint(oposit, (right - oposit).ToVector3(), actual, (left - oposit).ToVector3());

            // Picks the pairing that moves the neighbours least in total. In the example, 2+1=3
            // beats about 2.24+3.16=5.4, so left becomes (0,3) and right becomes (2,0).
            if ((left - pointA).ToVector3().Length + (right - pointB).ToVector3().Length <
                (left - pointB).ToVector3().Length + (right - pointA).ToVector3().Length)
            {
                left = pointA;
                right = pointB;
            }
            else
            {
                left = pointB;
                right = pointA;
            }
        }

        #endregion
    }
}
