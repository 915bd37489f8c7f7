/*
 * Defines a 2D elliptical arc given by a center, two axis endpoints and start and end angles, with
 * the points held in local space behind _pTransform.Matrix. Property setters check their input and
 * drop any value that fails: an axis must stay perpendicular to the other one, and an angle must
 * lie in [0, 2π). Create scales the angles to fractions of a full turn for the graphics library,
 * or, when that library is of the DXF type, first converts the arc through R2DEllipticalArcToDxf.
 * ControlPoints packs both angles into one extra point so the arc travels as a list of points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Uvp;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Attributes;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Core.Props.Collections;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D.Support;
using QUADATO.Harness.Input;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    [SerializedClass("r2_ellipticalarc")]
    [UvcClass("r2_ellipticalarc")]
    public class R2DEllipticalArc : BaseTransform2DVHSyncRenderable
    {
        #region FIELDS

        /// <summary>
        /// Points are in local space; the angles are compared against 2π and divided by it in
        /// Create.
        /// </summary>
        [SerializedAttribute("centr")]
        protected Point3 _center;
        [SerializedAttribute("min")]
        protected Point3 _minor;
        [SerializedAttribute("maj")]
        protected Point3 _major;
        [SerializedAttribute("sa")]
        protected float _startangle;
        [SerializedAttribute("ea")]
        protected float _endangle;

        [SerializedAttribute("cu")]
        protected Unit2List _center_U;
        [SerializedAttribute("maju")]
        protected Unit2List _major_U;
        [SerializedAttribute("minu")]
        protected Unit2List _minor_U;
        /// <summary>
        /// Angle units come from the current settings in the full constructor.
        /// </summary>
        [SerializedAttribute("sau")]
        protected UNIT _startAngle_U;
        [SerializedAttribute("eau")]
        protected UNIT _endAngle_U;
        #endregion

        #region PROPERTIES

        public override Point3List ControlPoints
        {
            get
            {
                Point3List p3l = base.ControlPoints;
                p3l.Add(_center);
                p3l.Add(_major);
                p3l.Add(_minor);
                // The two angles ride in X and Y of a seventh point; Z is unused.
                p3l.Add(new Point3(_startangle, _endangle, 0));
                return p3l;
            }

            set
            {
                // Seven entries are required: base entries, center, major, minor and the angle
                // point at index 6. Other counts are ignored.
                if (value is { Count: 7 })
                {
                    base.ControlPoints = value;
                    _center = value[3];
                    _major = value[4];
                    _minor = value[5];
                    _startangle = value[6].X;
                    _endangle = value[6].Y;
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
                // Shifts both axis endpoints by the same delta as the center so the shape only
                // translates; a center moved from (0,0) to (2,1) takes a major at (3,0) to (5,1).
                Vector3 radius = (_pTransform.Matrix.Inverse() * value - _center).ToVector3();
                _major += radius;
                _minor += radius;
                _center = _pTransform.Matrix.Inverse() * value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public Point3 Major
        {
            get => _pTransform.Matrix * _major;
            set
            {
                Vector3 major = (_pTransform.Matrix.Inverse() * value - _center).ToVector3();
                Vector3 minor = (_minor - _center).ToVector3();
                // The new major is accepted only if its dot product with the current minor axis is
                // within 0.00001 of zero; with minor (0,2), a major at (3,0) is kept and (3,1) is
                // silently dropped.
                if (minor.DotProduct(major).IsCloseToZero(0.00001f))
                {
                    _major = _pTransform.Matrix.Inverse() * value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public Point3 Minor
        {
            get => _pTransform.Matrix * _minor;
            set
            {
                Vector3 major = (_major - _center).ToVector3();
                Vector3 minor = (_pTransform.Matrix.Inverse() * value - _center).ToVector3();
                // Same perpendicularity rule, tested against the current major axis.
                if (major.DotProduct(minor).IsCloseToZero(0.00001f))
                {
                    _minor = _pTransform.Matrix.Inverse() * value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public float StartAngle
        {
            get => _startangle;
            set
            {
                // Values outside [0, 2π) leave the angle unchanged and trigger no update.
                if ((0 <= value) && (value < MathHelper.TwoPi))
                {
                    _startangle = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        public float EndAngle
        {
            get => _endangle;
            set
            {
                if ((0 <= value) && (value < MathHelper.TwoPi))
                {
                    _endangle = value;
                    _TryUpdate(RenderableUpdateType.Geometry);
                }
            }
        }

        #endregion

        #region METHODS

        public R2DEllipticalArc()
        {
            // Only outline content, unlike the filled ellipse.
            _ContentType = GRAPH_TYPE.LINE;
        }

        public R2DEllipticalArc(Point3 center, Point3 major, Point3 minor, float start, float end, bool register) : this()
        {
            _center = center;
            _major = major;
            _minor = minor;
            _startangle = start;
            _endangle = end;

            _center_U = new Unit2List ();
            _major_U = new Unit2List ();            
            _minor_U = new Unit2List ();

            _startAngle_U = (UNIT)Settings.GetUnits().Angle;
            _endAngle_U = (UNIT)Settings.GetUnits().Angle;

            if (register)
            {
                Register();
            }
        }

        public R2DEllipticalArc(Point3 center, Point3 major, Point3 minor, float start, float end, float width, LPattern pattern, FlexColor color, bool register) : this(center, major, minor, start, end, register)
        {
            _Width = width;
            _Pattern = pattern;
            _Color = color;
        }

        protected override void Create()
        {
            base.Create();
            if (!Math2D.AreCollinear(_center, _major, _minor))
            {
                // Angles become fractions of a full turn for the library call, so π/2 becomes
                // 0.25.
                var start = _startangle / MathHelper.TwoPi;
                var end = _endangle / MathHelper.TwoPi;

                GraphicsLibrary.Instance.SetLineWidth(_Width);
                GraphicsLibrary.Instance.SetLinePattern(_Pattern, LCap.Flat, LCap.Flat);
                // Non-DXF targets take the stored points and fractions directly.
                if (GraphicsLibrary.Instance.LibraryType != LibraryType.Dxf)
                {
                    GraphicsLibrary.Instance.InsertEllipticalArc(_center, _major, _minor, start, end);
                }
                else
                {
                    var dxfCurve = new R2DEllipticalArcToDxf(this);
                    // The DXF path calls Calculate first and then inserts the converter's Result
                    // values in place of the stored ones.
                    dxfCurve.Calculate();
                    GraphicsLibrary.Instance.InsertEllipticalArc(dxfCurve.ResultCenter, dxfCurve.ResultMajor, dxfCurve.ResultMinor, dxfCurve.ResultStartAngleNormalized, dxfCurve.ResultEndAngleNormalized);
                }
                // Construction is anchored at the local center, as in the filled ellipse.
                Construction.Init(Matrix4.FromTranslation(_center));
            }
        }
        
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] points = { _center, _major, _minor };
            // Only the three points are flipped; the start and end angles keep their values.
            FlipPoints(flip, _pTransform.Matrix.Inverse() * center, points);
            _center = points[0];
            _major = points[1];
            _minor = points[2];
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        public override List<Point3> PrepareKeyPoints(FMouseEventArgs e)
        {
            // Key points equal to the origin are left out of the list offered for mouse events.
            return _KeyPoints.Where(kP => !(kP == Point3.Zero)).ToList();
        }

        #endregion
    }
}
