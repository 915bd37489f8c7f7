using System.Collections.Generic;

namespace QUADATO.Harness.Core.Collections
{
    /// <summary>
    /// A dictionary that holds a list of values under each key.
    /// </summary>
    public class DictionaryKeyList<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        /// <summary>
        /// Adds the value to the list of the key, creating the list when the key is new.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            if (!TryGetValue(key, out List<TValue> list))
            {
                list = new List<TValue>();
                Add(key, list);
            }
            list.Add(value);
        }
    }
}
