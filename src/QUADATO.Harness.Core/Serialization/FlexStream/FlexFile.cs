using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using QUADATO.Harness.Core.Serialization.Interfaces;

namespace QUADATO.Harness.Core.Serialization.FlexStream
{
    /// <summary>
    /// A Flex file opened for update: its chunks are read into memory when it is opened and written back
    /// in one piece when it is closed with saving.
    /// Layout: "FLEX", int format version, int <see cref="FlexStreamFileType"/>, then the chunk table
    /// (deflate-compressed unless the type is uncompressed): int count, and per chunk its name, its group
    /// (system or data), its length and its bytes.
    /// </summary>
    public class FlexFile : IFlexWriter, IDisposable
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("FLEX");
        private const int FormatVersion = 1;

        private class Chunk
        {
            public byte[] Data;
            public bool System;
        }

        private readonly Dictionary<string, Chunk> _chunks = new Dictionary<string, Chunk>();
        private readonly Dictionary<string, MemoryStream> _pending = new Dictionary<string, MemoryStream>();
        private readonly FlexStreamFileType _fileType;
        private readonly bool _readOnly;
        private readonly bool _ownsStream;
        private Stream _stream;
        private string _readingChunk;

        /// <summary>
        /// Opens the Flex file held in the stream (an empty stream gives an empty file).
        /// </summary>
        /// <param name="stream">Readable, seekable stream (writable unless read-only).</param>
        /// <param name="fileType">The kind of file, written when the file is saved.</param>
        /// <param name="readOnly">Never write the file back.</param>
        /// <param name="ownsStream">Close the stream when the file is closed.</param>
        public FlexFile(Stream stream, FlexStreamFileType fileType, bool readOnly, bool ownsStream)
        {
            _stream = stream;
            _fileType = fileType;
            _readOnly = readOnly;
            _ownsStream = ownsStream;
            if (stream.Length > 0)
            {
                stream.Position = 0;
                Load(stream);
            }
        }

        /// <summary>True when chunks were written or deleted since the file was opened or saved.</summary>
        public bool IsChanged { get; private set; }

        /// <inheritdoc />
        public bool IsFileClosed => _stream == null;

        /// <inheritdoc />
        public FlexHeaderEntry GetHeaderEntry(string name)
        {
            Chunk chunk;
            return name != null && _chunks.TryGetValue(name, out chunk) ? new FlexHeaderEntry(name, chunk.Data.Length, chunk.System) : null;
        }

        /// <inheritdoc />
        public IEnumerable<KeyValuePair<string, FlexHeaderEntry>> GetFlexHeaderEntries(bool system)
        {
            return _chunks.Where(kvp => kvp.Value.System == system)
                .Select(kvp => new KeyValuePair<string, FlexHeaderEntry>(kvp.Key, new FlexHeaderEntry(kvp.Key, kvp.Value.Data.Length, system)))
                .ToList();
        }

        /// <inheritdoc />
        public byte[] ReadChunk(string name)
        {
            Chunk chunk;
            return name != null && _chunks.TryGetValue(name, out chunk) ? chunk.Data : null;
        }

        /// <inheritdoc />
        public int BeginReadBuffer(string name)
        {
            _readingChunk = name;
            Chunk chunk;
            return name != null && _chunks.TryGetValue(name, out chunk) ? chunk.Data.Length : 0;
        }

        /// <inheritdoc />
        public void EndReadBuffer()
        {
            _readingChunk = null;
        }

        /// <inheritdoc />
        public void Write(string name, byte[] data, bool system)
        {
            CheckWritable();
            if (data == null)
            {
                if (_chunks.Remove(name))
                {
                    IsChanged = true;
                }
                return;
            }
            _chunks[name] = new Chunk { Data = (byte[])data.Clone(), System = system };
            IsChanged = true;
        }

        /// <inheritdoc />
        public void BeginUpdateChunk(string name, int length)
        {
            CheckWritable();
            _pending[name] = new MemoryStream(Math.Max(length, 0));
        }

        /// <inheritdoc />
        public void UpdateChunk(string name, byte[] buffer, int count)
        {
            MemoryStream ms;
            if (!_pending.TryGetValue(name, out ms))
            {
                throw new InvalidOperationException("BeginUpdateChunk was not called for chunk '" + name + "'.");
            }
            ms.Write(buffer, 0, count);
        }

        /// <inheritdoc />
        public void EndUpdateChunk(string name)
        {
            MemoryStream ms;
            if (!_pending.TryGetValue(name, out ms))
            {
                throw new InvalidOperationException("BeginUpdateChunk was not called for chunk '" + name + "'.");
            }
            _pending.Remove(name);
            _chunks[name] = new Chunk { Data = ms.ToArray(), System = false };
            IsChanged = true;
        }

        /// <summary>
        /// Writes all chunks back to the stream when they changed (never when read-only), then closes the file.
        /// </summary>
        public void Close(bool save)
        {
            if (_stream == null)
            {
                return;
            }
            if (save && !_readOnly && (IsChanged || _stream.Length == 0))
            {
                Save();
            }
            if (_ownsStream)
            {
                _stream.Dispose();
            }
            _stream = null;
            _pending.Clear();
        }

        /// <summary>Closes the file without saving.</summary>
        public void Dispose()
        {
            Close(false);
        }

        private void Save()
        {
            _stream.Position = 0;
            _stream.SetLength(0);
            var header = new BinaryWriter(_stream, Encoding.UTF8, true);
            header.Write(Magic);
            header.Write(FormatVersion);
            header.Write((int)_fileType);
            header.Flush();
            Stream body = IsCompressed(_fileType) ? new DeflateStream(_stream, CompressionLevel.Fastest, true) : _stream;
            using (var w = new BinaryWriter(body, Encoding.UTF8, true))
            {
                w.Write(_chunks.Count);
                foreach (KeyValuePair<string, Chunk> kvp in _chunks)
                {
                    w.Write(kvp.Key);
                    w.Write(kvp.Value.System);
                    w.Write(kvp.Value.Data.Length);
                    w.Write(kvp.Value.Data);
                }
            }
            if (body != _stream)
            {
                body.Dispose();
            }
            _stream.Flush();
            IsChanged = false;
        }

        private void Load(Stream stream)
        {
            var header = new BinaryReader(stream, Encoding.UTF8, true);
            byte[] magic = header.ReadBytes(Magic.Length);
            if (!magic.SequenceEqual(Magic))
            {
                throw new InvalidDataException("The file is not a Flex file.");
            }
            int version = header.ReadInt32();
            if (version > FormatVersion)
            {
                throw new InvalidDataException("Flex file format version " + version + " is not supported.");
            }
            var storedType = (FlexStreamFileType)header.ReadInt32();
            Stream body = IsCompressed(storedType) ? new DeflateStream(stream, CompressionMode.Decompress, true) : stream;
            using (var r = new BinaryReader(body, Encoding.UTF8, true))
            {
                int count = r.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    string name = r.ReadString();
                    bool system = r.ReadBoolean();
                    int length = r.ReadInt32();
                    _chunks[name] = new Chunk { Data = r.ReadBytes(length), System = system };
                }
            }
            if (body != stream)
            {
                body.Dispose();
            }
        }

        private void CheckWritable()
        {
            if (_stream == null)
            {
                throw new ObjectDisposedException("FlexFile", "The Flex file is closed.");
            }
            if (_readOnly)
            {
                throw new InvalidOperationException("The Flex file is opened read-only.");
            }
        }

        private static bool IsCompressed(FlexStreamFileType type)
        {
            return type == FlexStreamFileType.Instances;
        }
    }
}
