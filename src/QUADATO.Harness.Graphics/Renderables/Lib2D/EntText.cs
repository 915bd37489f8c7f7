/*
 * Defines serializable 2D drawing entities derived from BaseEntity: a positioned text, a plain
 * polyline, a lightweight polyline that also holds circular arcs, and an abstract base for
 * dimensions. Each keeps its geometry in fields tagged with Serialized keys and overrides the same
 * set of operations. Create draws into the GraphicsLibrary singleton, FlipPoints and TransformBy
 * change the geometry in place, and CreateKeyPoints lists the entity's key points. ToGeometry and
 * ToRenderable build zoomable geometries or R2D renderables from the current state. Font fields
 * are marked NonSerialized and are copied by hand in Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Flat;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    /// <summary>
    /// A text entity whose stored _position is always the centre of the text box; whatever anchor
    /// the caller gives is turned into that centre when the entity is built.
    /// </summary>
    [Serializable]
    [SerializedClass("e_text")]
    public class EntText : BaseEntity
    {
        #region Members

        [Serialized("pos")]
        protected Point3 _position;

        [Serialized("txt")]
        protected string _text;

        /// <summary>
        /// Marked NonSerialized, so a deserialized instance has no font until one is set, and
        /// TextSize, TransformBy and ToRenderable all read it.
        /// </summary>
        [NonSerialized]
        protected FlexFont _font;

        [Serialized("hal")]
        protected TxtHLocation _hLocation;

        [Serialized("val")]
        protected TxtVLocation _vLocation;

        [Serialized("algn")]
        protected TxtAlignment _alignment;

        [Serialized("Tdir")]
        protected float _dir;

        [Serialized("spc")]
        protected FlexSpacing _spacing;

        #endregion

        #region Constructors

        public EntText()
        {
            _type = EntityType.Text;
        }

        public EntText(Point3 position, string text, FlexFont font, TxtVLocation vertical, TxtHLocation horizontal)
            : this(position, text, font, FlexSpacing.Default, vertical, horizontal, TxtAlignment.Left, 0)
        {
        }

        public EntText(Point3 position, string text, FlexFont font, FlexSpacing spacing, TxtAlignment alignment, float direction)
            : this(position, text, font, spacing, TxtVLocation.Middle, TxtHLocation.Center, alignment, direction)
        {
        }

        /// <summary>
        /// _font must be assigned before GetTextPosByAlignment runs, because that call measures the
        /// text with Font. Once the anchor has been moved to the centre, the locations are stored
        /// as Center/Middle so that they describe the stored point.
        /// </summary>
        public EntText(Point3 position, string text, FlexFont font, FlexSpacing spacing, TxtVLocation vertical, TxtHLocation horizontal, TxtAlignment alignment, float direction)
            : this()
        {
            _text = text;
            _font = font;
            _dir = direction;
            _spacing = spacing;
            _alignment = alignment;
            _position = GetTextPosByAlignment(text, position, direction, horizontal, vertical);
            _hLocation = TxtHLocation.Center;
            _vLocation = TxtVLocation.Middle;
        }

        #endregion

        #region Properties

        public TxtHLocation HLocation
        {
            get { return _hLocation; }
        }

        public TxtVLocation VLocation
        {
            get { return _vLocation; }
        }

        public FlexFont Font
        {
            get { return _font; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public float Direction
        {
            get { return _dir; }
        }

        public Point3 Position
        {
            get
            {
                return _position;
            }
        }

        public FlexSpacing Spacing
        {
            get { return _spacing; }
        }

        public TxtAlignment Alignment
        {
            get { return _alignment; }
        }

        /// <summary>
        /// The font is mapped for the current Text on every read, so the size follows any change
        /// made through the Text setter.
        /// </summary>
        public Vector3 TextSize
        {
            get
            {
                FlexFont fx = FontMapper.MapFont(Font, Text);
                return GraphUtil.GetTextSize(Text, fx.GetFont(), true);
            }
        }

        /// <summary>
        /// Rotates the text size by _dir about Z and steps back half of it from the centre, which
        /// gives the corner at the text's local origin. With _dir 0 and size (10,4) at centre
        /// (20,10), this is (15,8).
        /// </summary>
        public Point3 LineStart
        {
            get
            {
                const float half = 0.5f;

                Matrix4 m = Matrix4.FromRotation(_dir * Vector3.UnitZ);
                return _position - half * (m * TextSize);
            }
        }

        /// <summary>
        /// The line pitch is 1.4 times the measured text height.
        /// </summary>
        public float LineHeight
        {
            get { return TextSize.Y * 1.4f; }
        }

        /// <summary>
        /// Moves from LineStart along (sin, -cos) of _dir, perpendicular to the baseline. With _dir
        /// 0 and LineHeight 5.6, the result is 5.6 below LineStart.
        /// </summary>
        public Point3 NextLine => LineStart + (new Point3(MathUtils.Sin(_dir), -MathUtils.Cos(_dir), 0) * LineHeight);

        /// <summary>
        /// Moves from LineStart along the baseline direction (cos, sin) by the text width. With
        /// _dir 0 and width 10, the result is LineStart plus (10,0,0).
        /// </summary>
        public Point3 NextWord => LineStart + (new Point3(MathUtils.Cos(_dir), MathUtils.Sin(_dir), 0) * TextSize.X);

        #endregion

        #region Methods

        /// <summary>
        /// Draws nothing into GraphicsLibrary, unlike the polyline entities.
        /// </summary>
        public override void Create()
        {
        }

        /// <summary>
        /// Utils.FlipPoints works on an array, so the single position is wrapped in one and read
        /// back afterwards.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] aPoint = new Point3[] { _position };

            Utils.FlipPoints(flip, center, aPoint);

            _position = aPoint[0];
        }

        public override Point3List CreateKeyPoints()
        {
            return new Point3List(new Point3[] { _position });
        }

        /// <summary>
        /// Measures the text with the mapped font, passing false for the size flag where TextSize
        /// passes true, then hands off to the static overload.
        /// </summary>
        protected Point3 GetTextPosByAlignment(string text, Point3 textPos, float textRot, TxtHLocation hLocation, TxtVLocation vLocation)
        {
            FlexFont fx = FontMapper.MapFont(Font, text);
            return GetTextPosByAlignment(GraphUtil.GetTextSize(text, fx.GetFont(), false), textPos, textRot, hLocation, vLocation);
        }

        /// <summary>
        /// Finds the anchor (horPos, verPos) inside an unrotated box of size tsize and the box
        /// centre hsize. It then returns the point that lies dist from textPos at textRot plus the
        /// angle Math2D.GetAngleFromXAxis gives for the anchor/centre pair. For tsize (10,4) with
        /// Right/Top the anchor is (10,4), the centre is (5,2) and dist is about 5.39. For
        /// Center/Top the anchor is (5,4) and dist is 2.
        /// </summary>
        public static Point3 GetTextPosByAlignment(Vector3 tsize, Point3 textPos, float textRot, TxtHLocation hLocation, TxtVLocation vLocation)
        {
            // Center/Middle puts the anchor on the centre, which would give a distance of 0
            // anyway, so the input is returned unchanged.
            if (hLocation == TxtHLocation.Center && vLocation == TxtVLocation.Middle)
                return textPos;

            const float half = 0.5f;

            Point3 hsize = half * tsize.ToPoint3();

            Point3 curPos = Point3.Zero;

            float horPos, verPos;
            switch (hLocation)
            {
                case TxtHLocation.Center:
                    horPos = half * tsize.x;
                    break;
                case TxtHLocation.Right:
                    horPos = tsize.x;
                    break;
                // Auto resolves to the same x as Center, namely half the width.
                case TxtHLocation.Auto:
                    horPos = hsize.x;
                    break;
                // Any other horizontal value keeps the anchor at local x 0.
                default:
                    horPos = 0;
                    break;
            }

            switch (vLocation)
            {
                case TxtVLocation.Top:
                    verPos = tsize.y;
                    break;
                // Auto and Middle both sit at half the height; any other vertical value uses local
                // y 0.
                case TxtVLocation.Auto:
                case TxtVLocation.Middle:
                    verPos = half * tsize.y;
                    break;
                default:
                    verPos = 0;
                    break;
            }

            curPos.x = horPos;
            curPos.y = verPos;

            float delta = Math2D.GetAngleFromXAxis(curPos, hsize);
            float dist = Math3D.Distance(curPos, hsize);

            return Math2D.GetRelativePoint(textPos, dist, textRot + delta);
        }

        protected override string GetEntityDebugInfo()
        {
            return "\"{0}\", POS {1}".FormatMe(_text, _position);
        }

        /// <summary>
        /// Adds the matrix's 2D rotation to _dir and wraps the sum with FitAngle. The centre is
        /// moved by the matrix, and the font size is multiplied by the matrix scale, so a scale of
        /// 2 doubles the text height.
        /// </summary>
        public override void TransformBy(Matrix4 m)
        {
            _dir = Utils.FitAngle(_dir + Utils.Get2DRotation(m));
            _position = m * _position;
            _font.Size = Utils.GetScale(m) * _font.Size;
        }

        /// <summary>
        /// _font has no Serialized key, so it is assigned on the clone directly after base.Clone.
        /// </summary>
        public override object Clone()
        {
            EntText e = (EntText)base.Clone();
            e._font = _font;
            return e;
        }

        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd)
            => new TextGeometryZoomable(_text, _position, _dir);

        public override string ToDebugString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Text");
            sb.Append("Text = '" + _text + "' :: Position [" + _position.ToString() + "] :: Direction [" + _dir.ToString() + "]");
            return sb.ToString();
        }

        /// <summary>
        /// Always renders in black, with no brackets and FlexLocation.Default. Centring needs no
        /// further handling because _position is already the centre.
        /// </summary>
        public override IRenderable ToRenderable()
        {
            return new R2DText(_position, _dir, _text, TextBrackets.None, _font, _spacing, FlexLocation.Default, FlexColor.Black, true);
        }

        #endregion
    }

    /// <summary>
    /// An open polyline whose vertices are held in one Point3List.
    /// </summary>
    [Serializable]
    [SerializedClass("e_poly")]
    public class EntPolyLine : BaseEntity
    {
        [Serialized("pts")]
        private Point3List _points;

        public EntPolyLine()
        {
            _type = EntityType.PolyLine;
        }

        public EntPolyLine(Point3List Points) : this(Points.ToArray())
        {
        }

        public EntPolyLine(Point3[] Points) : this()
        {
            _points = new Point3List(Points);
        }

        #region Methods

        /// <summary>
        /// Adds the vertices to the GraphicsLibrary singleton as a single polyline.
        /// </summary>
        public override void Create()
        {
            GraphicsLibrary.Instance.InsertPolyline(_points.ToArray());
        }

        /// <summary>
        /// The vertices are flipped in an array copy and then replace _points with a new list.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] aPoint = _points.ToArray();

            Utils.FlipPoints(flip, center, aPoint);

            _points = new Point3List(aPoint);
        }

        public override Point3List CreateKeyPoints()
        {
            return new Point3List(_points);
        }

        /// <summary>
        /// Replaces _points with a transformed list rather than changing the old one.
        /// </summary>
        public override void TransformBy(Matrix4 m)
        {
            _points = _points.ToTransformed(m);
        }

        /// <summary>
        /// Returns null unless rnd is an R3DImportedVectorSubSymbolGraphics, whose Width sets the
        /// line width of the zoomable geometry.
        /// </summary>
        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd)
        {
            FlatGeometry result = null;
            if (rnd is Renderables.Workdesk.R3DImportedVectorSubSymbolGraphics r3Dgraphics)
            {
                var width = r3Dgraphics.Width;
                result = new PolylineFlatGeometryZoomable(_points, width);
            }
            return result;
        }

        public override string ToDebugString()
        {
            var sb = new StringBuilder();

            sb.Append("Vertices count = ").AppendLine(_points.Count.ToString());

            foreach (var point in _points)
                sb.Append("[").Append(point.ToString()).AppendLine("]");

            return sb.ToString();
        }

        #region ToRenderable
        public override IRenderable ToRenderable()
        {
            return new R2DPolyline(_points, true);
        }

        /// <summary>
        /// Builds the plain renderable, then attaches the matrix as a Matrix4Transform and sets
        /// _points as its control points.
        /// </summary>
        public virtual R2DPolyline ToRenderable(Matrix4 transform)
        {
            R2DPolyline result = ToRenderable() as R2DPolyline;
            result.Transform = new Matrix4Transform(transform);
            result.ControlPoints = _points;
            return result;
        }
        #endregion 

        #endregion
    }

    /// <summary>
    /// Holds any number of polylines together with a list of circular arcs. The arcs are drawn as
    /// elliptical arcs whose two axes both have length Radius, along +X and +Y from the centre.
    /// </summary>
    [Serializable]
    [SerializedClass("e_lwpoly")]
    public class EntLWPolyLine : BaseEntity, INURBSConvertible
    {
        private struct MajorMinorPoint
        {
            public Point3 MajorPoint;
            public Point3 MinorPoint;
        }

        /// <summary>
        /// Used in ToRenderable to scale arc Start and End. For example, a Start of 0.25 becomes
        /// about 1.5708.
        /// </summary>
        private const float TwoPI = 6.2831855f;

        #region Members

        [Serialized("ptsll")]
        private Point3ListList _plines;

        [Serialized("avl")]
        private ArcValList _avlist;

        #endregion

        #region Constructors

        public EntLWPolyLine()
        {
            _type = EntityType.PolyLine;
        }

        public EntLWPolyLine(Point3ListList polylines, ArcValList avl)
            : this()
        {
            _plines = polylines;
            _avlist = avl;
        }

        #endregion

        #region Properties

        public Point3ListList Polylines
        {
            get { return _plines; }
        }

        public ArcValList Arcs
        {
            get { return _avlist; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Polylines with fewer than two points are skipped. Each arc gets major and minor axis
        /// points at Center + (Radius,0,0) and Center + (0,Radius,0), with Start and End passed as
        /// stored.
        /// </summary>
        public override void Create()
        {
            foreach (Point3List pline in _plines)
                if (pline.Count > 1)
                    GraphicsLibrary.Instance.InsertPolyline(pline.ToArray());

            foreach (ArcVals arc in _avlist)
            {
                GraphicsLibrary.Instance.InsertEllipticalArc(arc.Center,
                    arc.Center + new Point3(arc.Radius, 0, 0), arc.Center + new Point3(0, arc.Radius, 0),
                    arc.Start, arc.End);
            }
        }

        /// <summary>
        /// The polylines are rebuilt into a new list, while the arcs are flipped in place by their
        /// own methods. Any flip other than Horizontal is handled as vertical.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3ListList tmpPlines = new Point3ListList();

            foreach (Point3List pline in _plines)
            {
                Point3[] aPoint = pline.ToArray();

                Utils.FlipPoints(flip, center, aPoint);

                tmpPlines.Add(new Point3List(aPoint));
            }

            _plines = tmpPlines;

            foreach (ArcVals arcV in _avlist)
            {
                if (flip == FlipMethod.Horizontal)
                    arcV.FlipPointsHorizontal(center);
                else
                    arcV.FlipPointsVertical(center);
            }
        }

        /// <summary>
        /// Returns every polyline vertex first and then each arc centre. Duplicates, such as shared
        /// end points, are kept.
        /// </summary>
        public override Point3List CreateKeyPoints()
        {
            Point3List res = new Point3List();

            foreach (Point3List pline in _plines)
                res.AddRange(pline);

            foreach (ArcVals arcV in _avlist)
                res.Add(arcV.Center);

            return res;
        }

        /// <summary>
        /// The arcs change in place, while the polylines are replaced by the result of Transform.
        /// </summary>
        public override void TransformBy(Matrix4 m)
        {
            _avlist.TransformBy(m);
            _plines = _plines.Transform(m);
        }

        /// <summary>
        /// Like EntPolyLine, this returns null for any renderer other than
        /// R3DImportedVectorSubSymbolGraphics.
        /// </summary>
        public override Geometry ToGeometry(IImportedVectorSubSymbol rnd)
        {
            FlatGeometry result = null;
            if (rnd is Renderables.Workdesk.R3DImportedVectorSubSymbolGraphics r3Dgraphics )
            {
                var width = r3Dgraphics.Width;
                result = new LWPolyLineFlatGeometryZoomable(_plines, _avlist, r3Dgraphics.Width);
            } 
            return result;
        }


        /// <summary>
        /// Lazily yields one curve per polyline that has at least two points, with a null _plines
        /// treated as empty. Each segment becomes a degree-1 NURBS line, and the segments are
        /// concatenated in order, so four points give three segments in one curve. After that, each
        /// arc's own NURBS parameters are yielded.
        /// </summary>
        public IEnumerable<NurbsCurveParameters> ToNURBSParams()
        {
                foreach (var pline in _plines.EmptyIfNull().Where(pl => pl.Count >= 2))
                {
                    NurbsCurveParameters plPcs = new NurbsLine(pline[0], pline[1], 1).CurveParameters;
                    for (int i = 2; i < pline.Count; i++)
                    {
                        plPcs.Concatenate(new NurbsLine(pline[i - 1], pline[i], 1).CurveParameters);
                    }
                    yield return plPcs;
                }

                foreach (var nc in _avlist.SelectMany(av => av.ToNURBSParams()))
                    yield return nc;
        }

        /// <summary>
        /// Gives the axis end points of a circle of the arc's radius: one Radius along +X and one
        /// along +Y from the centre, at the centre's Z.
        /// </summary>
        private static MajorMinorPoint CalculateMajorMinorPoints(ArcVals ArcVals)
        {
            MajorMinorPoint majorMinorPoint = new MajorMinorPoint();

            majorMinorPoint.MajorPoint = new Point3(ArcVals.Center.X + ArcVals.Radius, ArcVals.Center.Y, ArcVals.Center.Z);
            majorMinorPoint.MinorPoint = new Point3(ArcVals.Center.X, ArcVals.Center.Y + ArcVals.Radius, ArcVals.Center.Z);

            return majorMinorPoint;
        }

        /// <summary>
        /// Arc angles are printed through RadiansToDegrees, with Start and End taken as stored.
        /// </summary>
        public override string ToDebugString()
        {
            var sb = new StringBuilder();

            sb.Append("Polylines Count = ").AppendLine(_plines.Count.ToString());
            for (int i = 0; i < _plines.Count; i++)
            {
                sb.Append("    Polyline ").AppendLine((i + 1).ToString());

                foreach (var point in _plines[i])
                    sb.Append("        [").Append(point.ToString()).AppendLine("]");
            }

            sb.Append("Arcs Count = ").AppendLine(_avlist.Count.ToString());

            for (int i = 0; i < _avlist.Count; i++)
            {
                sb.Append("    Arc ").AppendLine((i + 1).ToString());

                var arc = _avlist[i];

                sb.Append("        Center [").Append(arc.Center.ToString()).Append("] Radius = ").Append(arc.Radius.ToString())
                  .Append(" Start = ").Append(arc.Start.RadiansToDegrees().ToString()).Append(" End = ").Append(arc.End.RadiansToDegrees().ToString());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Returns null when there are no polylines and no arcs. It returns the single item
        /// directly when there is exactly one, and otherwise returns an R2DGroup of all of them.
        /// </summary>
        public override IRenderable ToRenderable()
        {
            int count = _plines.Count + _avlist.Count;


            if (count <= 0)
                return null;

            if (count == 1)
            {
                // In the single-item case the polyline is returned without the two-point check
                // that the group path applies.
                if (_plines.Count > 0)
                    return new R2DPolyline(_plines[0], true);

                //_plines is empty so _avlist contains exactly one arc
                ArcVals av = _avlist[0];

                MajorMinorPoint mm = EntLWPolyLine.CalculateMajorMinorPoints(av);

                float angleFromStart = av.Start * TwoPI;
                float angleFromEnd = av.End * TwoPI;

                return (new R2DEllipticalArc(av.Center, mm.MajorPoint, mm.MinorPoint, angleFromStart, angleFromEnd, true));
            }

            // The group can end up empty if every polyline has fewer than two points and there are
            // no arcs.
            R2DGroup result = new R2DGroup();


            if (_plines.Count > 0)
                foreach (var pline in _plines)
                    //plines have to contain two points at least
                    if (pline.Count > 1)
                    {
                        R2DPolyline poly = new R2DPolyline(pline, true);
                        result.Add(poly);
                    }


            if (_avlist.Count > 0)
                foreach (var av in _avlist)
                {
                    MajorMinorPoint mm = EntLWPolyLine.CalculateMajorMinorPoints(av);

                    float angleFromStart = av.Start * TwoPI;
                    float angleFromEnd = av.End * TwoPI;

                    R2DEllipticalArc arc = new R2DEllipticalArc(av.Center, mm.MajorPoint, mm.MinorPoint, angleFromStart, angleFromEnd, true);

                    result.Add(arc);
                }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Shared state for dimension entities: two measured points, the text location and the value
    /// text, all flipped and transformed together.
    /// </summary>
    [Serializable]
    [SerializedClass("e_dimb")]
    public abstract class EntDimBase : BaseEntity
    {
        #region Members

        [Serialized("p1")]
        protected Point3 _p1;

        [Serialized("p2")]
        protected Point3 _p2;

        [Serialized("loc")]
        protected Point3 _tpos;

        [Serialized("val")]
        protected string _value;

        /// <summary>
        /// Marked NonSerialized like EntText's font, so Clone copies it by hand and TransformBy
        /// needs it to be set.
        /// </summary>
        [NonSerialized]
        protected FlexFont _defFont;

        #endregion

        /// <summary>
        /// Registers the removed field "fsize" of type float with the base class.
        /// </summary>
        public EntDimBase() : base()
        {
            this.AddRemovedField("fsize", typeof(float), null, null);
        }

        public EntDimBase(Point3 p1, Point3 p2, Point3 textPosition, string value, FlexFont font) : this()
        {
            _p1 = p1;
            _p2 = p2;
            _tpos = textPosition;
            _value = value;
            _defFont = font;
        }

        #region Properties

        public FlexFont Font
        {
            get { return _defFont; }
            set { _defFont = value; }
        } 

        /// <summary>
        /// NaN is returned when no rotation has been computed here. Callers should check it with
        /// float.IsNaN, because every comparison with NaN is false.
        /// </summary>
        public virtual float ComputeTextRotation()
        {
            return float.NaN;
        }

        #endregion

        #region Methods

        /// <summary>
        /// All three points are flipped in one array so they stay consistent about the same centre.
        /// </summary>
        public override void FlipPoints(FlipMethod flip, Point3 center)
        {
            Point3[] pposs = new Point3[] { _p1, _p2, _tpos };

            Utils.FlipPoints(flip, center, pposs);

            _p1 = pposs[0];
            _p2 = pposs[1];
            _tpos = pposs[2];
        }

        public override Point3List CreateKeyPoints()
        {
            return new Point3List(new Point3[] { _p1, _p2, _tpos });
        }

        /// <summary>
        /// Moves both measured points and the text location by the matrix, and multiplies the font
        /// size by the matrix scale.
        /// </summary>
        public override void TransformBy(Matrix4 m)
        {
            _p1 = m * _p1;
            _p2 = m * _p2;
            _tpos = m * _tpos;
            _defFont.Size = _defFont.Size * Utils.GetScale(m);
        }

        public override object Clone()
        {
            EntDimBase e = (EntDimBase)base.Clone();
            e._defFont = _defFont;

            return e;
        }

        #endregion
    }
}
