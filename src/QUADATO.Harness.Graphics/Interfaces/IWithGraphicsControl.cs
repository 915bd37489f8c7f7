using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.GraphicsControls;

namespace QUADATO.Harness.Graphics.Interfaces
{
    /// <summary>
    /// For an object that encapsulates an IGraphicControl instance and forwards to it
    /// (e. g. a LibEntity instance providing 3D data)
    /// </summary>
    public interface IWithGraphicsControl
    {
        /// <summary>
        /// The underlying IGraphicsControl instance of this object. Do not cache it; just call it (or use
        /// one of the methods of this class).
        /// </summary>
        IGraphicsControl GraphicsControl { get; }

        /// <summary>
        /// Should make sure that the GraphicsControl has been loaded. 
        /// Called <b>inside the LoadGraphics method</b>; it can hence <b>not</b> rely on function in the (accessible) GraphicsControl object.
        /// </summary>
        void EnsureLoaded();
    }
}
