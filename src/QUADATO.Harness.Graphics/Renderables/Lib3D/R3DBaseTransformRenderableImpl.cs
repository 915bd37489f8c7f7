/*
 * Concrete transform renderable serialized as "r3_transf_impl". Its ManipulatorOrigin is a vector
 * kept in a private field; reading or setting it touches only that field and not the scene node.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib;
using System.Drawing;

namespace QUADATO.Harness.Graphics.Renderables.Lib3D
{
    [SerializedClass("r3_transf_impl")]
    public class R3DBaseTransformRenderableImpl : R3DBaseTransformRenderable, IR3DImportedGeometry
    {
        Vector3 _fakeTranslation;

        protected R3DBaseTransformRenderableImpl() { }

        public Vector3 ManipulatorOrigin
        {
            get
            {
                return _fakeTranslation;
            }
            set
            {
                _fakeTranslation = value;
            }
        }
    }
}
