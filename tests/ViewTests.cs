/*
 * Opens MainForm views and checks what the renderer library holds for the renderables added to
 * them: segments with primitives, bounding boxes, and pictures saved with and without a feature.
 * Show adds a renderable to the scene and renders, then AssertBox compares the library's box for
 * it to expected corners within 0.05. Most tests build the expected corners from the constructor's
 * numbers, so each box below is traced from them. The forms come from SelectionTests.NewForm, and
 * the class shares the WinForms collection so these tests do not run in parallel with the other
 * form tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Hoops;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// What a view of the program shows: the library's renderables added to a view's roots, read back from the
    /// renderer stand-in. Runs under Xvfb, in the collection of the other Windows Forms tests.
    /// </summary>
    [Collection("WinForms")]
    public class ViewTests
    {
        /// <summary>Keeps the forms from installing their synchronization context on the test thread.</summary>
        public ViewTests()
        {
            // AutoInstall is a static setting, so this holds for every form created afterwards on
            // this thread.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>The stand-in library.</summary>
        private static HoopsGraphicsLibrary Lib => (HoopsGraphicsLibrary)GraphicsLibrary.Instance;

        /// <summary>Whether the stand-in drew the renderable: its segment holds primitives.</summary>
        private static bool Drawn(IRenderable r) => Lib.SegmentOf(r)?.Primitives.Count > 0;

        [Fact]
        public void Start_ViewsShowTheTrialWatermark()
        {
            // The watermark is on from start; the test saves one picture with it and one without
            // and compares them.
            using (MainForm form = SelectionTests.NewForm(false))
            {
                Assert.True(form.View.DisplayWatermark);
                // Fixed names in the temp folder, overwritten on each run.
                string with = Path.Combine(Path.GetTempPath(), "view_watermark.png"), without = Path.Combine(Path.GetTempPath(), "view_plain.png");
                form.SavePicture(with);
                form.View.DisplayWatermark = false;
                form.SavePicture(without);
                using (var a = new System.Drawing.Bitmap(with))
                using (var b = new System.Drawing.Bitmap(without))
                {
                    // The text lies in the middle of the picture.
                    int y = a.Height / 2;
                    // Passes if at least one pixel of the middle row differs between the two
                    // pictures.
                    Assert.Contains(Enumerable.Range(0, a.Width), x => a.GetPixel(x, y) != b.GetPixel(x, y));
                }
            }
        }

        [Fact]
        public void SetAViewUp_NailboardGridsAreDrawn()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var grids = ((IParentOf<IRenderable>)form.View.EnvironmentObjects).Children.ToList();
                // Three environment grids, each of which must have put primitives into its
                // segment.
                Assert.Equal(3, grids.Count);
                Assert.All(grids, g => Assert.True(Drawn(g), g.GetType().Name + " not drawn"));
                // The global grid, once shown, covers the zoomed-in view with its lines (the renderer's grid without a cell count).
                while (form.View.Camera.Width > 1f)
                {
                    // The loop ends only because each -120 step around pixel (400, 300) shrinks
                    // the camera width; it stops once the width is 1 or less.
                    form.View.ZoomToPoint(-120, new System.Drawing.Point(400, 300));
                }
                string without = Path.Combine(Path.GetTempPath(), "view_nogrid.png"), with = Path.Combine(Path.GetTempPath(), "view_grid.png");
                form.SavePicture(without);
                // Only the global grid's visibility changes between the two saves, so a difference
                // in row 5 near the top comes from its lines.
                grids.OfType<R2DGlobalGrid>().Single().Visible = true;
                form.SavePicture(with);
                using (var a = new System.Drawing.Bitmap(with))
                using (var b = new System.Drawing.Bitmap(without))
                {
                    Assert.Contains(Enumerable.Range(0, a.Width), x => a.GetPixel(x, 5) != b.GetPixel(x, 5));
                }
            }
        }

        [Fact]
        public void OperatorsAndManipulators_RotateManipulatorHasItsParts()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var rot = new R2DRotateManipulator();
                form.View.Manipulators.Add(rot);
                form.View.Render();
                // After one render the manipulator holds three child parts; ResetClocks then only
                // has to run without throwing.
                Assert.Equal(3, rot.Children.Count());
                rot.ResetClocks(new Point3(1f, 0f, 0f));
            }
        }

        [Fact]
        public void SaveLoadAWindowsRenderables_LoadedShapeIsDrawn()
        {
            // A new folder and part for this test alone, deleted at the end.
            string dir = Path.Combine(Path.GetTempPath(), "view_" + Guid.NewGuid().ToString("N"));
            var part = new GUIDVer(Guid.NewGuid(), 1);
            var provider = new FolderLibraryProvider(dir);
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(4f, 0f, 0f), false);
                form.View.Scene.Add(line);
                line.Dirty = true;
                // The first form saves its scene; the second form, built afresh, loads it, so the
                // line must come from storage.
                new ControlSceneManager(form.View.Scene, false).Save(provider.GetStorageReadWrite().StorageOpenWrite(part), "Win", false, null, null, provider);
            }
            using (MainForm form = SelectionTests.NewForm(true))
            {
                IStorageRead storage = new FolderLibraryProvider(dir).StorageRead;
                new ControlSceneManager(form.View.Scene, false).LoadEntityGraphics(storage.StorageOpenRead(part), storage, form.View.Scene, "Win", false, false, out _, null);
                form.View.Render();
                IRenderable line = ((IParentOf<IRenderable>)form.View.Scene).Children.Single();
                // The saved line runs from x 0 to x 4, so its box is 4 wide, compared to two
                // decimals.
                Assert.Equal(4f, Lib.GetBoundingBox(line).Width, 2);
            }
            Directory.Delete(dir, true);
        }

        /// <summary>Checks that the stand-in's box of the renderable runs from min to max.</summary>
        private static void AssertBox(IRenderable r, Point3 min, Point3 max)
        {
            Box box = Lib.GetBoundingBox(r);
            // Both corners must lie within 0.05 of the expected ones; the message prints the
            // actual box.
            Assert.True(box.IsValid() && box.min.Distance(min) < 0.05f && box.max.Distance(max) < 0.05f,
                r.GetType().Name + ": " + box.min + " - " + box.max);
        }

        /// <summary>Adds the renderable to the view's scene and renders.</summary>
        private static T Show<T>(MainForm form, T r) where T : IRenderable
        {
            form.View.Scene.Add(r);
            // Rendering right after adding makes the library build the segment that GetBoundingBox
            // reads.
            form.View.Render();
            return r;
        }

        [Fact]
        public void ParametricSolids_AreDrawnFromTheirParameters()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var p = (IRenderableParams)form.View;
                // Torus at (10,0,0) with radii 3 and 1: x spans 10 ± 4, y spans ± 4, z spans ± 1.
                AssertBox(Show(form, new R3DTorus(new Point3(10f, 0f, 0f), 3f, 1f, Vector3.Zero, false, p)), new Point3(6f, -4f, -1f), new Point3(14f, 4f, 1f));
                // The box spans x and y from -2 to 2 and z from 0 to 5, so the 2 sets the outer
                // extent and the 5 the height.
                AssertBox(Show(form, new R3DTube(Point3.Zero, 1f, 2f, 5f, Vector3.Zero, p)), new Point3(-2f, -2f, 0f), new Point3(2f, 2f, 5f));
                // Radius 2 swept over π/2 from the x axis gives a quarter disc from (0,0,0) to
                // (2,2,0).
                AssertBox(Show(form, new R3DWedge(2f, (float)Math.PI / 2f, Vector3.Zero, false, p)), Point3.Zero, new Point3(2f, 2f, 0f));
                var square = new Point3List { Point3.Zero, new Point3(2f, 0f, 0f), new Point3(2f, 1f, 0f), new Point3(0f, 1f, 0f) };
                // The 2 × 1 rectangle pushed 3 along z gives the box (0,0,0) to (2,1,3).
                AssertBox(Show(form, new R3DProtrusion(square, 3f, Vector3.Zero, Point3.Zero, p)), Point3.Zero, new Point3(2f, 1f, 3f));
                var ring = new Point3List { new Point3(1f, 0f, 0f), new Point3(2f, 0f, 0f), new Point3(2f, 0f, 1f), new Point3(1f, 0f, 1f) };
                // The profile spans x 1..2 and z 0..1; turned by π about the z axis it covers a
                // half ring with x from -2 to 2 and y from 0 to 2.
                AssertBox(Show(form, new R3DRevolvedProtrusion(ring, 0f, (float)Math.PI, new Ray(Point3.Zero, Vector3.UnitZ), Vector3.Zero, p)),
                    new Point3(-2f, 0f, 0f), new Point3(2f, 2f, 1f));
            }
        }

        [Fact]
        public void CoordinateSystems_WedgesAreDrawn()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var cs = Show(form, new R3DCoordinateSystem(2f, new Point3(5f, 0f, 0f), (IRenderableParams)form.View));
                var wedges = cs.Children.OfType<R3DCoordinateSystem.CSWedge>().ToList();
                // The coordinate system renders three wedge children.
                Assert.Equal(3, wedges.Count);
                // Each quarter circle of radius 1.5 lies in the positive quarter of the plane its colour names.
                foreach (var w in wedges)
                {
                    // Red wedge: max (6.5, 1.5, 0), flat in z; blue: (6.5, 0, 1.5), flat in y; the
                    // one with neither red nor blue: (5, 1.5, 1.5), flat in x. All start at the
                    // origin (5,0,0).
                    Point3 max = new Point3(w.Color.R > 0 || w.Color.B > 0 ? 6.5f : 5f, w.Color.B > 0 ? 0f : 1.5f, w.Color.R > 0 ? 0f : 1.5f);
                    AssertBox(w, new Point3(5f, 0f, 0f), max);
                }
                AssertBox(cs, new Point3(4.86f, -0.14f, -0.14f), new Point3(7.42f, 2.42f, 2.42f));
            }
        }

        [Fact]
        public void WorkingPlanes3DGrids_PlanesAndGridsAreDrawn()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var p = (IRenderableParams)form.View;
                // Four corners of a 4 × 3 rectangle in the z = 0 plane.
                AssertBox(Show(form, new R3DFreePlane(Point3.Zero, new Point3(4f, 0f, 0f), new Point3(4f, 3f, 0f), new Point3(0f, 3f, 0f), p)),
                    Point3.Zero, new Point3(4f, 3f, 0f));
                var radial = Show(form, new R3DRadialGrid(Point3.Zero, Vector3.Zero, 2.5f, 1f, 8, p));
                // Radius 2.5 with spacing 1 gives a box out to ± 3, as asserted.
                AssertBox(radial, new Point3(-3f, -3f, 0f), new Point3(3f, 3f, 0f));
                // the mouse between the first and the second circle snaps to the nearest grid point
                Point3 pixel = form.View.WorldToPixel(new Point3(1.5f, 1.4f, 0f));
                // The world point becomes a pixel, truncated to int, wrapped as a mouse event;
                // PrepareKeyPoints returns one snap point.
                Point3 snapped = radial.PrepareKeyPoints(new FMouseEventArgs(new MouseEventArgs(MouseButtons.None, 0, (int)pixel.x, (int)pixel.y, 0), form.View)).Single();
                // (1.5, 1.4) has radius about 2.05 at about 43°; with 8 spokes every 45°, the
                // nearest point is radius 2 at 45°, (1.4142, 1.4142, 0).
                Assert.True(snapped.Distance(new Point3(1.4142f, 1.4142f, 0f)) < 1e-3f, snapped.ToString());
                // Centre (1,1,0) with width and height 2 spans (0,0,0) to (2,2,0).
                AssertBox(Show(form, new R3DSupportPlane(new Point3(1f, 1f, 0f), 2f, 2f, Vector3.Zero, p)), Point3.Zero, new Point3(2f, 2f, 0f));
            }
        }

        [Fact]
        public void Measure3D_MeasuredLineIsDrawn()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                // The box equals the two measured points, so nothing else drawn reaches past them.
                AssertBox(Show(form, new R3DMeasure("m", new Point3(1f, 2f, 0f), new Point3(5f, 2f, 0f), (IRenderableParams)form.View)),
                    new Point3(1f, 2f, 0f), new Point3(5f, 2f, 0f));
            }
        }

        [Fact]
        public void FlatCables_FlatPathIsDrawnAlongItsControlPoints()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var cable = new R3DFlatPath(FlexColor.Gray80, FlexColor.Red, (IRenderableParams)form.View);
                var branch = new BranchInfo("main", 0, 1, 1);
                foreach (Point3 at in new[] { Point3.Zero, new Point3(10f, 0f, 0f) })
                {
                    // Each control point has width 2 and thickness 0.2; with UnitXZ the width
                    // spans y and the thickness spans z.
                    cable.AddControlPoint(branch, at, FoldType.Plain, Vector3Pair.UnitXZ, Vector3Pair.UnitXZ, 2f, 0.2f);
                }
                // Ten along x, ± 1 in y from half the width 2, ± 0.1 in z from half the thickness
                // 0.2.
                AssertBox(Show(form, cable), new Point3(0f, -1f, -0.1f), new Point3(10f, 1f, 0.1f));
            }
        }

        [Fact]
        public void ControlPointsWireLabels_FlatLabelIsDrawnOnItsPath()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var label = new R3DWireLabelFlat(Point3.Zero, 0.2f, 2f, 4f, Vector3Pair.UnitXZ, (IRenderableParams)form.View);
                label.PathPoints = new[] { new FlatPoint(Point3.Zero, Vector3Pair.UnitXZ, 2f, 0.2f), new FlatPoint(new Point3(4f, 0f, 0f), Vector3Pair.UnitXZ, 2f, 0.2f) };
                // The same width and thickness as the cable, over a path 4 long.
                AssertBox(Show(form, label), new Point3(0f, -1f, -0.1f), new Point3(4f, 1f, 0.1f));
            }
        }

        [Fact]
        public void ImportedGeometry_SharedShellIsDrawnFromItsVerticesAndIndices()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                // A triangle as the scene deserializer hands it over: vertex and index streams, each with its count first.
                var shell = new ImportedShellGeometry(Guid.NewGuid());
                // Count 9 floats, then three vertices (0,0,0), (3,0,0) and (0,2,1).
                shell.VerticeR = BaseRenderableJobTests.Numbers(w => { w.Write(9); Array.ForEach(new[] { 0f, 0f, 0f, 3f, 0f, 0f, 0f, 2f, 1f }, w.Write); });
                // Count 4 ints, then 3, 0, 1, 2.
                shell.IndicesR = BaseRenderableJobTests.Numbers(w => Array.ForEach(new[] { 4, 3, 0, 1, 2 }, w.Write));
                SceneNode node = SceneNode.CreateNewNode(form.View.LoadingContext);
                node.Geometries.Add(new ImportedGeometryReference(shell));
                // The box is the component-wise minimum and maximum of the three vertices: (0,0,0)
                // to (3,2,1).
                AssertBox(Show(form, node.Renderable), Point3.Zero, new Point3(3f, 2f, 1f));
            }
        }

        [Fact]
        public void RoundWiresBundles_PathIsInterpolatedOnRender()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var wire = new R3DPolycylinderInterpolated(0.5f, PathInterpolationAlg.Rounded, (IRenderableParams)form.View);
                foreach (Point3 at in new[] { Point3.Zero, new Point3(10f, 0f, 0f), new Point3(10f, 10f, 0f) })
                {
                    wire.AddControlPoint(at, 2f, false);
                }
                Show(form, wire);
                // More than the three control points shows the corner was interpolated during the
                // render.
                Assert.True(wire.InterpolatedPoints.Length > 3, "points " + wire.InterpolatedPoints.Length);
                // The straight legs add to 20; rounding the corner makes the path shorter, so a
                // range is asserted.
                Assert.InRange(wire.Length, 16.0, 20.0);
                AssertBox(wire, Point3.Zero, new Point3(10f, 10f, 0f));
            }
        }

        [Fact]
        public void BendRadiusChecking_TightBendIsFlagged()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var wire = new R3DPolycylinderBendChecking(0.1f, PathInterpolationAlg.Rounded, (IRenderableParams)form.View);
                foreach (Point3 at in new[] { Point3.Zero, new Point3(10f, 0f, 0f), new Point3(10f, 10f, 0f) })
                {
                    wire.AddControlPoint(at, 0.5f, false);
                }
                // A required radius of 20 set before the render, against the tight bend of the
                // path.
                wire.MinBendRadiusRequired = 20f;
                Show(form, wire);
                // The measured bend lies between 0.1 and 1, well under the required 20.
                Assert.InRange(wire.MinBendRadiusPhysical, 0.1f, 1f);
                // The first render highlights the bend at the corner (10, 0, 0).
                AssertBox(wire.HighlightCyl, new Point3(9.5f, 0f, 0f), new Point3(10f, 0.5f, 0f));
            }
        }

        [Fact]
        public void WireLabels_LabelFollowsItsPath()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var label = Show(form, new R3DWireLabel(Point3.Zero, 0.5f, (IRenderableParams)form.View));
                label.PathPoints = new[] { new Point3(1f, 0f, 0f), new Point3(4f, 0f, 0f) };
                // PathPoints is set after the first Show, so a second render is needed before the
                // box follows the path from x 1 to x 4.
                form.View.Render();
                AssertBox(label, new Point3(1f, 0f, 0f), new Point3(4f, 0f, 0f));
            }
        }

        [Fact]
        public void RasterImageOnASheet_KeepsThePicturesAspectRatio()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                ImageLibrary images = GraphicsLibrary.Instance.ImageLibrary;
                images.AddImage(new Image(Png(37, 21)) { Name = "sheet_logo" });
                // The library reports the pixel width of the 37 × 21 PNG it was given.
                Assert.Equal(37, images.GetImageWidth("sheet_logo"));
                var picture = new ImageBackground2D(false) { ImageName = "sheet_logo" };
                var image = new R2DImage(picture, true, new Point3(0f, 10f, 0f), new Point3(10f, 10f, 0f), new Point3(10f, 0f, 0f), Point3.Zero, false);
                // The image first fills a 10 × 10 square; setting UseAspectRatio after it is shown
                // reshapes its corners.
                Show(form, image).UseAspectRatio = true;
                float width = image.LeftTop.Distance(image.RightTop), height = image.LeftTop.Distance(image.LeftBottom);
                // Width over height must match 37/21, about 1.76, to two decimals.
                Assert.Equal(37f / 21f, width / height, 2);
            }
        }

        [Fact]
        public void PerDocumentCaches_ImageIsSavedWithItsBytes()
        {
            // Starts the program's library before the image library is used outside a form.
            Program.StartLibrary();
            string png = Png(5, 3);
            var image = new Image(png) { Name = "cached_logo" };
            GraphicsLibrary.Instance.ImageLibrary.AddImage(image);
            var loaded = (Image)FileManager.DeserializeObject(FileManager.SerializeObject(image));
            // The serialized image carries the PNG file's bytes, which survive the round trip.
            Assert.Equal(File.ReadAllBytes(png), loaded.Data);
        }

        /// <summary>A PNG file of the given size.</summary>
        private static string Png(int width, int height)
        {
            // The name is built from the size alone, so each size reuses one file, overwritten on
            // each call.
            string path = Path.Combine(Path.GetTempPath(), "view_" + width + "x" + height + ".png");
            using (var bmp = new System.Drawing.Bitmap(width, height))
            {
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }
    }
}
