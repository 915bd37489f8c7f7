/*
 * Combines the imported sub-symbol, fill and line-graph contracts, and adds a marker symbol with
 * its size and visibility.
 */
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;

namespace QUADATO.Harness.Graphics.Renderables.Common
{
    public interface IImportedVectorGraphicsRenderable : IImportedVectorSubSymbol, IFillableRenderable, I2DFillingExportable, ILineGraphTypeRenderable
    {
        MSymbol MarkerSymbol { get; set; }
        float MarkerSize { get; set; }
        bool MarkerVisible { get; set; }
    }
}
