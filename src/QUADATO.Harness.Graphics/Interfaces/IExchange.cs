/*
 * Shared base of the import and export interfaces here, exposing an ExchangeResult.
 */
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Graphics.Interfaces
{
    public interface IExchange
    {
        Core.Exchange.ExchangeResult OperationResult { get; }
    }
}
