using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QUADATO.Harness.IO
{
    /// <summary>
    /// Basic file system operations on files and directories.
    /// </summary>
    public class FlexIOBase
    {
        /// <summary>Whether the directory exists.</summary>
        public static bool DirExists(string dir)
        {
            return Directory.Exists(dir);
        }

        /// <summary>Creates the directory (and its missing parents).</summary>
        public static void CreateDir(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>Whether the file exists.</summary>
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>Joins a directory and a name into a path.</summary>
        public static string BuildPath(string dir, string name)
        {
            return Path.Combine(dir, name);
        }

        /// <summary>Names (without directory) of the files in the directory; none when it does not exist.</summary>
        public static IEnumerable<string> GetFiles(string dir)
        {
            if (!Directory.Exists(dir))
            {
                return Enumerable.Empty<string>();
            }
            return Directory.GetFiles(dir).Select(Path.GetFileName).ToList();
        }

        /// <summary>
        /// Deletes the file if it exists; with <paramref name="force"/> a read-only file is deleted too.
        /// </summary>
        public static void DeleteFile(string path, bool force)
        {
            if (!File.Exists(path))
            {
                return;
            }
            if (force)
            {
                File.SetAttributes(path, FileAttributes.Normal);
            }
            File.Delete(path);
        }
    }
}
