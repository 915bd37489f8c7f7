using System.IO;
using System.Linq;
using System.Text;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Interpolation.Flat;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void SegPointRelList_ToBytesAndBack_KeepsItsItems()
        {
            var list = new SegPointRelList { new SegPointRel(new Point3(1f, 2f, 3f), 0.25f, 1.5f), new SegPointRel(new Point3(-4f, 0f, 0.5f), 2f) };

            var back = (SegPointRelList)FileManager.DeserializeObject(FileManager.SerializeObject(list));

            Assert.Equal(list.Select(s => s.Position), back.Select(s => s.Position));
            Assert.Equal(list.Select(s => s.Obesity), back.Select(s => s.Obesity));
            Assert.Equal(list.Select(s => s.Angle), back.Select(s => s.Angle));
        }

        [Fact]
        public void HFlatInfo_ToChunkFileAndBack_KeepsItsPrivateFields()
        {
            string path = Path.Combine(Path.GetTempPath(), "hflat_" + System.Guid.NewGuid().ToString("N") + ".flex");
            try
            {
                byte[] data = FileManager.SerializeObject(new HFlatInfo(new Point3(1f, 2f, 3f), FoldType.DoubleFoldDown, 0.75f, 4));
                IFlexWriter w = FileManager.OpenUpdate(path, FlexStreamFileType.Instances);
                w.Write("flat", data, false);
                w.Write("version", Encoding.ASCII.GetBytes("2"), true);
                w.BeginUpdateChunk("pieces", 6);
                w.UpdateChunk("pieces", new byte[] { 1, 2, 3, 9 }, 3);
                w.UpdateChunk("pieces", new byte[] { 4, 5, 6 }, 3);
                w.EndUpdateChunk("pieces");
                FileManager.FinalizeWriterStream(w);

                IFlexWriter r = FileManager.OpenUpdate(path, FlexStreamFileType.Instances, true);
                var back = (HFlatInfo)FileManager.DeserializeObject(r.ReadChunk("flat"));
                Assert.Equal(new[] { "version" }, r.GetFlexHeaderEntries(true).Select(e => e.Key));
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, r.ReadChunk("pieces"));
                Assert.Null(r.ReadChunk("missing"));
                FileManager.FinalizeWriterStream(r);

                Assert.Equal(new Point3(1f, 2f, 3f), back.Center);
                Assert.Equal(FoldType.DoubleFoldDown, back.Type);
                Assert.Equal(0.75f, back.PrevObesity);
                Assert.Equal(4, back.PrevInd);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void UnknownKey_ReachesTheRemovedFieldHandler_BeforeAfterDeserialize()
        {
            string json = Encoding.UTF8.GetString(Serializer.Serialize(new Removed(), SerializeFormat.Json));
            json = json.Replace("\"keep\"", "\"old\": 42, \"keep\"");

            var back = (Removed)Serializer.Deserialize(Encoding.UTF8.GetBytes(json), SerializeFormat.Json);

            Assert.Equal(49, back.Keep);
        }

        /// <summary>Keeps the value of the removed key "old" in <see cref="Keep"/>, as geometries move old radii into new ones.</summary>
        [SerializedClass("tests_removed")]
        private class Removed : IWithRemovedFields, ICustomSerializable
        {
            [Serialized("keep")] public int Keep = 7;
            private int _old;
            private readonly RemovedFieldHandler _handler = new RemovedFieldHandler();

            public Removed()
            {
                this.AddRemovedField("old", typeof(int), v => _old = (int)v);
            }

            public IVersionDeserializer RemovedFieldHandler => _handler;

            public void AfterDeserialize() => Keep += _old;

            public void BeforeDeserialize() { }

            public void BeforeSerialize() { }

            public void AfterSerialize() { }

            public bool ShouldSerialize(string fieldName) => true;
        }
    }
}
