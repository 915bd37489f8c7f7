using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Sequence and dictionary helpers.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The sequence, or an empty one when it is null.
        /// </summary>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// Runs <paramref name="action"/> on each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The items that are not null.
        /// </summary>
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(x => x != null);
        }

        /// <summary>
        /// The items for which <paramref name="predicate"/> is false.
        /// </summary>
        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Where(x => !predicate(x));
        }

        /// <summary>
        /// The items that are not of the given type (or derived from it).
        /// </summary>
        public static IEnumerable<T> WhereNotIsType<T>(this IEnumerable<T> source, Type type)
        {
            return source.Where(x => x == null || !type.IsInstanceOfType(x));
        }

        /// <summary>
        /// The items whose type is exactly <typeparamref name="T"/> (not derived from it).
        /// </summary>
        public static IEnumerable<T> ExactType<T>(this System.Collections.IEnumerable source)
        {
            return source.OfType<T>().Where(x => x.GetType() == typeof(T));
        }

        /// <summary>
        /// The only item, or the default value when there are none or several (where
        /// <see cref="Enumerable.SingleOrDefault{T}(IEnumerable{T})"/> would throw).
        /// </summary>
        public static T SingleOrDefaultSafe<T>(this IEnumerable<T> source)
        {
            T result = default(T);
            int count = 0;
            foreach (T item in source)
            {
                if (++count > 1)
                {
                    return default(T);
                }
                result = item;
            }
            return result;
        }

        /// <summary>
        /// Tells whether the sequence has exactly <paramref name="count"/> items (reads at most one more).
        /// </summary>
        public static bool CountIs<T>(this IEnumerable<T> source, int count)
        {
            return source.Take(count + 1).Count() == count;
        }

        /// <summary>
        /// Tells whether the sequence has <paramref name="count"/> items or more (reads at most that many).
        /// </summary>
        public static bool CountAtLeast<T>(this IEnumerable<T> source, int count)
        {
            return source.Take(count).Count() == count;
        }

        /// <summary>
        /// The items and, depth first after each one, all items reached through <paramref name="children"/>.
        /// </summary>
        public static IEnumerable<T> SelectRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
        {
            foreach (T item in source.EmptyIfNull())
            {
                yield return item;
                foreach (T child in children(item).SelectRecursive(children))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Adds <paramref name="values"/> to the list kept under <paramref name="key"/>, creating it when missing.
        /// </summary>
        public static void KeyListSafeAdd<TKey, TValue>(this IDictionary<TKey, List<TValue>> dictionary, TKey key, IEnumerable<TValue> values)
        {
            List<TValue> list;
            if (!dictionary.TryGetValue(key, out list))
            {
                list = new List<TValue>();
                dictionary[key] = list;
            }
            list.AddRange(values);
        }

        /// <summary>
        /// A copy of the dictionary sorted by its keys.
        /// </summary>
        public static SortedDictionary<TKey, TValue> ToSortedDictionary<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return new SortedDictionary<TKey, TValue>(dictionary);
        }
    }
}
