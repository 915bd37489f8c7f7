/*
 * Re-expresses an R2DEllipticalArc so that the major axis is the longer one and the start and end
 * angles, measured from it, run in the positive direction. The constructor copies the arc's
 * values, and Calculate must run before the Result properties hold anything but defaults.
 * Calculate places start, end and midpoint points at the major-axis distance from the centre,
 * swaps the axes when the major is shorter, and re-measures the angles from the new major axis. If
 * the midpoint is not passed on the positive way from start to end, the two angles are swapped.
 * The centre and axes are finally mapped through the inverse of the arc's Position matrix.
 */
using System;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Utils;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D.Support
{
    public class R2DEllipticalArcToDxf
    {
        /// <summary>
        /// Copies of the source arc's values, taken at construction; _start, _end and _middleProp
        /// are filled in by Calculate.
        /// </summary>
        private R2DEllipticalArc _elArc;

        private Point3 _center,
                       _major,
                       _minor,
                       _start,
                       _end,
                       _middleProp;

        private float _startAngle,
                      _endAngle;

        /// <summary>
        /// Outputs, set only by Calculate.
        /// </summary>
        private Point3
                _resultCenter,
                _resultMajor,
                _resultMinor;

        private float
                _resultStartAngle,
                _resultEndAngle;

        public R2DEllipticalArcToDxf(R2DEllipticalArc arc)
        {
            _elArc = arc;

            _center = arc.Center;
            _major = arc.Major;
            _minor = arc.Minor;
            _startAngle = arc.StartAngle;
            _endAngle = arc.EndAngle;
        }

        public void Calculate()
        {
            // The sign of the oriented angle from the major axis to the minor axis decides whether
            // the arc angles are applied as given or negated when the major vector is rotated.
            bool isClockWise = C2Major.OrientedAngleToOtherVector(C2Minor) >= 0;
            // Midpoint of the arc's angle range, used later to tell which way the arc runs after
            // the axes may have been swapped.
            float middleProp = GetMiddleAngle(_startAngle, _endAngle);

            Vector2 start = C2Major.ToVector2().GetRotated(isClockWise ? _startAngle : -_startAngle);
            Vector2 end = C2Major.ToVector2().GetRotated(isClockWise ? _endAngle : -_endAngle);

            _start = _center + start.ToVector3();
            _end = _center + end.ToVector3();

            _middleProp = _center + C2Major.ToVector2().GetRotated(isClockWise ? middleProp : -middleProp).ToVector3();

            // When the major axis is shorter than the minor, the two are swapped; the start, end
            // and middle points are already fixed, so their angles are measured again from the new
            // major axis.
            if (C2Major.Length / C2Minor.Length < 1)
            {
                Flip(ref _major, ref _minor);              
            }

            float startAngle = C2Major.OrientedAngleToOtherVector(C2Start);
            float endAngle = C2Major.OrientedAngleToOtherVector(C2End);
            float middle = C2Major.OrientedAngleToOtherVector(C2Middle);

            // Oriented angles below zero are moved into [0, 2π).
            if (startAngle < 0)
            {
                startAngle = (float)Math.PI * 2f + startAngle;
            }

            if (endAngle < 0)
            {
                endAngle = (float)Math.PI * 2f + endAngle;
            }

            if (middleProp < 0)
            {
                middle = (float)Math.PI * 2f + middle;
            }

            if (middle < 0)
            {
                middle = (float)Math.PI * 2f + middle;
            }

            // For example, start 0, end π/2 and middle π/4 give 0.785 < 1.571, so nothing changes;
            // a middle of 5π/4 would exceed π/2, so start and end are swapped and the arc then
            // runs positively through 5π/4.
            float middleAngle = AngleToReachPositively(startAngle, middle);
            float endAngleCalc = AngleToReachPositively(startAngle, endAngle);

            if (middleAngle > endAngleCalc)
            {
                Flip(ref startAngle, ref endAngle);
            }

            // Results are expressed in the arc's own frame rather than in world space.
            Matrix4 transform = _elArc.Position.Matrix.Inverse();

            _resultCenter = transform * _center;
            _resultMajor = transform * _major;
            _resultMinor = transform * _minor;
            _resultStartAngle = startAngle;
            _resultEndAngle = endAngle;
        }

        /// <summary>
        /// Positive sweep from start to end; for example, start 3π/2 and end π/2 give (2π − 3π/2) +
        /// π/2 = π.
        /// </summary>
        public float AngleToReachPositively(float start, float end)
        {
            float startTrans = AngleToTwoPi(start);
            float endTrans = AngleToTwoPi(end);

            if (startTrans <= endTrans)
            {
                return endTrans - startTrans;
            }

            return ((float)Math.PI * 2 - startTrans) + endTrans;
        }

        /// <summary>
        /// Shifts by a single 2π only, so inputs more than one turn outside [0, 2π) stay out of
        /// range; for example, 5π becomes 3π.
        /// </summary>
        public float AngleToTwoPi(float angle)
        {
            if (angle >= (float)Math.PI * 2)
            {
                return angle - (float)Math.PI * 2;
            }
            else if (angle < 0)
            {
                return angle + (float)Math.PI * 2;
            }
            else
            {
                return angle;
            }
        }

        private static void Flip<T>(ref T p1, ref T p2)
        {
            T tmp = p1;
            p1 = p2;
            p2 = tmp;
        }

        /// <summary>
        /// When start &gt; end the range wraps through zero; for example, start 3π/2 and end π/2
        /// give 3π/2 + 0.5·(2π − 3π/2 + π/2) = 2π, which wraps to 0.
        /// </summary>
        public static float GetMiddleAngle(float start, float end)
        {
            if (start > end)
            {
                float middle = start + (0.5f) * ((float)System.Math.PI * 2 - start + end);
                if (middle >= (float)System.Math.PI * 2)
                {
                    middle -= (float)System.Math.PI * 2;
                }
                return middle;
            }

            return start + (0.5f * (end - start));
        }

        /// <summary>
        /// Vectors from the centre to each stored point, read again after any axis swap.
        /// </summary>
        private Vector3 C2Major
        {
            get
            {
                return new Vector3(_center, _major);
            }
        }

        private Vector3 C2Minor
        {
            get
            {
                return new Vector3(_center, _minor);
            }
        }

        private Vector3 C2Start
        {
            get
            {
                return new Vector3(_center, _start);
            }
        }

        private Vector3 C2End
        {
            get
            {
                return new Vector3(_center, _end);
            }
        }

        private Vector3 C2Middle
        {
            get
            {
                return new Vector3(_center, _middleProp);
            }
        }

        public Point3 ResultCenter
        {
            get
            {
                return _resultCenter;
            }
        }

        public Point3 ResultMajor
        {
            get
            {
                return _resultMajor;
            }
        }

        public Point3 ResultMinor
        {
            get
            {
                return _resultMinor;
            }
        }

        public float ResultStartAngle
        {
            get
            {
                return _resultStartAngle;
            }
        }

        public float ResultEndAngle
        {
            get
            {
                return _resultEndAngle;
            }
        }

        /// <summary>
        /// The angle as a fraction of a full turn; for example, π gives 0.5.
        /// </summary>
        public float ResultStartAngleNormalized
        {
            get
            {
                return _resultStartAngle / ((float)Math.PI* 2);
            }
        }

        public float ResultEndAngleNormalized
        {
            get
            {
                return _resultEndAngle / ((float)Math.PI * 2);
            }
        }
    }
}
