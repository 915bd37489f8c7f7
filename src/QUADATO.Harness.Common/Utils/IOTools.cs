using System;
using System.IO;

namespace QUADATO.Harness.Common.Utils
{
    /// <summary>
    /// File system helpers.
    /// </summary>
    public static class IOTools
    {
        /// <summary>
        /// Joins a folder and a file name into a path.
        /// </summary>
        public static string Build(string dir, string name)
        {
            return Path.Combine(dir ?? string.Empty, name);
        }

        /// <summary>
        /// The folder part of a path.
        /// </summary>
        public static string GetDir(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Tells whether the folder exists.
        /// </summary>
        public static bool DirExists(string dir)
        {
            return Directory.Exists(dir);
        }

        /// <summary>
        /// Creates the folder (and its missing parents).
        /// </summary>
        public static void CreateDirectory(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Tells whether the file exists.
        /// </summary>
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Time of the last change of the file.
        /// </summary>
        public static DateTime GetLastModifiedDate(string path)
        {
            return File.GetLastWriteTime(path);
        }
    }
}
