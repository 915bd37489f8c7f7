/*
 * Round-trips persisted objects: a torus geometry through bytes and through JSON with older radius
 * keys, and table settings through a chunk file that also holds a header entry and a chunk written
 * in pieces.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;
using QUADATO.Harness.Graphics.Geometrics.Geometries.Volumetric;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib.Styling;
using Xunit;

namespace QUADATO.Harness.Graphics.Tests
{
    public class PersistenceTests
    {
        [Fact]
        public void TorusGeometry_ToBytesAndBack_KeepsItsIdAndRadii()
        {
            var torus = new TorusGeometry(3f, 1f);

            var back = (TorusGeometry)FileManager.DeserializeObject(FileManager.SerializeObject(torus));

            Assert.Equal(torus.ID, back.ID);
            Assert.Equal(3f, back.MajorRadius);
            Assert.Equal(1f, back.MinorRadius);
        }

        [Fact]
        public void TorusGeometry_OldRadiiKeys_ReachTheRemovedFieldHandler_AndAfterDeserializeTurnsThemIntoRadii()
        {
            // a file of the time when a torus was written by its inner (2) and outer (4) radius
            string json = Encoding.UTF8.GetString(Serializer.Serialize(new TorusGeometry(2f, 4f), SerializeFormat.Json));
            // Renames the keys so the file looks like the older layout; the values stay 2 and 4 as
            // written.
            json = json.Replace("\"majorR\"", "\"ir\"").Replace("\"minorR\"", "\"or\"");

            var back = (TorusGeometry)Serializer.Deserialize(Encoding.UTF8.GetBytes(json), SerializeFormat.Json);

            // Inner 2 and outer 4 become a major radius of (2 + 4) / 2 = 3 and a minor radius of
            // (4 − 2) / 2 = 1.
            Assert.Equal(3f, back.MajorRadius);
            Assert.Equal(1f, back.MinorRadius);
        }

        [Fact]
        public void TableSettings_ToChunkFileAndBack_KeepsItsStyles()
        {
            var settings = new TableSettings(new FlexFont("Courier New", 8f), FlexColor.Red) { SortColumn = 3, SortOrder = SortedOrder.Descending };
            settings.BorderLines.Pattern = LPattern.Dashed;
            settings.HeaderText.HLocation = TxtHLocation.Right;
            // A fresh name per run keeps runs from sharing a file; the finally block deletes it.
            string path = Path.Combine(Path.GetTempPath(), "tables_" + Guid.NewGuid().ToString("N") + ".flex");
            try
            {
                IFlexWriter w = FileManager.OpenUpdate(path, FlexStreamFileType.Instances);
                w.Write("table", FileManager.SerializeObject(settings), false);
                w.Write("version", Encoding.ASCII.GetBytes("2"), true);
                // Declares a chunk of 6 bytes, filled by the two updates that follow.
                w.BeginUpdateChunk("pieces", 6);
                // Only the first 3 of these 4 bytes are taken, so the 9 never reaches the file.
                w.UpdateChunk("pieces", new byte[] { 1, 2, 3, 9 }, 3);
                w.UpdateChunk("pieces", new byte[] { 4, 5, 6 }, 3);
                w.EndUpdateChunk("pieces");
                FileManager.FinalizeWriterStream(w);

                // The extra true opens the same file again; the reads below go through it.
                IFlexWriter r = FileManager.OpenUpdate(path, FlexStreamFileType.Instances, true);
                var back = (TableSettings)FileManager.DeserializeObject(r.ReadChunk("table"));
                // Only the "version" entry is listed here, not the "table" chunk.
                Assert.Equal(new[] { "version" }, r.GetFlexHeaderEntries(true).Select(e => e.Key));
                // The two pieces are read back joined, 1 to 6.
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, r.ReadChunk("pieces"));
                // A name never written reads as null rather than failing.
                Assert.Null(r.ReadChunk("missing"));
                FileManager.FinalizeWriterStream(r);

                Assert.Equal(3, back.SortColumn);
                Assert.Equal(SortedOrder.Descending, back.SortOrder);
                Assert.Equal(LPattern.Dashed, back.BorderLines.Pattern);
                // The width was not set here, yet it is expected back as 0.00035.
                Assert.Equal(0.00035f, back.BorderLines.Width);
                // The constructor's colour is expected on the inner lines, and its font on the
                // note text.
                Assert.Equal(FlexColor.Red, back.InnerLines.Color);
                Assert.Equal(TxtHLocation.Right, back.HeaderText.HLocation);
                Assert.Equal(new FlexFont("Courier New", 8f), back.NoteText.TextFont);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
