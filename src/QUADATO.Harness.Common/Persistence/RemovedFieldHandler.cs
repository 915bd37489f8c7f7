/*
 * Keeps, per key, the type, setter and getter of a value that an object no longer holds in a
 * member, so such data can still be read from and written to a stream. Keys are registered with
 * AddRemovedField before use. HandleField converts a read value to the registered type and hands
 * it to the setter. GetWrittenFields yields the getter values to be written back under the same
 * keys.
 */
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Keeps the removed keys of one object and passes their read values to the registered setters.
    /// </summary>
    public class RemovedFieldHandler : IVersionDeserializer
    {
        private class RemovedField
        {
            public Type Type;
            public Action<object> Setter;
            public Func<object> Getter;
        }

        private readonly Dictionary<string, RemovedField> _fields = new Dictionary<string, RemovedField>();

        /// <inheritdoc />
        public void AddRemovedField(string key, Type type, Action<object> setter, Func<object> getter)
        {
            // Assigning through the indexer means registering a key twice replaces the earlier
            // entry instead of throwing.
            _fields[key] = new RemovedField { Type = type, Setter = setter, Getter = getter };
        }

        /// <inheritdoc />
        public bool IsRemovedField(string key)
        {
            return key != null && _fields.ContainsKey(key);
        }

        /// <inheritdoc />
        public Type GetFieldType(string key)
        {
            RemovedField field;
            return key != null && _fields.TryGetValue(key, out field) ? field.Type : null;
        }

        /// <inheritdoc />
        public bool HandleField(string key, object value)
        {
            RemovedField field;
            if (key == null || !_fields.TryGetValue(key, out field))
            {
                return false;
            }
            if (field.Setter != null)
            {
                // The value is converted to the registered type before the setter sees it; with no
                // setter the key still counts as handled, so its value is read and dropped.
                field.Setter(ValueConverter.Convert(value, field.Type));
            }
            return true;
        }

        /// <inheritdoc />
        public IEnumerable<KeyValuePair<string, object>> GetWrittenFields()
        {
            foreach (var kvp in _fields)
            {
                if (kvp.Value.Getter != null)
                {
                    // Only keys with a getter are written, and each getter is called anew every
                    // time the sequence is enumerated.
                    yield return new KeyValuePair<string, object>(kvp.Key, kvp.Value.Getter());
                }
            }
        }
    }
}
