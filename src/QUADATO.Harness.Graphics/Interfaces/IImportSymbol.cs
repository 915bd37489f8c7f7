/*
 * Imports a vector symbol from a 2D source, or from a 3D source with renderable parameters.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.Renderables;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IImportSymbol : IExchange
    {
        IImportedVectorSymbol Import2D(string sourcePaths);
        IImportedVectorSymbol Import3D(string sourcePath, IRenderableParams param);
    }
}
