using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// A collection that can be listed in a report and tells when its data change.
    /// </summary>
    public interface IReportable<T>
    {
        /// <summary>The reported items.</summary>
        IEnumerable<T> Iterator { get; }

        /// <summary>Occurs when the data change.</summary>
        event EventHandler DataChanged;
    }
}
