/*
 * Checks the line pattern tables, conversions between FlexColor and System.Drawing.Color, colour
 * distance and the swatch bitmap that GraphUtil draws.
 */
using System;
using System.Drawing;
using QUADATO.Harness.MathLib.Styling;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    public class StylingTests
    {
        [Fact]
        public void GraphUtil_LineDefinitions_CoverEveryPattern()
        {
            // the tables are built from Enum.GetValues: two names with one value would throw here
            Assert.Equal(Enum.GetValues(typeof(LPattern)).Length, GraphUtil.LineDefinitionACAD.Count);
            // Each pattern maps to one string per table; Dashed, Centre and FULLLINE are sampled
            // here.
            Assert.Equal("6,-3", GraphUtil.LineDefinitionACAD[LPattern.Dashed]);
            Assert.Equal("DraftingCenterLine", GraphUtil.LineDefinitionHOOPS[LPattern.Centre]);
            Assert.Equal("Solid", GraphUtil.LineDefinitionHOOPS[LPattern.FULLLINE]);
        }

        [Fact]
        public void GraphUtil_ToSystemColor_ScalesComponentsTo255()
        {
            // Components in 0..1 scale by 255: alpha 0.2 gives 51, red 1 gives 255, green 0.5
            // gives 127.5 rounded to 128, blue 0 stays 0.
            Color c = GraphUtil.ToSystemColor(new FlexColor(1f, 0.5f, 0f, 0.2f));

            Assert.Equal(Color.FromArgb(51, 255, 128, 0).ToArgb(), c.ToArgb());
            // Black to white differs by 255 in each of three channels, so the squared distance is
            // 3 × 255².
            Assert.Equal(3 * 255 * 255, GraphUtil.GetColorDistanceSquare(FlexColor.Black, FlexColor.White));
        }

        [Fact]
        public void FlexColor_SystemColorConversions_KeepComponents_AndMapInvalidToEmpty()
        {
            FlexColor fc = Color.FromArgb(10, 20, 30, 40);
            Color back = fc;

            Assert.Equal(Color.FromArgb(10, 20, 30, 40).ToArgb(), back.ToArgb());
            // Invalid maps to Color.Empty and back, so neither direction yields a real colour.
            Assert.True(((Color)FlexColor.Invalid).IsEmpty);
            Assert.False(((FlexColor)Color.Empty).IsValid());
        }

        [Fact]
        public void GraphUtil_GenerateColorRectangle_PaintsTheStripeOnlyForTrueMulticolor()
        {
            // Two colours show red at the top-left and blue at the bottom-right; with Invalid as
            // the second colour, that corner stays red.
            using (Bitmap two = GraphUtil.GenerateColorRectangle(new FlexMultiColor(FlexColor.Red, FlexColor.Blue), 10, 10))
            using (Bitmap one = GraphUtil.GenerateColorRectangle(new FlexMultiColor(FlexColor.Red, FlexColor.Invalid), 10, 10))
            {
                Assert.Equal(Color.Red.ToArgb(), two.GetPixel(1, 1).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), two.GetPixel(8, 8).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), one.GetPixel(8, 8).ToArgb());
            }
        }
    }
}
