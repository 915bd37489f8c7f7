/*
 * Draws a dimension marker: a circle of diameter _size around a center point, crossed by its two
 * diagonals. The center is stored in local coordinates and mapped through the transform matrix by
 * Center. When custom length is off, Length is the distance to the first R2DConnectPoint among the
 * parent's children, recomputed when Length_VH is read or the translation changes. ShowProperty
 * shows only one of the editable and read-only length properties, matching that flag. Rotate,
 * scale, delete, group, clipboard and flip actions are disabled.
 */
using System;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.LrsSystem;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_dimensionpoint")]
    public class R2DDimensionPoint : BaseTransform2DVHSyncRenderable
    {
        #region Constants

        /// <summary>
        /// Default diameter of the marker in drawing units; Create uses half of it as the radius.
        /// </summary>
        public const float DefaultSize = 0.001f;

        #endregion

        #region Fields

        /// <summary>
        /// Center in local coordinates, before _pTransform is applied; Center converts to and from
        /// world coordinates.
        /// </summary>
        [SerializedAttribute("center")] protected Point3 _center;

        [SerializedAttribute("ucenter")] protected Unit2List _centerUnit;

        [SerializedAttribute("size")] protected float _size;

        [SerializedAttribute("usize")] protected UNIT _sizeUnit;

        /// <summary>
        /// When false, _length is derived from the connect point instead of being user-entered.
        /// </summary>
        [SerializedAttribute("custLenEnabled")]
        protected bool _customLengthEnabled;

        [SerializedAttribute("length")] protected float _length;

        [SerializedAttribute("ulength")] protected UNIT _lengthUnit;

        #endregion

        #region Constructor

        public R2DDimensionPoint()
        {
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;
        }

        /// <summary>
        /// Register runs last, so the instance is fully initialized before it is registered.
        /// </summary>
        public R2DDimensionPoint(Point3 center, float size, bool register)
        {
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;
            _center = center;
            _size = size;
            _customLengthEnabled = false;
            _centerUnit = new Unit2List();
            _sizeUnit = (UNIT)QUADATO.Harness.Core.Settings.Settings.GetUnits().Length;
            _lengthUnit = (UNIT)QUADATO.Harness.Core.Settings.Settings.GetUnits().Length;
            _Color = FlexColor.Green;
            if (register) Register();
        }

        #endregion

        #region Editable Properties

        [EditableAttribute(Name = "pgnSize", Description = "pgdSize", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.LENGTH)]
        public ValueHolder Size_VH
        {
            get => ToValueHolder(_size, _sizeUnit);
            // Goes through Size rather than _size so the geometry update is triggered.
            set => Size = FromValueHolder(value, ref _sizeUnit);
        }


        [EditableAttribute(Name = "pgnEnableCustomLength", Description = "pgdEnableCustomLength",
            Category = "pgcAdvanced")]
        [ForceLoad]
        public bool IsCustomLengthEnabledEnabled
        {
            get => _customLengthEnabled;
            set
            {
                _customLengthEnabled = value;
                if (RenderableConfig.Process_Dirty) Dirty = true;
            }
        }

        [EditableAttribute(Name = "pgnLength", Description = "pgdLength", Category = "pgcAdvanced",
            UnitClass = UNIT_CLASS.LENGTH)]
        public ValueHolder Length_VH
        {
            // Reading has a side effect: without a custom length, Length is refreshed from the
            // connect point before being converted for display.
            get
            {
                if (!_customLengthEnabled)
                {
                    Length = GetLengthFromConnectingPoint();
                }

                return ToValueHolder(Length, _lengthUnit);
            }
            set
            {
                Length = FromValueHolder(value, ref _lengthUnit);
                if (RenderableConfig.Process_Dirty) Dirty = true;
            }
        }

        [EditableAttribute(Name = "pgnLength", Description = "pgdLength", Category = "pgcAdvanced", ReadOnly = true,
            UnitClass = UNIT_CLASS.LENGTH)]
        public ValueHolder Length_VH_RO => Length_VH;

        [EditableAttribute(Name = "pgnName", Description = "pgdName", Category = "pgcGeneral", ReadOnly = true)]
        public override string Name { get => base.Name; set => base.Name = value; }

        [EditableAttribute(Name = "pgnTranslation2", Description = "pgdTranslation2", Category = "pgcPosition",
            UnitClass = UNIT_CLASS.LENGTH)]
        [ForceRefresh]
        public override ValueHolderList Translation_VH
        {
            get => base.Translation_VH;
            set
            {
                // Moving the marker changes its distance to the connect point, so the derived
                // length is refreshed afterward.
                base.Translation_VH = value;
                if (!_customLengthEnabled)
                {
                    Length = GetLengthFromConnectingPoint();
                }
            }
        }

        #endregion

        #region Public Properties

        public Point3 Center
        {
            get => _pTransform.Matrix * _center;
            set
            {
                // The world point is mapped back through the inverse matrix so _center stays
                // local.
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float Size
        {
            get => _size;
            set
            {
                _size = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public float Length
        {
            get => _length;
            // Unlike Size, setting Length triggers no geometry update, because the length is not
            // drawn by Create.
            set => _length = value;
        }

        public override Point3List ControlPoints
        {
            get
            {
                // The center is appended last, so it is at index 3 when the base list has three
                // points.
                var lPoint3 = base.ControlPoints;
                lPoint3.Add(_center);
                return lPoint3;
            }
            set
            {
                var l = value;
                // Only a four-point list is accepted, with its last point taken as the center; any
                // other list, or null, is ignored.
                if (l != null && l.Count == 4)
                {
                    base.ControlPoints = value;
                    _center = l[3];
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Flipping leaves the marker unchanged; both flip actions are also disabled in
        /// SetDisabledActions.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
        }

        protected override void Create()
        {
            //Set 4 points
            var p1 = Math2D.GetRelativePoint(_center, 0.5f * _size, (float)Math.PI / 4);
            // The four points sit on the circle at 45°, 135°, 225° and 315°. p1–p3 and p2–p4 are
            // opposite pairs, so each line is a diagonal through the center. With the default size
            // 0.001 the radius is 0.0005.
            var p2 = Math2D.GetRelativePoint(_center, 0.5f * _size, 3 * (float)Math.PI / 4);
            var p3 = Math2D.GetRelativePoint(_center, 0.5f * _size, 5 * (float)Math.PI / 4);
            var p4 = Math2D.GetRelativePoint(_center, 0.5f * _size, 7 * (float)Math.PI / 4);

            //Create renderable
            GraphicsLibrary.Instance.SetLineWidth(_Width);
            GraphicsLibrary.Instance.SetLinePattern(_Pattern);
            GraphicsLibrary.Instance.InsertLine(p1, p3);
            GraphicsLibrary.Instance.InsertLine(p2, p4);
            GraphicsLibrary.Instance.InsertCircle(_center, 0.5f * _size);
            // The construction frame is placed at the marker center.
            Construction.Init(Matrix4.FromTranslation(_center));
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            _KeyPoints.Add((Point3.Zero));
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            // This grip is tagged FS_POINT so that ModifyPoint can recognise it as the center
            // grip.
            _GripPoints.Add((Point3.Zero), Grip2DOption.FS_POINT);
            UpdateGripPoints();
        }

        public override void ModifyPoint(R2DGripPoint rGrip, Point3 wLocation)
        {
            if (rGrip.Options == Grip2DOption.FS_POINT)
            {
                _center = wLocation;
            }

            base.ModifyPoint(rGrip, wLocation);
        }

        public override void RepositionPoints()
        {
            // _center is moved into transformed coordinates before the base repositioning runs.
            _center = _pTransform.Matrix * _center;
            base.RepositionPoints();
        }

        protected override void SetDisabledActions()
        {
            _disabledActions = RenderableActionType.Rotate | RenderableActionType.Scale |
                               RenderableActionType.Delete
                               | RenderableActionType.Group | RenderableActionType.CutCopyPaste
                               | RenderableActionType.FlipVertical | RenderableActionType.FlipHorizontal;
        }

        #endregion

        public override bool ShowProperty(string name)
        {
            // The editable length and the read-only length are mutually exclusive, chosen by
            // _customLengthEnabled. Line width and pattern are always hidden.
            if ("Length_VH" == name && !_customLengthEnabled)
            {
                return false;
            }
            if ("Length_VH_RO" == name && _customLengthEnabled)
            {
                return false;
            }
            if("Width_VH" == name || "Pattern" == name)
            {
                return false;
            }
            return base.ShowProperty(name);
        }

        private float GetLengthFromConnectingPoint()
        {
            // Parent must implement IParentOf<IRenderable> for this cast. If no sibling
            // R2DConnectPoint exists the length is 0. Both centers are world points, so the
            // distance includes the current transform.
            var cP = ((IParentOf<IRenderable>)Parent).Children.OfType<R2DConnectPoint>().FirstOrDefault();
            return cP == null ? 0 : Math2D.GetPointPointDistance(cP.Center, Center);
        }

        public override void AfterDeserialize()
        {
            // A name equal to the bare type name is replaced by the LRS entry under "Graphics"
            // with ":1" appended.
            if (_Name == nameof(R2DDimensionPoint))
                _Name = Singleton<LRS>.Instance["Graphics", _Name, _Name] + ":1";
            base.AfterDeserialize();
        }
    }
}
