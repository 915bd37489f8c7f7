namespace QUADATO.Harness.Common.Plugins
{
    /// <summary>
    /// Names a plug-in: the file of its assembly and its display name.
    /// </summary>
    public class PluginInfo
    {
        /// <summary>
        /// Creates the description of a plug-in.
        /// </summary>
        /// <param name="assembly">File name of the plug-in assembly, e.g. "QUADATO.Harness.Graphics.Hoops.dll".</param>
        /// <param name="name">Display name of the plug-in.</param>
        public PluginInfo(string assembly, string name)
        {
            Assembly = assembly;
            Name = name;
        }

        /// <summary>
        /// File name of the plug-in assembly.
        /// </summary>
        public string Assembly { get; private set; }

        /// <summary>
        /// Display name of the plug-in.
        /// </summary>
        public string Name { get; private set; }
    }
}
