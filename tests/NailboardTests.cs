/*
 * Builds nail-board renderables in a MainForm's 2D view and checks what the graphics library holds
 * for them afterwards. Show adds renderables to form.View.Scene and then updates the scene. Boxes
 * are read through RenderableTests.Drawn and AssertBox. Primitives of one kind come from Drawn
 * here, which asks the HoopsGraphicsLibrary for the renderable's segment. Every test creates its
 * own form but reads the shared GraphicsLibrary.Instance. The class is in the WinForms collection,
 * and xUnit runs the tests of one collection one after another, not in parallel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.Hoops;
using QUADATO.Harness.Graphics.Renderables.CableDrawing;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib2D.Support;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.DataHolders;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// Nail-board jobs in the program's 2D view: point markers, a cable-drawing bundle, and exploding an
    /// imported vector symbol, read back from what the stand-in renderer holds.
    /// </summary>
    [Collection("WinForms")]
    public class NailboardTests
    {
        /// <summary>Keeps the forms from installing their synchronization context on the test thread (see AppTests).</summary>
        public NailboardTests()
        {
            // The property is static. xUnit creates a new instance of the class for each test, so
            // it is set again before every test body, before NewForm creates any control.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>Adds the renderables to the view's scene and builds it.</summary>
        private static void Show(MainForm form, params IRenderable[] renderables)
        {
            foreach (IRenderable r in renderables)
            {
                form.View.Scene.Add(r);
            }
            // The scene is updated once, after all renderables are added. The dimension test calls
            // Show a second time and reads the first dimension's lines only after that second
            // update.
            form.View.Scene.Update();
        }

        /// <summary>The primitives of the given kind in the renderable's segment.</summary>
        private static List<HoopsPrimitive> Drawn(IRenderable r, PrimitiveKind kind)
        {
            // The cast assumes the current library is the Hoops one and throws
            // InvalidCastException if it is not.
            HoopsSegment s = ((HoopsGraphicsLibrary)GraphicsLibrary.Instance).SegmentOf(r);
            // SegmentOf may return null for a renderable that has no segment. Returning an empty
            // list lets Assert.Empty pass for renderables that draw nothing, such as the spider
            // with too few texts.
            return s == null ? new List<HoopsPrimitive>() : s.Primitives.Where(p => p.Kind == kind).ToList();
        }

        [Fact]
        public void PointMarkers_AreDrawnAtTheirPoints_AndASpiderWithTooFewTextsHasNoLegs()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                // The markers are spaced 20 apart along y = 20 so their boxes don't overlap. Each
                // box is read separately.
                var point = new R2DControlPoint(new Point3(10f, 20f, 0f), 2f, false);
                // The tie, label and splice take a second size, 3, after their true flag. Their
                // asserted boxes reach ±3 from the centre, not ±2.
                var tie = new R2DTie(new Point3(30f, 20f, 0f), 2f, true, 3f, FlexColor.Red, false);
                var label = new R2DLabel(new Point3(50f, 20f, 0f), 2f, true, 3f, new Point3(50f, 25f, 0f), "L1",
                    FlexFont.Default, FlexColor.Blue, 5f, 0f, 1f, false);
                var splice = new R2DNSplice(new Point3(70f, 20f, 0f), 2f, 0f, true, 3f, FlexColor.Green, false);
                // The leg angles are 0 and π/2. With length 5 from (90,20), the legs end at
                // (95,20) and (90,25).
                float[] legs = { 0f, MathUtils.HalfPI };
                var spider = new R2DSpliceSpider(new Point3(90f, 20f, 0f), legs, new[] { "a", "b" }, 5f, new SpliceSpiderCols(true), FlexFont.Default, false);
                // The spider has two angles but only one text. The whole spider draws nothing, not
                // just the leg that has no text.
                var bare = new R2DSpliceSpider(new Point3(110f, 20f, 0f), legs, new[] { "a" }, 5f, new SpliceSpiderCols(true), FlexFont.Default, false);
                Show(form, point, tie, label, splice, spider, bare);

                // Crosses and circles centred on their points, as large as the size of their view.
                RenderableTests.AssertBox(new Point3(8f, 18f, 0f), new Point3(12f, 22f, 0f), RenderableTests.Drawn(point));
                // Tie: centre (30,20) ± 3 gives (27,17)–(33,23). The point above uses ±2, its own
                // size.
                RenderableTests.AssertBox(new Point3(27f, 17f, 0f), new Point3(33f, 23f, 0f), RenderableTests.Drawn(tie));
                RenderableTests.AssertBox(new Point3(67f, 17f, 0f), new Point3(73f, 23f, 0f), RenderableTests.Drawn(splice));
                // Only the label's minimum corner is checked, (50,20) − 3. The text at (50,25) can
                // reach beyond the marker, so the maximum corner depends on the font.
                Assert.True(RenderableTests.Drawn(label).min.Distance(new Point3(47f, 17f, 0f)) < 1e-3f, "label " + RenderableTests.Drawn(label));
                HoopsPrimitive text = Assert.Single(Drawn(label, PrimitiveKind.Text));
                Assert.Equal("L1", text.Text);
                // The text sits at the point given as the fifth constructor argument, not at the
                // marker's centre.
                Assert.True(text.Points[0].Distance(new Point3(50f, 25f, 0f)) < 1e-3f, "label text at " + text.Points[0]);

                // A leg (and its text) for each angle from the centre; none when a leg has no text.
                Assert.Equal(new[] { 5.0, 5.0 }, Drawn(spider, PrimitiveKind.Line).Select(l => System.Math.Round(l.Points[0].Distance(l.Points[1]), 3)));
                // The box runs from the centre to the two leg ends. The 0.01 tolerance allows for
                // float error in cos and sin of π/2.
                RenderableTests.AssertBox(new Point3(90f, 20f, 0f), new Point3(95f, 25f, 0f), RenderableTests.Drawn(spider), 0.01f);
                Assert.Empty(Drawn(bare, PrimitiveKind.Line));
                Assert.Empty(Drawn(bare, PrimitiveKind.Text));
            }
        }

        [Fact]
        public void ControlPathBundle_WithABendRadius_HasARoundedMiddleCorner_AndAZeroLengthOneIsNotDrawn()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var path = new R2DCControlPath();
                // 10 mm thick, with 20 mm bends; its ends may be up to 20 mm high.
                var bundle = new R2DCBundle { Obesity = 0.01f, BendingRadius = 0.02f, MaxRenderHeightStartPoint = 0.02f, MaxRenderHeightEndPoint = 0.02f };
                // The second bundle gets only a thickness. Its points are set later, with the
                // start equal to the end.
                var empty = new R2DCBundle { Obesity = 0.01f };
                // A hatched segment whose pattern has an outline and its hatch lines left unset, its parts made as after a load.
                var pattern = new Pattern();
                pattern.Outlines.Add(new PatternOutline { Enabled = true });
                // AfterFullLoad runs before SetPoints, so the segment's child parts exist when its
                // points are given, as after loading a file.
                var hatched = new R2DcHatchedControlPathSegment(pattern) { Obesity = 0.01f };
                hatched.AfterFullLoad();
                hatched.SetPoints(new Point2(0f, 1f), new Point2(0.2f, 1f), null);
                path.Add(bundle);
                path.Add(empty);
                path.Add(hatched);
                Show(form, path);
                // The points are set after the path is in the scene, and no update follows. What
                // is read back was drawn by SetPoints on an attached bundle.
                bundle.SetPoints(new Point2(0f, 0f), new Point2(0.2f, 0.08f), new[] { new Point2(0.1f, 0f) });
                empty.SetPoints(new Point2(0.3f, 0f), new Point2(0.3f, 0f), null);

                // Both sides rounded at the middle point about the bend's centre (the bend radius less and more half the thickness), joined by lines.
                List<HoopsPrimitive> arcs = Drawn(bundle, PrimitiveKind.Arc), lines = Drawn(bundle, PrimitiveKind.Line);
                // The first leg runs along +x and the second turns by θ = atan2(0.08, 0.1) ≈ 0.675
                // rad. The bend's tangent points lie R·tan(θ/2) ≈ 0.02·0.351 ≈ 0.0070 before the
                // corner. That puts the centre at about (0.0930, 0.02).
                Point3 centre = new Point3(0.1f - 0.02f * (float)System.Math.Tan(System.Math.Atan2(0.08, 0.1) / 2), 0.02f, 0f);
                // Each side is one arc of three points. The inner side lies at 0.02 − 0.005 =
                // 0.015 from the centre and the outer side at 0.025. Sorting makes the order of
                // the arcs irrelevant.
                Assert.Equal(new[] { 0.015, 0.015, 0.015, 0.025, 0.025, 0.025 }, arcs.SelectMany(a => a.Points).Select(p => System.Math.Round(p.Distance(centre), 4)).OrderBy(r => r));
                // For each arc, its first point must be the end of some line and its third point
                // the start of some line. This checks that the sides run continuously through the
                // bend.
                Assert.All(arcs, a => Assert.True(lines.Any(l => l.Points[1].Distance(a.Points[0]) < 1e-5f) && lines.Any(l => l.Points[0].Distance(a.Points[2]) < 1e-5f), "sides join the arc"));
                // From end to end of its path, half its thickness to each side.
                Box box = RenderableTests.Drawn(bundle);
                // The start leg is horizontal, so the lower side starts at (0, −0.005). A maximum
                // X of exactly 0.2 with Y between 0.085 and 0.09 fits an end cut vertically at x =
                // 0.2. There the upper side lies 0.005 / cos θ ≈ 0.0064 above 0.08, at about
                // 0.0864.
                Assert.True(box.min.Distance(new Point3(0f, -0.005f, 0f)) < 1e-4f && System.Math.Abs(box.max.X - 0.2f) < 1e-4f
                    && box.max.Y > 0.085f && box.max.Y < 0.09f, "drawn " + box);

                // The start and end are both (0.3,0), a zero length, so the bundle reports itself
                // invalid and draws no lines.
                Assert.False(empty.ValidToRender);
                Assert.Empty(Drawn(empty, PrimitiveKind.Line));

                // Just its two sides drawn, no hatch lines.
                RenderableTests.AssertBox(new Point3(0f, 0.995f, 0f), new Point3(0.2f, 1.005f, 0f), RenderableTests.Drawn(hatched.Children.OfType<R2DCHatchOutline>().Single()), 1e-4f);
                // Assert.All passes on an empty sequence, so this holds whether or not hatch-line
                // children were created.
                Assert.All(hatched.Children.OfType<R2DCHatchLines>(), l => Assert.Empty(Drawn(l, PrimitiveKind.Line)));
            }
        }

        [Fact]
        public void ImportedSymbol_ExplodesIntoAGroupOfItsEntities_InPlace_WithTheirColourAndWidth()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                // Every sub-entity is set visible before being added, so each contributes to the
                // box checked after the move.
                var symbol = new R2DImportedSymbol(true);
                var graphics = new ImportedVectorSubSymbolGraphics(Point3.Zero, 0.0005f, LPattern.Dashed, FlexColor.Red);
                graphics.Add(new EntLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f)));
                graphics.Add(new EntLine(new Point3(0f, 0f, 0f), new Point3(0f, 10f, 0f)));
                graphics.Add(new EntPolyLine(new[] { new Point3(0f, 0f, 0f), new Point3(5f, 5f, 0f), new Point3(10f, 0f, 0f) }));
                // Both axes run 2 from the centre (20,0), so the arc comes back as an
                // R2DCircularArc in the group.
                graphics.Add(new EntEllipticalArc(new ElArcVals { Center = new Point3(20f, 0f, 0f), Major = new Point3(22f, 0f, 0f), Minor = new Point3(20f, 2f, 0f), End = 0.25f }));
                var text = new ImportedVectorSubSymbolText(Point3.Zero, FlexFont.Default, FlexColor.Blue);
                text.Add(new EntText(new Point3(5f, 8f, 0f), "T1", FlexFont.Default, TxtVLocation.Middle, TxtHLocation.Center));
                var dim = new ImportedVectorSubSymbolDim(Point3.Zero, FlexFont.Default, 0f) { Color = FlexColor.Green };
                dim.Add(new EntDimLine(new Point3(0f, -2f, 0f), new Point3(10f, -2f, 0f), new Point3(5f, -4f, 0f), "10", DimOrientation.HORIZONTAL, FlexFont.Default));
                foreach (ImportedVectorSubSymbol sub in new ImportedVectorSubSymbol[] { graphics, text, dim })
                {
                    sub.SubEntities.ForEach(e => e.Visible = true);
                    symbol.Add(sub);
                }
                Show(form, symbol);
                symbol.TranslateBy(new Vector3(100f, 50f, 0f));
                Box before = RenderableTests.Drawn(symbol);
                // After the move by (100,50): min Y 46 comes from the dimension text point −4 +
                // 50. Max X 122 comes from the arc's major point 22 + 100. Max Y 60 comes from the
                // vertical line's top 10 + 50.
                RenderableTests.AssertBox(new Point3(100f, 46f, 0f), new Point3(122f, 60f, 0f), before, 0.01f);

                // The group is built from the symbol through the view's scene manager. There is
                // one child for each entity of the three sub-symbols.
                R2DGroup group = new R2DCreator().R2DGroupFromR2DImportedSymbol(symbol, form.View.SceneManager);
                Show(form, group);
                // Names are sorted so the order in which the children are created does not matter.
                Assert.Equal(new[] { "R2DCircularArc", "R2DDimension", "R2DLine", "R2DLine", "R2DPolyline", "R2DText" },
                    group.Children.Select(c => c.GetType().Name).OrderBy(n => n));
                // The group's box equals the moved symbol's box, so the translation by (100,50) is
                // carried into every created shape.
                RenderableTests.AssertBox(before.min, before.max, RenderableTests.Drawn(group), 0.01f);

                var lib = (HoopsGraphicsLibrary)GraphicsLibrary.Instance;
                // Texts and dimensions are left out. Their colours come from their own sub-symbols
                // and are checked below.
                foreach (IRenderable shape in group.Children.Where(c => !(c is R2DText) && !(c is R2DDimension)))
                {
                    HoopsSegment s = lib.SegmentOf(shape);
                    Assert.Equal(FlexColor.Red, s.GetColor(GRAPH_TYPE.LINE));
                    // The precision of 6 decimal places compares the width without requiring an
                    // exact float match.
                    Assert.Equal(0.0005f, s.LineWidth, 6);
                    Assert.Equal(LPattern.Dashed, s.LinePattern);
                }
                R2DText t = group.Children.OfType<R2DText>().Single();
                Assert.Equal(FlexColor.Blue, lib.SegmentOf(t).GetColor(GRAPH_TYPE.TEXT));
                Assert.Equal("T1", Assert.Single(Drawn(t, PrimitiveKind.Text)).Text);
                R2DDimension d = group.Children.OfType<R2DDimension>().Single();
                Assert.Equal(FlexColor.Green, lib.SegmentOf(d).GetColor(GRAPH_TYPE.LINE));
                // Contains, not Equal: the drawn text holds the given "10" but may carry more.
                Assert.Contains("10", Assert.Single(Drawn(d, PrimitiveKind.Text)).Text);

                // A fill with a hole: one shell, the hole's loop counted negative.
                var filled = new ImportedVectorSubSymbolGraphics(Point3.Zero, 0.0005f, LPattern.Solid, FlexColor.Red);
                var square = new Point3List(new[] { new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), new Point3(10f, 10f, 0f), new Point3(0f, 10f, 0f) });
                var hole = new Point3List(new[] { new Point3(4f, 4f, 0f), new Point3(6f, 4f, 0f), new Point3(6f, 6f, 0f) });
                filled.Add(new EntFill(new Point3ListList { square, hole }, new List<int> { 1 }, new ArcValList(), new FlexFill(true)) { Visible = true });
                Show(form, filled);
                // Faces list each loop as its point count and then indices into one shared point
                // list. The square is 4, 0, 1, 2, 3. The hole is −3, with its indices continuing
                // at 4, 5, 6.
                Assert.Equal(new[] { 4, 0, 1, 2, 3, -3, 4, 5, 6 }, Assert.Single(Drawn(filled, PrimitiveKind.Shell)).Faces);
            }
        }

        [Fact]
        public void PatternFill_OutlineWithoutShapes_IsDrawnWithItsThickness()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var pattern = new Pattern();
                // The outline's thickness is 0.002 in metres. The pattern has no shapes besides
                // this outline.
                pattern.Outlines.Add(new PatternOutline { Enabled = true, Thickness = new ValueHolderLight(0.002f, (int)UNIT.M) });
                var fill = new R2DPatternFill(pattern);
                // The four computed points are the start's top and bottom (y ±0.01) and the end's
                // top and bottom. The last two points are the path's start (origin) and end (1,0).
                fill.SetComputedPts(new ComputesPts(new Point3(0f, 0.01f, 0f)), new ComputesPts(new Point3(0f, -0.01f, 0f)),
                    new ComputesPts(new Point3(1f, 0.01f, 0f)), new ComputesPts(new Point3(1f, -0.01f, 0f)), Point3.Zero, new Point3(1f, 0f, 0f));
                Show(form, fill);

                R2DPatternOutline outline = fill.Children.OfType<R2DPatternOutline>().Single();
                // Two polylines, one for each side of the fill.
                Assert.Equal(2, Drawn(outline, PrimitiveKind.Polyline).Count);
                // The line width equals the outline's thickness exactly.
                Assert.Equal(0.002f, ((HoopsGraphicsLibrary)GraphicsLibrary.Instance).SegmentOf(outline).LineWidth);
            }
        }

        [Fact]
        public void Dimension_PointMovedFurther_PlacesItsLinesByItsLongerText()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                // The dimension is made 0.01 long with the text "1 cm". Its leader point is moved
                // later.
                var moved = new R2DDimension(Point3.Zero, new Point3(0.01f, 0f, 0f), new Point3(0.005f, 0.01f, 0f), DimOrientation.INVALID, false, "1 cm", TextBrackets.None, FlexFont.Default, true);
                // The second dimension is made at the final length with the same text, and serves
                // as the reference.
                var made = new R2DDimension(Point3.Zero, new Point3(1.2345f, 0f, 0f), new Point3(0.005f, 0.01f, 0f), DimOrientation.INVALID, false, "1 cm", TextBrackets.None, FlexFont.Default, true);
                Show(form, moved);
                // The point moves after the first Show, so the first drawing used the short
                // length's text. The second Show's update precedes the comparison.
                moved.LeaderPoint2 = new Point3(1.2345f, 0f, 0f);
                Show(form, made);

                // "123.45 cm" now: its lines are those of a dimension made at that length
                Assert.Equal(made.Text, moved.Text);
                // The line points are compared in their order. Equal points mean the moved
                // dimension was laid out from its new text, not from the text it was first drawn
                // with.
                Assert.Equal(Drawn(made, PrimitiveKind.Line).SelectMany(l => l.Points), Drawn(moved, PrimitiveKind.Line).SelectMany(l => l.Points));
            }
        }
    }
}
