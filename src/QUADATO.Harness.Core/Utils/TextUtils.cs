using System;
using System.Drawing;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core.Utils
{
    /// <summary>
    /// Text measuring: sizes of texts in scene units (ORU, metres) for fonts sized in points.
    /// </summary>
    public static class TextUtils
    {
        private const float MetresPerInch = 0.0254f;
        private const float PointsPerInch = 72f;

        /// <summary>
        /// Metrics of one line of text, in scene units.
        /// </summary>
        public class TextMetrics
        {
            /// <summary>Width of the line.</summary>
            public float Width { get; set; }

            /// <summary>Height of the line (ascent plus descent).</summary>
            public float Height { get; set; }

            /// <summary>Height above the base line.</summary>
            public float Ascent { get; set; }

            /// <summary>Depth below the base line.</summary>
            public float Descent { get; set; }
        }

        /// <summary>
        /// Converts a length in scene units (metres) to points.
        /// </summary>
        public static float ToPt(float oru)
        {
            return oru * PointsPerInch / MetresPerInch;
        }

        /// <summary>
        /// Converts a size in points (at the given resolution) to scene units (metres).
        /// </summary>
        public static float ToOru(float pt, float dpi = 72f)
        {
            return pt * MetresPerInch / dpi;
        }

        /// <summary>
        /// Ratio of the line height of the font to its size.
        /// </summary>
        public static float GetLineHeightFac(Font font)
        {
            FontFamily family = font.FontFamily;
            return family.GetLineSpacing(font.Style) / (float)family.GetEmHeight(font.Style);
        }

        /// <summary>
        /// Size (width, height) of the text in scene units. Lines are split at line breaks and follow each
        /// other at the line height times <paramref name="spacing"/>. With
        /// <paramref name="useBulgarianCorrection"/> the widths are measured without the padding that
        /// GDI+ adds around the glyphs.
        /// </summary>
        public static Vector3 GetTextSize(string text, Font font, bool useBulgarianCorrection = false, float spacing = 1f)
        {
            TextMetrics first;
            TextMetrics last;
            return GetTextSizeAutocad(text, font, out first, out last, useBulgarianCorrection, spacing);
        }

        /// <summary>
        /// Size of the text as <see cref="GetTextSize"/>, and the metrics of its first and last lines.
        /// </summary>
        public static Vector3 GetTextSizeAutocad(string text, Font font, out TextMetrics firstLineMetrics,
            out TextMetrics lastLineMetrics, bool useBulgarianCorrection = false, float spacing = 1f)
        {
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            FontFamily family = font.FontFamily;
            float em = family.GetEmHeight(font.Style);
            float sizePt = font.SizeInPoints;
            float ascent = ToOru(sizePt * family.GetCellAscent(font.Style) / em);
            float descent = ToOru(sizePt * family.GetCellDescent(font.Style) / em);
            float lineHeight = ToOru(sizePt * GetLineHeightFac(font));

            var widths = new float[lines.Length];
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
            using (var format = useBulgarianCorrection
                ? (StringFormat)StringFormat.GenericTypographic.Clone()
                : (StringFormat)StringFormat.GenericDefault.Clone())
            {
                graphics.PageUnit = GraphicsUnit.Point;
                for (int i = 0; i < lines.Length; i++)
                {
                    widths[i] = lines[i].Length == 0
                        ? 0f
                        : ToOru(graphics.MeasureString(lines[i], font, PointF.Empty, format).Width);
                }
            }

            float width = 0f;
            foreach (float w in widths)
                width = Math.Max(width, w);

            firstLineMetrics = new TextMetrics { Width = widths[0], Ascent = ascent, Descent = descent, Height = ascent + descent };
            lastLineMetrics = new TextMetrics { Width = widths[widths.Length - 1], Ascent = ascent, Descent = descent, Height = ascent + descent };

            float height = lineHeight + (lines.Length - 1) * lineHeight * spacing;
            return new Vector3(width, height, 0f);
        }
    }
}
