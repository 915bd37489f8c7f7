/*
 * Defines a filled 2D ellipse from a center point and two axis endpoints, all kept in local
 * coordinates that the getters map through _pTransform.Matrix and the setters map back through its
 * inverse. Create turns these points into a fill and a full elliptical outline, but only when the
 * three points are not collinear. Grips sit relative to the center, and ModifyPoint rebuilds the
 * axes when one is dragged so that major and minor stay a quarter turn apart. ControlPoints,
 * FlipPoints and RepositionPoints copy or rewrite the same three stored points, and most edits end
 * by requesting a geometry update.
 */
using System;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_ellipse")]
    [UvcClass("r2_ellipse")]
    public class R2DEllipse : BaseTransform2DFilledRenderable
    {
        #region FIELDS
        /// <summary>
        /// Center, minor-axis endpoint and major-axis endpoint in local space, before
        /// _pTransform.Matrix is applied.
        /// </summary>
        [SerializedAttribute("centr")]
        protected Point3 _center;
        [SerializedAttribute("min")]
        protected Point3 _minor;
        [SerializedAttribute("maj")]
        protected Point3 _major;

        /// <summary>
        /// Unit lists paired with the points for conversion in the _VH properties; the
        /// parameterless constructor leaves them unset.
        /// </summary>
        [SerializedAttribute("cu")]
        protected Unit2List _Center_U;
        [SerializedAttribute("maju")]
        protected Unit2List _Major_U;
        [SerializedAttribute("minu")]
        protected Unit2List _Minor_U;
        #endregion

        #region PROPERTIES

        public ValueHolderList Center_VH
        {
            // Shows the transformed center in the units in _Center_U; the setter converts back and
            // hands the point to ModifyPointUI with the center grip option that ModifyPoint
            // switches on.
            get => ToValueHolderList(_pTransform.Matrix * _center, _Center_U);
            set => ModifyPointUI(Grip2DOption.Center, FromValueHolderList(value, _Center_U));
        }

        [Editable(Name = "pgnMajor", Description = "pgdMajor", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.Ui)]
        [ForceRefresh]
        public ValueHolderList Major_VH
        {
            get => ToValueHolderList(_pTransform.Matrix * _major, _Major_U);
            // Uses Grip2DOption.Point1, the major-axis case in ModifyPoint.
            set => ModifyPointUI(Grip2DOption.Point1, FromValueHolderList(value, _Major_U));
        }

        [Editable(Name = "pgnMinor", Description = "pgdMinor", Category = "pgcAdvanced", UnitClass = UNIT_CLASS.LENGTH, Options = EditableOptions.Ui)]
        [ForceRefresh]
        public ValueHolderList Minor_VH
        {
            get => ToValueHolderList(_pTransform.Matrix * _minor, _Minor_U);
            // Uses Grip2DOption.Point2, the minor-axis case in ModifyPoint.
            set => ModifyPointUI(Grip2DOption.Point2, FromValueHolderList(value, _Minor_U));
        }

        public override Point3List ControlPoints
        {
            get
            {
                // The base entries come first, so center, major and minor take indices 3, 4 and 5,
                // which is the layout the setter reads back.
                Point3List p3l = base.ControlPoints;
                p3l.Add(_center);
                p3l.Add(_major);
                p3l.Add(_minor);
                return p3l;
            }

            set
            {
                // Any list that is null or does not hold exactly six points is ignored with no
                // change and no update.
                if (value is { Count: 6 })
                {
                    base.ControlPoints = value;
                    _center = value[3];
                    _major = value[4];
                    _minor = value[5];
                    _TryUpdate(RenderableUpdateType.Geometry);
                    UpdateGripPoints();
                }
            }
        }

        public Point3 Center
        {
            get => _pTransform.Matrix * _center;
            set
            {
                // The world point is turned back into local space so it is stored the same way as
                // the other points; the getter multiplies by the matrix again.
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 Major
        {
            get => _pTransform.Matrix * _major;
            set
            {
                _major = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 Minor
        {
            get => _pTransform.Matrix * _minor;
            set
            {
                _minor = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        #endregion

        #region METHODS

        public R2DEllipse()
        {
            // Marks the content as both outline and face, since Create can insert a fill as well
            // as an arc.
            _ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.FACE;
        }

        public R2DEllipse(Point3 Center, Point3 Major, Point3 Minor, bool register) : this()
        {
            _center = Center;
            _major = Major;
            _minor = Minor;

            _Center_U = new Unit2List();
            _Major_U = new Unit2List();
            _Minor_U = new Unit2List();

            // With register false the ellipse is built but Register is not called.
            if (register)
            {
                Register();
            }
        }

        public R2DEllipse(Point3 Center, Point3 Major, Point3 Minor, float Width, LPattern Pattern, FlexColor Color, bool register) : this(Center, Major, Minor, register)
        {
            _Width = Width;
            _Pattern = Pattern;
            _Color = Color;
        }

        protected override void Create()
        {
            base.Create();
            // Collinear points give no usable second axis, so nothing is inserted and Construction
            // is not initialised.
            if (!Math2D.AreCollinear(_center, _major, _minor))
            {
                SetLineWidth();
                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Flat, LCap.Flat);
                if (Fill.Enable)
                {
                    // The fill uses the stored points as given, whichever axis is longer.
                    GraphicsLibrary.Instance.InsertEllipse(_center, _major, _minor);
                }
                // The outline call gets the longer axis first; for center (0,0), major (1,0) and
                // minor (0,3) the lengths are 1 and 3, so _minor goes in the major slot. The
                // parameters 0.0 to 1.0 request the full curve.
                if ((_major - _center).ToVector3().Length > (_minor - _center).ToVector3().Length)
                {
                    GraphicsLibrary.Instance.InsertEllipticalArc(_center, _major, _minor, 0.0f, 1.0f);
                }
                else
                {
                    GraphicsLibrary.Instance.InsertEllipticalArc(_center, _minor, _major, 0.0f, 1.0f);
                }

                // Construction is anchored at the local center, which matches grip and key points
                // measured from the center.
                Construction.Init(Matrix4.FromTranslation(_center));
            }
        }

        protected override void UpdateParameters()
        {
            base.UpdateParameters();
            // Face style is set only when filling is on, the same condition Create uses for
            // inserting the ellipse.
            if (Fill.Enable)
            {
                GraphicsLibrary.Instance.SetFaceStyle(Fill.Pattern, Fill.BackgroundColor, Fill.FillColor);
            }
        }

        protected override void CreateKeyPoints()
        {
            base.CreateKeyPoints();
            // Adds the origin, the same relative position the center grip uses.
            _KeyPoints.Add(Point3.Zero);
        }

        protected override void CreateGripPoints()
        {
            base.CreateGripPoints();
            //Posicion relativa para minimizar errores de precision en los grips.
            _GripPoints.Add(Point3.Zero, Grip2DOption.Center);
            // Axis grips are offsets from the center, not absolute points.
            _GripPoints.Add(_major - _center, Grip2DOption.Point1);
            _GripPoints.Add(_minor - _center, Grip2DOption.Point2);
            UpdateGripPoints();
        }

        public override void RepositionPoints()
        {
            // Applies the current transform into the stored points themselves before the base
            // class acts.
            _center = _pTransform.Matrix * _center;
            _major = _pTransform.Matrix * _major;
            _minor = _pTransform.Matrix * _minor;
            base.RepositionPoints();
        }

        public override void ModifyPoint(R2DGripPoint RGrip, Point3 WLocation)
        {
            float Angle;
            // Both radii are measured before any point moves, so a dragged axis keeps the other
            // axis at its old length.
            float majRadius = (_major - _center).ToVector3().Length;
            float minRadius = (_minor - _center).ToVector3().Length;
            switch (RGrip.Options)
            {
                case Grip2DOption.Center:
                    // Moving the center keeps both radii and the major axis angle, and rebuilds
                    // the minor axis at that angle plus π/2, which squares the axes even if they
                    // were skewed.
                    Angle = Math2D.GetAngleFromXAxis(_center, _major);
                    _center = WLocation;
                    _major = Math2D.GetRelativePoint(_center, majRadius, Angle);
                    _minor = Math2D.GetRelativePoint(_center, minRadius, Angle + MathHelper.PiDiv2);
                    break;
                case Grip2DOption.Point1:
                    // A drop within 0.00001 of the center would leave no direction for the axis,
                    // so the drag is ignored and the base call is skipped.
                    if ((WLocation - _center).ToVector3().Length < 0.00001f)
                    {
                        return;
                    }

                    _major = WLocation;
                    // With the major dragged to 30°, the minor is rebuilt at 120° with its
                    // previous radius.
                    Angle = Math2D.GetAngleFromXAxis(_center, _major);
                    _minor = Math2D.GetRelativePoint(_center, minRadius, Angle + MathHelper.PiDiv2);
                    break;
                case Grip2DOption.Point2:
                    if ((WLocation - _center).ToVector3().Length < 0.00001f)
                    {
                        return;
                    }

                    _minor = WLocation;
                    Angle = Math2D.GetAngleFromXAxis(_center, _minor);
                    // Mirror of the major case: the major is rebuilt at the minor's angle minus
                    // π/2.
                    _major = Math2D.GetRelativePoint(_center, majRadius, Angle - MathHelper.PiDiv2);
                    break;
            }

            base.ModifyPoint(RGrip, WLocation);
        }

        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] points = { _center, _minor, _major };
            // The flip center arrives in world space and is mapped into local space to match the
            // stored points.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);
            // The array order center, minor, major is read back in the same order.
            _center = points[0];
            _minor = points[1];
            _major = points[2];
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        #endregion
    }
}
