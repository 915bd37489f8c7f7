using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.MathLib;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// The program (app/): its window saves a scene of the library's renderables to a scene file, opens that file
    /// in a 3D workspace view and in a 2D nail-board view, and selects and zooms with the mouse.
    /// Runs under Xvfb (.ci/run uses xvfb-run), in the collection of the other Windows Forms tests: one at a time.
    /// </summary>
    [Collection("WinForms")]
    public class AppTests
    {
        /// <summary>
        /// Keeps the forms from installing their synchronization context on the test thread: xunit would post the
        /// next test's continuation to it, and nothing pumps it (the next test hangs).
        /// </summary>
        public AppTests()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>The sample scene file the test writes; the README shows it in the program.</summary>
        public static readonly string SampleScene = Path.Combine(Path.GetTempPath(), "quadato_sample.scene");

        [Fact]
        public void MainForm_ShowsTheRenderablesOfASavedSceneFile()
        {
            // Every test that builds a MainForm starts the library first; the forms, renderables
            // and GraphicsLibrary.Instance below depend on it.
            Program.StartLibrary();
            // Scene nodes by ID (the ID the file keeps), with the centres and radii of their spheres.
            var centres = new Dictionary<Guid, Point3>();
            var radii = new Dictionary<Guid, float>();
            using (var form = new MainForm(false, null))
            {
                form.Show();
                // Lets the pending messages run, so the form is created and laid out before the
                // view is used. Fit and WorldToPixel need the view's real size.
                Application.DoEvents();
                var parameters = (IRenderableParams)form.View;
                foreach (var (centre, radius) in new[] { (new Point3(0f, 0f, 0f), 2f), (new Point3(10f, 0f, 0f), 3f) })
                {
                    var sphere = new R3DSphere(centre, radius, false, parameters);
                    form.View.Scene.Add(sphere);
                    // Keyed by node ID because the reopened file yields new renderable objects.
                    // Comparison after loading can only go by ID, not by reference.
                    centres[sphere.Node.ID] = centre;
                    radii[sphere.Node.ID] = radius;
                }
                form.View.Fit();
                form.SaveScene(SampleScene);
            }
            Assert.True(File.Exists(SampleScene));

            // The same file is opened once in the 3D workspace view and once in the nail-board
            // view.
            foreach (bool nailboard in new[] { false, true })
            {
                using (var form = new MainForm(nailboard, SampleScene))
                {
                    form.Show();
                    Application.DoEvents();
                    IGraphicsControl view = form.View;
                    Assert.Equal(SampleScene, form.ScenePath);
                    Assert.Equal(nailboard, form.IsNailboard);
                    List<IRenderable> shown = ((IParentOf<IRenderable>)view.Scene).Children.ToList();
                    // Both sides are sorted by ID, so the order of the loaded children is not
                    // assumed.
                    Assert.Equal(centres.Keys.OrderBy(id => id).ToList(), shown.Select(r => ((BaseRenderable_New)r).Node.ID).OrderBy(id => id).ToList());
                    foreach (IRenderable r in shown)
                    {
                        var sphere = Assert.IsType<R3DSphere>(r);
                        Point3 centre = GraphicsLibrary.Instance.GetBoundingBox(sphere).Center;
                        // The tolerance allows for float round-off on the way through the file.
                        Assert.True(centres[sphere.Node.ID].Distance(centre) < 0.01f, "centre of " + r.ID + " at " + centre);
                    }

                    // The mouse, through the program's operator: a left click on the first sphere's outline selects it,
                    // a drag over the whole view selects both, the wheel zooms at the mouse.
                    Guid first = ((BaseRenderable_New)shown[0]).Node.ID;
                    // A point on the top of the outline, e.g. (0, 2, 0) for the sphere of radius 2
                    // at the origin. shown[0] may be either sphere.
                    Point3 onOutline = centres[first] + new Vector3(0f, radii[first], 0f);
                    Point3 px = view.WorldToPixel(onOutline);
                    // Pixel coordinates are truncated to whole pixels, as real mouse events carry
                    // them.
                    Mouse(view, "OnMouseDown", MouseButtons.Left, (int)px.X, (int)px.Y, 0);
                    Mouse(view, "OnMouseUp", MouseButtons.Left, (int)px.X, (int)px.Y, 0);
                    Assert.True(view.SelectSet.Selected(shown[0]), "clicked sphere selected");
                    Assert.False(view.SelectSet.Selected(shown[1]), "other sphere not selected");

                    // The drag stays one pixel inside the client area, from (1, 1) to (Width - 2,
                    // Height - 2).
                    Mouse(view, "OnMouseDown", MouseButtons.Left, 1, 1, 0);
                    Mouse(view, "OnMouseMove", MouseButtons.Left, view.Width - 2, view.Height - 2, 0);
                    Mouse(view, "OnMouseUp", MouseButtons.Left, view.Width - 2, view.Height - 2, 0);
                    Assert.True(shown.All(r => view.SelectSet.Selected(r)), "both spheres selected by area");

                    Point3 other = centres[((BaseRenderable_New)shown[1]).Node.ID];
                    // The pixel distance between two fixed world points, which any zoom changes.
                    float before = view.WorldToPixel(other).Distance(view.WorldToPixel(onOutline));
                    // 120 is one wheel notch in Windows Forms, and two notches are sent.
                    Mouse(view, "OnMouseWheel", MouseButtons.None, (int)px.X, (int)px.Y, 120);
                    Mouse(view, "OnMouseWheel", MouseButtons.None, (int)px.X, (int)px.Y, 120);
                    float after = view.WorldToPixel(other).Distance(view.WorldToPixel(onOutline));
                    // Only a change of more than 1 px is required, so the zoom direction is left
                    // open.
                    Assert.True(Math.Abs(after - before) > 1f, "zoomed: " + before + " -> " + after);
                    // Zooming at the mouse keeps the world point under the cursor within 1 px of
                    // where it was.
                    Assert.True(view.WorldToPixel(onOutline).Distance(px) < 1f, "zoomed at the mouse");

                    // File > Save picture.
                    string png = Path.Combine(Path.GetTempPath(), "quadato_sample.png");
                    // FileInfo.Length throws on a missing file. Deleting first makes the check
                    // depend on this save alone, not on a file left from an earlier pass.
                    File.Delete(png);
                    form.SavePicture(png);
                    Assert.True(new FileInfo(png).Length > 0);
                }
            }
        }

        /// <summary>Sends a mouse event to the view as Windows Forms does (the control's protected handler).</summary>
        private static void Mouse(IGraphicsControl view, string handler, MouseButtons buttons, int x, int y, int delta)
        {
            // GetMethod returns null for a wrong handler name, so the call fails there. Invoke
            // dispatches virtually, so the view's own overrides run. Clicks are 1 when a button is
            // given and 0 for the wheel.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view, new object[] { new MouseEventArgs(buttons, buttons == MouseButtons.None ? 0 : 1, x, y, delta) });
        }
    }
}
