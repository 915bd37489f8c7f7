using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// Old identifier to new identifier pairs made while renumbering objects.
    /// </summary>
    public class RenumberDictionary : Dictionary<Guid, Guid>
    {
        /// <summary>
        /// Gives <paramref name="item"/> a new identifier and records the old-to-new pair.
        /// </summary>
        public void RenumberItem(IRenumberableG item)
        {
            Guid newId = Guid.NewGuid();
            this[item.ID] = newId;
            item.ID = newId;
        }
    }
}
