/*
 * A SceneNodeSerializer backed by one IFlexWriter, where resource names are entries in the file
 * header. Writes and reads wrap the writer in per-name stream objects. Lookups, listing and
 * existence checks cast the writer to IFlexFile to inspect header entries. The shared operations
 * delegate to the plain ones, so both kinds use the same entries.
 */
using System.Collections.Generic;
using System.IO;
using QUADATO.Harness.Core.Serialization.Interfaces;
using QUADATO.Harness.Graphics.Serializers.Implementation;
using System.Linq;

namespace QUADATO.Harness.Graphics.Serializers.Implementation
{
    internal class WriterSceneNodeSerializer : SceneNodeSerializer
    {
        private readonly IFlexWriter _writer;

        internal WriterSceneNodeSerializer(IFlexWriter writer, string prefix) : base(prefix)
        {
            _writer = writer;
        }

        protected override Stream GetWriteStream(string name)
        {
            return (new SerializerIFileStreamWR(_writer, name));
        }

        protected override Stream GetReadStream(string name)
        {
            // A read stream is only created when the header already has an entry for this name;
            // otherwise the caller gets null.
            var header = ((IFlexFile) _writer).GetHeaderEntry(name);
            if (header != null)
                return new SerializerIFileStreamRO(_writer, name);

            return null;
        }

        protected override Stream GetSharedWriteStream(string name)
        {
            return GetWriteStream(name);
        }

        protected override IEnumerable<string> GetAllResourceNames()
        {
            if (_writer == null)
                return Enumerable.Empty<string>();
            // Combines the entry keys from both header queries, those for false first and then
            // those for true.
            return
                ((IFlexFile)_writer).GetFlexHeaderEntries(false)
                    .Concat(((IFlexFile)_writer).GetFlexHeaderEntries(true))
                    .Select(kvp => kvp.Key);
        }

        protected override void FreeResource(string name)
        {
            // Freeing writes null content under the name. With no writer it does nothing.
            _writer?.Write(name, null, false);
        }
	
        protected override Stream GetSharedReadStream(string name)
        {
            return (GetReadStream(name));
        }

        protected override bool SharedResourceExists(string name)
        {
            // Existence depends only on the header entry, not on the stored data.
            return (((IFlexFile)_writer).GetHeaderEntry(name) != null);
        }
    }
}
