/*
 * Exports a renderable tree to a file in a chosen SymbolOutputFormat, with color, PDF/A and
 * background options.
 */
using QUADATO.Harness.Common;
using QUADATO.Harness.Graphics.NonInclude;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IExportSymbol : IExchange
    {
        /// <summary>
        /// showProgress is optional and defaults to true; as a C# default, that value is compiled
        /// into each call site.
        /// </summary>
        void Export(BaseRenderable_NI root, string destPath, SymbolOutputFormat format, bool colorCompatibleMode, bool pdfa, FlexColor backgroundColor, bool showProgress = true);
    }
}
