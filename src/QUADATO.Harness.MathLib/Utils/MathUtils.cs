using System;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.MathLib.Utils
{
    /// <summary>
    /// Single precision versions of the common math functions, and constants.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>π.</summary>
        public const float PI = (float)Math.PI;
        /// <summary>π / 2.</summary>
        public const float PIHalf = (float)(Math.PI / 2);
        /// <summary>π / 2.</summary>
        public const float HalfPI = PIHalf;
        /// <summary>Tolerance of <see cref="IsZero"/>.</summary>
        public const float Epsilon = 1e-6f;

        /// <summary>Absolute value.</summary>
        public static float Abs(float x)
        {
            return Math.Abs(x);
        }

        /// <summary>Absolute value.</summary>
        public static int Abs(int x)
        {
            return Math.Abs(x);
        }

        /// <summary>Sine.</summary>
        public static float Sin(float x)
        {
            return (float)Math.Sin(x);
        }

        /// <summary>Cosine.</summary>
        public static float Cos(float x)
        {
            return (float)Math.Cos(x);
        }

        /// <summary>Tangent.</summary>
        public static float Tan(float x)
        {
            return (float)Math.Tan(x);
        }

        /// <summary>Arc tangent.</summary>
        public static float ATan(float x)
        {
            return (float)Math.Atan(x);
        }

        /// <summary>Square root.</summary>
        public static float Sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }

        /// <summary>The larger of two numbers.</summary>
        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        /// <summary>The smaller of two numbers.</summary>
        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        /// <summary>Rounds to the nearest integer (halves away from zero).</summary>
        public static float Round(this float x)
        {
            return (float)Math.Round(x, MidpointRounding.AwayFromZero);
        }

        /// <summary>Rounds to <paramref name="digits"/> decimal places (halves away from zero).</summary>
        public static float Round(this float x, int digits)
        {
            return (float)Math.Round(x, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>Sign: -1, 0 or 1.</summary>
        public static float Sgn(float x)
        {
            return Math.Sign(x);
        }

        /// <summary>True when |x| is below <see cref="Epsilon"/>.</summary>
        public static bool IsZero(float x)
        {
            return Math.Abs(x) < Epsilon;
        }

        /// <summary><paramref name="count"/> numbers: start, start + step, start + 2·step, ...</summary>
        public static float[] GenerateSequence(float start, float step, int count)
        {
            float[] r = new float[Math.Max(count, 0)];
            for (int i = 0; i < r.Length; i++)
            {
                r[i] = start + i * step;
            }
            return r;
        }

        /// <summary>
        /// Lays out a linear dimension between <paramref name="p1"/> and <paramref name="p2"/> whose dimension line passes
        /// through the text position <paramref name="tpos"/>. Gives the start of the dimension line on the first extension
        /// line (<paramref name="leaderStart"/>), the text alignment (centred, standing on the line), the text rotation
        /// (along the line, readable from below or the right), and the extension lines: <paramref name="extension1"/> and
        /// <paramref name="extension2"/> are their signed lengths from p1 and p2, <paramref name="extensionAngle"/> their direction.
        /// </summary>
        public static void ComputeDimensionCoordinates(Point3 p1, Point3 p2, Point3 tpos, DimOrientation orient,
            ref Point3 leaderStart, ref TxtHLocation hloc, ref TxtVLocation vloc, ref float textRotation, Vector3 scaleRatio,
            out float extension1, out float extension2, out float extensionAngle)
        {
            Vector3 d = DimensionDirection(p1, p2, orient);
            Vector3 n = new Vector3(-d.y, d.x, 0f);
            extension1 = n.DotProduct(new Vector3(p1, tpos));
            extension2 = n.DotProduct(new Vector3(p2, tpos));
            extensionAngle = (float)Math.Atan2(n.y, n.x);
            leaderStart = p1 + n * extension1;
            hloc = TxtHLocation.Center;
            vloc = TxtVLocation.Bottom;
            float angle = (float)Math.Atan2(d.y, d.x);
            // keep the text readable: never upside down
            if (angle > PIHalf + 1e-4f || angle <= -PIHalf + 1e-4f)
            {
                angle += PI;
            }
            textRotation = (float)Math.IEEERemainder(angle, 2 * Math.PI);
            if (textRotation < 0f)
            {
                textRotation += 2 * PI;
            }
        }

        /// <summary>
        /// Completes the dimension laid out by <see cref="ComputeDimensionCoordinates"/>: the dimension line
        /// (<paramref name="dim1"/> to <paramref name="dim2"/>) runs between the extension lines and is lengthened to reach a
        /// text standing outside them; <paramref name="leaderEnd"/> is its end on the second extension line, and the
        /// base-line points are the ends of the two arrow heads at <paramref name="leaderStart"/> and <paramref name="leaderEnd"/>.
        /// </summary>
        public static void ComputeDimensionCoordinates_CorrectOuterText(Point3 p1, Point3 p2, Point3 tpos, Point3 leaderStart,
            Vector3 textSize, DimOrientation orient, float extension1, float extension2, float extensionAngle, Vector3 scaleRatio,
            out Point3 dim1, out Point3 dim2, out Point3 leaderEnd,
            out Point3 baseLine11, out Point3 baseLine12, out Point3 baseLine21, out Point3 baseLine22)
        {
            Vector3 d = DimensionDirection(p1, p2, orient);
            Vector3 n = new Vector3((float)Math.Cos(extensionAngle), (float)Math.Sin(extensionAngle), 0f);
            leaderEnd = p2 + n * extension2;
            float length = d.DotProduct(new Vector3(leaderStart, leaderEnd));
            float textAt = d.DotProduct(new Vector3(leaderStart, tpos));
            float halfText = Math.Abs(textSize.x) / 2f;
            float from = Math.Min(0f, length), to = Math.Max(0f, length);
            if (textAt - halfText < from || textAt + halfText > to)
            {
                // text outside the extension lines: the line reaches under it
                from = Math.Min(from, textAt - halfText);
                to = Math.Max(to, textAt + halfText);
            }
            dim1 = leaderStart + d * from;
            dim2 = leaderStart + d * to;

            float arrow = MathConstants.DIM_ARROW_LENGTH * (scaleRatio.x == 0f ? 1f : Math.Abs(scaleRatio.x));
            Vector3 inward = length >= 0f ? d : -d;
            ArrowHead(leaderStart, inward, arrow, out baseLine11, out baseLine12);
            ArrowHead(leaderEnd, -inward, arrow, out baseLine21, out baseLine22);
        }

        /// <summary>Unit direction along which the dimension measures.</summary>
        private static Vector3 DimensionDirection(Point3 p1, Point3 p2, DimOrientation orient)
        {
            switch (orient)
            {
                case DimOrientation.HORIZONTAL:
                    return Vector3.UnitX;
                case DimOrientation.VERTICAL:
                    return Vector3.UnitY;
                default:
                    Vector3 d = new Vector3(p2.x - p1.x, p2.y - p1.y, 0f).ToNormalized();
                    return d.IsZero() ? Vector3.UnitX : d;
            }
        }

        /// <summary>The two back ends of an arrow head with its tip at <paramref name="tip"/>, opening towards <paramref name="back"/>.</summary>
        private static void ArrowHead(Point3 tip, Vector3 back, float length, out Point3 end1, out Point3 end2)
        {
            end1 = tip + back.Rotate2D(MathConstants.DIM_ARROW_HALF_ANGLE) * length;
            end2 = tip + back.Rotate2D(-MathConstants.DIM_ARROW_HALF_ANGLE) * length;
        }
    }
}
