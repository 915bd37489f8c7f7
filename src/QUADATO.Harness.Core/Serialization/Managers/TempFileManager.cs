using System;
using System.IO;

namespace QUADATO.Harness.Core.Serialization.Managers
{
    /// <summary>
    /// Temporary files of the application (in the QUADATO folder of the user's temp directory).
    /// </summary>
    public static class TempFileManager
    {
        /// <summary>The folder of the temporary files (created when missing).</summary>
        public static string TempDirectory
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "QUADATO");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>A new unique path in the temp folder with the given extension (the file is not created).</summary>
        public static string GenerateTempFileName(string extension)
        {
            string name = Guid.NewGuid().ToString("N");
            if (!string.IsNullOrEmpty(extension))
            {
                name += "." + extension.TrimStart('.');
            }
            return Path.Combine(TempDirectory, name);
        }

        /// <summary>Creates a new empty temporary file, open for reading and writing; it is deleted when the stream is closed.</summary>
        public static Stream CreateTempFile()
        {
            return new FileStream(GenerateTempFileName("tmp"), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 0x1000, FileOptions.DeleteOnClose);
        }
    }
}
