using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Lib2D
{
    [Serializable]
    public static class Utils
    {      
        private const float TwoPi = 6.2831855f;

        /// <summary>
        /// Flips points around given center regarding given flip method.
        /// If flip method is HORIZONTAL, the x-value of the points will be changed, otherwise the y-value.
        /// </summary>
        /// <param name="flip">Flip method</param>
        /// <param name="center">Flip center point</param>
        /// <param name="pts">Points to flip</param>
        public static void FlipPoints (FlipMethod flip, Point3 center, Point3[] pts)
        {
            // An invalid center leaves all points unchanged. Invalid points are skipped one by one
            // in FlipPoint.
            if (!center.IsValid())
            {
                return;
            }
            for (var i = 0; i < pts.Length; i++)
            {
                FlipPoint(flip, center, ref pts[i]);
            }
        }

        /// <summary>
        /// Flips a point around given center regarding given flip method.
        /// If flip method is HORIZONTAL, the x-value of the points will be changed, otherwise the y-value.
        /// </summary>
        /// <param name="flip">Flip method</param>
        /// <param name="center">Flip center point</param>
        /// <param name="pt">Point to flip</param>
        public static void FlipPoint(FlipMethod flip, Point3 center, ref Point3 pt)
        {
            if (!pt.IsValid())
            {
                return;
            }
            // Every method other than VERTICAL mirrors X. For center.X = 2 and pt.X = 5, the
            // result is -1.
            if (flip == FlipMethod.VERTICAL)
            {
                pt.Y = (2 * center.Y) - pt.Y;
            }
            else
            {
                pt.X = (2 * center.X) - pt.X;
            }
        }

        /// <summary>
        /// Flips an arc around given center regarding given flip method.
        /// If flip method is HORIZONTAL, the x-value of the points will be changed, otherwise the y-value.
        /// </summary>
        /// <param name="flip">Flip method</param>
        /// <param name="flipCenter">Flip center point</param>
        /// <param name="arcCenter">Arc center to flip</param>
        /// <param name="start">Start angle of arc to flip</param>
        /// <param name="end">End angle of arc to flip</param>
        public static void FlipArc(FlipMethod flip, Point3 flipCenter, ref Point3 arcCenter, ref float start, ref float end)
        {
            FlipPoint(flip, flipCenter, ref arcCenter);
            // A full circle (0 to 1) has no angles to mirror, so only its center is moved.
            if (start.EqualsWithEps(0f) && end.EqualsWithEps(1f))
            {
                return;
            }
            // Angles are fractions of a full turn. A vertical flip maps a to 1 - a, and a
            // horizontal flip maps a to 0.5 - a. For example, 0.75 becomes -0.25 and then wraps to
            // 0.75.
            if (flip == FlipMethod.VERTICAL)
            {
                start = 1f - start;
                end = 1f - end;
            }
            else
            {
                start = 0.5f - start;
                end = 0.5f - end;
            }
            if (start < 0f)
            {
                start = start + 1f;
            }
            if (end < 0f)
            {
                end = end + 1f;
            }
            // Mirroring reverses the direction of travel, so start and end are swapped to keep the
            // same arc.
            var temp = start;
            start = end;
            end = temp;
        }
        
        /// <summary>
        /// Bring angle in radians to a value from 0 to 2PI
        /// </summary>
        /// <param name="ang">Angle to process</param>
        /// <returns>Angle in radiants between 0 and 2 PI</returns>
        public static float FitAngle (float ang)
        {
            return MathLib.Utils.AngleUtils.AngleWrapTo2Pi(ang);
        }

        /// <summary>
        /// Extract matrix 2D rotation angle of given 4x4 transformation matrix in radians
        /// </summary>
        /// <param name="m">Matrix to process</param>
        /// <returns>Angle in radians</returns>
        public static float Get2DRotation(Matrix4 m)
        {
            return m.Rotation.Z;
        }

        /// <summary>
        /// Extract the scale factor from 4x4 transformation matrix
        /// </summary>
        /// <param name="m">Matrix to process</param>
        /// <returns>Scale Factor</returns>
        public static float GetScale(Matrix4 m)
        {
            // Only the X scale is read, and its absolute value is used, so a mirrored matrix still
            // yields a positive factor.
            return MathLib.Utils.MathUtils.Abs(m.Scale.X);
        }

        /// <summary>
        /// Transform factor angle (0..1) by given 4x4 transformation matrix
        /// </summary>
        /// <param name="ang">Angle factor to transform</param>
        /// <param name="m">Transformation matrix to use</param>
        /// <returns>Angle factor (0..1) with transformation applied</returns>
        public static float TransformArcAngle(float ang, Matrix4 m)
        {            
            // The final % 1 maps a full turn back to 0. For example, ang = 0.25 with a rotation of
            // pi/2 gives 0.5.
            return FitAngle(TwoPi * ang + Get2DRotation(m)) / TwoPi % 1f;
        }
    }
}
