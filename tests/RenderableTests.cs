/*
 * Checks how renderables reach the renderer. In RenderableTests, controls are made directly by
 * GraphicCtrlLoader, and a 2D R2DLine, drawn into its segment, and a 3D R3DBox, drawn through its
 * node, are checked when moved, edited, parented and reloaded. In BaseRenderableJobTests, the same
 * kinds of jobs run through a MainForm: adding to the scene, groups, grips, drawing order, and
 * scenes or part storages saved and opened again. The two classes belong to different collections,
 * each run without parallel tests inside it, and both read the one GraphicsLibrary.Instance.
 * Drawn, AssertBox and Numbers are internal, so NailboardTests reuses them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.LibEntities.Enums;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Base;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.App;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Hoops;
using QUADATO.Harness.Graphics.LoadContext;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Lib3D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Styling;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// The base renderables: a 2D line (BaseTransformRenderable_NI, drawn into its segment) and a 3D box
    /// (BaseTransformRenderable_New, drawn by its scene node), as the stand-in renderer holds them.
    /// </summary>
    [Collection("GraphicsLibrary")]
    public class RenderableTests
    {
        /// <summary>A view of the stand-in renderer; makes GraphicsLibrary.Instance the stand-in's.</summary>
        private static GraphicsControl_New NewControl()
        {
            // The result is cast to GraphicsControl_New. Tests that ignore the control still call
            // this method before using GraphicsLibrary.Instance.
            return (GraphicsControl_New)Singleton<GraphicCtrlLoader>.Instance.GetNewControl(
                GRAPHIC_CONTROL_TYPE.Type_3D_Workspace, DriverType.Default, AntialiasingType.None);
        }

        /// <summary>The box around what the renderer holds for the renderable, in world coordinates.</summary>
        internal static Box Drawn(IRenderable r)
        {
            return GraphicsLibrary.Instance.GetBoundingBox(r);
        }

        /// <summary>Asserts the box corners (to the tolerance).</summary>
        internal static void AssertBox(Point3 min, Point3 max, Box b, float tolerance = 1e-3f)
        {
            // Both corners must be strictly closer than the tolerance, default 0.001. The failure
            // message shows the whole drawn box.
            Assert.True(b.min.Distance(min) < tolerance && b.max.Distance(max) < tolerance, "drawn " + b);
        }

        [Fact]
        public void R2DLine_IsDrawnIntoItsSegment_Moved_AndDrawnAgainFromItsBytes()
        {
            NewControl();
            var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), true);
            line.Update();
            // The line is only updated, not added to a scene. Its segment still holds it.
            AssertBox(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), Drawn(line));

            // There is no Update between the move and the assertion, so TranslateBy redraws an
            // already drawn line. The box moves by (5,2): (5,2)–(15,2).
            line.TranslateBy(new Vector3(5f, 2f, 0f));
            // The colour is set after the move, so the saved bytes must carry both changes.
            line.Color = FlexColor.Red;
            AssertBox(new Point3(5f, 2f, 0f), new Point3(15f, 2f, 0f), Drawn(line));

            // The bytes give a new object with the same ID, not yet attached. Register and Update
            // are needed before the renderer holds it.
            var back = (R2DLine)FileManager.DeserializeObject(FileManager.SerializeObject(line));
            Assert.Equal(line.ID, back.ID);
            Assert.False(back.Attached);
            back.Register();
            back.Update();
            AssertBox(new Point3(5f, 2f, 0f), new Point3(15f, 2f, 0f), Drawn(back));
            // Red in the reloaded line's segment shows that the colour went through serialization.
            Assert.Equal(FlexColor.Red, ((HoopsGraphicsLibrary)GraphicsLibrary.Instance).SegmentOf(back).GetColor(GRAPH_TYPE.LINE));
        }

        [Fact]
        public void R3DBox_FillsItsNode_Moves_AndComesBackFromTheStorage()
        {
            GraphicsControl_New gc = NewControl();
            // Corner (1,2,3) with size (2,4,6) gives the opposite corner (3,6,9).
            var box = new R3DBox(new Point3(1f, 2f, 3f), new Vector3(2f, 4f, 6f), Vector3.Zero, false, gc);
            gc.Scene.Add(box);
            Assert.True(box.Attached);
            Assert.IsType<BoxGeometry>(box.Node.Geometries.Single());
            // Adding to the scene attaches the box and gives its node exactly one BoxGeometry.
            AssertBox(new Point3(1f, 2f, 3f), new Point3(3f, 6f, 9f), Drawn(box));

            box.TranslateBy(new Vector3(10f, 0f, 0f));
            // The box moves by 10 in x without an explicit update.
            AssertBox(new Point3(11f, 2f, 3f), new Point3(13f, 6f, 9f), Drawn(box));

            // Saved as the program saves a 3D window (scene node serializer into the part storage), loaded by SceneLoaderStd.
            string dir = Path.Combine(Path.GetTempPath(), "rt3d_" + Guid.NewGuid().ToString("N"));
            var storage = new FolderStorage(dir);
            int fid = storage.StorageOpenWrite(new GUIDVer(Guid.NewGuid(), 1));
            // The scene's node is serialized, not the box's, so the box is saved as a child of the
            // scene.
            SceneNodeSerializerFactory.GetSTDSerializer(storage, fid, "Main").Serialize(((BaseRenderable_New)gc.Scene).Node, true, false, false);
            using (var loader = new SceneLoaderStd(storage, "Main", fid))
            {
                loader.LoadData(SerializerLifetime.OnRequest, true, new LoadingContext("rt3d"));
                // The loaded scene holds exactly one renderable, an R3DBox at the moved place.
                var back = Assert.IsType<R3DBox>(loader.Renderables.Single());
                Assert.NotSame(box, back);
                Assert.True(back.Attached);
                AssertBox(new Point3(11f, 2f, 3f), new Point3(13f, 6f, 9f), Drawn(back));
            }
            // The folder is deleted only after the loader is disposed at the end of the using
            // block.
            Directory.Delete(dir, true);

            // a box from two corners, with no rotation given
            var fromCorners = new R3DBox(Point3.Zero, new Point3(2f, 4f, 6f), gc);
            gc.Scene.Add(fromCorners);
            AssertBox(Point3.Zero, new Point3(2f, 4f, 6f), Drawn(fromCorners));
        }

        [Fact]
        public void NI_Update_WaitsForEndEdit_AndDrawsVisibilityAndTransparency()
        {
            NewControl();
            var lib = (HoopsGraphicsLibrary)GraphicsLibrary.Instance;
            var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), true);
            line.Update();

            // Between BeginEdit and EndEdit the segment keeps showing the old end point and stays
            // visible.
            line.BeginEdit();
            line.EndPoint = new Point3(20f, 0f, 0f);
            line.Visible = false;
            AssertBox(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), Drawn(line));
            Assert.True(lib.SegmentOf(line).IsVisible(GRAPH_TYPE.LINE));
            line.EndEdit();
            // After EndEdit the box reaches x = 20 even though the line is now hidden. The
            // bounding box still counts hidden geometry.
            AssertBox(new Point3(0f, 0f, 0f), new Point3(20f, 0f, 0f), Drawn(line));
            Assert.False(lib.SegmentOf(line).IsVisible(GRAPH_TYPE.LINE));

            line.Color = new FlexColor(1f, 0f, 0f, 1f);
            line.Transparency = 0.25f;
            // Colour alpha 1 with transparency 0.25 gives a segment alpha of 1 − 0.25 = 0.75.
            Assert.Equal(0.75f, lib.SegmentOf(line).GetColor(GRAPH_TYPE.LINE).A, 3);
        }

        [Fact]
        public void NI_Child_IsPlacedThroughItsParentAndConstruction_AndItsSegmentGoesWithRemove()
        {
            NewControl();
            var parent = new BaseTransformRenderable_NI(0L);
            parent.TranslateBy(new Vector3(100f, 0f, 0f));
            var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), false);
            // Adding the line to an unattached parent attaches it. The box shows the parent's
            // translation of 100.
            parent.Add(line);
            Assert.True(line.Attached);
            AssertBox(new Point3(100f, 0f, 0f), new Point3(110f, 0f, 0f), Drawn(line));
            // The origin of a line is its middle (its construction frame).
            Assert.True(line.NetOrigin.Distance(new Point3(105f, 0f, 0f)) < 1e-3f, "origin " + line.NetOrigin);

            // The assigned transform places the line's middle at (50,50). The box is 45–55 at y =
            // 50, not 150, so the parent's offset of 100 is not added on top.
            line.Transform = new Matrix4Transform(Matrix4.FromTranslation(new Vector3(50f, 50f, 0f)));
            AssertBox(new Point3(45f, 50f, 0f), new Point3(55f, 50f, 0f), Drawn(line));

            var lib = (HoopsGraphicsLibrary)GraphicsLibrary.Instance;
            // The key is read before Remove, because the check afterwards needs it to look the
            // segment up in the library.
            long key = line.GS_ID;
            parent.Remove(line);
            Assert.False(line.Attached);
            // Removing the child deletes its segment from the library, not only the parent link.
            Assert.False(lib.Contains(key));
        }

        [Fact]
        public void New_Child_TakesAWorldTransformUnderItsParent_AndRedrawsItsGeometries()
        {
            GraphicsControl_New gc = NewControl();
            var parent = new R3DBox(new Point3(100f, 0f, 0f), new Vector3(1f, 1f, 1f), Vector3.Zero, false, gc);
            gc.Scene.Add(parent);
            var box = new R3DBox(new Point3(0f, 0f, 0f), new Vector3(2f, 2f, 2f), Vector3.Zero, false, gc);
            parent.Add(box);
            Assert.Same(parent, box.Parent);

            box.Transform = new Matrix4Transform(Matrix4.FromTranslation(new Vector3(10f, 0f, 0f)));
            // The origin is (10,0,0), not (110,0,0). The transform given to a child of the parent
            // at 100 is taken as world.
            Assert.True(box.NetOrigin.Distance(new Point3(10f, 0f, 0f)) < 1e-3f, "origin " + box.NetOrigin);

            box.DeleteContent(false);
            Assert.True(box.IsEmpty());
            // The field is set by hand to Geometry before Update. After that Update the emptied
            // node again holds one BoxGeometry.
            box._needUpdate = RenderableUpdateType.Geometry;
            box.Update();
            Assert.IsType<BoxGeometry>(box.Node.Geometries.Single());
        }
    }

    /// <summary>
    /// Jobs of the base renderables in the program's window: 2D shapes, groups and grips added to a view,
    /// drawing order, and renderables saved and opened again.
    /// </summary>
    [Collection("WinForms")]
    public class BaseRenderableJobTests
    {
        /// <summary>Keeps the forms from installing their synchronization context (see AppTests).</summary>
        public BaseRenderableJobTests()
        {
            // This is the same static setting as in NailboardTests. It is set in the constructor,
            // which runs before every test.
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        /// <summary>Asserts that the renderer holds the renderable with the given box (to 0.001).</summary>
        private static void AssertDrawn(Point3 min, Point3 max, IRenderable r)
        {
            Box b = GraphicsLibrary.Instance.GetBoundingBox(r);
            // IsValid is checked as well, so a renderable with nothing drawn fails here even if
            // its empty box's corners happen to lie near the expected ones.
            Assert.True(b.IsValid() && b.min.Distance(min) < 1e-3f && b.max.Distance(max) < 1e-3f, r.GetType().Name + " drawn " + b);
        }

        [Fact]
        public void BasicShapes_AddedToTheScene_AreDrawn_AlsoWhenAddedAgain()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 5f, 0f), false);
                form.View.Scene.Add(line);
                AssertDrawn(new Point3(0f, 0f, 0f), new Point3(10f, 5f, 0f), line);
                // Removing and adding again must draw the line again, with the same box.
                form.View.Scene.Remove(line);
                form.View.Scene.Add(line);
                AssertDrawn(new Point3(0f, 0f, 0f), new Point3(10f, 5f, 0f), line);
            }
        }

        [Fact]
        public void Groups_AddedToTheScene_DrawTheirMembers()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var group = new R2DGroup();
                var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), false);
                group.Add(line);
                // Only the group is added to the scene, yet its member line gets drawn.
                form.View.Scene.Add(group);
                AssertDrawn(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), line);
            }
        }

        [Fact]
        public void FitModelToStructure_CollectsEachPinOfTheModelOnce()
        {
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var gc = (IRenderableParams)form.View;
                var model = new R3DEmpty(false, gc);
                var pin = new R3DPin(new Point3(1f, 1f, 1f), 0.1f, Vector3.Zero, gc, PinType.Pin);
                model.Add(new R3DBox(Point3.Zero, new Vector3(2f, 2f, 2f), Vector3.Zero, false, gc));
                model.Add(pin);
                form.View.Scene.Add(model);
                // The scene is updated before the pins are collected.
                form.View.Scene.Update();

                // its structure has no sub-structures: the pin is found all the same
                var pins = new List<R3DPinBase>();
                GraphicsLibrary.Instance.FitModelToStructure(model, pins);
                // Assert.Single fails if the pin is collected twice or not at all.
                Assert.Same(pin, Assert.Single(pins));
            }
        }

        [Fact]
        public void Grips_ShownInTheScene_AreDrawn()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), false);
                form.View.Scene.Add(line);
                line.ShowGripPoints(form.View.Scene);
                // The grips are taken from the children of the scene's other children, everything
                // except the line itself.
                List<IRenderable> grips = form.View.Scene.Children.Where(c => c != line).SelectMany(c => c.Children).ToList();
                // This runs before Assert.All, because Assert.All would pass on an empty list.
                Assert.NotEmpty(grips);
                Assert.All(grips, g => Assert.True(GraphicsLibrary.Instance.GetBoundingBox(g).IsValid(), "grip drawn"));
            }
        }

        [Fact]
        public void DrawingOrder_GivesAddedShapesAndGridsTheirPlace()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var order = new ZOrderManager(form.View, true);
                try
                {
                    var line = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), false);
                    var grid = new R2DGlobalGrid(10f, 10f);
                    form.View.Scene.Add(line);
                    form.View.EnvironmentObjects.Add(grid);
                    // Added shapes get priorities above 100000. The grid's priority must be
                    // exactly 100001.
                    Assert.True(line.RenderPriority > 100000, "line priority " + line.RenderPriority);
                    Assert.Equal(100001, grid.RenderPriority);
                }
                finally
                {
                    // The manager is disposed in finally, so it is also disposed when an assertion
                    // throws.
                    order.Dispose();
                }
            }
        }

        /// <summary>Saves a workspace scene holding the renderable and opens the file in a new workspace window.</summary>
        private static MainForm SaveAndOpen(Func<IRenderableParams, IRenderable> create)
        {
            // A new file name for each call keeps saved scenes of different tests apart.
            string path = Path.Combine(Path.GetTempPath(), "rt_" + Guid.NewGuid().ToString("N") + ".scene");
            // The saving form is disposed before the file is opened in a second form. The caller
            // disposes the returned form.
            using (MainForm form = SelectionTests.NewForm(false))
            {
                form.View.Scene.Add(create((IRenderableParams)form.View));
                form.SaveScene(path);
            }
            return SelectionTests.NewForm(false, path);
        }

        [Fact]
        public void CoordinateSystems_SavedAndOpened_ComeBackWithTheirAxes()
        {
            using (MainForm form = SaveAndOpen(p => new R3DCoordinateSystem(10f, new Point3(5f, 0f, 0f), p)))
            {
                var cs = Assert.IsType<R3DCoordinateSystem>(form.View.Scene.Children.Single());
                // The system comes back with six children and a valid box, so its children were
                // rebuilt from the file.
                Assert.Equal(6, cs.ChildCount);
                Assert.True(GraphicsLibrary.Instance.GetBoundingBox(cs).IsValid(), "axes drawn");
            }
        }

        [Fact]
        public void HandlesAndMountingPoints_SavedAndOpened_ComeBackWithTheirGeometry()
        {
            using (MainForm form = SaveAndOpen(p => new R3DHandle(new Point3(5f, 0f, 0f), p, HandleGridPosition.Center, false)))
            {
                var handle = Assert.IsType<R3DHandle>(form.View.Scene.Children.Single());
                Assert.IsType<BoxCenteredGeometry>(handle.Node.Geometries.Single());
                Assert.True(GraphicsLibrary.Instance.GetBoundingBox(handle).IsValid(), "handle drawn");
            }
            // The mounting point uses a second save and open, independent of the handle's.
            using (MainForm form = SaveAndOpen(p => new R3DMountingPoint(new Point3(5f, 0f, 0f), p, false, "m")))
            {
                var point = Assert.IsType<R3DMountingPoint>(form.View.Scene.Children.Single());
                Assert.True(GraphicsLibrary.Instance.GetBoundingBox(point).IsValid(), "mounting point drawn");
            }
        }

        [Fact]
        public void SheetEnvironment_DrawsTheBackgroundAndTheInnerGridWithinTheMargin()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var background = new R2DBackground(200f, 100f);
                form.View.EnvironmentObjects.Add(background);
                // The background spans (0,0) to its width and height, 200 by 100.
                AssertDrawn(new Point3(0f, 0f, 0f), new Point3(200f, 100f, 0f), background);

                var frame = new R2DPrintFrame("A4");
                form.View.EnvironmentObjects.Add(frame);
                frame.SetScale(1f);
                frame.SetSize(100f, 50f);
                frame.SetMargin(10f);
                frame.SetMultipage(2, 1);
                frame.SetMultipage(true);
                // two pages of 80 x 30 inside the margin: the grid line between them
                AssertDrawn(new Point3(90f, 10f, 0f), new Point3(90f, 40f, 0f), frame.Children.OfType<R2DInnerGrid>().Single());
            }
        }

        [Fact]
        public void RasterImage_KeepingTheAspectRatio_StaysInItsPlace()
        {
            using (MainForm form = SelectionTests.NewForm(true))
            {
                var image = new R2DImage(new ImageBackground2D { ImageName = "photo.png" }, true, new Point3(100f, 140f, 0f), new Point3(140f, 140f, 0f),
                    new Point3(140f, 100f, 0f), new Point3(100f, 100f, 0f), false);
                form.View.Scene.Add(image);
                // The four corner points span 100–140 in both x and y.
                AssertDrawn(new Point3(100f, 100f, 0f), new Point3(140f, 140f, 0f), image);
                image.TranslateBy(new Vector3(10f, 20f, 0f));
                image.UseAspectRatio = true;
                // The box only moves by (10,20). Turning on the aspect ratio afterwards does not
                // resize the image.
                AssertDrawn(new Point3(110f, 120f, 0f), new Point3(150f, 160f, 0f), image);
            }
        }

        /// <summary>The imported shell geometry of a shell renderable.</summary>
        private static ImportedShellGeometry ShellOf(R3DShell shell)
        {
            // The node must hold exactly one geometry reference. Its shared geometry is cast to
            // ImportedShellGeometry.
            return (ImportedShellGeometry)shell.Node.Geometries.OfType<IGeometryReference>().Single().GetSharedGeometry(shell.Node);
        }

        /// <summary>The vertices of the imported shell that <see cref="SaveImportedShell"/> saves.</summary>
        private static readonly float[] ShellVertices = { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 1f, 0f };

        /// <summary>
        /// Saves an imported shell moved to (5,0,0) with <see cref="ShellVertices"/> by the scene manager's save call, as it
        /// saves a window (the format before the node held the data); returns the shell's ID.
        /// </summary>
        private static string SaveImportedShell(Action<ControlSceneManager> save)
        {
            // importers use the protected constructor and fill the geometry's data
            var imported = new LoadingContextParams(new LoadingContext("import"));
            // The constructor gets empty point and index arrays. The geometry's data is written
            // directly afterwards.
            var shell = (R3DShell)Activator.CreateInstance(typeof(R3DShell), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { new Point3[0], new int[0], null, null, imported }, null);
            ImportedShellGeometry data = ShellOf(shell);
            // The vertex stream is written as a count, 9, followed by the nine floats. The
            // read-back checks expect this layout.
            data.VerticeR = Numbers(w => { w.Write(ShellVertices.Length); Array.ForEach(ShellVertices, w.Write); });
            // The index stream is written as a count, 4, followed by 3, 0, 1, 2: a face of three
            // vertices in the same count-then-indices form as the Faces list of the nail-board
            // fill.
            data.IndicesR = Numbers(w => { w.Write(4); Array.ForEach(new[] { 3, 0, 1, 2 }, w.Write); });
            var root = new R3DEmpty(false, imported);
            root.Add(shell);
            // The shell is moved after being added to the root, so the saved data carries the
            // translation (5,0,0).
            shell.TranslateBy(new Vector3(5f, 0f, 0f));
            save(new ControlSceneManager(root, false));
            // The ID is returned so the loader can prove the loaded shell is the saved one.
            return shell.ID;
        }

        [Fact]
        public void ImportedGeometry_ShellOfASceneFile_IsDrawnWithItsVertices()
        {
            string path = Path.Combine(Path.GetTempPath(), "shell_" + Guid.NewGuid().ToString("N") + ".flex");
            SaveImportedShell(m =>
            {
                IFlexWriter w = FileManager.OpenUpdate(path, FlexStreamFileType.Instances);
                // The structure name "MainStruct" must match the name used when the data is
                // loaded.
                m.Save(w, "MainStruct", true, false);
                FileManager.FinalizeWriterStream(w);
            });
            using (MainForm form = SelectionTests.NewForm(false))
            {
                var target = new R3DEmpty(false, (IRenderableParams)form.View);
                form.View.Scene.Add(target);
                // The same call with true opens the file for reading. The reader is finalized only
                // after the assertion.
                IFlexWriter r = FileManager.OpenUpdate(path, FlexStreamFileType.Instances, true);
                // read in the older format, with the view's context, as the program's loaders read it
                LoadingContext.GetLoadingContextFunc = () => form.View.LoadingContext;
                new ControlSceneManager(target, false).LoadEntityGraphics(r, "MainStruct", false, false);
                // The static loader hook is cleared so later tests don't get this view's context.
                LoadingContext.GetLoadingContextFunc = null;
                form.View.Render();
                // The imported shell lands at (5,0,0)–(6,1,0), its saved place.
                AssertDrawn(new Point3(5f, 0f, 0f), new Point3(6f, 1f, 0f), target.Children.Single());
                FileManager.FinalizeWriterStream(r);
            }
            File.Delete(path);
        }

        /// <summary>
        /// Saves the imported shell into a new part storage, loads it in a workspace window by the given call (form, storage,
        /// file ID, part), and asserts that the result is the saved shell, in its place, with its vertices.
        /// </summary>
        private static void AssertSavedShellComesBack(Func<MainForm, IStorageRead, int, GUIDVer, IRenderable> load)
        {
            string dir = Path.Combine(Path.GetTempPath(), "rtshell_" + Guid.NewGuid().ToString("N"));
            var part = new GUIDVer(Guid.NewGuid(), 1);
            var provider = new FolderLibraryProvider(dir);
            // Saving writes into a new file of the part in a fresh folder. Loading reads the same
            // part back through the provider's read storage.
            string id = SaveImportedShell(m => m.Save(provider.GetStorageReadWrite().StorageOpenWrite(part), "MainStruct", false, null, null, provider));
            using (MainForm form = SelectionTests.NewForm(false))
            {
                IStorageRead storage = provider.StorageRead;
                var back = Assert.IsType<R3DShell>(load(form, storage, storage.StorageOpenRead(part), part));
                Assert.Equal(id, back.ID);
                // The translation is restored on the node itself.
                Assert.Equal(new Vector3(5f, 0f, 0f), back.Node.Translation);
                ImportedShellGeometry g = ShellOf(back);
                // The shell's data is read only on Activate, so VerticeR is filled after this
                // call.
                Assert.True(g.Activate(back.Node), "shell data read back");
                Assert.Equal(ShellVertices.Length, g.VerticeR.ReadInt32());
                // The vertices are read in the order they were written, first the count and then
                // one float per element. The lambda's element is unused, and the enumeration by
                // Assert.Equal drives the reads.
                Assert.Equal(ShellVertices, ShellVertices.Select(v => g.VerticeR.ReadSingle()));
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LibraryPartGraphics_ShellSavedByTheSceneManager_ComesBackInPlaceWithItsVertices()
        {
            AssertSavedShellComesBack((form, storage, fid, part) =>
            {
                var target = new R3DEmpty(false, (IRenderableParams)form.View);
                form.View.Scene.Add(target);
                // The loaded graphics are added under the target, which must then have exactly one
                // child.
                LibPartLoader.LoadEntityGraphics3D(null, form.View.LoadingContext, fid, storage, target, false, out _, part);
                return target.Children.Single();
            });
        }

        [Fact]
        public void ImportedGeometry_OldSceneOfAShell_OpensInTheViewWithItsVertices()
        {
            AssertSavedShellComesBack((form, storage, fid, part) =>
            {
                // the view's context keeps the loader until its next update, as the program's window does
                var loader = new SceneLoaderStd(storage, "MainStruct", fid);
                loader.LoadData(SerializerLifetime.NextUpdate, true, form.View.LoadingContext);
                // The loader's renderables are added to the view's scene, which must then hold
                // only the shell.
                loader.AddToScene(form.View.Scene, form.View);
                return form.View.Scene.Children.Single();
            });
        }

        /// <summary>A reader of the numbers that the action writes.</summary>
        internal static BinaryReader Numbers(Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            write(w);
            w.Flush();
            // The stream is rewound after Flush so the reader starts at the first number. The
            // writer is not disposed, because disposing a BinaryWriter closes the MemoryStream the
            // reader still uses.
            ms.Position = 0;
            return new BinaryReader(ms);
        }
    }

    /// <summary>
    /// Tests that use the one graphics library and the static renderable settings run alone, not beside other classes.
    /// </summary>
    [CollectionDefinition("GraphicsLibrary", DisableParallelization = true)]
    public class GraphicsLibraryCollection
    {
    }
}
