using System.Collections.Generic;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// A composition of a library assembly: the connection points it offers.
    /// </summary>
    public class Composition
    {
        /// <summary>Connection points of the composition.</summary>
        public List<ConnPoint> ConnPoints { get; } = new List<ConnPoint>();
    }
}
