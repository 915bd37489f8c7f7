/*
 * Adds 2D-specific members to a graphics view: a HELPER_TYPE setting with a change event, settable
 * clip, grip and link-line layers, and a z-order manager. It also holds the 2D rotate, translate,
 * scale and anchor manipulators, and read-only background and grid objects.
 */
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard;
using QUADATO.Harness.Core;
using System.Collections.Generic;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Operators;
using QUADATO.Harness.Common;
using QUADATO.Harness.IO;
using QUADATO.Harness.Graphics.Selection;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    public interface IGraphicsControl2D
    {
        /// <summary>
        /// Declared beside the settable HelperType property.
        /// </summary>
        event GrphCtrl2DHelperChanged HelperChanged;
        #region Area
        HELPER_TYPE HelperType { get; set; }
        IRenderable ClipPoints { get; set; }
        IRenderable GripPoints { get; set; }
        IRenderable LinkLines { get; set; }
        ZOrderManager ZOrderMng { get; }
        R2DRotateManipulator Rotation2DManipulator { get; set; }
        R2DTranslateManipulator Translate2DManipulator { get; set; }
        R2DScaleManipulator Scale2DManipulator { get; set; }
        R2DAnchorRotate AnchorRotate2DManipulator { get; set; }
        R2DAnchorShrink AnchorShrink2DManipulator { get; set; }
        #endregion

        void SetUpSupportsObjects();
        R2DBackground Background { get; }
        R2DGlobalGrid GlobalGrid { get; }
        R2DLocalRotateGrid LocalRotateGrid { get; }
        R2DLocalShrinkGrid LocalShrinkGrid { get; }

        /// <summary>
        /// Takes a List of IGrippable, written with its full namespace.
        /// </summary>
        void RefreshGrips(List<QUADATO.Harness.Graphics.Renderables.Lib2D.IGrippable> rndrs);
    }
}
