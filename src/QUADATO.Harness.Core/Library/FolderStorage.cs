/*
 * Stores library parts as folders on disk, with one sub-folder per part identifier and one file
 * per chunk. Opening a part yields an integer file id from GetFid, which keeps maps in both
 * directions, so reopening a part returns the same id for the life of the instance. Part
 * identifiers and chunk names become file names through EncodeName, and DecodeName reverses that
 * when chunks are listed. A chunk is written in one call with StorageSaveImmediately, or in pieces
 * between StorageBeginSave and StorageEndSave. Those pieces are buffered in memory until the end
 * call writes the file, and StorageClose drops any buffers left unfinished.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Interfaces;
using QUADATO.Harness.Core.Serialization.Managers;

namespace QUADATO.Harness.Core.Library
{
    /// <summary>
    /// A part library storage kept in a folder on disk: each part has a sub-folder named after its <see cref="GUIDVer"/>,
    /// each chunk of the part is a file in it. Writes go to disk at once (there is no cache).
    /// </summary>
    public class FolderStorage : IStorage, IStorageWithFidMap
    {
        private readonly string _rootFolder;
        private readonly Dictionary<int, GUIDVer> _parts = new Dictionary<int, GUIDVer>();
        private readonly Dictionary<GUIDVer, int> _fids = new Dictionary<GUIDVer, int>();
        /// <summary>
        /// Partial chunks keyed by GetSaveKey ("fid|name"). This class owns each stream until
        /// StorageEndSave writes it or StorageClose disposes it.
        /// </summary>
        private readonly Dictionary<string, MemoryStream> _chunksBeingSaved = new Dictionary<string, MemoryStream>();
        /// <summary>
        /// Ids are pre-incremented from zero, so the first is 1 and none can equal the -1 that
        /// StorageOpenRead returns.
        /// </summary>
        private int _lastFid;

        /// <summary>
        /// Opens the storage in the folder, creating the folder when it does not exist.
        /// </summary>
        public FolderStorage(string rootFolder)
        {
            _rootFolder = rootFolder;
            Directory.CreateDirectory(rootFolder);
        }

        /// <inheritdoc />
        public int StorageOpenRead(GUIDVer part)
        {
            // A missing part folder gives -1 without creating anything or allocating an id.
            if (!Directory.Exists(GetPartFolder(part)))
            {
                return -1;
            }
            return GetFid(part);
        }

        /// <inheritdoc />
        public int StorageOpenWrite(GUIDVer part)
        {
            Directory.CreateDirectory(GetPartFolder(part));
            return GetFid(part);
        }

        /// <summary>
        /// Closes the file id: chunks still being written in parts are dropped. Other changes are already on disk.
        /// </summary>
        public void StorageClose(int fid, bool commit = false)
        {
            // The trailing "|" keeps fid 1 from matching keys of fid 12, such as "12|name".
            string prefix = fid + "|";
            // The keys are copied with ToList first because the dictionary cannot change while it
            // is being enumerated.
            foreach (string key in _chunksBeingSaved.Keys.Where(k => k.StartsWith(prefix)).ToList())
            {
                _chunksBeingSaved[key].Dispose();
                _chunksBeingSaved.Remove(key);
            }
        }

        /// <inheritdoc />
        public GUIDVer GetGuidVerFromFid(int fid)
        {
            return _parts.TryGetValue(fid, out GUIDVer part) ? part : GUIDVer.Empty;
        }

        /// <inheritdoc />
        public byte[] StorageGetDataBuffer(int fid, string name, bool permanentOnly = false)
        {
            string path = GetChunkPath(fid, name);
            // Both an unknown fid, which gives a null path, and a missing chunk file give null.
            return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        /// <inheritdoc />
        public Dictionary<string, byte[]> StorageGetDataBuffers(int fid, IEnumerable<string> names, bool permanentOnly)
        {
            var result = new Dictionary<string, byte[]>();
            foreach (string name in names)
            {
                // A name that repeats is read once.
                if (!result.ContainsKey(name))
                {
                    result.Add(name, StorageGetDataBuffer(fid, name, permanentOnly));
                }
            }
            return result;
        }

        /// <summary>
        /// Names of the chunks of the part; the cached ones are none, as everything is saved at once.
        /// </summary>
        public IEnumerable<string> StorageGetAllChunks(int fid, bool cached = false)
        {
            // A cached listing is always empty, because nothing is held back from disk.
            if (cached || !_parts.TryGetValue(fid, out GUIDVer part) || !Directory.Exists(GetPartFolder(part)))
            {
                return new List<string>();
            }
            return Directory.GetFiles(GetPartFolder(part)).Select(p => DecodeName(Path.GetFileName(p))).ToList();
        }

        /// <inheritdoc />
        public void StorageFillAllChunks(int fid, ref FlexMemoryStream data, ref Dictionary<string, PositionInfo> positions)
        {
            data = new FlexMemoryStream();
            positions = new Dictionary<string, PositionInfo>();
            foreach (string name in StorageGetAllChunks(fid))
            {
                byte[] bytes = StorageGetDataBuffer(fid, name);
                // Offsets accumulate in order. Chunks of 3 and 5 bytes get (0, 3) and (3, 5).
                positions[name] = new PositionInfo((int)data.Position, bytes.Length);
                data.Write(bytes, 0, bytes.Length);
            }
            // The stream is rewound so the caller reads from the first chunk.
            data.Position = 0;
        }

        /// <inheritdoc />
        public void StorageSaveImmediately(int fid, string name, byte[] data, bool permanent)
        {
            string path = GetChunkPath(fid, name);
            // Null data deletes the chunk file instead of writing an empty one.
            if (data == null)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return;
            }
            File.WriteAllBytes(path, data);
        }

        /// <inheritdoc />
        public void StorageBeginSave(int fid, string name, int size)
        {
            string key = GetSaveKey(fid, name);
            if (_chunksBeingSaved.TryGetValue(key, out MemoryStream old))
            {
                old.Dispose();
            }
            // The size is only the initial capacity, and a negative size becomes 0. The stream
            // still grows past it.
            _chunksBeingSaved[key] = new MemoryStream(size > 0 ? size : 0);
        }

        /// <inheritdoc />
        public void StorageSave(int fid, string name, byte[] buffer, int count)
        {
            // StorageBeginSave must come first. Otherwise the dictionary indexer throws
            // KeyNotFoundException.
            _chunksBeingSaved[GetSaveKey(fid, name)].Write(buffer, 0, count);
        }

        /// <inheritdoc />
        public void StorageEndSave(int fid, string name)
        {
            string key = GetSaveKey(fid, name);
            using (MemoryStream chunk = _chunksBeingSaved[key])
            {
                // The buffer is removed before the write, so it is gone even if writing fails. The
                // using block disposes it either way.
                _chunksBeingSaved.Remove(key);
                StorageSaveImmediately(fid, name, chunk.ToArray(), true);
            }
        }

        private int GetFid(GUIDVer part)
        {
            if (!_fids.TryGetValue(part, out int fid))
            {
                fid = ++_lastFid;
                _fids.Add(part, fid);
                _parts.Add(fid, part);
            }
            return fid;
        }

        private string GetPartFolder(GUIDVer part)
        {
            return Path.Combine(_rootFolder, EncodeName(part.ToString()));
        }

        private string GetChunkPath(int fid, string name)
        {
            return _parts.TryGetValue(fid, out GUIDVer part) ? Path.Combine(GetPartFolder(part), EncodeName(name)) : null;
        }

        private static string GetSaveKey(int fid, string name)
        {
            return fid + "|" + name;
        }

        /// <summary>
        /// Makes a file name of a chunk name: letters, digits, '-', '_' and '.' stay, other characters become %XX per UTF-8 byte.
        /// </summary>
        private static string EncodeName(string name)
        {
            var sb = new StringBuilder();
            foreach (char c in name)
            {
                // Other characters are escaped per UTF-8 byte. "a b" becomes "a%20b".
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.')
                {
                    sb.Append(c);
                }
                else
                {
                    foreach (byte b in Encoding.UTF8.GetBytes(c.ToString()))
                    {
                        sb.Append('%').Append(b.ToString("X2"));
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The chunk name of a file name made by <see cref="EncodeName"/>.
        /// </summary>
        private static string DecodeName(string fileName)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < fileName.Length; i++)
            {
                // A '%' needs at least two more characters after it, and those two are read as a
                // hex byte. Bytes are collected first so that multi-byte UTF-8 sequences join back
                // into one character at the end.
                if (fileName[i] == '%' && i + 2 < fileName.Length)
                {
                    bytes.Add(System.Convert.ToByte(fileName.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.AddRange(Encoding.UTF8.GetBytes(fileName[i].ToString()));
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
