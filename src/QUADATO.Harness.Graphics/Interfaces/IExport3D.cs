using QUADATO.Harness.Common;
using QUADATO.Harness.Core.Exchange.Logger;
using QUADATO.Harness.Graphics.Renderables.Common;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Interfaces
{
    /// <summary>
    /// 3D export; the outcome is also exposed through OperationResult.
    /// </summary>
    public interface IExport3D : IExchange
    {
        /// <summary>
        /// Exporting a given scene using the actual configuration
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="name"></param>
        /// <param name="nodes"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        bool Export3DWithProgressBar(string filename, string name, IEnumerable<ExportNode> nodes, LoggerType type = LoggerType.Default);
        /// <summary>
        /// Same call without a progress bar; both use LoggerType.Default when no logger type is
        /// given.
        /// </summary>
        bool Export3D(string filename, string name, IEnumerable<ExportNode> nodes, LoggerType type = LoggerType.Default);
    }
}
