// Stands in for the HOOPS renderer plug-in (QUADATO.Harness.Graphics.Hoops.dll), which is not rebuilt.
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Core.Graphicals;
using QUADATO.Harness.Graphics.GraphicsControls;
using QUADATO.Harness.Graphics.Interfaces;
using QUADATO.Harness.Graphics.Serializers;

namespace QUADATO.Harness.Graphics.Hoops
{
    /// <summary>
    /// Entry point of the plug-in, found by <c>GraphicCtrlLoader</c>: creates the library and the controls.
    /// </summary>
    public class HoopsGraphicsLoader : IGraphicsLoader
    {
        /// <summary>Registers the renderer's services: its library, the preview control and the compatibility serializer.</summary>
        public HoopsGraphicsLoader()
        {
            SimpleIoCContainer.Register<IGraphicsLibrary>(LifeDefinition.PerResolve, () => (IGraphicsLibrary)GraphicsLibrary.Instance);
            SimpleIoCContainer.Register<IGraphicsControlForImport3DPreview>(LifeDefinition.PerResolve,
                () => new HoopsGraphicsControl(GRAPHIC_CONTROL_TYPE.Type_3D_Lib));
            SimpleIoCContainer.Register<ICompatibilitySerializer>(LifeDefinition.Singleton, () => new HoopsCompatibilitySerializer());
        }

        /// <inheritdoc/>
        public IGraphicsControl LoadControl(GRAPHIC_CONTROL_TYPE type, DriverType driver, AntialiasingType antialias)
        {
            return new HoopsGraphicsControl(type);
        }

        /// <inheritdoc/>
        public GraphicsLibrary LoadLibrary()
        {
            return new HoopsGraphicsLibrary();
        }
    }
}
