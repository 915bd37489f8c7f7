using System;
using System.Collections.Generic;
using System.Globalization;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.LibEntities
{
    /// <summary>
    /// The pins of a part.
    /// </summary>
    [SerializedClass("pininfolist")]
    [Serializable]
    public class PinInfoList : List<PinInfo>
    {
        /// <summary>
        /// Adds a new pin with a new identifier, numbered by its connection point designation (1, 2, ...).
        /// </summary>
        public PinInfo AddEmptyItem()
        {
            var pin = new PinInfo { ID = Guid.NewGuid().ToString() };
            pin.ConnectionPointDesignations.Add((Count + 1).ToString(CultureInfo.InvariantCulture));
            Add(pin);
            return pin;
        }
    }
}
