using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Core.Collections
{
    /// <summary>
    /// A list of GUIDs.
    /// </summary>
    [Serializable]
    public class GuidList : List<Guid>
    {
        /// <summary>Creates an empty list.</summary>
        public GuidList()
        {
        }

        /// <summary>Creates the list with the given GUIDs.</summary>
        public GuidList(IEnumerable<Guid> items) : base(items)
        {
        }
    }
}
