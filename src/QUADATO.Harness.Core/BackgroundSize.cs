using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Size of the background (sheet) of a 2D drawing, in metres.
    /// </summary>
    [SerializedClass("bgsize")]
    [Serializable]
    public class BackgroundSize
    {
        /// <summary>
        /// The default size: an A3 sheet in landscape (0.42 m x 0.297 m).
        /// </summary>
        public static readonly Point3 DefaultSize = new Point3(0.42f, 0.297f, 0f);

        [Serialized("size")]
        private Point3 _size = DefaultSize;

        /// <summary>
        /// Width (X) and height (Y) of the background.
        /// </summary>
        public Point3 Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// True when the size is the default size.
        /// </summary>
        public bool IsDefaultSize()
        {
            return _size.X == DefaultSize.X && _size.Y == DefaultSize.Y;
        }

        /// <summary>
        /// Creates a copy of the size.
        /// </summary>
        public BackgroundSize Clone()
        {
            return new BackgroundSize { _size = _size };
        }
    }
}
