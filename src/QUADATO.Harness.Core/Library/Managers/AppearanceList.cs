using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Managers;

namespace QUADATO.Harness.Core.Library.Managers
{
    /// <summary>
    /// The appearances used by a library entity.
    /// </summary>
    [SerializedClass("applist")]
    [Serializable]
    public class AppearanceList : List<AppearanceUsage>
    {
        /// <summary>Creates an empty list.</summary>
        public AppearanceList()
        {
        }

        /// <summary>Creates the list with the given usages.</summary>
        public AppearanceList(IEnumerable<AppearanceUsage> usages) : base(usages)
        {
        }
    }
}
