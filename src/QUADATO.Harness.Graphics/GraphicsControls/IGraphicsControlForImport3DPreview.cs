using QUADATO.Harness.Graphics.Geometrics;
using QUADATO.Harness.Graphics.LoadContext;
using System;
using System.Drawing;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    /// <summary>
    /// Private interface for import control and 3d object to render into
    /// </summary>
    public interface IGraphicsControlForImport3DPreview : IGraphicsControl
    {
        /// <summary>
        /// Sets the loading context to be used (if set to null, all file related loading or parsing attempts will be aborted)
        /// </summary>
        void SetLoadingContext(LoadingContext loadingContext);

        /// <summary>
        /// Initalizes the control
        /// </summary>
        void Init();

        /// <summary>
        /// The currently loaded scene node
        /// </summary>
        SceneNode SceneNode { get; }

        /// <summary>
        /// Gets a preview image of the given node
        /// </summary>
        /// <param name="node">a node of the current scene node</param>
        /// <param name="width">prefered width to capture</param>
        /// <param name="height">prefered height to capture</param>
        /// <returns>The image</returns>
        Image GetPreviewImage(SceneNode node, Int32 width, Int32 height);
    }
}
