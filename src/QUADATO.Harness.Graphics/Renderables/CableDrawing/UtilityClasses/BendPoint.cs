/*
 * Holds the geometry of one bend in a drawn path: an axis point, two side points and, once
 * rounded, two concentric arcs. CalculateRoundedGeometry derives a shared arc center from the axis
 * point and then, for each side, a middle point and two end points at half the bend angle either
 * way, plus the side radii. IsRounded gates IsVectorBetween and Angle: without both nonzero radii
 * and all six rounded points, these return false or NaN. Side points may be read and written by
 * height through BottomSidePoint and TopSidePoint.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;
using QUADATO.Harness.MathLib.Utils;
using QUADATO.Harness.Graphics.Renderables.Common;
using System;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing.UtilityClasses
{
    /// <summary>
    /// Plain mutable data object; each field has a public property and no setter validates its
    /// value.
    /// </summary>
    public class BendPoint
    {
        /// <summary>
        /// Bend corner point and the two points on either side of it.
        /// </summary>
        private Point2 _axisPoint;
        private Point2 _side1Point;
        private Point2 _side2Point;

        /// <summary>
        /// Arc radius for each side; NaN until set or calculated.
        /// </summary>
        private float _side1Radius;
        private float _side2Radius;

        /// <summary>
        /// Start, end and middle point of the side 1 arc; the side 2 fields below mirror them.
        /// </summary>
        private Point2 _side1RoundedPoint1;
        private Point2 _side1RoundedPoint2;
        private Point2 _side1RoundedMiddlePoint;

        private Point2 _side2RoundedPoint1;
        private Point2 _side2RoundedPoint2;
        private Point2 _side2RoundedMiddlePoint;
        /// <summary>
        /// Center shared by both side arcs.
        /// </summary>
        private Point2 _roundedCenter;

        /// <summary>
        /// Stored and exposed only through IsEndVerticalLimit.
        /// </summary>
        private bool _isEndVerticalLimit;

        /// <summary>
        /// Default constructor, fills invalid values for all points.
        /// </summary>
        public BendPoint()
        {
            // Invalid points and NaN radii mean "not set"; IsRounded stays false until geometry is
            // calculated.
            _axisPoint = Point2.Invalid;
            _side1Point = Point2.Invalid;
            _side2Point = Point2.Invalid;

            _side1Radius = float.NaN;
            _side2Radius = float.NaN;

            _side1RoundedPoint1 = Point2.Invalid;
            _side1RoundedPoint2 = Point2.Invalid;
            _side1RoundedMiddlePoint = Point2.Invalid;
            Side2RoundedPoint1 = Point2.Invalid;
            _side2RoundedPoint2 = Point2.Invalid;
            _side2RoundedMiddlePoint = Point2.Invalid;
            _roundedCenter = Point2.Invalid;

            _isEndVerticalLimit = false;
        }

        /// <summary>
        /// Constructor taking midpoint, side points and both radii as arguments.
        /// </summary>
        /// <param name="axisPoint">Axis point.</param>
        /// <param name="side1Point">Side 1 point.</param>
        /// <param name="side2Point">Side 2 point.</param>
        /// <param name="side1Radius">Side 1 radius.</param>
        /// <param name="side2Radius">Side 2 radius.</param>
        public BendPoint( Point2 axisPoint,
                          Point2 side1Point,
                          Point2 side2Point,
                          float  side1Radius,
                          float  side2Radius )
                    : this( axisPoint, side1Point, side2Point )
        {
            // Radii are set after the chained constructors, so rounded points remain invalid and
            // IsRounded is still false.
            Side1Radius = side1Radius;
            Side2Radius = side2Radius;
        }

        /// <summary>
        /// Constructor taking midpoint and both side points as arguments.
        /// </summary>
        /// <param name="AxisPoint">Axis point.</param>
        /// <param name="Side1Point">Side 1 point.</param>
        /// <param name="Side2Point">Side 2 point.</param>
        public BendPoint( Point2 AxisPoint,
                          Point2 Side1Point,
                          Point2 Side2Point )
            : this()
        {
            // Chains to the default constructor, so every rounded value starts invalid.
            this.AxisPoint  = AxisPoint;
            this.Side1Point = Side1Point;
            this.Side2Point = Side2Point;
        }

        /// <summary>
        /// Constructor taking only both side points as arguments.
        /// </summary>
        /// <param name="Side1Point">Side 1 point.</param>
        /// <param name="Side2Point">Side 2 point.</param>
        public BendPoint( Point2 Side1Point,
                          Point2 Side2Point )
            : this()
        {
            // AxisPoint stays invalid with this constructor.
            this.Side1Point = Side1Point;
            this.Side2Point = Side2Point;
        }

        /// <summary>
        /// Calculates all rounded geometry property values of this instance by using the provided values.
        /// </summary>
        /// <param name="axisRadius">The smallest roundness radius between the end points.</param>
        /// <param name="angle">The angle between both side points to the rounded geometry center.</param>
        /// <param name="obesity">The distance between the start and end rounded positions. </param>
        /// <param name="side1IsInner">Indicates whether side 1 is facing inward or outward.</param>
        /// <param name="bendToInner">Direction from the bend point to the inner point along the axis perpendicular to the segments.</param>
        public void CalculateRoundedGeometry( float axisRadius,
                                              float angle,
                                              float obesity,
                                              bool side1IsInner,
                                              Vector2 bendToInner )
        {
            // The center lies farther from the axis point than the radius: axisRadius 10 and angle
            // 1.2 radians give 10 / cos(0.6), about 12.12.
            float                             distanceToCenter           = axisRadius / MathUtils.Cos( angle * 0.5f );
            Vector2                           centerToAxisVect           = (bendToInner.ToNormalized() * distanceToCenter);
                                              // The center is placed along bendToInner, which is
                                              // normalized first, so only its direction matters.
                                              RoundedCenter              = _axisPoint + centerToAxisVect;
            // The two arcs straddle the axis radius by half the obesity each: axisRadius 10 and
            // obesity 4 give 8 and 12.
            float                             side1Radius                = axisRadius - obesity * 0.5f;
            float                             side2Radius                = axisRadius + obesity * 0.5f;
            // Both vectors point from the center back toward the bend, one at each arc radius.
            Vector2                           bendToAxis                 = bendToInner.ToOpposite().ToNormalized() * side1Radius;
            Vector2                           bendToInverseAxis          = bendToInner.ToOpposite().ToNormalized() * side2Radius;
            Vector2                           bendToSide1, bendToSide2;

            // The inner side takes the smaller arc and the outer side the larger.
            if (side1IsInner)
            {
                bendToSide1 = bendToAxis;
                bendToSide2 = bendToInverseAxis;
            }
            else
            {
                bendToSide1 = bendToInverseAxis;
                bendToSide2 = bendToAxis;
            }

            // Each arc's middle point sits on the center-to-bend line, and its end points are that
            // vector rotated by minus and plus half the angle.
            Side1RoundedMiddlePoint = RoundedCenter + bendToSide1;
            Side1RoundedPoint1      = RoundedCenter + bendToSide1.GetRotated( -angle * 0.5 );
            Side1RoundedPoint2      = RoundedCenter + bendToSide1.GetRotated( angle * 0.5 );

            Side2RoundedMiddlePoint = RoundedCenter + bendToSide2;
            Side2RoundedPoint1      = RoundedCenter + bendToSide2.GetRotated( -angle * 0.5 );
            Side2RoundedPoint2      = RoundedCenter + bendToSide2.GetRotated( angle * 0.5 );

            // The stored radii follow the same inner/outer choice as the points, so side 1 gets 8
            // when inner and 12 when outer in the example above.
            if (side1IsInner)
            {
                Side1Radius = side1Radius;
                Side2Radius = side2Radius;
            }
            else
            {
                Side1Radius = side2Radius;
                Side2Radius = side1Radius;
            }
        }

        /// <summary>
        /// Gets value for specified side.
        /// </summary>
        /// <param name="side">The specified side.</param>
        /// <returns>Value from the specified value.</returns>
        public Point2 GetSidePoint( Side side )
        {
            // Any value other than Side.SIDE1 selects side 2.
            return side == Side.SIDE1 ? Side1Point : Side2Point;
        }

        /// <summary>
        /// Check if the provided vector is between the vectors that limits the rounded geometry.
        /// </summary>
        /// <param name="vectorBetween">A vector oriented at the center of the rounded geometry.</param>
        /// <returns>True, if the provided vector is between the rounded geometry limiting vectors.</returns>
        public bool IsVectorBetween( Vector2 vectorBetween )
        {
            // Unrounded bends never report a vector as between.
            if (!IsRounded)
            {
                return false;
            }

            // Only the side 1 arc limits are used for the test.
            float angleForVect1 = CenterToSide1RoundedPoint1.GetMinimalAngleTo( vectorBetween );
            float angleForVect2 = vectorBetween.GetMinimalAngleTo( CenterToSide1RoundedPoint2 );

            // The vector is between when both angles share the same sign; a zero angle on either
            // side counts as outside.
            if ((angleForVect1 > 0 && angleForVect2 > 0) || (angleForVect1 < 0 && angleForVect2 < 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        public BendPoint Clone()
        {
            // The five-argument constructor copies points and radii, and the initializer then
            // copies the rounded points and center.
            return new BendPoint( AxisPoint, Side1Point, Side2Point, Side1Radius, Side2Radius ) 
            { 
                _side1RoundedPoint1     = this.Side1RoundedPoint1, 
                _side1RoundedPoint2     = this.Side1RoundedPoint2, 
                _side1RoundedMiddlePoint = this.Side1RoundedMiddlePoint,
                _side2RoundedPoint1     = this.Side2RoundedPoint1, 
                _side2RoundedPoint2     = this.Side2RoundedPoint2, 
                _side2RoundedMiddlePoint = this.Side2RoundedMiddlePoint, 
                _roundedCenter           = this.RoundedCenter, 
            };
        }

        #region ToString override
        public override string ToString()
        {
            return $"Ap = {AxisPoint}, S1P = {Side1Point}, S2P = {Side2Point}";
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets a flag that indicates whether this instance contains valid rounded geometry values.
        /// </summary>
        public bool IsRounded      
        {
            // Both radii must be valid and nonzero, and all six arc points valid; RoundedCenter is
            // not checked.
            get { return
                        _side1Radius.IsValid() && !_side1Radius.IsCloseToZero() &&
                        _side2Radius.IsValid() && !_side2Radius.IsCloseToZero() &&
                        Side1RoundedMiddlePoint.IsValid() &&
                        Side1RoundedPoint1.IsValid() &&
                        Side1RoundedPoint2.IsValid() &&
                        Side2RoundedMiddlePoint.IsValid() &&
                        Side2RoundedPoint1.IsValid() &&
                        Side2RoundedPoint2.IsValid();
            }
        }

        public Point2 AxisPoint      
        {
            get { return _axisPoint; }
            set { _axisPoint = value; }
        }

        public Point2 Side1Point   
        {
            get { return _side1Point; }
            set { _side1Point = value;}
        }

        public Point2 Side2Point   
        {
            get { return _side2Point; }
            set { _side2Point = value;}
        }

        /// <summary>
        /// Midpoint between the two radii, which equals their average: radii 8 and 12 give 10,
        /// matching the axisRadius passed to CalculateRoundedGeometry.
        /// </summary>
        public float AxisRadius      
        {
            get
            {
                // NaN when either radius is unset.
                if (!Side1Radius.IsValid() || !Side2Radius.IsValid())
                {
                    return float.NaN;
                }

                return Math.Min( Side1Radius, Side2Radius ) + 
                       ( Math.Max( Side1Radius, Side2Radius ) - Math.Min( Side1Radius, Side2Radius ) ) * 0.5f;
            }
        }
      
        /// <summary>
        /// Vectors from the arc center to each arc end point; they are meaningful only once the
        /// geometry is rounded.
        /// </summary>
        public Vector2 CenterToSide1RoundedPoint1 
        {    
            get { return new Vector2( _roundedCenter, _side1RoundedPoint1 );} 
        }

        public Vector2 CenterToSide1RoundedPoint2 
        {
            get { return new Vector2( _roundedCenter, _side1RoundedPoint2 ); }
        }

        public Vector2 CenterToSide2RoundedPoint1 
        {
            get { return new Vector2( _roundedCenter, _side2RoundedPoint1 ); }
        }

        public Vector2 CenterToSide2RoundedPoint2 
        {
            get { return new Vector2( _roundedCenter, _side2RoundedPoint2 ); }
        }

        public float Side1Radius
        {
            get { return _side1Radius; }
            set { _side1Radius = value; }
        }

        public float Side2Radius      
        {
            get { return _side2Radius; }
            set { _side2Radius = value;}
        }

        public Point2 Side1RoundedPoint1 
        {
            get { return _side1RoundedPoint1; }
            set { _side1RoundedPoint1 = value; }
        }

        public Point2 Side1RoundedPoint2 
        {
            get { return _side1RoundedPoint2; }
            set { _side1RoundedPoint2 = value; }
        }

        public Point2 Side1RoundedMiddlePoint 
        {
            get { return _side1RoundedMiddlePoint; }
            set { _side1RoundedMiddlePoint = value; }
        }

        public Point2 Side2RoundedPoint1 
        {
            get { return _side2RoundedPoint1; }
            set { _side2RoundedPoint1 = value; }
        }

        public Point2 Side2RoundedPoint2 
        {
            get { return _side2RoundedPoint2; }
            set { _side2RoundedPoint2 = value; }
        }

        public Point2 Side2RoundedMiddlePoint
        {
            get { return _side2RoundedMiddlePoint; }
            set { _side2RoundedMiddlePoint = value; }
        }

        public Point2 RoundedCenter
        {
            get { return _roundedCenter; }
            set { _roundedCenter = value; }
        }

        /// <summary>
        /// Recovers the bend angle from the side 1 arc end points, as seen from the center; NaN
        /// when not rounded.
        /// </summary>
        public float Angle
        {
            get
            {
                if( !IsRounded )
                {
                    return float.NaN;
                }

                Vector2 side1Vector = new Vector2( RoundedCenter, Side1RoundedPoint1 );
                Vector2 side2Vector = new Vector2( RoundedCenter, Side1RoundedPoint2 );

                return side1Vector.GetMinimalAngleTo( side2Vector );
            }    
        }

        /// <summary>
        /// Height difference between the side points, always non-negative.
        /// </summary>
        public float   VerticalDistance         => Math.Abs( Side1Point.y - Side2Point.y );
        /// <summary>
        /// True when the side points share an X coordinate within the zero tolerance.
        /// </summary>
        public bool    IsVertical               => RealExtension.IsCloseToZero( Side1Point.x - Side2Point.x );
                       
        /// <summary>
        /// For equal Y the getter returns Side2Point and the setter writes Side2Point, so the two
        /// stay consistent.
        /// </summary>
        public Point2  BottomSidePoint          
        {    
            get                                 
            {

                return Side1Point.y < Side2Point.y ? Side1Point : Side2Point;
            }  

            set                                 
            { 
                if( Side1Point.y < Side2Point.y )
                {
                    Side1Point = value;
                }
                else
                {
                    Side2Point = value;
                }
            }
        }   

        /// <summary>
        /// As with BottomSidePoint, equal Y selects Side2Point for both reading and writing.
        /// </summary>
        public Point2  TopSidePoint                  
        {    
            get                                 
            {           
                return Side1Point.y > Side2Point.y ? Side1Point : Side2Point;
            }  
                                                
            set                                 
            {
                if( Side1Point.y > Side2Point.y )
                {
                    Side1Point = value;
                }
                else
                {
                    Side2Point = value;
                }
            }
        }

        /// <summary>
        /// Flag set by callers; nothing in this class reads it.
        /// </summary>
        public bool IsEndVerticalLimit
        {
            get { return _isEndVerticalLimit; }
            set { _isEndVerticalLimit = value; }
        }

        #endregion
    }
}
