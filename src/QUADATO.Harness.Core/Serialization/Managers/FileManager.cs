using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using QUADATO.Harness.Common.Persistence.Serialization;
using QUADATO.Harness.Core.Serialization.FlexStream;
using QUADATO.Harness.Core.Serialization.Interfaces;

namespace QUADATO.Harness.Core.Serialization.Managers
{
    /// <summary>
    /// Entry points of the persistence framework: objects to bytes and back, and Flex files.
    /// </summary>
    public static class FileManager
    {
        /// <summary>Serializes the object graph to bytes (binary format).</summary>
        public static byte[] SerializeObject(object obj)
        {
            return Serializer.Serialize(obj, SerializeFormat.Binary);
        }

        /// <summary>Reads an object graph from bytes written by <see cref="SerializeObject"/>; null for null or empty data.</summary>
        public static object DeserializeObject(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            return Serializer.Deserialize(data, SerializeFormat.Binary);
        }

        /// <summary>
        /// Opens (or creates) the Flex file at <paramref name="path"/> for update (others may open it too, for
        /// example several loaders of one library part). While another process locks
        /// the file, opening is retried for <paramref name="lockTimeout"/> milliseconds; returns null when the
        /// file cannot be opened.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="fileType">Kind of the file.</param>
        /// <param name="readOnly">Open for reading only: the file is never written back.</param>
        /// <param name="bufferSize">Buffer size of the file stream.</param>
        /// <param name="lockTimeout">Milliseconds to wait for a locked file.</param>
        public static IFlexWriter OpenUpdate(string path, FlexStreamFileType fileType, bool readOnly = false, int bufferSize = 0x1000, float lockTimeout = 0f)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!readOnly && !string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var watch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    FileStream fs = readOnly
                        ? new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, Math.Max(bufferSize, 1))
                        : new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite, Math.Max(bufferSize, 1));
                    try
                    {
                        return new FlexFile(fs, fileType, readOnly, true);
                    }
                    catch
                    {
                        fs.Dispose();
                        throw;
                    }
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
                catch (IOException)
                {
                    if (watch.ElapsedMilliseconds >= lockTimeout)
                    {
                        return null;
                    }
                    Thread.Sleep(20);
                }
                catch (UnauthorizedAccessException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Opens the Flex file held in the stream for update (an empty stream gives a new file).
        /// The stream is closed by <see cref="FinalizeWriterStream"/>.
        /// </summary>
        public static IFlexWriter OpenUpdate(Stream stream, FlexStreamFileType fileType)
        {
            if (stream == null)
            {
                return null;
            }
            return new FlexFile(stream, fileType, !stream.CanWrite, true);
        }

        /// <summary>
        /// Closes a Flex file opened by <c>OpenUpdate</c>; when <paramref name="save"/>, its changed chunks are written back first.
        /// </summary>
        public static void FinalizeWriterStream(IFlexWriter writer, bool save = true)
        {
            var file = writer as FlexFile;
            if (file != null)
            {
                file.Close(save);
            }
            else
            {
                (writer as IDisposable)?.Dispose();
            }
        }
    }
}
