/*
 * Runs one pure geometry check and five checks that build a renderable in the program's window and
 * read back what the graphics library drew. Each window test first calls Program.StartLibrary and
 * creates a MainForm (true gives the nail-board view, false the 3D view). It then adds the
 * renderable to form.View.Scene, updates it, and inspects either the primitives of its
 * HoopsSegment through Seg or its bounding box through GraphicsLibrary.Instance. The
 * column-service test replaces a registration in the static container and puts the old one back in
 * finally, because later tests resolve the same interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Hoops;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern;
using QUADATO.Harness.Graphics.Textures;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// Jobs that rest on the meanings of base-library members: bundles, wires, raster images, annotations and tables
    /// on a nail board, and generated wire textures of a saved document; drawn in the program's window and read
    /// from the stand-in renderer.
    /// </summary>
    [Collection("WinForms")]
    public class BaseLibraryJobTests
    {
        /// <summary>See <see cref="AppTests"/>: no synchronization context on the test thread.</summary>
        public BaseLibraryJobTests()
        {
            // This is set in the constructor because xunit builds a fresh instance for each test,
            // so the flag is off before any test creates a form.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        private static HoopsSegment Seg(IRenderable r)
        {
            // The cast throws if GraphicsLibrary.Instance is another library type, so Seg only
            // serves tests whose started library is the HOOPS one.
            return ((HoopsGraphicsLibrary)GraphicsLibrary.Instance).SegmentOf(r);
        }

        private static void Near(Point3 expected, Point3 actual)
        {
            // The tolerance is absolute, so it suits the small metre-scale coordinates used here.
            // The message prints both points when the check fails.
            Assert.True(expected.Distance(actual) < 1e-5f, "expected " + expected + ", got " + actual);
        }

        /// <summary>Relations of a segment end: the far ends of the joining segments, 10 mm thick.</summary>
        private static List<SegPointRel> Rels(params float[] xy)
        {
            // The arguments are read as (x, y) pairs with z = 0, so an odd count indexes past the
            // end. No arguments give an empty list, which the bundle uses for a free path end.
            var rels = new List<SegPointRel>();
            for (int i = 0; i < xy.Length; i += 2)
                rels.Add(new SegPointRel(new Point3(xy[i], xy[i + 1], 0f), 0.01f));
            return rels;
        }

        [Fact]
        public void Bundle_OnANailBoard_KeepsItsSidesParallel_BendsAboutOneCentre_AndHasARim()
        {
            Program.StartLibrary();
            using (var form = new MainForm(true, null))
            {
                // (0,0) - (0.1,0) - (0.1,0.08) - (0.2,0.08), 10 mm thick, 20 mm bends
                var bundle = new R2DBundle(new List<HSegmentInfo>
                {
                    new HSegmentInfo(new Point3(0f, 0f, 0f), new Point3(0.1f, 0f, 0f), 0f, 0.02f, Rels(), Rels(0.1f, 0.08f), 0.01f),
                    new HSegmentInfo(new Point3(0.1f, 0f, 0f), new Point3(0.1f, 0.08f, 0f), 0.02f, 0.02f, Rels(0f, 0f), Rels(0.2f, 0.08f), 0.01f),
                    new HSegmentInfo(new Point3(0.1f, 0.08f, 0f), new Point3(0.2f, 0.08f, 0f), 0.02f, 0f, Rels(0.1f, 0f), Rels(), 0.01f),
                }, new SegHatchConfig(), null, false);
                // Each segment below lists the far start of its predecessor and the far end of its
                // successor. The two bend values are 0 at the free path ends and 0.02 where
                // segments meet.
                form.View.Scene.Add(bundle);
                bundle.Update();

                // Only the first segment, the horizontal run from (0,0) to (0.1,0), is inspected.
                List<HoopsPrimitive> first = Seg(bundle.Children.First()).Primitives;
                List<HoopsPrimitive> arcs = first.Where(p => p.Kind == PrimitiveKind.Arc).ToList();
                Assert.Equal(2, arcs.Count);
                // Both arcs must give the same first point, (0.075, 0.025, 0).
                arcs.ForEach(a => Near(new Point3(0.075f, 0.025f, 0f), a.Points[0]));
                // the sides at +-5 mm and the rim lines inside them, all along the path
                List<HoopsPrimitive> along = first.Where(p => p.Kind == PrimitiveKind.Line && p.Points[1].X - p.Points[0].X > 0.07f).ToList();
                // Equal start and end Y to five decimals means every long line is parallel to the
                // horizontal path.
                Assert.All(along, p => Assert.Equal(p.Points[0].Y, p.Points[1].Y, 5));
                // ±0.005 is half the 0.01 thickness. ±0.00375 places the rim 0.00125 inside each
                // side. Comparing the whole sequence also requires exactly four such lines.
                Assert.Equal(new[] { -0.005, -0.00375, 0.00375, 0.005 }, along.Select(p => Math.Round(p.Points[0].Y, 5)).OrderBy(y => y));
            }
        }

        [Fact]
        public void WireContour_WithAPointLock_KeepsTheWireWidth()
        {
            // the wire from (0,0) to (1,0), 0.1 wide, locked at its start at an angle: the sides beyond the lock stay 0.05 off the axis
            Point3[] contour = WirePolygonHelper.CreateContourFromPoints(new[] { new Point3(0f, 0f, 0f), new Point3(1f, 0f, 0f) },
                new Dictionary<int, Vector3> { { 0, new Vector3(1f, -0.5f, 0f) } }, new Dictionary<int, float>(), 0.1f, 1f);

            // The contour of the straight two-point wire with one lock must come out as exactly
            // seven points.
            Assert.Equal(7, contour.Length);
            // Points 1 to 4 must stay 0.1 / 2 = 0.05 from the axis even though the lock direction
            // (1, -0.5) is slanted.
            Assert.All(contour.Skip(1).Take(4), p => Assert.Equal(0.05f, Math.Abs(p.Y), 5));
        }

        [Fact]
        public void RasterImage_GivenANewWidth_DrawsItsRectangleToTheRightBottomCorner()
        {
            Program.StartLibrary();
            using (var form = new MainForm(true, null))
            {
                var background = new ImageBackground2D(false) { ImageName = "raster" };
                // The corners run (0,1), (2,1), (2,0), (0,0), so the image starts 2 wide and 1
                // high.
                var image = new R2DImage(background, true, new Point3(0f, 1f, 0f), new Point3(2f, 1f, 0f), new Point3(2f, 0f, 0f), new Point3(0f, 0f, 0f), false);
                form.View.Scene.Add(image);

                // Widening from 2 to 4 must move only the right side: RightBottom goes from (2,0)
                // to (4,0) while the left side and the height of 1 stay.
                image.ImageWidth_VH = new ValueHolder(4.0);
                image.Update();

                Near(new Point3(4f, 0f, 0f), image.RightBottom);
                // The drawn bounding box of the background must agree with the new corners,
                // spanning (0,0) to (4,1).
                Box drawn = GraphicsLibrary.Instance.GetBoundingBox(background);
                Near(new Point3(0f, 0f, 0f), drawn.min);
                Near(new Point3(4f, 1f, 0f), drawn.max);
            }
        }

        [Fact]
        public void Annotation_DrawsItsRectangleFrameAroundTheText_AndItsLeadLine()
        {
            Program.StartLibrary();
            using (var form = new MainForm(true, null))
            {
                // The annotation's lead line starts at (0,0), and its text sits at (10,5) with a
                // rectangle frame.
                var annotation = new R2DAnnotation(new Point3(0f, 0f, 0f), new Point3(10f, 5f, 0f), 0f, "Text", "Text", FlexFont.Default,
                    FlexColor.Black, AnnotationFrameType.Rectangle, true, AnnotationEndType.None, 0f, false);
                form.View.Scene.Add(annotation);
                annotation.Update();

                R2DAnnotationFrame frame = annotation.Children.OfType<R2DAnnotationFrame>().Single();
                // A rectangle frame is expected as exactly four line primitives in the frame
                // child's own segment.
                Assert.Equal(4, Seg(frame).Primitives.Count(p => p.Kind == PrimitiveKind.Line));
                Box drawn = GraphicsLibrary.Instance.GetBoundingBox(frame);
                Assert.True(drawn.Center.Distance(new Point3(10f, 5f, 0f)) < 0.01f, "frame " + drawn);
                // Single also requires the annotation's own segment to hold no line other than the
                // lead line; the frame's lines live in the child's segment.
                HoopsPrimitive lead = Seg(annotation).Primitives.Single(p => p.Kind == PrimitiveKind.Line);
                Near(new Point3(0f, 0f, 0f), lead.Points[0]);
                // The lead line must end at the frame's centre, within 0.01.
                Assert.True(lead.Points[1].Distance(drawn.Center) < 0.01f, "lead line to " + lead.Points[1]);
            }
        }

        [Fact]
        public void Text_FittedInTheView_IsInTheMiddleOfIt()
        {
            Program.StartLibrary();
            using (var form = new MainForm(true, null))
            {
                var text = new R2DText(new Point3(10f, 5f, 0f), 0f, "Text", TextBrackets.None, FlexFont.Default, FlexLocation.Default, false);
                form.View.Scene.Add(text);
                text.Update();

                // Fitting only the text must bring its anchor (10,5) to the window origin, which
                // the test reads as the middle of the view.
                form.View.Fit(new List<IRenderable> { text });
                Assert.True(form.View.WorldToWindow(new Point3(10f, 5f, 0f)).Distance(Point3.Zero) < 0.01f, "box " + text.BoundingBox);
            }
        }

        [Fact]
        public void SurfaceProtectionTable_WithDefaultColumns_FillsThePatternCell()
        {
            Program.StartLibrary();
            // the program's column service (the tests' own one is registered by its attribute)
            IReportColumnServiceForNailboard service = SimpleIoCContainer.GetInstance<IReportColumnServiceForNailboard>();
            // The program's ReportColumnService replaces it only for this test.
            SimpleIoCContainer.Register<IReportColumnServiceForNailboard>(LifeDefinition.Singleton, () => new ReportColumnService());
            try
            {
                using (var form = new MainForm(true, null))
                {
                    // The table has one text row of three cells and two data rows, each holding a
                    // Pattern.
                    var table = new R2DSurfProtTable(new Point3(0f, 1f, 0f), new Point3(1f, 0f, 0f), new string[1, 3] { { "Pattern", "", "" } },
                        "Caption", "Note", new SurfProtTableCols(true), new[] { 1f }, new TableSettings(), false);
                    var second = new Pattern();
                    table.SetTableData(new object[2, 1] { { new Pattern() }, { second } });
                    form.View.Scene.Add(table);
                    table.RefreshContent();
                    table.Update();

                    R2DPatternFill fill = null;
                    // The `??` keeps the first R2DPatternFill met during the walk and ignores
                    // later ones.
                    table.ForEach(c => fill = fill ?? c as R2DPatternFill);
                    Assert.NotNull(fill);
                    Assert.True(fill.Attached);
                    // Exactly two hatches must sit in the fill.
                    Assert.Equal(2, fill.Children.OfType<R2DPatternHatch>().Count());

                    // the header moves to the bottom: the last text row comes to the top, and its data with it
                    TableConfiguration config = table.TableConfigurationUI;
                    // The settings are changed on a clone, and the whole configuration is assigned
                    // back through the setter, where the reordering happens.
                    config.TSettings = config.TSettings.Clone();
                    config.TSettings.HeaderOnBtm = true;
                    table.TableConfigurationUI = config;
                    // With the header at the bottom, data rows [first, second] turn round, so
                    // `second` must now be at [0,0].
                    Assert.Same(second, table.TableConfigurationUI.TContentData[0, 0]);
                }
            }
            finally
            {
                // The saved instance is returned from a singleton factory, so later resolves get
                // the same object as before this test.
                SimpleIoCContainer.Register<IReportColumnServiceForNailboard>(LifeDefinition.Singleton, () => service);
            }
        }

        [Fact]
        public void GeneratedWireTexture_OfASavedNode_HasItsImageInTheOpenedDocument()
        {
            Program.StartLibrary();
            // A fresh Guid in "N" form keeps this file apart from other runs and from the sample
            // scene.
            string path = Path.Combine(Path.GetTempPath(), "wiretex_" + Guid.NewGuid().ToString("N") + ".scene");
            using (var form = new MainForm(false, null))
            {
                var sphere = new R3DSphere(new Point3(0f, 0f, 0f), 1f, false, (IRenderableParams)form.View);
                form.View.Scene.Add(sphere);
                // The generated red-and-blue texture is built with the view's LoadingContext
                // before the scene is saved.
                sphere.Style = MultiColorTextureGenerator.GetMulticolorTexture(form.View.LoadingContext, FlexColor.Red, FlexColor.Blue);
                form.SaveScene(path);
            }
            using (var form = new MainForm(false, path))
            {
                // Single requires the reopened scene to hold only the saved sphere.
                var sphere = (R3DSphere)((IParentOf<IRenderable>)form.View.Scene).Children.Single();
                Texture texture = sphere.Style.DiffuseTexture;
                Assert.NotNull(texture);
                // The reopened texture must keep its generated-data type and have a rebuilt image,
                // not only its description.
                Assert.IsType<GeneratedWireTextureData>(texture.Data);
                Assert.NotNull(texture.Image);
            }
            File.Delete(path);
        }
    }
}
