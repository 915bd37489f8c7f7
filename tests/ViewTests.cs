using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Hoops;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// What a view of the program shows: first-commit renderables added to a view's roots, read back from the
    /// renderer stand-in. Runs under Xvfb, in the collection of the other Windows Forms tests.
    /// </summary>
    [Collection("WinForms")]
    public class ViewTests
    {
        /// <summary>Keeps the forms from installing their synchronization context on the test thread.</summary>
        public ViewTests()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>The stand-in library.</summary>
        private static HoopsGraphicsLibrary Lib => (HoopsGraphicsLibrary)GraphicsLibrary.Instance;

        /// <summary>A shown program window with a nail-board or workspace view.</summary>
        private static MainForm Open(bool nailboard)
        {
            Program.StartLibrary();
            MainForm form = new MainForm(nailboard, null);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>Whether the stand-in drew the renderable: its segment holds primitives.</summary>
        private static bool Drawn(IRenderable r) => Lib.SegmentOf(r)?.Primitives.Count > 0;

        [Fact]
        public void SetAViewUp_NailboardGridsAreDrawn()
        {
            using (MainForm form = Open(true))
            {
                var grids = ((IParentOf<IRenderable>)form.View.EnvironmentObjects).Children.ToList();
                Assert.Equal(3, grids.Count);
                Assert.All(grids, g => Assert.True(Drawn(g), g.GetType().Name + " not drawn"));
            }
        }

        [Fact]
        public void SheetEnvironment_BackgroundIsDrawn()
        {
            using (MainForm form = Open(true))
            {
                new GraphicsControl2DLib(form.View).SetUpSupportsObjects();
                form.View.Render();
                IRenderable background = ((IParentOf<IRenderable>)form.View.EnvironmentObjects).Children.OfType<R2DBackground>().Single();
                Assert.True(Lib.GetBoundingBox(background).IsValid());
            }
        }

        [Fact]
        public void OperatorsAndManipulators_RotateManipulatorHasItsParts()
        {
            using (MainForm form = Open(true))
            {
                var rot = new R2DRotateManipulator();
                form.View.Manipulators.Add(rot);
                form.View.Render();
                Assert.Equal(3, rot.Children.Count());
                rot.ResetClocks(new Point3(1f, 0f, 0f));
            }
        }

        [Fact]
        public void Basic2DShapes_AddedShapeIsDrawnOnRender()
        {
            using (MainForm form = Open(true))
            {
                var circle = new R2DCircle(new Point3(5f, 5f, 0f), 2f, false);
                form.View.Scene.Add(circle);
                form.View.Render();
                Box box = Lib.GetBoundingBox(circle);
                Assert.True(box.IsValid() && box.Center.Distance(new Point3(5f, 5f, 0f)) < 0.01f, "box " + box);
            }
        }

        [Fact]
        public void SaveLoadAWindowsRenderables_LoadedShapeIsDrawn()
        {
            string dir = Path.Combine(Path.GetTempPath(), "view_" + Guid.NewGuid().ToString("N"));
            var part = new GUIDVer(Guid.NewGuid(), 1);
            var provider = new FolderLibraryProvider(dir);
            using (MainForm form = Open(true))
            {
                var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(4f, 0f, 0f), false);
                form.View.Scene.Add(line);
                line.Dirty = true;
                new ControlSceneManager(form.View.Scene, false).Save(provider.GetStorageReadWrite().StorageOpenWrite(part), "Win", false, null, null, provider);
            }
            using (MainForm form = Open(true))
            {
                IStorageRead storage = new FolderLibraryProvider(dir).StorageRead;
                new ControlSceneManager(form.View.Scene, false).LoadEntityGraphics(storage.StorageOpenRead(part), storage, form.View.Scene, "Win", false, false, out _, null);
                form.View.Render();
                IRenderable line = ((IParentOf<IRenderable>)form.View.Scene).Children.Single();
                Assert.Equal(4f, Lib.GetBoundingBox(line).Width, 2);
            }
            Directory.Delete(dir, true);
        }
    }
}
