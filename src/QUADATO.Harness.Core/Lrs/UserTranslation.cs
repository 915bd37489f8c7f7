using System.Collections.Generic;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Core.Lrs
{
    /// <summary>
    /// The user's own translations of text keys, global or per section (such as "Nailboard"); they take precedence over the built-in texts.
    /// </summary>
    public class UserTranslation : Singleton<UserTranslation>
    {
        private readonly Dictionary<string, string> _global = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>Creates the empty translation set (use <see cref="Singleton{T}.Instance"/>).</summary>
        protected UserTranslation()
        {
        }

        /// <summary>The translation of the global key.</summary>
        public string this[string key]
        {
            get { return _global.TryGetValue(key, out string text) ? text : null; }
        }

        /// <summary>The translation of the key in the section.</summary>
        public string this[string section, string key]
        {
            get
            {
                return _sections.TryGetValue(section, out Dictionary<string, string> texts) && texts.TryGetValue(key, out string text)
                    ? text
                    : null;
            }
        }

        /// <summary>Whether the global key has a translation.</summary>
        public bool ContainsString(string key)
        {
            return key != null && _global.ContainsKey(key);
        }

        /// <summary>Whether the key has a translation in the section.</summary>
        public bool ContainsString(string section, string key)
        {
            return section != null && key != null && _sections.TryGetValue(section, out Dictionary<string, string> texts) && texts.ContainsKey(key);
        }

        /// <summary>Sets the translation of the key, in the section or globally when the section is null.</summary>
        public void Add(string section, string key, string text)
        {
            if (section == null)
            {
                _global[key] = text;
                return;
            }
            if (!_sections.TryGetValue(section, out Dictionary<string, string> texts))
            {
                texts = new Dictionary<string, string>();
                _sections.Add(section, texts);
            }
            texts[key] = text;
        }
    }
}
