using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Library;
using QUADATO.Harness.Core.Relations;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.MathLib;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    /// <summary>
    /// The part storage on disk (FolderStorage) and the relation holder, as ControlSceneManager saves a window into
    /// the storage and loads it back, and as the scene node serializer frees shared geometries in it.
    /// </summary>
    [Collection("GraphicsLibrary")]
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A fresh Guid per instance; xUnit builds a new instance for each test, so tests do not
        /// share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "storage_" + Guid.NewGuid().ToString("N"));
        private readonly GUIDVer _part = new GUIDVer(Guid.NewGuid(), 1);

        public StorageTests()
        {
            // The renderables register in the stand-in renderer's graphics library on load.
            Singleton<GraphicCtrlLoader>.Instance.GetNewControl(GRAPHIC_CONTROL_TYPE.Type_3D_Workspace, DriverType.Default, AntialiasingType.None);
        }

        public void Dispose()
        {
            // The folder is missing when a test fails before writing, and Directory.Delete throws
            // on a missing path.
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        /// <summary>A 2D window root with two lines, all dirty as after drawing them.</summary>
        private static BaseRenderable_NI NewScene(out R2DLine a, out R2DLine b)
        {
            var root = new BaseRenderable_NI();
            a = new R2DLine(new Point3(0f, 0f, 0f), new Point3(10f, 0f, 0f), false);
            b = new R2DLine(new Point3(0f, 5f, 0f), new Point3(10f, 5f, 0f), false);
            root.Add(a);
            root.Add(b);
            // Both lines start dirty; the first test then expects a chunk named after each line's
            // ID beside the window chunk.
            a.Dirty = b.Dirty = true;
            return root;
        }

        /// <summary>Loads the window from a new storage over the same folder, as after a restart.</summary>
        private ControlSceneManager Load(bool relations, bool renumber, out Dictionary<string, string> renumbered)
        {
            // A provider built anew over _dir rather than the writing one, so the load sees what
            // the folder holds.
            var storage = new FolderLibraryProvider(_dir).StorageRead;
            int fid = storage.StorageOpenRead(_part);
            var csm = new ControlSceneManager(new BaseRenderable_NI(), false);
            // With renumber true, renumbered maps each saved ID to the new one, as the relation
            // test looks up; with false the lines keep their IDs, as the first test checks.
            csm.LoadEntityGraphics(fid, storage, csm.RootRenderable, "Win", relations, renumber, out renumbered, null);
            return csm;
        }

        [Fact]
        public void ControlSceneManager_SavesAWindowIntoTheStorage_LoadsItBack_AndASecondSaveReplaces()
        {
            var provider = new FolderLibraryProvider(_dir);
            IStorage storage = provider.GetStorageReadWrite();
            int fid = storage.StorageOpenWrite(_part);
            BaseRenderable_NI root = NewScene(out R2DLine a, out R2DLine b);
            var csm = new ControlSceneManager(root, false);
            csm.Save(fid, "Win", false, null, null, provider);
            // One chunk each for the version, the window name and the two lines; OrderBy makes the
            // comparison ignore listing order.
            Assert.Equal(new[] { "version", "Win", a.ID, b.ID }.OrderBy(n => n), storage.StorageGetAllChunks(fid).OrderBy(n => n));

            Dictionary<string, string> renumbered;
            var loaded = Load(false, false, out renumbered).RootRenderable.Children.Cast<R2DLine>().ToList();
            Assert.Equal(new[] { a.ID, b.ID }, loaded.Select(l => l.ID));
            Assert.Equal(b.StartPoint, loaded[1].StartPoint);

            // Moved a, deleted b: the next save writes a over its old chunk and removes b's.
            a.TranslateBy(new Vector3(0f, 7f, 0f));
            root.Remove(b);
            // b's ID is passed in the deleted-IDs argument so Save removes its chunk, which the
            // last assertion checks.
            csm.Save(fid, "Win", false, null, new List<string> { b.ID }, provider);
            loaded = Load(false, false, out renumbered).RootRenderable.Children.Cast<R2DLine>().ToList();
            // a's start (0,0,0) moved by (0,7,0) gives (0,7,0); Single also proves b was not
            // loaded again.
            Assert.Equal(new Point3(0f, 7f, 0f), loaded.Single().StartPoint);
            Assert.DoesNotContain(b.ID, storage.StorageGetAllChunks(fid));
        }

        [Fact]
        public void ControlSceneManager_SavesItsRelations_AndLoadsThemUnderTheNewIds()
        {
            var provider = new FolderLibraryProvider(_dir);
            int fid = provider.GetStorageReadWrite().StorageOpenWrite(_part);
            var csm = new ControlSceneManager(NewScene(out R2DLine a, out R2DLine b), false);
            var actions = new List<RelationAction> { RelationAction.Translate, RelationAction.Rotate };
            // a is the master and b the slave, with type Transform, order 2 and both actions; the
            // true third argument of Save writes relations.
            csm.AddRelation(a, b, RelationType.Transform, 2, actions);
            csm.Save(fid, "Win", true, null, null, provider);

            Dictionary<string, string> ids;
            // Relations and renumbering both on, so the loaded lines get new IDs and ids maps
            // saved IDs to them.
            ControlSceneManager back = Load(true, true, out ids);
            IRelation slave = back.GetSlaveRelations(ids[a.ID]).Single();
            Assert.Equal(ids[b.ID], slave.ID);
            Assert.Equal(RelationType.Transform, slave.Type);
            Assert.Equal(2, slave.Order);
            Assert.Equal(actions, slave.RelationSupportedActions);
            Assert.Equal(ids[a.ID], back.GetMasterRelations(ids[b.ID]).Single().ID);
            // Nothing is filed under a's saved ID: the relations exist only under the new IDs.
            Assert.Empty(back.GetSlaveRelations(a.ID));
        }

        [Fact]
        public void SceneNodeSerializer_FreesTheUnusedSharedGeometryChunks_ByTheirStoredNames()
        {
            var storage = new FolderStorage(_dir);
            int fid = storage.StorageOpenWrite(_part);
            Guid keep = Guid.NewGuid(), free = Guid.NewGuid();
            // Three shared-geometry chunks, two of them for the Guid to free, plus the node file
            // of the serializer named Main.
            string[] names = { "geometries\\" + keep + "_vertices", "geometries\\" + free + "_vertices", "geometries\\" + free + "_indices", "Mainnodes.dat" };
            foreach (string n in names)
                storage.StorageSaveImmediately(fid, n, new byte[] { 1, 2, 3 }, true);

            // Only keep is passed as in use, so both chunks of free go while keep's vertices and
            // Mainnodes.dat stay.
            SceneNodeSerializerFactory.GetSTDSerializer(storage, fid, "Main").CleanUnusedSharedGeometries(new[] { keep });
            // A second FolderStorage lists the folder afresh, so the check is on what was removed
            // from disk.
            var reopened = new FolderStorage(_dir);
            Assert.Equal(new[] { names[0], names[3] }.OrderBy(n => n), reopened.StorageGetAllChunks(reopened.StorageOpenRead(_part)).OrderBy(n => n));
        }
    }
}
