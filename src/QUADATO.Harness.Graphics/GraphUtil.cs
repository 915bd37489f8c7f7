/*
 * Gathers static drawing helpers: text measurement and unit conversion handed straight to
 * TextUtils, FlexColor conversion and comparison, per-format tables of line-style strings, and
 * small System.Drawing bitmap builders. The two line-style tables live in static fields that start
 * out null. Each table is built on the first read of its property: InitLineStyles calls
 * GetLineString once for every LPattern value and stores the finished dictionary in the field for
 * that format. Later reads return the cached dictionary, so edits to GetLineString only show up in
 * a table that has not been built yet.
 */
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using QUADATO.Harness.Core.Utils;

namespace QUADATO.Harness.Graphics
{
	public sealed class GraphUtil
	{
		public static float ToPt(float oru)
		{
			return TextUtils.ToPt(oru);
		}
		/// <summary>
		/// The dpi argument defaults to 72 and is passed through unchanged, so callers that work in
		/// points can leave it out.
		/// </summary>
		public static float ToOru(float pt, float dpi = 72f)
		{
			return TextUtils.ToOru(pt, dpi);
		}

		public static Color ToSystemColor(FlexColor fc)
		{
			return Color.FromArgb(fc.A255(), fc.R255(), fc.G255(), fc.B255());
		}

		/// <summary>
		/// Returns the squared distance between two colours in RGB space, with alpha ignored.
		/// Leaving out the square root keeps the result an int, so callers must compare it against
		/// a squared threshold. For example, (255,0,0) against (0,0,0) gives 255² = 65025. The
		/// largest possible value is 3 × 65025 = 195075, which fits easily in an int.
		/// </summary>
		public static int GetColorDistanceSquare(FlexColor c1, FlexColor c2)
		{
			int colRR = c1.R255() - c2.R255();
			int colGG = c1.G255() - c2.G255();
			int colBB = c1.B255() - c2.B255();
			int csqr = colRR * colRR + colGG * colGG + colBB * colBB;
			return csqr;
		}

		/// <summary>
		/// Calls the spacing overload's target with a spacing of 1.
		/// </summary>
		public static Vector3 GetTextSize(string text, Font font, bool useBulgarianCorrection = false)
		{
			return TextUtils.GetTextSize(text, font, useBulgarianCorrection, 1f);
		}

		public static Vector3 GetTextSize(string text, Font font, float spacing, bool useBulgarianCorrection = false)
		{
			return TextUtils.GetTextSize(text, font, useBulgarianCorrection, spacing);
		}

		/// <summary>
		/// Besides the overall size, this returns through out parameters the metrics of the first
		/// and last text lines, as TextUtils.GetTextSizeAutocad computes them.
		/// </summary>
		public static Vector3 GetTextSizeAutocadStyle(string text, Font font, float spacing, out TextUtils.TextMetrics firstLineMetrics, out TextUtils.TextMetrics lastLineMetrics, bool useBulgarianCorrection = false)
		{
			return TextUtils.GetTextSizeAutocad(text, font, out firstLineMetrics, out lastLineMetrics, useBulgarianCorrection, spacing);
		}

		public static float GetLineHeightFac(Font font)
		{
			return TextUtils.GetLineHeightFac(font);
		}


		/// <summary>
		/// Chooses which of the two string sets GetLineString returns and which cached table
		/// InitLineStyles fills.
		/// </summary>
		private enum LineFormat { ACAD, HOOPS }
		private static Dictionary<LPattern, string> _linesAcad;
		private static Dictionary<LPattern, string> _linesHoops;
		public static Dictionary<LPattern, string> LineDefinitionACAD
		{
			get
			{
				if (_linesAcad == null) InitLineStyles(LineFormat.ACAD);
				return _linesAcad;
			}
		}
		public static Dictionary<LPattern, string> LineDefinitionHOOPS
		{
			get
			{
				if (_linesHoops == null) InitLineStyles(LineFormat.HOOPS);
				return _linesHoops;
			}
		}
		/// <summary>
		/// Builds a complete table for one format by going through every LPattern value. The enum
		/// values must be distinct: Enum.GetValues lists aliased names separately, and
		/// Dictionary.Add throws on a repeated key.
		/// </summary>
		private static void InitLineStyles(LineFormat f)
		{
			var dic = new Dictionary<LPattern, string>();
			foreach (LPattern val in Enum.GetValues(typeof(LPattern)))
			{
				dic.Add(val, GetLineString(val, f));
			}
			// Only the field that matches the requested format is assigned, so building one table
			// never touches the other.
			switch (f)
			{
				case LineFormat.ACAD: _linesAcad = dic; break;
				case LineFormat.HOOPS: _linesHoops = dic; break;
				default: break;
			}
		}
		/// <summary>
		/// Maps one pattern and format to its line-style string. Each known pattern has an inner
		/// switch that returns the string for that format. A pattern without a case, or an inner
		/// switch that does not match, breaks out to the fallback at the end. For example, Dashed
		/// with ACAD returns "6,-3", while an LPattern value with no case here returns "Continuous"
		/// for ACAD and "Solid" for HOOPS.
		/// </summary>
		private static string GetLineString(LPattern p, LineFormat f)
		{
			switch (p)
			{
				case LPattern.Dashed: switch (f)
					{
						case LineFormat.ACAD: return "6,-3";
						case LineFormat.HOOPS: return "SimpleDashed";
						default: break;
					}
					break;
				case LPattern.LongDashed: switch (f)
					{
						case LineFormat.ACAD: return "12,-3";
						case LineFormat.HOOPS: return "LongDashes";
						default: break;
					}
					break;
				case LPattern.LongDashedDoubleShort: switch (f)
					{
						case LineFormat.ACAD: return "30,-3,6,-3,6,-3";
						case LineFormat.HOOPS: return "LongDashesDoubleShortDash";
						default: break;
					}
					break;
				case LPattern.Dotted: switch (f)
					{
						case LineFormat.ACAD: return "0,-3";
						case LineFormat.HOOPS: return "DottedLine";
						default: break;
					}
					break;
				case LPattern.DashDot: switch (f)
					{
						case LineFormat.ACAD: return "6,-3,0,-3";
						case LineFormat.HOOPS: return "DashesDots";
						default: break;
					}
					break;
				case LPattern.DashDoubleDot: switch (f)
					{
						case LineFormat.ACAD: return "6,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "DashesDoubleDot";
						default: break;
					}
					break;
				case LPattern.DashTrippleDot: switch (f)
					{
						case LineFormat.ACAD: return "6,-3,0,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "DashesTrippleDot";
						default: break;
					}
					break;
				case LPattern.Centre: switch (f)
					{
						case LineFormat.ACAD: return "12,-2,2,-2";
						case LineFormat.HOOPS: return "DraftingCenterLine";
						default: break;
					}
					break;

				// From here the HOOPS strings are written as dash and blank lengths in oru units
				// instead of named styles. Some ACAD strings repeat earlier entries: AP_TasiDash
				// uses the same string as LongDashed, and AP_TasiDot the same as Dotted.
				case LPattern.AP_TasiDash: switch (f)
					{
						case LineFormat.ACAD: return "12,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiBlank: switch (f)
					{
						case LineFormat.ACAD: return "12,-18";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.018 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDot: switch (f)
					{
						case LineFormat.ACAD: return "24,-3,0,-3";
						case LineFormat.HOOPS: return "0.024 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDot2: switch (f)
					{
						case LineFormat.ACAD: return "24,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "0.024 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDot3: switch (f)
					{
						case LineFormat.ACAD: return "24,-3,0,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "0.024 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDot: switch (f)
					{
						case LineFormat.ACAD: return "0,-3";
						case LineFormat.HOOPS: return "0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDashDot: switch (f)
					{
						case LineFormat.ACAD: return "24,-3,6,-3";
						case LineFormat.HOOPS: return "0.024 oru dash, 0.003 oru blank, 0.006 oru dash, 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDashDotDot: switch (f)
					{
						case LineFormat.ACAD: return "24,-3,6,-3,6,-3";
						case LineFormat.HOOPS: return "0.024 oru dash, 0.003 oru blank, 0.006 oru dash, 0.003 oru blank, 0.006 oru dash, 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDot2Odd: switch (f)
					{
						case LineFormat.ACAD: return "12,-3,0,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDash2Dot: switch (f)
					{
						case LineFormat.ACAD: return "12,-3,12,-3,0,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank, 0.012 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDot3Odd: switch (f)
					{
						case LineFormat.ACAD: return "12,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDash2Dot4Odd: switch (f)
					{
						case LineFormat.ACAD: return "12,-3,12,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank, 0.012 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDot4Odd: switch (f)
					{
						case LineFormat.ACAD: return "12,-3,0,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				case LPattern.AP_TasiDashDash4Dot4Odd: switch (f)
					{
						case LineFormat.ACAD: return "12,-3,12,-3,0,-3,0,-3,0,-3";
						case LineFormat.HOOPS: return "0.012 oru dash, 0.003 oru blank, 0.012 oru dash, 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank, 0.1 oru . , 0.003 oru blank";
						default: break;
					}
					break;
				// The arrow patterns and the PB_Flowline2 patterns do not differ in the ACAD
				// format, where each is "Continuous". In HOOPS they map to arrowhead, arrowtail or
				// arrowboth, so PB_Flowline2, PB_Flowline2Back and PB_Flowline2Both match
				// AP_Arrow01, AP_Arrow02 and AP_Arrow03.
				case LPattern.AP_Arrow01: switch (f)
					{
						case LineFormat.ACAD: return "Continuous";
						case LineFormat.HOOPS: return "arrowhead";
						default: break;
					}
					break;
				case LPattern.AP_Arrow02: switch (f)
					{
						case LineFormat.ACAD: return "Continuous";
						case LineFormat.HOOPS: return "arrowtail";
						default: break;
					}
					break;
				case LPattern.AP_Arrow03: switch (f)
					{
						case LineFormat.ACAD: return "Continuous";
						case LineFormat.HOOPS: return "arrowboth";
						default: break;
					}
					break;
				case LPattern.PB_Flowline2: switch (f)
					{
						case LineFormat.ACAD: return "Continuous";
						case LineFormat.HOOPS: return "arrowhead";
						default: break;
					}
					break;
				case LPattern.PB_Flowline2Back: switch (f)
					{
						case LineFormat.ACAD: return "Continuous";
						case LineFormat.HOOPS: return "arrowtail";
						default: break;
					}
					break;
				case LPattern.PB_Flowline2Both: switch (f)
					{
						case LineFormat.ACAD: return "Continuous";
						case LineFormat.HOOPS: return "arrowboth";
						default: break;
					}
					break;

				default: break;
			}
			// This is the shared fallback for any pattern that did not return above. An empty
			// string comes back only for a LineFormat value outside the two enum members.
			switch (f)
			{
				case LineFormat.ACAD: return "Continuous";
				case LineFormat.HOOPS: return "Solid";
				default: break;
			}
			return "";
		}

		/// <summary>
		/// Draws a colour swatch. The whole area is filled with the major colour. When the colour
		/// is truly multicolour, the lower-right triangle is then painted over with the minor
		/// colour. The caller owns the returned bitmap and must dispose it.
		/// </summary>
		public static Bitmap GenerateColorRectangle(FlexMultiColor col, int width, int height)
		{
			Bitmap bmp = new Bitmap(width, height);
			var g = System.Drawing.Graphics.FromImage(bmp);

			var brush = new SolidBrush(col.Major);
			// The fill is width-1 by height-1, so it covers pixels 0 through width-2 and leaves
			// the last column and row out of the major fill.
			g.FillRectangle(brush, 0, 0, width - 1, height - 1);
			brush.Dispose();

			if (col.IsTrueMulticolor())
			{
				brush = new SolidBrush(col.Minor);
				// The triangle's corners are bottom-left, top-right and bottom-right. For a 16×16
				// swatch they are (1,15), (15,1) and (15,15), which splits the swatch along its
				// diagonal.
				g.FillPolygon(brush, new Point[] { new Point(1, height - 1), new Point(width - 1, 1), new Point(width - 1, height - 1) });
				brush.Dispose();
			}
			g.Dispose();
			return bmp;
		}

		/// <summary>
		/// Returns a new bitmap of the requested size, with the source stretched across the whole
		/// area using the given interpolation mode. The source bitmap is left as it is, and the
		/// caller owns and disposes both bitmaps. Returning inside the using block still disposes
		/// the Graphics before the bitmap reaches the caller.
		/// </summary>
		public static Bitmap ResampleBitmap(Bitmap bitmap, int width, int height, InterpolationMode mode)
		{
			var resizedbitmap = new Bitmap(width, height);
			using (var graph = System.Drawing.Graphics.FromImage(resizedbitmap))
			{
				graph.InterpolationMode = mode;
				graph.DrawImage(bitmap, 0, 0, width, height);
				return resizedbitmap;
			}
		}

	}
}
