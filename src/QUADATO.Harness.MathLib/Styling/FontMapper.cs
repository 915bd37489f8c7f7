using System;
using System.Collections.Generic;
using System.Drawing;

namespace QUADATO.Harness.MathLib.Styling
{
    /// <summary>
    /// Maps fonts to fonts that the system can draw.
    /// </summary>
    public static class FontMapper
    {
        private static readonly Dictionary<string, bool> _installed = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The font to draw <paramref name="text"/> with: the given font when its family is installed,
        /// else the default family at the same size. An empty text needs no mapping.
        /// </summary>
        public static FlexFont MapFont(FlexFont font, string text)
        {
            if (string.IsNullOrEmpty(text) || IsInstalled(font.FamilyName)) return font;
            return new FlexFont(FlexFont.DefaultFamilyName, font.Size);
        }

        private static bool IsInstalled(string familyName)
        {
            if (string.IsNullOrEmpty(familyName)) return false;
            lock (_installed)
            {
                bool installed;
                if (!_installed.TryGetValue(familyName, out installed))
                {
                    // GDI+ silently substitutes a missing family: the name tells whether it did.
                    using (var f = new Font(familyName, 10f))
                    {
                        installed = string.Equals(f.Name, familyName, StringComparison.OrdinalIgnoreCase);
                    }
                    _installed[familyName] = installed;
                }
                return installed;
            }
        }
    }
}
