using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.Core.Collections
{
    /// <summary>
    /// Pairs of values that can be looked up from either side (first to second and second to first).
    /// </summary>
    public class DictionaryBidirectional<T> : IEnumerable<KeyValuePair<T, T>>
    {
        private readonly Dictionary<T, T> _forward = new Dictionary<T, T>();
        private readonly Dictionary<T, T> _backward = new Dictionary<T, T>();

        /// <summary>Adds the pair (first, second).</summary>
        public void Add(T first, T second)
        {
            _forward.Add(first, second);
            _backward[second] = first;
        }

        /// <summary>Whether a pair has <paramref name="first"/> as its first value.</summary>
        public bool ContainsFirst(T first)
        {
            return _forward.ContainsKey(first);
        }

        /// <summary>
        /// Gets the counterpart of a value: the second value when it is a first one, else the first value when it is a second one.
        /// </summary>
        public bool TryGet(T value, out T counterpart)
        {
            return _forward.TryGetValue(value, out counterpart) || _backward.TryGetValue(value, out counterpart);
        }

        /// <summary>Removes all pairs.</summary>
        public void Clear()
        {
            _forward.Clear();
            _backward.Clear();
        }

        /// <summary>Enumerates the pairs as (first, second).</summary>
        public IEnumerator<KeyValuePair<T, T>> GetEnumerator()
        {
            return _forward.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
