/*
 * Adds 3D view members: center planes with visibility and size, axis and cube visibility flags,
 * the 3D translate, rotate, scale and fold manipulators, and a setup call for the planes.
 */
using System.ComponentModel;
using QUADATO.Harness.Graphics.Renderables.Lib3D;

namespace QUADATO.Harness.Graphics.GraphicsControls
{
    /// <summary>
    /// IGraphicsControl3D interface for control centric functionality
    /// </summary>
    public interface IGraphicsControl3D
    {
        #region Area
        R3DCenterPlanes Planes { get; set; }

        /// <summary>
        /// DefaultValue is metadata for designers and serializers only; it does not set the
        /// property's starting value.
        /// </summary>
        [DefaultValue(true)]
        bool PlanesVisible { get; set; }
        float PlaneSize { get; set; }

        [DefaultValue(true)]
        bool AxisVisible { get; set; }

        [DefaultValue(true)]
        bool CubeVisible { get; set; }
        R3DTranslateManipulator Translate3DManipulator { get; set; }
        R3DRotateManipulator Rotation3DManipulator { get; set; }
        R3DScaleManipulator Scale3DManipulator { get; set; }
        R3DSimpleFoldManipulator SimpleFold3DManipulator { get; set; }
        #endregion
        void SetUpCenterPlanes();
    }
}
