using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Handles stream keys that no member carries any more (removed fields of older versions).
    /// </summary>
    public interface IVersionDeserializer
    {
        /// <summary>
        /// Registers a removed key: <paramref name="type"/> is the type of the old value (null: any),
        /// <paramref name="setter"/> receives the read value (null: the value is dropped),
        /// <paramref name="getter"/> gives a value that is still written under the key (null: nothing is written).
        /// </summary>
        void AddRemovedField(string key, Type type, Action<object> setter, Func<object> getter);

        /// <summary>True when the key is registered as removed.</summary>
        bool IsRemovedField(string key);

        /// <summary>The type registered for the removed key, or null.</summary>
        Type GetFieldType(string key);

        /// <summary>
        /// Passes a value read under a removed key to its setter. Returns false when the key is not registered.
        /// </summary>
        bool HandleField(string key, object value);

        /// <summary>The removed keys that are still written, with their current values.</summary>
        IEnumerable<KeyValuePair<string, object>> GetWrittenFields();
    }
}
