using System;
using System.IO;
using System.IO.Compression;

namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Compresses binary data into text (GZip, then Base64) and back.
    /// </summary>
    public static class Zipper
    {
        /// <summary>The data compressed and written as Base64 text; null for null.</summary>
        public static string Compress64(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>The data of a text made by <see cref="Compress64"/>; null for null.</summary>
        public static byte[] Decompress64(string text)
        {
            if (text == null)
            {
                return null;
            }
            using (var input = new MemoryStream(Convert.FromBase64String(text)))
            using (var zip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
