using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// The renderer stand-in (stubs/QUADATO.Harness.Graphics.Hoops): loaded by GraphicCtrlLoader,
    /// draws, picks and saves a 2D and a 3D renderable. Runs under Xvfb (.ci/run uses xvfb-run).
    /// </summary>
    [Collection("WinForms")]
    public class HoopsStandInTests
    {
        /// <summary>Keeps the form from installing its synchronization context on the test thread.</summary>
        public HoopsStandInTests()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        [Fact]
        public void Control_ShowsPicksAndSaves_A2DAndA3DRenderable()
        {
            // Creating the control loads the graphics library, so the library is only checked
            // after this call.
            IGraphicsControl ctrl = Singleton<GraphicCtrlLoader>.Instance.GetNewControl(
                GRAPHIC_CONTROL_TYPE.Type_3D_Workspace, DriverType.Default, AntialiasingType.None);
            Assert.Equal("QUADATO.Harness.Graphics.Hoops", GraphicsLibrary.Instance.GetType().Assembly.GetName().Name);
            Assert.Equal(LibraryType.Hoops, GraphicsLibrary.Instance.LibraryType);

            using (var form = new Form { ClientSize = new Size(400, 300) })
            {
                // The concrete type is needed for Dock, the form's controls and the control's own
                // selection methods.
                var gc = (GraphicsControl_New)ctrl;
                gc.Dock = DockStyle.Fill;
                form.Controls.Add(gc);
                form.Show();
                Application.DoEvents();

                // 2D: a line drawn into its segment; 3D: a sphere drawn by its scene node.
                var line = new R2DLine(new Point3(-20f, 0f, 0f), new Point3(-10f, 0f, 0f), false);
                gc.Scene.Add(line);
                // The line is marked fully out of date, so Update draws it into its segment. The
                // sphere is drawn by its scene node without this step.
                line._needUpdate = RenderableUpdateType.All;
                line.Update(false, false, false);
                var sphere = new R3DSphere(new Point3(10f, 0f, 0f), 4f, false, gc);
                gc.Scene.Add(sphere);

                // Fit runs after both are added, so both lie within the window.
                gc.Fit();
                Application.DoEvents();

                // Picks by mouse position: the middle of the line, the top of the sphere.
                Point3 lineMid = GraphicsLibrary.Instance.GetBoundingBox(line).Center;
                // WorldToWindow gives window coordinates from -1 to 1, while WorldToPixel gives
                // pixels of the saved image.
                Point3 onLine = gc.WorldToWindow(lineMid);
                Point3 onSphere = gc.WorldToWindow(new Point3(10f, 4f, 0f));
                Assert.Contains(line, gc.SelectByMouse(gc.Scene, onLine));
                Assert.DoesNotContain(sphere, gc.SelectByMouse(gc.Scene, onLine));
                Assert.Contains(sphere, gc.SelectByMouse(gc.Scene, onSphere));

                // Picks by area: the left half of the window holds the line only, the whole window both.
                var left = gc.SelectByArea(gc.Scene, new Rect(-1f, 1f, (onLine.X + onSphere.X) / 2f, -1f));
                Assert.Contains(line, left);
                Assert.DoesNotContain(sphere, left);
                var all = gc.SelectByArea(gc.Scene, new Rect(-1f, 1f, 1f, -1f));
                Assert.Contains(line, all);
                Assert.Contains(sphere, all);

                // Saves a PNG whose pixels show both.
                string png = Path.Combine(Path.GetTempPath(), "hoops_standin_test.png");
                gc.SaveScene(new SaveSceneParams(png));
                using (var bmp = new Bitmap(png))
                {
                    // The top-left pixel is taken as the background colour.
                    Color bg = bmp.GetPixel(0, 0);
                    Point3 l = gc.WorldToPixel(lineMid);
                    Point3 s = gc.WorldToPixel(new Point3(10f, 4f, 0f));
                    Assert.True(HasInk(bmp, (int)l.X, (int)l.Y, bg), "line not drawn");
                    Assert.True(HasInk(bmp, (int)s.X, (int)s.Y, bg), "sphere not drawn");
                    // The 5 x 5 area around (5, 5), i.e. pixels 3 to 7, must hold only background.
                    Assert.False(HasInk(bmp, 5, 5, bg), "corner not empty");
                }

                // The control's own selection (innerSelectByMouse / innerSelectByArea) for the sphere
                // (GraphicsControl_New selects scene-node renderables only: the 2D line leaves the view first).
                gc.Scene.Remove(line);
                Point3 picked = gc.SelectByMouse(onSphere, false, false);
                Assert.True(gc.SelectSet.Selected(sphere), "sphere selected by mouse");
                // The picked point must lie within 0.5 world units of the sphere's top, (10, 4,
                // 0).
                Assert.True(picked.Distance(new Point3(10f, 4f, 0f)) < 0.5f, "picked point " + picked);
                gc.SelectSet.Clear();
                gc.SelectByArea(new Rect(-1f, 1f, 1f, -1f));
                Assert.True(gc.SelectSet.Selected(sphere), "sphere selected by area");
            }
        }

        /// <summary>Whether a pixel within 2 px of (x, y) differs from the background.</summary>
        private static bool HasInk(Bitmap bmp, int x, int y, Color bg)
        {
            // Searches a 5 x 5 area, skipping pixels outside the image. ToArgb is compared because
            // Color equality also compares names.
            for (int i = -2; i <= 2; i++)
                for (int j = -2; j <= 2; j++)
                {
                    int px = x + i, py = y + j;
                    if (px >= 0 && py >= 0 && px < bmp.Width && py < bmp.Height && bmp.GetPixel(px, py).ToArgb() != bg.ToArgb())
                        return true;
                }
            return false;
        }
    }
}
