using System;

namespace QUADATO.Harness.Core.Settings
{
    /// <summary>
    /// Global settings of the application.
    /// </summary>
    [Serializable]
    public class GlobalSettings
    {
        /// <summary>
        /// Largest width (pixels) of an image saved from a scene.
        /// </summary>
        public int MaxImageWidth { get; set; } = 4096;

        /// <summary>
        /// Name of the handle that gives the width of a part.
        /// </summary>
        public string WidthHandleName { get; set; } = "W";
    }
}
