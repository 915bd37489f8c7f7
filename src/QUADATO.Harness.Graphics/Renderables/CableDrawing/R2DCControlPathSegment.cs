/*
 * Computes and draws the outline of one path segment: two side lines running around a start point,
 * an end point and any number of bend points, emitted as lines and circular arcs through
 * GraphicsLibrary. The geometry is kept in a local frame with the start at the origin. SetPoints
 * and the StartPoint, EndPoint and BendPoints properties convert to and from global coordinates
 * through the renderable's transform matrix. Create checks Hidden, ShouldRender and ValidToRender,
 * applies colour, pattern and width, and then calls DoRender, which rebuilds the list of BendPoint
 * cross-sections through CalculateDrawPoints and stores it in _corners. With no bend points a
 * staircase routine builds two to four cross-sections. With bend points each bend gets its own
 * corner, and an end is reshaped when its vertical extent exceeds that end's MaxRenderHeight
 * limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Input;
using QUADATO.Harness.IO;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;


namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    /// <summary>
    /// Persisted under the tag r2dccontrolpath. The attributed fields below store the local
    /// geometry and styling, while _corners is rebuilt whenever DoRender runs.
    /// </summary>
    [SerializedClass("r2dccontrolpath")]
    public class R2DCControlPathSegment : BaseTransform2DGripRenderable
    {
        /// <summary>
        /// Sense of travel along x. The values -1, 0 and 1 let CalculateDrawPoints2 cast a
        /// three-way comparison result directly to this type.
        /// </summary>
        protected enum HorizontalDirection
        {
            Unset = 0,
            Left = -1,
            Right = 1
        }

        /// <summary>
        /// Sense of travel along y. Down and Up are -1 and 1 for the same cast in
        /// CalculateDrawPoints2. SameLevel (2) is returned only by GetVerticalDirectionAtEnd and
        /// the list-based direction helpers, never by that cast.
        /// </summary>
        protected enum VerticalDirection
        {
            Unset = 0,
            Down = -1,
            Up = 1,
            SameLevel = 2
        }

        /// <summary>
        /// Scratch state for reshaping one end of the path. CalculateDrawPoints fills it by calling
        /// EvaluateStartEndDirections, EvaluateTopBottomLimits and EvaluateNewStart in that order,
        /// and RecalculateStartPoint or RecalculateEndPoint read it afterwards. The order matters
        /// because EvaluateNewStart reads HDirection.
        /// </summary>
        protected class RecalculationData
        {
            private bool _pointRecalculated;
            private bool _isVertical;
            /// <summary>
            /// Invalid defaults mark values that the Evaluate methods have not yet filled in.
            /// </summary>
            private Point2 _original = Point2.Invalid;
            private Point2 _new = Point2.Invalid;
            private HorizontalDirection _hDirection;
            private VerticalDirection vDirection;
            private Point2 topLimit = Point2.Invalid;
            private Point2 bottomLimit = Point2.Invalid;
            private Vector2 _direction = Vector2.Invalid;

            /// <summary>
            /// Original and New start out equal. New changes only if EvaluateNewStart runs, so an
            /// instance that was never evaluated still reports the real end point through New.
            /// </summary>
            public RecalculationData(Point2 originalPoint)
            {
                _original = _new = originalPoint;
            }

            public Point2 Original { get => _original; set => _original = value; }
            public Point2 New { get => _new; set => _new = value; }
            public bool PointRecalculated { get => _pointRecalculated; set => _pointRecalculated = value; }
            public bool IsVertical { get => _isVertical; set => _isVertical = value; }
            /// <summary>
            /// Set by EvaluateTopBottomLimits to points half of the end's max render height above
            /// and below that end point.
            /// </summary>
            public Point2 TopLimit { get => topLimit; set => topLimit = value; }
            public Point2 BottomLimit { get => bottomLimit; set => bottomLimit = value; }
            public HorizontalDirection HDirection { get => _hDirection; set => _hDirection = value; }
            public VerticalDirection VDirection { get => vDirection; set => vDirection = value; }
            /// <summary>
            /// The rotated reference axis chosen by EvaluateNewStart. The two Recalculate methods
            /// reuse it as the direction of the reshaped side line.
            /// </summary>
            public Vector2 Direction { get => _direction; set => _direction = value; }
        }


        /// <summary>
        /// Local start point. SetPoints always sets it to Point2.Zero and moves the renderable's
        /// Position instead, so every other local point is stored relative to the start.
        /// </summary>
        [SerializedAttribute("startpoint")]
        protected Point2 _startPoint;

        [SerializedAttribute("endpoint")]
        protected Point2 _endPoint;

        /// <summary>
        /// Bend points in the local frame, in path order from the start toward the end. An empty
        /// list selects the staircase drawing in CalculateDrawPoints2.
        /// </summary>
        [SerializedAttribute("bendpoints")]
        protected Point2List _bendPoints;

        /// <summary>
        /// Stored directly by Initialize as 0. The Obesity setter accepts only positive values, so
        /// once set it cannot be returned to zero through the property.
        /// </summary>
        [SerializedAttribute("obesity")]
        protected float _obesity;

        [SerializedAttribute("mcolor")]
        protected FlexColor _minorColor;

        /// <summary>
        /// When true, DoRender draws a line across the two sides of the first cross-section; the
        /// next flag does the same for the last cross-section.
        /// </summary>
        [SerializedAttribute("endLineFirstPoint")]
        protected bool _drawEndLineStartPoint;

        [SerializedAttribute("endLineLastPoint")]
        protected bool _drawEndLineEndPoint;

        /// <summary>
        /// Used as the axis radius for rounding each bend. A value that fails
        /// RealExtension.IsValid, or that is within 0.00001 of zero, leaves the bends as sharp
        /// mitres.
        /// </summary>
        [SerializedAttribute("bendingRadius")]
        protected float _bendingRadius;

        /// <summary>
        /// Vertical extent allowed at the start. CalculateDrawPoints compares it with the height
        /// from CalculateStartEndVerticalHeight and, afterwards, with the first cross-section's
        /// VerticalDistance. The next field does the same for the end.
        /// </summary>
        [SerializedAttribute("heightStart")]
        protected float _maxRenderHeightStartPoint;

        [SerializedAttribute("heightEnd")]
        protected float _maxRenderHeightEndPoint;

        [SerializedAttribute("hidden")]
        protected bool _hidden;

        /// <summary>
        /// Filled by DoRender. Corners returns transformed clones of it, so it is empty until the
        /// first render.
        /// </summary>
        [NonSerialized]
        protected List<BendPoint> _corners;

        public R2DCControlPathSegment()
        {
            // Sets up the default state; field values from deserialization are not involved here.
            Initialize();
        }

        /// <summary>
        /// Both end points start out invalid, so ValidToRender stays false until SetPoints or the
        /// point setters run.
        /// </summary>
        private void Initialize()
        {
            _startPoint = Point2.Invalid;
            _endPoint = Point2.Invalid;
            _bendPoints = new Point2List();
            _drawEndLineStartPoint = true;
            _drawEndLineEndPoint = true;
            Hidden = false;
            _obesity = 0.0f;
            // Both height limits copy _obesity, which is 0 at this point, so any end with a
            // positive vertical extent exceeds the limit until the limits are set explicitly.
            _maxRenderHeightEndPoint = _obesity;
            _maxRenderHeightStartPoint = _obesity;
            Color = FlexColor.Black;
            MinorColor = FlexColor.Invalid;
            // Adds the line, face and edge content flags with a bitwise OR, keeping any flags the
            // base class already set.
            ContentType |= GRAPH_TYPE.LINE | GRAPH_TYPE.FACE | GRAPH_TYPE.EDGE;

            _childrenZOrder = true;

            _corners = new List<BendPoint>();
        }

        /// <summary>
        /// Returns 1 when the signed minimal angle from the vector start→end to the vector
        /// start→toPoint is zero or positive, and -1 otherwise. Collinear points therefore yield 1.
        /// </summary>
        protected int RotationToPoint(Point2 startPoint, Point2 endPoint, Point2 toPoint)
        {
            var plane1Vector = new Vector2(startPoint, endPoint);
            var plane2Vector = new Vector2(startPoint, toPoint);

            if (plane1Vector.GetMinimalAngleTo(plane2Vector) >= 0) return 1;

            return -1;
        }

        /// <summary>
        /// For each end, takes the leg leaving that end (toward the first or last bend point, or
        /// toward the other end when there are no bends) and divides Obesity by the cosine of its
        /// smaller angle to the horizontal. The result is the height that a band of that thickness
        /// cuts on a vertical line. Example: Obesity 2 on a 60° leg gives 2 / 0.5 = 4, and a
        /// horizontal leg gives exactly 2. A vertical leg makes the cosine almost zero and the
        /// height very large.
        /// </summary>
        protected double[] CalculateStartEndVerticalHeight()
        {
            var startVector = _bendPoints.Count > 0 ? new Vector2(_startPoint, _bendPoints[0]) : new Vector2(_startPoint, _endPoint);
            var endVector = _bendPoints.Count > 0 ? new Vector2(_endPoint, _bendPoints[_bendPoints.Count - 1]) : new Vector2(_endPoint, _startPoint);

            var result = new double[2];

            // Taking the minimum of the angles to +X and -X gives the leg's angle to the
            // horizontal regardless of its heading, between 0 and a right angle.
            double angle1 = Math.Abs(startVector.GetMinimalAngleTo(Vector2.UnitX));
            double angle2 = Math.Abs(startVector.GetMinimalAngleTo(Vector2.NegativeUnitX));

            result[0] = Math.Abs(Obesity / Math.Cos(Math.Min(angle1, angle2)));

            angle1 = Math.Abs(endVector.GetMinimalAngleTo(Vector2.UnitX));
            angle2 = Math.Abs(endVector.GetMinimalAngleTo(Vector2.NegativeUnitX));

            result[1] = Math.Abs(Obesity / Math.Cos(Math.Min(angle1, angle2)));

            return result;
        }

        /// <summary>
        /// Reads the sign of y along the first leg: Up for a rising leg, Down for a falling one,
        /// and Unset for a level one.
        /// </summary>
        protected VerticalDirection GetVerticalDirectionAtStart()
        {
            var directionVec = Vector2.Invalid;
            if (_bendPoints.Count > 0)
            {
                directionVec = new Vector2(_startPoint, _bendPoints[0]);
            }
            else
            {
                directionVec = new Vector2(_startPoint, _endPoint);
            }

            if (directionVec.Y > 0) return VerticalDirection.Up;
            if (directionVec.Y < 0) return VerticalDirection.Down;

            return VerticalDirection.Unset;
        }

        /// <summary>
        /// With bends, the vector runs from the last bend into the end point; without bends, it
        /// runs from the end back to the start. In both cases a positive y maps to Down and a
        /// negative y maps to Up. A level leg gives SameLevel rather than Unset.
        /// </summary>
        protected VerticalDirection GetVerticalDirectionAtEnd()
        {
            var directionVec = Vector2.Invalid;

            if (_bendPoints.Count > 0)
            {
                directionVec = new Vector2(_bendPoints[_bendPoints.Count - 1], _endPoint);
            }
            else
            {
                directionVec = new Vector2(_endPoint, _startPoint);
            }

            if (directionVec.Y > 0) return VerticalDirection.Down;
            if (directionVec.Y < 0) return VerticalDirection.Up;

            return VerticalDirection.SameLevel;
        }

        /// <summary>
        /// Right means the first leg heads toward larger x. A leg with zero x span gives Unset.
        /// </summary>
        protected HorizontalDirection GetHorizontalDirectionAtStart()
        {
            var directionVec = Vector2.Invalid;

            if (_bendPoints.Count == 0)
            {
                directionVec = new Vector2(_startPoint, _endPoint);
            }
            else
            {
                directionVec = new Vector2(_startPoint, _bendPoints[0]);
            }

            if (directionVec.X > 0) return HorizontalDirection.Right;
            if (directionVec.X < 0) return HorizontalDirection.Left;

            return HorizontalDirection.Unset;
        }

        /// <summary>
        /// Looks from the end back toward its neighbour, so a path that runs rightward into its end
        /// yields Left here.
        /// </summary>
        protected HorizontalDirection GetHorizontalDirectionAtEnd()
        {
            var directionVec = Vector2.Invalid;

            if (_bendPoints.Count == 0)
            {
                directionVec = new Vector2(_endPoint, _startPoint);
            }
            else
            {
                directionVec = new Vector2(_endPoint, _bendPoints[_bendPoints.Count - 1]);
            }

            if (directionVec.X > 0) return HorizontalDirection.Right;
            if (directionVec.X < 0) return HorizontalDirection.Left;

            return HorizontalDirection.Unset;
        }

        /// <summary>
        /// Counts the start, every bend point and the end. With no bends the count is 2.
        /// </summary>
        protected int PointsCount
        {
            get
            {
                if (_bendPoints.Count > 0) return _bendPoints.Count + 2; 
                return 2;
            }
        }

        /// <summary>
        /// Index 0 is the start, indices 1 to Count are the bend points, and the last index is the
        /// end. Out-of-range indices clamp: negative ones go to the start and too-large ones to the
        /// end. Example: with two bends, idx 3 and idx 7 both give the end, and idx -1 gives the
        /// start.
        /// </summary>
        protected Point2 GetPoint(int idx)
        {
            if(idx>=0 && idx<PointsCount)
            {
                if(idx>0)
                {
                    // This test is false only for the last valid index, which then falls through
                    // to the end point.
                    if (_bendPoints.Count > 0 && idx - 1 < _bendPoints.Count)
                    {
                        return _bendPoints[idx - 1];
                    }

                    return _endPoint;
                }

                return _startPoint;
            }

            if (idx >= 0) return _endPoint;

            return _startPoint;
        }

        /// <summary>
        /// Solves for the angle α that satisfies (|dy| - d1/2)·cos α + d2/2 = |dx|·sin α. Squaring
        /// with t = cos α gives the quadratic whose coefficients are built below, and the method
        /// returns acos of the first positive root. Example: points (0,0) and (4,4) with d1 = d2 =
        /// 2 give a = 1.5625, b = 0.375 and c = -0.9375; the discriminant is 6, the first root is
        /// about 0.664, and the result is about 0.846 rad. A negative discriminant makes both roots
        /// NaN and the result NaN.
        /// </summary>
        protected float CalculateAlpha(Point2 pointA, Point2 pointB, float d1, float d2)
        {
            var xdif = Math.Abs(pointA.x - pointB.x);
            // EvaluateNewStart calls this only for legs whose x span exceeds half of Obesity, so
            // xdif is not zero on that path.
            var ydif = Math.Abs(pointA.y - pointB.y) / xdif - d1 / (2.0 * xdif);
            var ydif2 = d2 / (2.0 * xdif);

            var a = ydif * ydif + 1;
            var b = 2 * ydif * ydif2;
            var c = ydif2 * ydif2 - 1;

            var d = Math.Pow(b, 2) - 4 * a * c;

            var alfa1 = (-1.0 * b + Math.Sqrt(d)) / (2.0 * a);
            var alfa2 = (-1.0 * b - Math.Sqrt(d)) / (2.0 * a);

            if (alfa1 > 0) return (float)Math.Acos(alfa1);
            if (alfa2 > 0) return (float)Math.Acos(alfa2);

            return float.NaN;
        }

        /// <summary>
        /// Fills recalcData.IsVertical and recalcData.New for one end. A leg whose x span is at
        /// most half of Obesity counts as vertical, and New is then a simple projection. Otherwise
        /// the leg is re-aimed at angle CalculateAlpha off the horizontal. New becomes the point
        /// where that line, drawn from the neighbouring point, meets the vertical line through the
        /// end point. HDirection must already be set.
        /// </summary>
        protected void EvaluateNewStart(RecalculationData recalcData, bool atStart)
        {
            Vector2 bottomLimitVec;

            if (atStart)
            {
                // Example: Obesity 2, start x 0 and first bend x 0.8 give 0.8 <= 1, so the start
                // leg counts as vertical.
                recalcData.IsVertical = (Math.Abs(GetPoint(1).x - _startPoint.x) <= 0.5f * Obesity);
            }
            else
            {
                // Uses the last leg, between the point before the end and the end itself.
                recalcData.IsVertical = (Math.Abs(GetPoint(PointsCount - 2).x - GetPoint(PointsCount - 1).x) <= 0.5f * Obesity);
            }

            if (!recalcData.IsVertical)
            {
                float alfa1 = float.NaN;
                Vector2 verticalBottomLimQ = Vector2.Invalid;
                Vector2 horizBottomLimQ = Vector2.Invalid;
                Vector2 rotatePos, rotateNeg;

                if (atStart)
                {
                    // Uses the start's max render height as d1 and Obesity as d2, so the re-aimed
                    // leg leaves room for that height at the start.
                    alfa1 = CalculateAlpha(_startPoint, GetPoint(1), MaxRenderHeightStartPoint, Obesity);

                    if (recalcData.HDirection != HorizontalDirection.Left)
                    {
                        horizBottomLimQ = Vector2.NegativeUnitX;
                        double angle1 = horizBottomLimQ.GetMinimalAngleTo(new Vector2(GetPoint(1), GetPoint(0)));
                    }
                    else
                    {
                        horizBottomLimQ = Vector2.UnitX;
                        double angle1 = horizBottomLimQ.GetMinimalAngleTo(new Vector2(GetPoint(1), GetPoint(0)));
                    }

                    // Vector from the neighbouring point back to the end point. It is used below
                    // to choose which sign of the rotation to keep.
                    verticalBottomLimQ = new Vector2(GetPoint(1), GetPoint(0));
                }
                else
                {
                    alfa1 = CalculateAlpha(this.GetPoint(PointsCount - 1), GetPoint(PointsCount - 2), MaxRenderHeightEndPoint, Obesity);

                    if (recalcData.HDirection != HorizontalDirection.Left)
                    {
                        horizBottomLimQ = Vector2.NegativeUnitX;
                        double angle1 = horizBottomLimQ.GetMinimalAngleTo(new Vector2(GetPoint(PointsCount - 2), GetPoint(PointsCount - 1)));
                    }
                    else
                    {
                        horizBottomLimQ = Vector2.UnitX;
                        double angle1 = horizBottomLimQ.GetMinimalAngleTo(new Vector2(GetPoint(PointsCount - 2), GetPoint(PointsCount - 1)));
                    }

                    verticalBottomLimQ = new Vector2(GetPoint(PointsCount - 2), GetPoint(PointsCount - 1));
                }

                bottomLimitVec = Vector2.Invalid;
                // The reference axis is +X when the end looks left toward its neighbour, and -X
                // for Right or Unset.
                if (recalcData.HDirection == HorizontalDirection.Left)
                {
                    bottomLimitVec = atStart ? Vector2.UnitX : Vector2.UnitX;
                }  
                else
                {
                    bottomLimitVec = atStart ? Vector2.NegativeUnitX : Vector2.NegativeUnitX;
                }

                // Both rotations are computed so that the next statement can pick between them.
                rotatePos = bottomLimitVec.GetRotated(alfa1);
                rotateNeg = bottomLimitVec.GetRotated(-1.0f * alfa1);

                // Keeps the rotation by ±alfa1 whose angle to the original neighbour→end vector is
                // smaller, so the new leg leans the same way as the original one.
                recalcData.Direction = Math.Abs(rotatePos.GetMinimalAngleTo(verticalBottomLimQ)) < Math.Abs(rotateNeg.GetMinimalAngleTo(verticalBottomLimQ)) ?
                    bottomLimitVec.GetRotated(alfa1) : bottomLimitVec.GetRotated(-1.0f * alfa1);

                if (atStart)
                {
                    // Intersects the line through the first bend along Direction with the vertical
                    // line through the start. The points are passed to GetLineLineIntersection as
                    // Point3, and the result is converted back to Point2.
                    recalcData.New = Math2D.GetLineLineIntersection((Point3)GetPoint(1), (GetPoint(1) + recalcData.Direction).ToPoint3(), 
                        (Point3)_startPoint, (_startPoint + Vector2.UnitY).ToPoint3()).ToPoint2();

                    return;
                }

                // Mirror of the start case: the line leaves the point before the end along
                // Direction and meets the vertical line through the end point.
                recalcData.New = Math2D.GetLineLineIntersection((Point3)GetPoint(PointsCount-2), (GetPoint(PointsCount - 2) + recalcData.Direction).ToPoint3(),
                    (Point3)_endPoint, (_endPoint + Vector2.UnitY).ToPoint3()).ToPoint2();

                return;
            }

            if (atStart)
            {
                // Vertical start leg: the start moves horizontally to the first bend's x and keeps
                // its own y.
                recalcData.New = new Point2(GetPoint(1).x, recalcData.Original.y);

                return;
            }

            // Original is the end point, and GetPoint(PointsCount - 1) is also the end point, so
            // in this case New keeps the end point's coordinates.
            recalcData.New = new Point2(recalcData.Original.x, GetPoint(PointsCount - 1).y);
        }

        protected void EvaluateStartEndDirections(RecalculationData recalcData, bool atStart)
        {
            // Both directions describe the leg at the chosen end; EvaluateNewStart and the
            // Recalculate methods branch on them.
            recalcData.VDirection = atStart ? GetVerticalDirectionAtStart() : GetVerticalDirectionAtEnd();
            recalcData.HDirection = atStart ? GetHorizontalDirectionAtStart() : GetHorizontalDirectionAtEnd();
        }

        /// <summary>
        /// Places the two limits half of that end's max render height above and below the end
        /// point. Example: start (0,0) with MaxRenderHeightStartPoint 3 gives TopLimit (0,1.5) and
        /// BottomLimit (0,-1.5).
        /// </summary>
        protected void EvaluateTopBottomLimits(RecalculationData recalcData, bool atStart)
        {
            if (atStart)
            {
                recalcData.TopLimit = Math2D.GetRelativePoint(this._startPoint, Vector2.UnitY, 0.5f * this.MaxRenderHeightStartPoint);
                recalcData.BottomLimit = Math2D.GetRelativePoint(this._startPoint, Vector2.NegativeUnitY, 0.5f * this.MaxRenderHeightStartPoint);

                return;
            }

            recalcData.TopLimit = Math2D.GetRelativePoint(this._endPoint, Vector2.UnitY, 0.5f * this.MaxRenderHeightEndPoint);
            recalcData.BottomLimit = Math2D.GetRelativePoint(this._endPoint, Vector2.NegativeUnitY, 0.5f * this.MaxRenderHeightEndPoint);
        }

        /// <summary>
        /// Builds the cross-sections when there are no bend points. If the two points share y or
        /// share x, it returns just two cross-sections, each with side points half of Obesity away
        /// on either side. Otherwise it builds a staircase: the two end cross-sections, plus
        /// section2 and section4. These lie where a horizontal ray from one end's side meets a
        /// slanted line toward the other end. Each middle section is left out when its intersection
        /// comes back invalid.
        /// </summary>
        protected List<BendPoint> CalculateDrawPoints2()
        {
            // Relies on the enum values. A start left of the end casts to Right (1), a start right
            // of it casts to Left (-1), and equal x casts to Unset (0). The next line does the
            // same for y, giving Up when the start is lower.
            var minXloc = (HorizontalDirection)(_startPoint.x < _endPoint.x ? 1 : (_startPoint.x > _endPoint.x ? -1 : 0));
            var minYloc = (VerticalDirection)(_startPoint.y < _endPoint.y ? 1 : (_startPoint.y > _endPoint.y ? -1 : 0));

            // Heights from the leg's angle. Below, each b-point is offset by 0.5·Obesity + (h -
            // Obesity) = h - 0.5·Obesity. Example: Obesity 2 and height 4 put b1 3 units below the
            // start.
            var bendHieghts = this.CalculateStartEndVerticalHeight();

            Point2 b1 = Point2.Invalid;
            Point2 b2 = Point2.Invalid;
            Point2 b3 = Point2.Invalid;
            Point2 b4 = Point2.Invalid;

            var section1 = new BendPoint();
            var section2 = new BendPoint();
            var section4 = new BendPoint();
            var section5 = new BendPoint();

            // When a flag is set, the matching middle cross-section (section2 or section4) is left
            // out of the result.
            bool isSection2OK = false;
            bool isSection3OK = false;

            // horizontal straight drawing
            if (minYloc == 0)
            {
                // Level pair: each end gets a vertical cut Obesity tall, centred on the point.
                section1.Side1Point = _startPoint + (Obesity * 0.5f) * Vector2.UnitY;
                section1.Side2Point = _startPoint + (Obesity * 0.5f) * Vector2.NegativeUnitY;

                section5.Side1Point = _endPoint + (Obesity * 0.5f) * Vector2.UnitY;
                section5.Side2Point = _endPoint + (Obesity * 0.5f) * Vector2.NegativeUnitY;

                section1.AxisPoint = Math2D.GetCenterPoint(section1.Side1Point, section1.Side2Point);
                section5.AxisPoint = Math2D.GetCenterPoint(section5.Side1Point, section5.Side2Point);

                return new List<BendPoint>() { section1, section5 };
            }
            
            // vertical straight drawing
            if (minXloc == 0)
            {
                // Vertical pair: each end gets a horizontal cut Obesity wide, centred on the
                // point.
                section1.Side1Point = _startPoint + (Obesity * 0.5f) * Vector2.UnitX;
                section1.Side2Point = _startPoint + (Obesity * 0.5f) * Vector2.NegativeUnitX;

                section5.Side1Point = _endPoint + (Obesity * 0.5f) * Vector2.UnitX;
                section5.Side2Point = _endPoint + (Obesity * 0.5f) * Vector2.NegativeUnitX;

                section1.AxisPoint = Math2D.GetCenterPoint(section1.Side1Point, section1.Side2Point);
                section5.AxisPoint = Math2D.GetCenterPoint(section5.Side1Point, section5.Side2Point);

                return new List<BendPoint>() { section1, section5 };
            }

            // stairs drawing
            if (minXloc == HorizontalDirection.Left)
            {
                if(minYloc == VerticalDirection.Up)
                {
                    // Rising leftward: b1 lies below the start and b4 above the end, each by
                    // height - 0.5·Obesity. b2 and b3 are the plain half-Obesity sides above the
                    // start and below the end.
                    b1 = _startPoint + (Obesity * 0.5f + ((float)bendHieghts[0] - Obesity)) * Vector2.NegativeUnitY;
                    b4 = _endPoint + (Obesity * 0.5f + ((float)bendHieghts[1] - Obesity)) * Vector2.UnitY;
                    b2 = _startPoint + (Obesity * 0.5f) * Vector2.UnitY;
                    b3 = _endPoint + (Obesity * -0.5f) * Vector2.UnitY;
                }
                else
                {
                    // Falling leftward: the roles swap, so b2 is raised above the start, b3 is
                    // lowered below the end, and b1 and b4 are the plain half-Obesity sides.
                    b2 = _startPoint + (Obesity * 0.5f + ((float)bendHieghts[0] - Obesity)) * Vector2.UnitY;
                    b3 = _endPoint + (Obesity * 0.5f + ((float)bendHieghts[1] - Obesity)) * Vector2.NegativeUnitY;

                    b1 = _startPoint + (Obesity * -0.5f) * Vector2.UnitY;
                    b4 = _endPoint + (Obesity * 0.5f) * Vector2.UnitY; 
                }
            }
            else
            {
                if(minYloc == VerticalDirection.Up)
                {
                    // The rightward branches use the same offsets as the leftward ones. The
                    // horizontal sense matters only in the intersection step that follows.
                    b1 = _startPoint + (Obesity * 0.5f + ((float)bendHieghts[0] - Obesity)) * Vector2.NegativeUnitY;
                    b4 = _endPoint + (Obesity * 0.5f + ((float)bendHieghts[1] - Obesity)) * Vector2.UnitY;
                    b2 = _startPoint + (Obesity * 0.5f) * Vector2.UnitY;
                    b3 = _endPoint + (Obesity * -0.5f) * Vector2.UnitY;
                }
                else
                {
                    b2 = _startPoint + (Obesity * 0.5f + ((float)bendHieghts[0] - Obesity)) * Vector2.UnitY;
                    b3 = _endPoint + (Obesity * 0.5f + ((float)bendHieghts[1] - Obesity)) * Vector2.NegativeUnitY;

                    b1 = _startPoint + (Obesity * -0.5f) * Vector2.UnitY;
                    b4 = _endPoint + (Obesity * 0.5f) * Vector2.UnitY; 
                }
            }

            if(minXloc == HorizontalDirection.Left)
            {
                if(minYloc == VerticalDirection.Up)
                {
                    // Rising leftward: the start's upper side is b2, and the end's lower side is
                    // b3. The other sides stay at half of Obesity.
                    section1.Side1Point = b2;
                    section1.Side2Point = _startPoint + (Obesity * 0.5f) * Vector2.NegativeUnitY;
                    section5.Side2Point = b3;
                    section5.Side1Point = _endPoint + (Obesity * 0.5f) * Vector2.UnitY;

                    section2.Side1Point = section1.Side1Point;
                    // section2's lower corner is where a horizontal ray from the start's lower
                    // side meets the line through b1 and the end's lower side. Example: start
                    // (0,0), end (-10,10), Obesity 2 and a 45° leg give b1 ≈ (0,-1.83) and b3 =
                    // (-10,9), so the corner falls near (-0.77,-1).
                    section2.Side2Point = Math2D.GetLineLineIntersection((Point3)section1.Side2Point,
                        (Point3)(section1.Side2Point + Vector2.NegativeUnitX), 
                        (Point3)section5.Side2Point, (Point3)b1).ToPoint2();

                    // If no intersection comes back, the start's own side point is reused and
                    // section2 is dropped from the result.
                    if(section2.Side2Point.IsInvalid())
                    {
                        section2.Side2Point = section1.Side2Point;
                        isSection2OK = true;
                    }

                    section4.Side2Point = section5.BottomSidePoint;
                    // section4's upper corner is where a horizontal ray from the end's upper side
                    // meets the line through the start's upper side and b4.
                    section4.Side1Point = Math2D.GetLineLineIntersection((Point3)section5.Side1Point,
                        (Point3)(section5.Side1Point + Vector2.UnitX),
                        (Point3)section1.Side1Point, (Point3)b4).ToPoint2();

                    if(section4.Side1Point.IsInvalid())
                    {
                        section4.Side1Point = section5.TopSidePoint;
                        isSection3OK = true;
                    }
                }
                else
                {
                    // Falling leftward: the start's lower side is b1, and the end's upper side is
                    // b4. section2 is solved on the upper side and section4 on the lower side.
                    section1.Side2Point = b1;
                    section1.Side1Point = _startPoint + (Obesity * 0.5f) * Vector2.UnitY;
                    section5.Side1Point = b4;
                    section5.Side2Point = _endPoint + (Obesity * 0.5f) * Vector2.NegativeUnitY;

                    section2.Side2Point = section1.BottomSidePoint;
                    section2.Side1Point = Math2D.GetLineLineIntersection((Point3)section1.Side1Point,
                        (Point3)(section1.Side1Point + Vector2.NegativeUnitX),
                        (Point3)section5.Side1Point, (Point3)b2).ToPoint2();

                    if (section2.Side1Point.IsInvalid())
                    {
                        section2.Side1Point = section1.TopSidePoint;
                        isSection2OK = true;
                    }

                    section4.Side1Point = section5.TopSidePoint;
                    section4.Side2Point = Math2D.GetLineLineIntersection((Point3)section5.Side2Point,
                        (Point3)(section5.Side2Point + Vector2.UnitX),
                        (Point3)section1.Side2Point, (Point3)b3).ToPoint2();

                    if (section4.Side2Point.IsInvalid())
                    {
                        section4.Side2Point = section5.BottomSidePoint;
                        isSection3OK = true;
                    }
                }
            }
            else
            {
                if(minYloc == VerticalDirection.Up)
                {
                    // Rising rightward: the same side layout as the leftward case, but the
                    // horizontal rays point +X from the start and -X from the end.
                    section1.Side1Point = b2;
                    section1.Side2Point = _startPoint + (Obesity * 0.5f) * Vector2.NegativeUnitY;
                    section5.Side2Point = b3;
                    section5.Side1Point = _endPoint + (Obesity * 0.5f) * Vector2.UnitY;

                    section2.Side1Point = section1.TopSidePoint;
                    section2.Side2Point = Math2D.GetLineLineIntersection((Point3)section1.Side2Point,
                        (Point3)(section1.Side2Point + Vector2.UnitX),
                        (Point3)section5.Side2Point, (Point3)b1).ToPoint2();

                    if (section2.Side2Point.IsInvalid())
                    {
                        section2.Side2Point = section1.BottomSidePoint;
                        isSection2OK = true;
                    }

                    section4.Side2Point = section5.BottomSidePoint;
                    section4.Side1Point = Math2D.GetLineLineIntersection((Point3)section5.Side1Point,
                        (Point3)(section5.Side1Point + Vector2.NegativeUnitX),
                        (Point3)section1.Side1Point, (Point3)b4).ToPoint2();

                    if (section4.Side1Point.IsInvalid())
                    {
                        section4.Side1Point = section5.TopSidePoint;
                        isSection3OK = true;
                    }
                }
                else
                {
                    // Falling rightward: the same layout as the falling leftward case, with the
                    // rays pointing toward the other end.
                    section1.Side2Point = b1;
                    section1.Side1Point = _startPoint + (Obesity * 0.5f) * Vector2.UnitY;
                    section5.Side1Point = b4;
                    section5.Side2Point = _endPoint + (Obesity * 0.5f) * Vector2.NegativeUnitY;

                    section2.Side2Point = section1.BottomSidePoint;
                    section2.Side1Point = Math2D.GetLineLineIntersection((Point3)section1.Side1Point,
                        (Point3)(section1.Side1Point + Vector2.UnitX),
                        (Point3)section5.Side1Point, (Point3)b2).ToPoint2();

                    if (section2.Side1Point.IsInvalid())
                    {
                        section2.Side1Point = section1.TopSidePoint;
                        isSection2OK = true;
                    }

                    section4.Side1Point = section5.TopSidePoint;
                    section4.Side2Point = Math2D.GetLineLineIntersection((Point3)section5.Side2Point,
                        (Point3)(section5.Side2Point + Vector2.NegativeUnitX),
                        (Point3)section1.Side2Point, (Point3)b3).ToPoint2();

                    if (section4.Side2Point.IsInvalid())
                    {
                        section4.Side2Point = section5.BottomSidePoint;
                        isSection3OK = true;
                    }
                }
            }

            // Axis points are set only after all sides are settled, as the midpoint between the
            // top and bottom sides of each cross-section.
            section1.AxisPoint = Math2D.GetCenterPoint(section1.TopSidePoint, section1.BottomSidePoint);
            section2.AxisPoint = Math2D.GetCenterPoint(section2.TopSidePoint, section2.BottomSidePoint);
            section4.AxisPoint = Math2D.GetCenterPoint(section4.TopSidePoint, section4.BottomSidePoint);
            section5.AxisPoint = Math2D.GetCenterPoint(section5.TopSidePoint, section5.BottomSidePoint);

            // The result is ordered start, then optional section2, then optional section4, then
            // end, so DoRender can join neighbours in sequence.
            var result = new List<BendPoint>();
            result.Add(section1);

            if (!isSection2OK) result.Add(section2);
            if (!isSection3OK) result.Add(section4);

            result.Add(section5);

            return result;
        }

        /// <summary>
        /// Produces the ordered cross-sections that DoRender draws. Without bends it delegates to
        /// CalculateDrawPoints2. With bends it may first re-aim each end, adds one corner per bend,
        /// adds a vertical cut at each end, and finally reshapes any end whose cross-section is
        /// still taller than its limit.
        /// </summary>
        public List<BendPoint> CalculateDrawPoints()
        {
            if (_bendPoints.Count == 0) return CalculateDrawPoints2();
            
            var result = new List<BendPoint>();
            var bendHeights = this.CalculateStartEndVerticalHeight();

            var startRecalcData = new RecalculationData(this._startPoint);
            var endRecalcData = new RecalculationData(_endPoint);

            var startPoint = _startPoint;
            var endPoint = _endPoint;

            // An end is evaluated only when its vertical extent exceeds the configured limit.
            // Example: Obesity 2 on a 60° first leg gives 4, which exceeds a limit of 3. The three
            // Evaluate calls must run in this order, because EvaluateNewStart reads HDirection.
            if (bendHeights[0] > this.MaxRenderHeightStartPoint)
            {
                this.EvaluateStartEndDirections(startRecalcData, true);
                this.EvaluateTopBottomLimits(startRecalcData, true);
                this.EvaluateNewStart(startRecalcData, true);

                startPoint = startRecalcData.New;
            }

            if (bendHeights[1] > this.MaxRenderHeightEndPoint)
            {
                this.EvaluateStartEndDirections(endRecalcData, false);
                this.EvaluateTopBottomLimits(endRecalcData, false);
                this.EvaluateNewStart(endRecalcData, false);

                endPoint = endRecalcData.New;
            }

            if (_bendPoints.Count > 0)
            {
                // Each bend is cornered with its neighbours: the previous bend, or the possibly
                // moved start for the first bend, and the next bend, or _endPoint for the last.
                for (int i = 0; i < _bendPoints.Count; i++)
                {
                    if (i > 0) startPoint = _bendPoints[i - 1];
                    if (i < _bendPoints.Count - 1) endPoint = _bendPoints[i + 1];
                    else endPoint = _endPoint;

                    var corners = CalculateBendCorners(startPoint, _bendPoints[i], endPoint, BendingRadius);

                    // CalculateBendCorners returns null when any of the three points is invalid,
                    // and then nothing is added for that bend.
                    if (corners != null) result.AddRange(corners);
                }

                // Only the start cut of the pair is kept, and it is placed first. It lies at
                // startRecalcData.New, which equals the original start when that end was not
                // evaluated.
                var startCorners = CalculateStartEndCorners(startRecalcData.New, _bendPoints[0]);
                if (startCorners != null && startCorners.Count > 0)
                    result.Insert(0, startCorners[0]);

                // Only the end cut of this pair is appended, at endRecalcData.New.
                var endCorners = CalculateStartEndCorners(_bendPoints[_bendPoints.Count - 1], endRecalcData.New);
                if (endCorners != null && endCorners.Count > 0)
                    result.Add(endCorners[1]);
            }
            else
            {
                var edgeCorners = this.CalculateStartEndCorners(startPoint, endPoint);
                if (edgeCorners != null && edgeCorners.Count == 2)
                {
                    result.Add(edgeCorners[0]);
                    result.Add(edgeCorners[1]);
                }
            }

            // A second check after assembly: if the first cross-section's VerticalDistance is
            // above the start limit by more than the EqualsWithEps tolerance, the head of the list
            // is reshaped in place. The next check does the same for the tail.
            if (!(result[0].VerticalDistance.EqualsWithEps(_maxRenderHeightStartPoint)) 
                && result[0].VerticalDistance > _maxRenderHeightStartPoint)
            {
                this.RecalculateStartPoint(startRecalcData, result);
            }

            if (!(result[result.Count - 1].VerticalDistance.EqualsWithEps(_maxRenderHeightEndPoint)) 
                && result[result.Count - 1].VerticalDistance > _maxRenderHeightEndPoint)
            {
                this.RecalculateEndPoint(endRecalcData, result);
            }

            return result;
        }

        /// <summary>
        /// Reshapes the head of the list in place, using the data filled by the Evaluate methods;
        /// it reads bendPoints[1], so the list needs at least two entries. For a non-vertical leg,
        /// one side of the head is pinned to a limit and the other is solved against the next
        /// cross-section, and a new cut on the start's vertical line is inserted in front. For a
        /// vertical leg, the head is moved under its neighbour and rebuilt as a horizontal pair of
        /// points.
        /// </summary>
        protected void RecalculateStartPoint(RecalculationData recalcData, List<BendPoint> bendPoints)
        {
            if(recalcData.IsVertical == false)
            {
                var section2 = bendPoints[0].Clone();

                // Rising start: the top side is pinned to TopLimit. The bottom side becomes the
                // point where a horizontal line through BottomLimit meets the line along Direction
                // from the next cross-section's bottom side.
                if(recalcData.VDirection == VerticalDirection.Up)
                {
                    var solPoint = Point2.Invalid;
                    if(recalcData.HDirection == HorizontalDirection.Right)
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.BottomLimit, 
                            (Point3)(recalcData.BottomLimit + Vector2.UnitX), 
                            (Point3)bendPoints[1].BottomSidePoint, 
                            (Point3)(bendPoints[1].BottomSidePoint + recalcData.Direction)).ToPoint2();
                    }
                    else
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.BottomLimit,
                            (Point3)(recalcData.BottomLimit + Vector2.NegativeUnitX),
                            (Point3)bendPoints[1].BottomSidePoint,
                            (Point3)(bendPoints[1].BottomSidePoint + recalcData.Direction)).ToPoint2();
                    }

                    bendPoints[0].TopSidePoint = recalcData.TopLimit;
                    bendPoints[0].BottomSidePoint = solPoint;
                    bendPoints[0].AxisPoint = Math2D.GetCenterPoint(bendPoints[0].TopSidePoint, bendPoints[0].BottomSidePoint);

                    var section1 = bendPoints[0].Clone();
                    // The inserted cut sits on the start's x, spanning from the solved bottom
                    // height up to TopLimit. The path therefore still begins exactly at the
                    // start's vertical line.
                    section1.BottomSidePoint = new Point2(_startPoint.x, bendPoints[0].BottomSidePoint.y);
                    section1.TopSidePoint = new Point2(_startPoint.x, recalcData.TopLimit.y);
                    section1.AxisPoint = new Point2(_startPoint.x, bendPoints[0].AxisPoint.y);

                    // Inserting at index 0 shifts the former head to index 1, which is why the
                    // flag is set on bendPoints[1].
                    bendPoints.Insert(0, section1);
                    bendPoints[1].IsEndVerticalLimit = true;
                }
                else if(recalcData.VDirection == VerticalDirection.Down)
                {
                    // Falling start: the bottom side is pinned to BottomLimit, and the top side is
                    // solved against the next cross-section's top side along Direction.
                    var solPoint = Point2.Invalid;
                    if (recalcData.HDirection == HorizontalDirection.Right)
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.TopLimit,
                            (Point3)(recalcData.TopLimit + Vector2.UnitX),
                            (Point3)bendPoints[1].TopSidePoint, 
                            (Point3)(bendPoints[1].TopSidePoint + recalcData.Direction)).ToPoint2();
                    }
                    else
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.TopLimit,
                            (Point3)(recalcData.TopLimit + Vector2.NegativeUnitX),
                            (Point3)bendPoints[1].TopSidePoint,
                            (Point3)(bendPoints[1].TopSidePoint + recalcData.Direction)).ToPoint2();
                    }

                    bendPoints[0].BottomSidePoint = recalcData.BottomLimit;
                    bendPoints[0].TopSidePoint = solPoint;
                    bendPoints[0].AxisPoint = Math2D.GetCenterPoint(bendPoints[0].TopSidePoint, bendPoints[0].BottomSidePoint);

                    var section1 = bendPoints[0].Clone();
                    section1.TopSidePoint = new Point2(_startPoint.x, bendPoints[0].TopSidePoint.y);
                    section1.BottomSidePoint = new Point2(_startPoint.x, recalcData.BottomLimit.y);
                    section1.AxisPoint = new Point2(_startPoint.x, bendPoints[0].AxisPoint.y);

                    bendPoints.Insert(0, section1);
                    bendPoints[1].IsEndVerticalLimit = true;
                }
            }
            else
            {
                var section2 = bendPoints[1];
                Point2 leftStartPart = Point2.Invalid;
                Point2 rightStartPart = Point2.Invalid;

                // The two half-Obesity x offsets cancel each other. The head's axis therefore sits
                // at the neighbour's axis x and half of MaxRenderHeightStartPoint below the
                // original start y. Example: neighbour axis x 5, start y 0 and limit 4 give axis
                // (5,-2).
                bendPoints[0].AxisPoint = new Point2(section2.AxisPoint.x, 
                    recalcData.Original.y) + ((0.5f * Obesity) * Vector2.UnitX) + ((0.5f * Obesity) * Vector2.NegativeUnitX)
                    + ((0.5f * MaxRenderHeightStartPoint) * Vector2.NegativeUnitY);

                leftStartPart = new Point2(bendPoints[0].AxisPoint.x - 0.5f * Obesity, bendPoints[0].AxisPoint.y);
                rightStartPart = new Point2(bendPoints[0].AxisPoint.x + 0.5f * Obesity, bendPoints[0].AxisPoint.y);

                // Whichever new point is closer in x to the neighbour's Side1 becomes Side1.
                // DoRender joins Side1 to Side1 and Side2 to Side2, so this keeps the two side
                // lines from crossing over.
                if (Math.Abs(leftStartPart.x - section2.Side1Point.x) < Math.Abs(leftStartPart.x - section2.Side2Point.x))
                {
                    bendPoints[0].Side1Point = leftStartPart;
                    bendPoints[0].Side2Point = rightStartPart;
                }
                else
                {
                    bendPoints[0].Side1Point = rightStartPart;
                    bendPoints[0].Side2Point = leftStartPart;
                }
            }
        }

        /// <summary>
        /// Mirror of RecalculateStartPoint for the tail. It reads the second-to-last cross-section,
        /// appends the new end cut instead of inserting one, and flags the former last entry with
        /// IsEndVerticalLimit.
        /// </summary>
        protected void RecalculateEndPoint(RecalculationData recalcData, List<BendPoint> bendPoints)
        {
            if (recalcData.IsVertical == false)
            {
                // Rising end: the top side is pinned to TopLimit, and the bottom side is solved
                // where a horizontal line through BottomLimit meets the line along Direction from
                // the previous cross-section's bottom side.
                if (recalcData.VDirection == VerticalDirection.Up)
                {
                    var solPoint = Point2.Invalid;
                    if (recalcData.HDirection == HorizontalDirection.Right)
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.BottomLimit,
                            (Point3)(recalcData.BottomLimit + Vector2.UnitX),
                            (Point3)bendPoints[bendPoints.Count - 2].BottomSidePoint,
                            (Point3)(bendPoints[bendPoints.Count - 2].BottomSidePoint + recalcData.Direction)).ToPoint2();
                    }
                    else
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.BottomLimit,
                            (Point3)(recalcData.BottomLimit + Vector2.NegativeUnitX),
                            (Point3)bendPoints[bendPoints.Count - 2].BottomSidePoint,
                            (Point3)(bendPoints[bendPoints.Count - 2].BottomSidePoint + recalcData.Direction)).ToPoint2();
                    }

                    bendPoints[bendPoints.Count - 1].BottomSidePoint = solPoint;
                    bendPoints[bendPoints.Count - 1].TopSidePoint = recalcData.TopLimit;
                    bendPoints[bendPoints.Count - 1].AxisPoint = Math2D.GetCenterPoint(bendPoints[bendPoints.Count - 1].TopSidePoint, bendPoints[bendPoints.Count - 1].BottomSidePoint);

                    var lastSection = bendPoints.Last().Clone();
                    lastSection.TopSidePoint = new Point2(_endPoint.x, bendPoints[bendPoints.Count - 1].TopSidePoint.y);
                    lastSection.BottomSidePoint = new Point2(_endPoint.x, recalcData.BottomLimit.y);
                    lastSection.AxisPoint = new Point2(_endPoint.x, bendPoints[bendPoints.Count - 1].AxisPoint.y);

                    // After Add, the reshaped former tail is at Count - 2, which is the entry that
                    // receives the flag.
                    bendPoints.Add(lastSection);
                    bendPoints[bendPoints.Count - 2].IsEndVerticalLimit = true;
                }
                else if(recalcData.VDirection == VerticalDirection.Down)
                {
                    // Falling end: the top side is solved against the previous cross-section's top
                    // side, and the bottom side is pinned to BottomLimit.
                    var solPoint = Point2.Invalid;
                    if (recalcData.HDirection == HorizontalDirection.Right)
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.TopLimit,
                            (Point3)(recalcData.TopLimit + Vector2.UnitX),
                            (Point3)bendPoints[bendPoints.Count - 2].TopSidePoint,
                            (Point3)(bendPoints[bendPoints.Count - 2].TopSidePoint + recalcData.Direction)).ToPoint2();
                    }
                    else
                    {
                        solPoint = Math2D.GetLineLineIntersection((Point3)recalcData.TopLimit,
                            (Point3)(recalcData.TopLimit + Vector2.NegativeUnitX),
                            (Point3)bendPoints[bendPoints.Count - 2].TopSidePoint,
                            (Point3)(bendPoints[bendPoints.Count - 2].TopSidePoint + recalcData.Direction)).ToPoint2();
                    }

                    bendPoints[bendPoints.Count - 1].TopSidePoint = solPoint;
                    bendPoints[bendPoints.Count - 1].BottomSidePoint = recalcData.BottomLimit;
                    bendPoints[bendPoints.Count - 1].AxisPoint = Math2D.GetCenterPoint(bendPoints[bendPoints.Count - 1].TopSidePoint, bendPoints[bendPoints.Count - 1].BottomSidePoint);

                    var lastSection = bendPoints.Last().Clone();
                    lastSection.BottomSidePoint = new Point2(_endPoint.x, bendPoints[bendPoints.Count - 1].BottomSidePoint.y);
                    lastSection.TopSidePoint = new Point2(_endPoint.x, recalcData.TopLimit.y);
                    lastSection.AxisPoint = new Point2(_endPoint.x, bendPoints[bendPoints.Count - 1].AxisPoint.y);

                    bendPoints.Add(lastSection);
                    bendPoints[bendPoints.Count - 2].IsEndVerticalLimit = true;
                }
            }
            else
            {
                var section2 = bendPoints[bendPoints.Count - 2];
                Point2 leftEndPart = Point2.Invalid;
                Point2 rightEndPart = Point2.Invalid;

                // As at the start, the x offsets cancel. The tail's axis moves to the neighbour's
                // axis x and half of MaxRenderHeightEndPoint below the end's y.
                bendPoints[bendPoints.Count - 1].AxisPoint = new Point2(section2.AxisPoint.x,
                    recalcData.Original.y) + ((0.5f * Obesity) * Vector2.UnitX) + ((0.5f * Obesity) * Vector2.NegativeUnitX)
                    + ((0.5f * MaxRenderHeightEndPoint) * Vector2.NegativeUnitY);

                leftEndPart = new Point2(bendPoints[bendPoints.Count - 1].AxisPoint.x - 0.5f * Obesity, 
                    bendPoints[bendPoints.Count - 1].AxisPoint.y);

                rightEndPart = new Point2(bendPoints[bendPoints.Count - 1].AxisPoint.x + 0.5f * Obesity, bendPoints[bendPoints.Count - 1].AxisPoint.y);

                // Side1 goes to whichever point lies closer to the neighbour's Side1, so the side
                // lines pair up without crossing.
                if (Math.Abs(leftEndPart.x - section2.Side1Point.x) < Math.Abs(leftEndPart.x - section2.Side2Point.x))
                {
                    bendPoints[bendPoints.Count - 1].Side1Point = leftEndPart;
                    bendPoints[bendPoints.Count - 1].Side2Point = rightEndPart;
                }
                else
                {
                    bendPoints[bendPoints.Count - 1].Side1Point = rightEndPart;
                    bendPoints[bendPoints.Count - 1].Side2Point = leftEndPart;
                }
            }
        }

        /// <summary>
        /// Returns a single cross-section for the bend, or null when any of the three points is
        /// invalid. For a real turn, both side points lie on the bisector of the turn at distance
        /// Obesity/2 divided by cos(alpha/2), which keeps each side line Obesity/2 from the axis on
        /// both legs. Example: a 90° turn with Obesity 2 places them 1/cos 45° ≈ 1.414 from the
        /// bend point.
        /// </summary>
        protected List<BendPoint> CalculateBendCorners(Point2 startPoint, Point2 bendPoint, 
            Point2 endPoint, float axisRadius)
        {
            if (startPoint.IsInvalid() || bendPoint.IsInvalid() || endPoint.IsInvalid()) return null;

            var result = new List<BendPoint>();

            var directionVec = new Vector2(startPoint, bendPoint);
            var rightPointVec = new Vector2(bendPoint, endPoint);

            float alpha = directionVec.GetMinimalAngleTo(rightPointVec);

            // Legs whose signed turn angle is within 0.00001 of zero are treated as straight and
            // handled after this block.
            if (!(RealExtension.IsCloseToZero(alpha, 0.00001f)))
            {
                // The sign of the turn decides which way the incoming direction is rotated to
                // reach the bisector.
                int cross = Math.Sign(alpha);
                var rotateResVec = rightPointVec.GetRotated(MathUtils.HalfPI * cross - 0.5f * alpha);
                var rimPreVec = rotateResVec.ToNormalized() * (Obesity * 0.5f / MathUtils.Cos(alpha * 0.5f));
                // Rotating by π gives the mirror point on the other side of the bend.
                var rimAfterVec = rimPreVec.GetRotated(MathUtils.PI);

                var rimPrePoint = Math2D.GetRelativePoint(bendPoint, rimPreVec);
                var rimAfterPoint = Math2D.GetRelativePoint(bendPoint, rimAfterVec);

                // NaN values are passed to the constructor, and their order swaps together with
                // the points. swapPoints records which ordering was used and is forwarded to
                // CalculateRoundedGeometry.
                var rightPoint = float.NaN;
                var leftPoint = float.NaN;
                bool swapPoints = false;

                // The point with the larger y is always passed to the constructor first.
                if (rimPrePoint.y < rimAfterPoint.y) {
                    result.Add(new BendPoint(bendPoint, rimAfterPoint, rimPrePoint, leftPoint, rightPoint));
                    swapPoints = false;
                }
                else
                {
                    result.Add(new BendPoint(bendPoint, rimPrePoint, rimAfterPoint, rightPoint, leftPoint));
                    swapPoints = true;
                }


                // Rounding is applied only for a valid radius that is not near zero, and it
                // modifies the cross-section just added.
                if (RealExtension.IsValid(axisRadius) && !(RealExtension.IsCloseToZero(axisRadius, 0.00001f)))
                {
                    result[result.Count - 1].CalculateRoundedGeometry(axisRadius, alpha, Obesity, swapPoints, rimPreVec);
                }

                return result;
            }

            // Straight-through bend: the side points sit perpendicular to the leg at ±Obesity/2.
            // The one with the larger y is passed first, as in the turning case.
            var continuedDir = directionVec.GetRotated(MathUtils.PI / 2.0);
            var pointDirection = continuedDir.ToNormalized() * (Obesity * 0.5f);
            var oppositeDirection = pointDirection.ToOpposite();

            Point2 point1 = Math2D.GetRelativePoint(bendPoint, pointDirection);
            Point2 point2 = Math2D.GetRelativePoint(bendPoint, oppositeDirection);

            if (point1.y < point2.y) result.Add(new BendPoint(bendPoint, point2, point1));
            else result.Add(new BendPoint(bendPoint, point1, point2));

            return result;
        }

        /// <summary>
        /// Builds vertical cuts at both points with the same half-height, so each cut fits a band
        /// of thickness Obesity along the leg between them. Returns null when either point is
        /// invalid. Example: Obesity 2 on a 45° leg gives distY ≈ 1.414, so each cut is about 2.83
        /// tall.
        /// </summary>
        protected List<BendPoint> CalculateStartEndCorners(Point2 StartPoint, Point2 EndPoint)
        {
            if(StartPoint.IsInvalid() || EndPoint.IsInvalid()) return null;

            var directionVec = new Vector2(StartPoint, EndPoint);
            float angleToHor = float.NaN;

            // The reference axis is chosen by the sign of x, so the angle is measured to the
            // nearer horizontal direction.
            if(directionVec.X >= 0)
            {
                angleToHor = directionVec.GetMinimalAngleTo(Vector2.UnitX);
            }
            else
            {
                angleToHor = directionVec.GetMinimalAngleTo(Vector2.NegativeUnitX);
            }

            float distY = float.NaN;
            // A leg within 0.00001 of level uses exactly half of Obesity, so no cosine is
            // involved.
            if (RealExtension.IsCloseToZero(angleToHor, 0.00001f)
                || RealExtension.IsCloseToZero(Math.Abs(angleToHor - MathUtils.PI), 0.00001f))
            {
                distY = Obesity * 0.5f;
            }
            else
            {
                distY = (Obesity / MathUtils.Cos(angleToHor)) * 0.5f;
            }

            var distVec = Vector2.UnitY * distY;

            return new List<BendPoint>() { 
                new BendPoint(StartPoint, StartPoint + distVec, StartPoint - distVec),
                new BendPoint(EndPoint, EndPoint + distVec, EndPoint - distVec)
            };
        }

        /// <summary>
        /// True only when the start, the end and every bend point are valid. An empty bend list
        /// passes the All check.
        /// </summary>
        protected virtual bool AllPointsValid()
        {
            if (this._startPoint.IsValid() && this._endPoint.IsValid())
            {
                return _bendPoints.All(BendPoint => BendPoint.IsValid());
            }

            return false;
        }

        /// <summary>
        /// On top of valid points, requires the start and end to be distinct, with a squared
        /// distance above 1E-10.
        /// </summary>
        public virtual bool ValidToRender
        {
            get
            {
                if (this.AllPointsValid())
                {
                    Vector2 local = new Vector2(this._startPoint, this._endPoint);
                    if (local.LengthSquared > 1E-10f)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Global to local conversion through the inverse of the transform matrix, using a Point3
        /// round trip.
        /// </summary>
        protected virtual Point2 RecalculateGlobToInner(Point2 Global)
        {
            return (Transform.Matrix.Inverse() * (Point3)Global).ToPoint2();
        }

        /// <summary>
        /// Local to global conversion through the transform matrix. Every public point getter uses
        /// it.
        /// </summary>
        protected virtual Point2 RecalculateInnerToGlob(Point2 Inner)
        {
            return ((Transform.Matrix * (Point3)Inner)).ToPoint2();
        }

        /// <summary>
        /// Overridable hook with an empty body here.
        /// </summary>
        protected virtual void Decorate(BendPoint Point1, BendPoint Point2)
        {
        }

        /// <summary>
        /// Receives the rim points that DoRender computes after drawing the sides. The body is
        /// empty here.
        /// </summary>
        protected virtual void Decorate(List<BendPoint> rimPoints)
        {
        }

        /// <summary>
        /// Compares the axis heights of the first two cross-sections. It returns Unset for a null
        /// list or a list with fewer than two entries, and SameLevel for equal heights.
        /// </summary>
        protected VerticalDirection GetVerticalDirectionAtStart(List<BendPoint> points)
        {
            if(points != null && points.Count > 1)
            {
                if (points[0].AxisPoint.y < points[1].AxisPoint.y) return VerticalDirection.Up;
                if (points[0].AxisPoint.y > points[1].AxisPoint.y) return VerticalDirection.Down;

                return VerticalDirection.SameLevel;
            }
            return VerticalDirection.Unset;
        }

        /// <summary>
        /// Compares the last axis with the one before it. Up means the last cross-section lies
        /// lower than its neighbour.
        /// </summary>
        protected VerticalDirection GetVerticalDirectionAtEnd(List<BendPoint> points)
        {
            if(points != null)
            {
                int count = points.Count;
                if(count > 1)
                {
                    if (points[count - 1].AxisPoint.y < points[count - 2].AxisPoint.y) return VerticalDirection.Up;
                    if (points[count - 1].AxisPoint.y > points[count - 2].AxisPoint.y) return VerticalDirection.Down;

                    return VerticalDirection.SameLevel;
                }
            }

            return VerticalDirection.Unset;
        }

        /// <summary>
        /// Equal axis x counts as Left, because only a strictly larger x on the second entry gives
        /// Right.
        /// </summary>
        protected HorizontalDirection GetHorizontalDirectionAtStart(List<BendPoint> points)
        {
            if(points != null && points.Count > 1)
            {
                if (points[1].AxisPoint.x > points[0].AxisPoint.x) return HorizontalDirection.Right;

                return HorizontalDirection.Left;
            }
            return HorizontalDirection.Unset;
        }

        /// <summary>
        /// Looks from the end back toward the previous cross-section, so a last axis to the right
        /// of its neighbour yields Left. Equal x yields Right.
        /// </summary>
        protected HorizontalDirection GetHorizontalDirectionAtEnd(List<BendPoint> points)
        {
            if(points != null && points.Count > 1)
            {
                if (points[points.Count - 1].AxisPoint.x > points[points.Count - 2].AxisPoint.x)
                    return HorizontalDirection.Left;

                return HorizontalDirection.Right;
            }

            return HorizontalDirection.Unset;
        }

        /// <summary>
        /// Returns the angle between the first two axes and the nearer horizontal direction, or 0
        /// when there are fewer than two entries. The next method does the same at the end.
        /// </summary>
        protected float GetAngleToHorizontalAtStart(List<BendPoint> points)
        {
            if(points != null && points.Count > 1)
            {
                Vector2 vec = new Vector2(points[0].AxisPoint, points[1].AxisPoint);

                var angle1 = Math.Abs(vec.GetMinimalAngleTo(Vector2.UnitX));
                var angle2 = Math.Abs(vec.GetMinimalAngleTo(Vector2.NegativeUnitX));

                return Math.Min(angle1, angle2);
            }

            return 0.0f;
        }

        protected float GetAngleToHorizontalAtEnd(List<BendPoint> points)
        {
            if(points != null && points.Count > 1)
            {
                Vector2 vec = new Vector2(points[points.Count - 1].AxisPoint, points[points.Count - 2].AxisPoint);

                var angle1 = Math.Abs(vec.GetMinimalAngleTo(Vector2.UnitX));
                var angle2 = Math.Abs(vec.GetMinimalAngleTo(Vector2.NegativeUnitX));

                return Math.Min(angle1, angle2);
            }

            return 0.0f;
        }

        /// <summary>
        /// Width comes from the parent only when the parent is an R2DCControlPath. Otherwise no
        /// width is set here.
        /// </summary>
        protected virtual void SetLineWidth()
        {
            R2DCControlPath r2DCControlPathParent = this.Parent as R2DCControlPath;
            if (r2DCControlPathParent != null)
            {
                GraphicsLibrary.Instance.SetLineWidth(r2DCControlPathParent.LineWidth, true);
            }
        }

        /// <summary>
        /// Takes the pattern from an R2DCControlPath parent and uses flat caps at both ends.
        /// </summary>
        protected virtual void SetLinePattern()
        {
            R2DCControlPath r2DCControlPathParent = this.Parent as R2DCControlPath;
            if (r2DCControlPathParent != null)
            {
                GraphicsLibrary.Instance.SetLinePattern(r2DCControlPathParent.LinePattern, LCap.LinePatternCapFlat, LCap.LinePatternCapFlat);
            }
        }

        /// <summary>
        /// Overridable hook with an empty body; Create calls it before the pattern and width are
        /// set.
        /// </summary>
        protected virtual void SetLineColor()
        {
        }

        /// <summary>
        /// Recomputes _corners and joins each pair of consecutive cross-sections, side 1 to side 1
        /// and side 2 to side 2. A rounded cross-section is entered at its RoundedPoint1 and left
        /// from its RoundedPoint2. Its two arcs are emitted when it is the second member of a pair,
        /// so each arc is drawn once. Rim points and the optional end lines follow.
        /// </summary>
        protected virtual void DoRender()
        {
            _corners = this.CalculateDrawPoints();

            // Index 1 is read before the loop, so CalculateDrawPoints must return at least two
            // cross-sections.
            var point1 = _corners[0];
            var point2 = _corners[1];
            
            for (int i = 1; i < _corners.Count; i++)
            {
                point2 = _corners[i];

                if (!point1.IsRounded && !point2.IsRounded)
                {
                    // Neither end of the pair is rounded, so both sides are straight lines between
                    // the plain side points.
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side1Point, (Point3)point2.Side1Point);
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side2Point, (Point3)point2.Side2Point);
                }
                else if(!point1.IsRounded && point2.IsRounded)
                {
                    // The line stops at the start of the rounded corner, and the arc through its
                    // middle point then carries each side around the bend.
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side1Point, (Point3)point2.Side1RoundedPoint1);
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side2Point, (Point3)point2.Side2RoundedPoint1);
                    GraphicsLibrary.Instance.InsertCircularArc((Point3)point2.Side1RoundedPoint1,
                        (Point3)point2.Side1RoundedMiddlePoint, (Point3)point2.Side1RoundedPoint2);
                    GraphicsLibrary.Instance.InsertCircularArc((Point3)point2.Side2RoundedPoint1,
                        (Point3)point2.Side2RoundedMiddlePoint, (Point3)point2.Side2RoundedPoint2);
                }
                else if(point1.IsRounded && !point2.IsRounded)
                {
                    // The line starts where the previous rounded corner ended. That corner's arcs
                    // were already drawn in the previous step.
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side1RoundedPoint2, (Point3)point2.Side1Point);
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side2RoundedPoint2, (Point3)point2.Side2Point);
                }
                else
                {
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side1RoundedPoint2, (Point3)point2.Side1RoundedPoint1);
                    GraphicsLibrary.Instance.InsertLine((Point3)point1.Side2RoundedPoint2, (Point3)point2.Side2RoundedPoint1);
                    GraphicsLibrary.Instance.InsertCircularArc((Point3)point2.Side1RoundedPoint1, (Point3)point2.Side1RoundedMiddlePoint, (Point3)point2.Side1RoundedPoint2);
                    GraphicsLibrary.Instance.InsertCircularArc((Point3)point2.Side2RoundedPoint1, (Point3)point2.Side2RoundedMiddlePoint, (Point3)point2.Side2RoundedPoint2);
                }

                // The current cross-section becomes the start of the next pair.
                point1 = point2;
            }

            // Rim points use the same cross-sections. With the default Decorate they are computed
            // but not used for drawing.
            var rimPoints = this.CalculateRimPoints(_corners);

            this.Decorate(rimPoints);

            if(_corners.Count > 0)
            {
                if(this.DrawEndLineAtStartPoint)
                {
                    // Draws a line across the two sides of the first cross-section; the next block
                    // does the same for the last one.
                    GraphicsLibrary.Instance.InsertLine((Point3)_corners[0].Side1Point, (Point3)_corners[0].Side2Point);
                }
                if (this.DrawEndLineAtEndPoint)
                {
                    GraphicsLibrary.Instance.InsertLine((Point3)_corners[_corners.Count - 1].Side1Point, (Point3)_corners[_corners.Count - 1].Side2Point);
                }
            }
        }

        /// <summary>
        /// The base class always runs first. Nothing is drawn while Hidden is true, ShouldRender is
        /// false, or the points do not pass ValidToRender. The line state is set before DoRender
        /// emits geometry.
        /// </summary>
        protected override void Create()
        {
            base.Create();

            if (this.Hidden)
            {
                return;
            }

            if (!ShouldRender)
            {
                return;
            }
            
            if(!ValidToRender)
            {
                return;
            }

            this.SetLineColor();
            this.SetLinePattern();
            this.SetLineWidth();
                        
            this.DoRender();
        }

        /// <summary>
        /// Converts the global inputs into the current local frame, then re-bases them so the start
        /// becomes the local origin, and moves Position by the start's local offset. Example: if
        /// the start maps to local (3,4) and the end to (8,4), then _startPoint becomes (0,0),
        /// _endPoint becomes (5,0), and Position is translated by (3,4). A null bendPoints leaves
        /// _bendPoints unchanged.
        /// </summary>
        public virtual void SetPoints(Point2 startPoint, Point2 endPoint, IEnumerable<Point2> bendPoints)
        {
            var startPointInner = this.RecalculateGlobToInner(startPoint);
            var endPointInner = this.RecalculateGlobToInner(endPoint);
            var bendPointsInner = new List<Point2>();

            if (bendPoints != null)
            {
                foreach (var item in bendPoints)
                {
                    bendPointsInner.Add(this.RecalculateGlobToInner(item));
                }
            }

            // The negated start offset is applied to every other point, which shifts the start to
            // the origin.
            var vector = startPointInner.ToVector2() * -1;
            _startPoint = Point2.Zero;
            _endPoint = Math2D.GetRelativePoint(endPointInner, vector);

            if (bendPoints != null)
            {
                // Existing bends are replaced only when a sequence was passed, even if it is
                // empty.
                _bendPoints.Clear();
                foreach (var item in bendPointsInner)
                {
                    _bendPoints.Add(Math2D.GetRelativePoint(item, vector));
                }
            }

            Position.TranslateBy(startPointInner.ToVector3());
            // Requests a geometry update so that the next render recomputes the outline.
            _TryUpdate(RenderableUpdateType.Geometry);
        }

        /// <summary>
        /// Builds an inner rim pair for one leg, with a thickness of Obesity/8. Each side point
        /// moves toward the axis by the thickness divided by the cosine of its offset from the
        /// leg's perpendicular, so the rim stays at a constant distance from the sides. Example:
        /// Obesity 8 and a cut square to the leg give a shift of exactly 1. At rounded ends, the
        /// shift follows the perpendicular itself and the arcs are rebuilt around the same centre.
        /// </summary>
        protected List<BendPoint> CalculateRimPoints(BendPoint Point1, BendPoint Point2)
        {
            var rimThickness = Obesity / 8.0f;
            var mainVec = new Vector2(Point1.AxisPoint, Point2.AxisPoint);
            var vec1 = mainVec.Perpendicular();
            var vec2 = vec1.ToOpposite();

            var distVec1 = new Vector2(Point1.Side1Point, Point1.AxisPoint);
            var distVec2 = new Vector2(Point2.Side1Point, Point2.AxisPoint);

            var dist1Angle = Math.Min(Math.Abs(vec2.GetMinimalAngleTo(distVec1)),
                Math.Abs(vec1.GetMinimalAngleTo(distVec1)));

            var dist2Angle = Math.Min(Math.Abs(vec2.GetMinimalAngleTo(distVec2)),
                Math.Abs(vec1.GetMinimalAngleTo(distVec2)));

            distVec1 = distVec1.ToNormalized() * (rimThickness / MathUtils.Cos(dist1Angle));
            distVec2 = distVec2.ToNormalized() * (rimThickness / MathUtils.Cos(dist2Angle));

            var point1Argument1Side1 = Point1.Side1Point;
            var point1Arg2Side2 = Point1.Side2Point;
            var point2Argument1Side1 = Point2.Side1Point;
            var point2Arg2Side2 = Point2.Side2Point;

            if (!Point1.IsRounded)
            {
                point1Argument1Side1 = Point1.Side1Point + distVec1;
                // distVec1 points from Side1 toward the axis, so its opposite moves Side2 toward
                // the axis as well.
                point1Arg2Side2 = Point1.Side2Point + distVec1.ToOpposite();
            }
            else
            {
                var angle1 = distVec1.GetMinimalAngleTo(vec1);
                var angle2 = distVec1.GetMinimalAngleTo(vec2);

                // At a rounded cross-section, the shift snaps to whichever perpendicular lies
                // closer to the side→axis direction and keeps the plain rim thickness.
                if (Math.Abs(angle1) < Math.Abs(angle2)) distVec1 = vec1.ToNormalized() * rimThickness;
                else distVec1 = vec2.ToNormalized() * rimThickness;

                point1Argument1Side1 = Point1.Side1RoundedPoint1 + distVec1;
                point1Arg2Side2 = Point1.Side2RoundedPoint1 + distVec1.ToOpposite();
            }

            if(!Point2.IsRounded)
            {
                point2Argument1Side1 = Point2.Side1Point + distVec2;
                point2Arg2Side2 = Point2.Side2Point + distVec2.ToOpposite();
            }
            else
            {
                var angle1 = distVec2.GetMinimalAngleTo(vec1);
                var angle2 = distVec2.GetMinimalAngleTo(vec2);
                if(Math.Abs(angle1) < Math.Abs(angle2))
                {
                    distVec2 = vec1.ToNormalized() * rimThickness;
                }
                else
                {
                    distVec2 = vec2.ToNormalized() * rimThickness;
                }

                point2Argument1Side1 = Point2.Side1RoundedPoint1 + distVec2;
                point2Arg2Side2 = Point2.Side2RoundedPoint1 + distVec2.ToOpposite();
            }

            var result = new List<BendPoint>();

            result.Add(new BendPoint(Point1.AxisPoint, point1Argument1Side1, point1Arg2Side2));
            result.Add(new BendPoint(Point2.AxisPoint, point2Argument1Side1, point2Arg2Side2));

            if (Point1.IsRounded)
            {
                Vector2 vec_1 = new Vector2(Point1.RoundedCenter, Point1.Side1RoundedPoint2);
                Vector2 vec_2 = new Vector2(Point1.RoundedCenter, Point1.Side1RoundedPoint1);
                Vector2 vec_3 = new Vector2(Point1.RoundedCenter, point1Argument1Side1);

                // The arc's sweep, taken from the original side 1 arc, is reused below to rotate
                // the shifted start point and obtain the new arc end and middle points.
                float alpha = vec_2.GetMinimalAngleTo(vec_1);

                result[0].Side1RoundedPoint2 = Point1.RoundedCenter + vec_3.GetRotated(alpha);

                result[0].Side1RoundedPoint1 = point1Argument1Side1;

                result[0].Side1RoundedMiddlePoint = Point1.RoundedCenter + vec_3.GetRotated(alpha * 0.5f);

                // The new radius is the distance from the unchanged centre to the shifted start
                // point. Side 2 is handled the same way just below.
                result[0].Side1Radius = vec_3.Length;

                vec_3 = new Vector2(Point1.RoundedCenter, point1Arg2Side2);

                result[0].Side2RoundedPoint2 = Point1.RoundedCenter + vec_3.GetRotated(alpha);
                result[0].Side2RoundedPoint1 = point1Arg2Side2;
                result[0].Side2RoundedMiddlePoint = Point1.RoundedCenter + vec_3.GetRotated(alpha * 0.5f);
                result[0].Side2Radius = vec_3.Length;

                result[0].RoundedCenter = Point1.RoundedCenter;
            }

            if (Point2.IsRounded)
            {
                Vector2 vec_1 = new Vector2(Point2.RoundedCenter, Point2.Side1RoundedPoint2);
                Vector2 vec_2 = new Vector2(Point2.RoundedCenter, Point2.Side1RoundedPoint1);
                Vector2 vec_3 = new Vector2(Point2.RoundedCenter, point2Argument1Side1);

                float alpha = vec_2.GetMinimalAngleTo(vec_1);

                result[1].Side1RoundedPoint2 = Point2.RoundedCenter + vec_3.GetRotated(alpha);

                result[1].Side1RoundedPoint1 = point2Argument1Side1;

                result[1].Side1RoundedMiddlePoint = Point2.RoundedCenter + vec_3.GetRotated(alpha * 0.5f);

                result[1].Side1Radius = vec_3.Length;

                vec_3 = new Vector2(Point2.RoundedCenter, point2Arg2Side2);

                result[1].Side2RoundedPoint2 = Point2.RoundedCenter + vec_3.GetRotated(alpha);
                result[1].Side2RoundedPoint1 = point2Arg2Side2;
                result[1].Side2RoundedMiddlePoint = Point2.RoundedCenter + vec_3.GetRotated(alpha * 0.5f);
                result[1].Side2Radius = vec_3.Length;

                result[1].RoundedCenter = Point2.RoundedCenter;
            }

            return result;
        }

        /// <summary>
        /// Builds rim cross-sections inside the outline, Obesity/8 in from each side. Interior
        /// cross-sections move each side along its direction toward the axis by rimDist divided by
        /// cos(half the turn angle). Example: Obesity 8 at a 90° turn gives 1/cos 45° ≈ 1.414. The
        /// two ends are handled by CalculateStartOrEndRimPoint, which reads points[1], so at least
        /// two entries are required.
        /// </summary>
        protected virtual List<BendPoint> CalculateRimPoints(List<BendPoint> points)
        {
            var result = new List<BendPoint>();

            var rimDist = this.Obesity * 0.125f;

            for (int i = 1; i < points.Count - 1; i++)
            {
                var refPoint = points[i];

                var dir1 = new Vector2(refPoint.Side1Point, refPoint.AxisPoint).ToNormalized();
                var dir2 = new Vector2(refPoint.Side2Point, refPoint.AxisPoint).ToNormalized();

                var vec1 = new Vector2(points[i - 1].AxisPoint, refPoint.AxisPoint);
                var vec2 = new Vector2(refPoint.AxisPoint, points[i + 1].AxisPoint);

                float angle = vec1.GetMinimalAngleTo(vec2);

                var distance = rimDist / MathUtils.Cos((0.5f * angle));

                // Works on a clone, so the cross-sections in _corners are left unchanged.
                BendPoint point = refPoint.Clone();

                point.Side1Point = point.Side1Point + distance * dir1;
                point.Side2Point = point.Side2Point + distance * dir2;

                result.Add(point);
            }

            // With only two entries the loop adds nothing, and the result is just the two adjusted
            // ends.
            var lastPoint = this.CalculateStartOrEndRimPoint(points, true, rimDist);

            result.Insert(0, lastPoint);

            lastPoint = this.CalculateStartOrEndRimPoint(points, false, rimDist);

            result.Add(lastPoint);

            return result;
        }

        /// <summary>
        /// Pulls the end cut's top side down and its bottom side up by rimDistance divided by the
        /// cosine of the leg's angle to the horizontal. Example: rimDistance 1 on a 60° leg moves
        /// each side by 2. For a vertical leg the cosine would be near zero, so the plain
        /// rimDistance is used instead.
        /// </summary>
        private BendPoint CalculateStartOrEndRimPoint(List<BendPoint> points, bool startPoint, float rimDistance)
        {
            BendPoint point = startPoint ? points[0].Clone() : points.Last().Clone();

            BendPoint adjacentPoint = startPoint ? points[1] : points[points.Count - 2];

            var vec = new Vector2(point.AxisPoint, adjacentPoint.AxisPoint);

            var angle1 = Math.Min(Math.Abs(vec.GetMinimalAngleTo(Vector2.NegativeUnitX)),
                Math.Abs(vec.GetMinimalAngleTo(Vector2.UnitX)));

            var dist = rimDistance;

            if (!(angle1.EqualsWithEps(MathUtils.HalfPI))) dist = rimDistance / MathUtils.Cos(angle1);

            point.TopSidePoint = point.TopSidePoint + dist * Vector2.NegativeUnitY;
            point.BottomSidePoint = point.BottomSidePoint + dist * Vector2.UnitY;

            return point;
        }



        /// <summary>
        /// Returns clones in global coordinates. Only the axis point and the two side points are
        /// transformed, so any rounded-corner points on the clones stay in local coordinates. The
        /// list is empty before the first render.
        /// </summary>
        public virtual List<BendPoint> Corners
        {
            get
            {
                List<BendPoint> clones = new List<BendPoint>();

                foreach (var point in _corners)
                {
                    var cloned = point.Clone();
                    
                    cloned.AxisPoint = (Transform.Matrix * cloned.AxisPoint.ToPoint3()).ToPoint2();
                    cloned.Side1Point = (Transform.Matrix * cloned.Side1Point.ToPoint3()).ToPoint2();
                    cloned.Side2Point = (Transform.Matrix * cloned.Side2Point.ToPoint3()).ToPoint2();

                    clones.Add(cloned);
                }

                return clones;
            }
        }

        /// <summary>
        /// Both end-line setters request a geometry update so that the change shows on the next
        /// render.
        /// </summary>
        public virtual bool DrawEndLineAtStartPoint
        {
            get => _drawEndLineStartPoint;
            set
            {
                _drawEndLineStartPoint = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        public virtual bool DrawEndLineAtEndPoint
        {
            get => _drawEndLineEndPoint;
            set
            {
                _drawEndLineEndPoint = value;
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// The getter maps the local origin back to global. The setter reads the current global
        /// bends and end before calling SetPoints, because SetPoints re-bases every point onto the
        /// new start and moves Position.
        /// </summary>
        public virtual Point2 StartPoint
        {
            get
            {
                return this.RecalculateInnerToGlob(_startPoint);
            }
            set
            {
                var points = BendPoints;
                var endPoint = EndPoint;

                // SetPoints already requests a geometry update, so this update runs a second time.
                this.SetPoints(value, endPoint, points);

                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Unlike StartPoint, the setter converts the value into the current local frame without
        /// re-basing, so the start and the bends stay where they are.
        /// </summary>
        public virtual Point2 EndPoint
        {
            get
            {
                return this.RecalculateInnerToGlob(_endPoint);
            }
            set
            {
                _endPoint = this.RecalculateGlobToInner(value);
                _TryUpdate(RenderableUpdateType.Geometry);
            }
        }

        /// <summary>
        /// Returns a new list of global points on every read, so changing the returned list does
        /// not change the segment.
        /// </summary>
        public virtual Point2List BendPoints
        {
            get
            {
                Point2List result = new Point2List();

                for (int i = 0; i < _bendPoints.Count; i++)
                {
                    result.Add(this.RecalculateInnerToGlob(_bendPoints[i]));
                }

                return result;
            }
        }

        /// <summary>
        /// Local accessors read and write the raw fields without converting through the transform
        /// and without requesting an update.
        /// </summary>
        protected virtual Point2 StartPointLocal
        {
            get
            {
                return _startPoint;
            }

            set
            {
                _startPoint = value;
            }
        }

        protected virtual Point2 EndPointLocal
        {
            get
            {
                return _endPoint;
            }

            set
            {
                _endPoint = value;
            }
        }

        /// <summary>
        /// Values of zero or below are silently ignored, and the previous value is kept.
        /// </summary>
        public virtual float Obesity
        {
            get
            {
                return _obesity;
            }

            set
            {
                if (value > 0)
                {
                    _obesity = value;
                }
            }
        }

        /// <summary>
        /// These setters store the value without requesting a geometry update, unlike the end-line
        /// flags.
        /// </summary>
        public FlexColor MinorColor { get => _minorColor; set => _minorColor = value; }
        public float BendingRadius { get => _bendingRadius; set => _bendingRadius = value; }
        public float MaxRenderHeightStartPoint { get => _maxRenderHeightStartPoint; set => _maxRenderHeightStartPoint = value; }
        public float MaxRenderHeightEndPoint { get => _maxRenderHeightEndPoint; set => _maxRenderHeightEndPoint = value; }
        public bool Hidden { get => _hidden; set => _hidden = value; }

        /// <summary>
        /// Always true here. Create checks it between Hidden and ValidToRender.
        /// </summary>
        public virtual bool ShouldRender => true;
    }
}
