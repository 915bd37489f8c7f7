/*
 * Exercises picking and drawing in a shown MainForm. Each test opens a 3D workspace or a 2D
 * nail-board window through NewForm, adds renderables to its view, and checks either what the
 * selection calls return or what colour the saved picture shows near a world point. Painted saves
 * the picture to a fixed temporary file and searches a small square of pixels around the projected
 * point. Other tests cover drawing order, the translate manipulator, preview images of a stored
 * part, and key points of a file entity.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// Picking, selection, manipulators and the renderer's services in the program's views.
    /// Runs under Xvfb, in the collection of the other Windows Forms tests.
    /// </summary>
    [Collection("WinForms")]
    public class SelectionTests
    {
        /// <summary>Keeps the forms from installing their synchronization context on the test thread.</summary>
        public SelectionTests()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>A shown program window with a 3D workspace or a 2D nail-board view, showing the scene file when given.</summary>
        internal static MainForm NewForm(bool nailboard, string path = null)
        {
            // The library is started before each window is built. BaseRenderableJobTests creates
            // all its windows through this method too.
            Program.StartLibrary();
            var form = new MainForm(nailboard, path);
            form.Show();
            // Pending messages from Show are processed once, so the window is on screen before
            // anything is drawn, picked or saved.
            Application.DoEvents();
            return form;
        }

        /// <summary>Whether the view's picture has a pixel of the colour within 2 px of the world point.</summary>
        private static bool Painted(MainForm form, Point3 world, Color colour)
        {
            // Every call overwrites the same file name, which works because xUnit runs the tests
            // of one collection one at a time.
            string png = Path.Combine(Path.GetTempPath(), "quadato_selection.png");
            form.SavePicture(png);
            // WorldToPixel gives picture coordinates, whereas the mouse calls in these tests take
            // WorldToWindow coordinates.
            Point3 px = form.View.WorldToPixel(world);
            using (var bmp = new Bitmap(png))
            {
                // Offsets from −2 to 2 on both axes check up to 25 pixels, skipping any outside
                // the bitmap. A point projecting to (0,0), for example, checks only the 9 pixels
                // with x and y in 0..2. Colours are compared as ARGB, so alpha must match too.
                for (int i = -2; i <= 2; i++)
                    for (int j = -2; j <= 2; j++)
                    {
                        int x = (int)px.X + i, y = (int)px.Y + j;
                        if (x >= 0 && y >= 0 && x < bmp.Width && y < bmp.Height && bmp.GetPixel(x, y).ToArgb() == colour.ToArgb())
                            return true;
                    }
            }
            return false;
        }

        [Fact]
        public void SelectByClickAndRay_PicksAndPaintsTheSelectedAndHoveredRenderable()
        {
            using (MainForm form = NewForm(false))
            {
                IGraphicsControl view = form.View;
                var near = new R3DSphere(new Point3(0f, 0f, 0f), 2f, false, (IRenderableParams)view);
                var far = new R3DSphere(new Point3(10f, 0f, 0f), 3f, false, (IRenderableParams)view);
                view.Scene.Add(near);
                view.Scene.Add(far);
                view.Fit();

                // Along the ray the nearest first; a ray is a half-line: nothing behind its origin.
                Assert.Equal(new IRenderable[] { far }, view.SelectByRay(view.Scene, new Ray(new Point3(10f, 0f, 50f), new Vector3(0f, 0f, -1f))));
                // Near has radius 2 at the origin and far has radius 3 at (10,0,0). The ray from
                // (50,0,0) toward −X meets far at x = 13 before near at x = 2. The next ray starts
                // at z = −50 and points further away, so it meets neither sphere.
                Assert.Equal(new IRenderable[] { far, near }, view.SelectByRay(view.Scene, new Ray(new Point3(50f, 0f, 0f), new Vector3(-1f, 0f, 0f))));
                Assert.Empty(view.SelectByRay(view.Scene, new Ray(new Point3(10f, 0f, -50f), new Vector3(0f, 0f, -1f))));

                // (10,3,0) is the top of the far sphere, its centre plus its radius 3 on Y, so
                // clicks and hovers there land on its surface.
                Point3 top = new Point3(10f, 3f, 0f);
                view.SelectByMouse(view.WorldToWindow(top), false, false);
                Assert.True(Painted(form, top, Color.Red), "selected sphere in the selection colour");
                view.HighLightByMouse(view.WorldToWindow(top));
                Assert.True(Painted(form, top, Color.FromArgb(0xFF, 0x66, 0x00)), "hovered sphere in the highlight colour");
            }
        }

        [Fact]
        public void ClickOnA2DLine_InANailboardView_SelectsAndPaintsIt()
        {
            using (MainForm form = NewForm(true))
            {
                IGraphicsControl view = form.View;
                // The line is only 0.1 long, so Fit must zoom in far enough for the click at its
                // middle, 0.05, to hit it.
                var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(0.1f, 0f, 0f), false);
                view.Scene.Add(line);
                line.Update();
                view.Fit();
                Point3 middle = new Point3(0.05f, 0f, 0f);
                view.SelectByMouse(view.WorldToWindow(middle), false, true);
                Assert.True(view.SelectSet.Selected(line));
                Assert.True(Painted(form, middle, Color.Red), "selected line in the selection colour");
            }
        }

        [Fact]
        public void TranslateManipulator_ShownAtThePlace_KnowsItsHoveredArrow()
        {
            using (MainForm form = NewForm(false))
            {
                IGraphicsControl view = form.View;
                var manipulator = new R3DTranslateManipulator((IRenderableParams)view);
                view.ShowManipulator(manipulator, new Vector3(5f, 2f, 0f));
                Assert.Same(view.Manipulators, manipulator.Parent);
                Point3 centre = GraphicsLibrary.Instance.GetBoundingBox(manipulator).Center;
                Assert.True(centre.Distance(new Point3(5f, 2f, 0f)) < 0.5f, "manipulator at " + centre);

                // Fitting the view to the manipulator makes it large on screen, so the hover point
                // at (5.2,2,0), 0.2 along X from its place, falls on the X arrow's shaft.
                view.Fit(manipulator);
                // The middle of the X arrow's shaft (0.2 long from 0.1 up its axis).
                view.HighLightByMouse(view.WorldToWindow(new Point3(5.2f, 2f, 0f)));
                Assert.Equal(Manipulator3DOptions.TranslateX, manipulator.Options);
            }
        }

        [Fact]
        public void DrawingOrder_AClickAtACrossingPicksTheLineSentToFront()
        {
            using (MainForm form = NewForm(true))
            {
                IGraphicsControl view = form.View;
                var under = new R2DLine(new Point3(-10f, 0f, 0f), new Point3(10f, 0f, 0f), false);
                var over = new R2DLine(new Point3(0f, -10f, 0f), new Point3(0f, 10f, 0f), false);
                foreach (R2DLine line in new[] { under, over })
                {
                    view.Scene.Add(line);
                    // Each line gets All in _needUpdate before its Update, so both are fully drawn
                    // before Fit.
                    line._needUpdate = RenderableUpdateType.All;
                    line.Update(false, false, false);
                }
                view.Fit();
                // The manager lives only long enough to send over to the front. Over is updated
                // again afterwards so that the new order is drawn.
                var zorder = new ZOrderManager(view, true);
                zorder.SendToFront(new ZOrderItem(null, over, null));
                zorder.Dispose();
                over.Update(false, false, false);

                // One pixel off the crossing, on the line underneath.
                Point3 px = view.WorldToPixel(Point3.Zero);
                Point3 click = view.PixelToWindow(new Point3(px.X + 1f, px.Y, 0f));
                // Both lines are within pick reach of the clicked pixel. The first hit must be
                // over, the line sent to the front, even though the pixel lies on under.
                Assert.Same(over, view.SelectByMouse(view.Scene, click).First());
            }
        }

        [Fact]
        public void PreviewImageCreator_DrawsAStoredPart()
        {
            // A unique folder, removed in the finally block even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "preview_" + Guid.NewGuid().ToString("N"));
            var part = new GUIDVer(Guid.NewGuid(), 1);
            try
            {
                using (MainForm form = NewForm(false))
                {
                    form.View.Scene.Add(new R3DSphere(new Point3(1f, 2f, 3f), 2f, false, (IRenderableParams)form.View));
                    var storage = new FolderStorage(dir);
                    int fid = storage.StorageOpenWrite(part);
                    using (ISceneNodeSerializer serializer = SceneNodeSerializerFactory.GetSTDSerializer(storage, fid, MainForm.DataPrefix))
                    {
                        serializer.Serialize(((BaseRenderable_New)form.View.Scene).Node, true, true, false);
                    }
                    // The write is closed with true before a second FolderStorage reads the same
                    // folder.
                    storage.StorageClose(fid, true);

                    var reader = new FolderStorage(dir);
                    using (System.Drawing.Image image = PreviewImageCreator.Instance.CreateImage(reader, reader.StorageOpenRead(part)))
                    using (var bmp = new Bitmap(image))
                    {
                        Color bg = bmp.GetPixel(0, 0);
                        // The top-left pixel serves as the background colour, and the test passes
                        // if any pixel differs from it. Index i maps to column i % width and row i
                        // / width; for example, i = width + 3 is pixel (3,1).
                        Assert.Contains(Enumerable.Range(0, bmp.Width * bmp.Height), i => bmp.GetPixel(i % bmp.Width, i / bmp.Width) != bg);
                    }
                }
            }
            finally
            {
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ImportedGeometry_GivesTheKeyPointsOfItsShell()
        {
            using (MainForm form = NewForm(false))
            {
                var entity = new R3DFileEntity(0L, (IRenderableParams)form.View);
                // A default BoxGeometry is added by hand and the entity is moved by (3,0,0). Key
                // point 1 is expected at (4,1,1), which is (1,1,1) plus the translation.
                entity.Node.Geometries.Add(new BoxGeometry());
                entity.Translation = new Vector3(3f, 0f, 0f);
                form.View.Scene.Add(entity);
                Assert.True(entity.GetKeyPointPosition(1).Distance(new Point3(4f, 1f, 1f)) < 1e-4f);
            }
        }
    }
}
