using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.Plugins
{
    /// <summary>
    /// Loads plug-in assemblies and creates the objects they provide.
    /// </summary>
    public static class DynamicLoader
    {
        /// <summary>
        /// Loads the assembly named by <paramref name="plugin"/> from <paramref name="folder"/> and
        /// returns a new instance of its first concrete class implementing <typeparamref name="T"/>;
        /// null when the file or such a class is missing.
        /// </summary>
        public static T GetPlugin<T>(PluginInfo plugin, string folder) where T : class
        {
            string path = Path.Combine(folder ?? string.Empty, plugin.Assembly);
            if (!File.Exists(path))
            {
                Log.Error("Plug-in '" + plugin.Name + "' not found: " + path);
                return null;
            }
            Assembly asm = Assembly.LoadFrom(path);
            Type type = asm.GetTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t));
            if (type == null)
            {
                Log.Error("Plug-in '" + plugin.Name + "' has no " + typeof(T).Name + ": " + path);
                return null;
            }
            return (T)Activator.CreateInstance(type, true);
        }
    }
}
