using System.Collections.Generic;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// The pin mapping of a library assembly: the identifier of the connection point each pin is mapped to, by pin identifier.
    /// </summary>
    public class AsmMpList : Dictionary<string, string>
    {
    }
}
