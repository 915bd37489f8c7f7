/*
 * Serializable 2D point marker: a local center, a marker size and a unit list, placed in the world
 * by the inherited transform matrix. Center and Center_VH read the world position through the
 * matrix. Writes go back through the inverse matrix, or through ModifyPointUI as a Position grip
 * move. Create draws the marker at the local center and places the construction origin there, so
 * the single key point and grip point both sit at offset zero. Rotation and scale are marked as
 * disabled actions, and subclasses change the symbol by overriding SetMarkerSymbolStyle.
 */
using System;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable()]
    [SerializedClass("r2_point")]
    [UvcClass("r2_point")]
    public class R2DPoint : BaseTransform2DVHSyncRenderable
    {
        /// <summary>
        /// Point size in world units
        /// </summary>
        [Serialized("size")]
        protected float _pointsize;

        /// <summary>
        /// Original point location
        /// </summary>
        [Serialized("centr")]
        protected Point3 _center;

        /// <summary>
        /// Contains information of units and formats for structure center
        /// </summary>
        [Serialized("cu")]
        protected Unit2List _Center_U;

        /// <summary>
        /// Property-grid view of the center in world coordinates; setting it moves the Position
        /// grip instead of writing the field.
        /// </summary>
        public ValueHolderList Center_VH
        {
            get { return ToValueHolderList(_pTransform.Matrix * _center, _Center_U); }
            set { ModifyPointUI(Grip2DOption.Position, FromValueHolderList(value, _Center_U)); }
        }

        [Editable(Name = "pgnSize", Category = "pgcAdvanced", Description = "pgdSize")]
        public float Size_VH
        {
            get { return _pointsize; }
            // Changing the size redraws the geometry; Create passes the value to SetMarkerSize as
            // it is, without the manipulator scaling that grip and clip markers apply.
            set { _pointsize = value; _TryUpdate(RenderableUpdateType.Geometry); }
        }

        /// <summary>
        /// Rotation_VH, Scale_VH, Width_VH and Pattern are overridden only to forward to the base
        /// members unchanged.
        /// </summary>
        public override ValueHolder Rotation_VH
        {
            get
            {
                return base.Rotation_VH;
            }
            set
            {
                base.Rotation_VH = value;
            }
        }
        public override ValueHolder Scale_VH
        {
            get
            {
                return base.Scale_VH;
            }
            set
            {
                base.Scale_VH = value;
            }
        }
        public override ValueHolder Width_VH
        {
            get
            {
                return base.Width_VH;
            }
            set
            {
                base.Width_VH = value;
            }
        }

        public override LPattern Pattern
        {
            get
            {
                return base.Pattern;
            }
            set
            {
                base.Pattern = value;
            }
        }

        public override Point3List ControlPoints
        {
            get
            {
                var ps = base.ControlPoints;
                // The local center follows the base entries, so the setter reads it from index 3
                // and accepts only four-point lists.
                ps.Add(_center);
                return ps;
            }
            set
            {
                var gPoints = value;
                // Null lists and lists of any other length leave the point unchanged.
                if (gPoints != null && gPoints.Count == 4)
                {
                    base.ControlPoints = value;
                    _center = gPoints[3];

                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }
        public Point3 Center
        {
            get
            {
                return _pTransform.Matrix * _center;
            }
            set
            {
                // Example: with a transform that scales by 2 about the origin, setting Center to
                // (4,6,0) stores (2,3,0).
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public R2DPoint()
        {
            // For deserialization only

            _ContentType = GRAPH_TYPE.MARKER;
        }

        /// <summary>
        /// The unit list is created here; with register false the point is built but not
        /// registered.
        /// </summary>
        public R2DPoint(Point3 center, float pointSize, bool register)
        {
            _center = center;
            _Center_U = new Unit2List();
            _pointsize = pointSize;

            _ContentType = GRAPH_TYPE.MARKER;

            if (register)
            {
                Register();
            }
        }

        public R2DPoint(Point3 center, float pointSize, FlexColor color, bool register)
            : this(center, pointSize, register)
        {
            _Color = color;
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] raw = { _center };
            // The world flip center is taken to local space before the one-element array is
            // flipped and its result copied back.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, raw);
            _center = raw[0];

            _TryUpdate(RenderableUpdateType.Geometry);
        }

        protected override void Create()
        {
            base.Create();
            // The marker is inserted at the local center; the symbol is chosen afterwards through
            // the virtual hook.
            GraphicsLibrary.Instance.InsertMarker(_center);
            GraphicsLibrary.Instance.SetMarkerSize(_pointsize);

            SetMarkerSymbolStyle();

            // Init construction
            Construction.Init(Matrix4.FromTranslation((Vector3)_center));
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();

            // The key point sits at the construction origin, which Create places on the center, so
            // an offset of zero marks the point itself.
            _KeyPoints.Add(Point3.Zero);
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();

            // The only grip uses the Position option, the one value ModifyPoint reacts to.
            _GripPoints.Add(Point3.Zero, Grip2DOption.Position);

            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Folds the current matrix into the center before the base runs.
            _center = _pTransform.Matrix * _center;

            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            // Only a Position grip changes the center, and the location is stored as passed; the
            // base is called for every grip.
            if (RGrip.Options == Grip2DOption.Position)
            {
                _center = WLocation;
            }
            base.ModifyPoint(RGrip, WLocation);
        }

        protected override void SetDisabledActions()
        {
            // Rotate and Scale are combined as flags, so both actions are disabled together.
            _disabledActions = RenderableActionType.Rotate | RenderableActionType.Scale;
        }

        /// <summary>
        /// The default symbol is a plus in a circle; subclasses override this method to draw a
        /// different marker.
        /// </summary>
        protected virtual void SetMarkerSymbolStyle()
        {
            GraphicsLibrary.Instance.SetMarkerSymbol(MSymbol.PlusCircle);
        }
    }
}
