using System.Globalization;
using System.Text;

namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Information about the application: the compatibility version of the saved renderables.
    /// </summary>
    public static class ApplicationInfo
    {
        /// <summary>
        /// Compatibility version of the saved renderables and scene nodes. Files with a higher version
        /// are newer than this application. (Version 9000 wrote handle styles that are dropped on load.)
        /// </summary>
        private const int CompatibilityRndrVersionValue = 9100;

        /// <summary>
        /// The compatibility version as a number.
        /// </summary>
        public static int CompatibilityRndrVersionInt
        {
            get { return CompatibilityRndrVersionValue; }
        }

        /// <summary>
        /// The compatibility version as the ASCII digits written to the "version" chunk of a file.
        /// </summary>
        public static byte[] CompatibilityRndrVersion
        {
            get { return Encoding.ASCII.GetBytes(CompatibilityRndrVersionValue.ToString(CultureInfo.InvariantCulture)); }
        }
    }
}
