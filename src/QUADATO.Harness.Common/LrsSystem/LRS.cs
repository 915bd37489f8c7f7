using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.LrsSystem
{
    /// <summary>
    /// Localised resource strings (LRS): texts of the user interface, found by section and key.
    /// A text that is missing falls back to the default the caller gives.
    /// </summary>
    public class LRS : Singleton<LRS>
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Creates the empty string table; use <see cref="Singleton{T}.Instance"/>.
        /// </summary>
        protected LRS()
        {
        }

        /// <summary>
        /// The text of <paramref name="key"/> in <paramref name="section"/>, or <paramref name="defaultText"/> when missing.
        /// </summary>
        public string this[string section, string key, string defaultText]
        {
            get
            {
                string text;
                return TryGet(section, key, out text) ? text : defaultText;
            }
        }

        /// <summary>
        /// The text of <paramref name="key"/> in the general section, or <paramref name="defaultText"/> when missing.
        /// </summary>
        public string this[string key, string defaultText]
        {
            get { return this[string.Empty, key, defaultText]; }
        }

        /// <summary>
        /// Tells whether <paramref name="section"/> holds a text for <paramref name="key"/>.
        /// </summary>
        public bool ContainsString(string section, string key)
        {
            string text;
            return TryGet(section, key, out text);
        }

        /// <summary>
        /// Tells whether the general section holds a text for <paramref name="key"/>.
        /// </summary>
        public bool ContainsString(string key)
        {
            return ContainsString(string.Empty, key);
        }

        private bool TryGet(string section, string key, out string text)
        {
            text = null;
            Dictionary<string, string> texts;
            return key != null
                && _sections.TryGetValue(section ?? string.Empty, out texts)
                && texts.TryGetValue(key, out text);
        }
    }
}
