using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Props.Collections
{
    /// <summary>
    /// A list of properties, e.g. the user-defined properties of a scene node.
    /// </summary>
    [SerializedClass("proplist")]
    [Serializable]
    public class PropertyList : List<Property>
    {
        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public PropertyList()
        {
        }

        /// <summary>
        /// True when the list holds no property.
        /// </summary>
        public bool IsEmpty()
        {
            return Count == 0;
        }
    }
}
