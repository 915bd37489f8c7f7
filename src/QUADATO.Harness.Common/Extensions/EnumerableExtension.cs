using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Sequence and dictionary helpers.
    /// </summary>
    public static class EnumerableExtension
    {
        /// <summary>
        /// A new list of the items, each cast to <typeparamref name="T"/>.
        /// </summary>
        public static List<T> ToList<T>(System.Collections.IEnumerable source)
        {
            return source.Cast<T>().ToList();
        }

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
        /// A sequence holding just <paramref name="item"/>.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// Tells whether the sequence has no items.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>
        /// Tells whether the sequence is null or has no items.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// Tells whether the sequence has at least one item.
        /// </summary>
        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        /// <summary>
        /// The items without the first <paramref name="fromStart"/> and the last <paramref name="fromEnd"/> ones.
        /// </summary>
        public static IEnumerable<T> Skip<T>(this IEnumerable<T> source, int fromStart, int fromEnd)
        {
            List<T> list = source.ToList();
            return list.Skip(fromStart).Take(Math.Max(0, list.Count - fromStart - fromEnd));
        }

        /// <summary>
        /// The items, keeping only the first one of those with the same key.
        /// </summary>
        public static IEnumerable<T> Distinct<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (T item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Adds the items to the collection.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// A read-only copy of the collection.
        /// </summary>
        public static ReadOnlyCollection<T> AsReadOnly<T>(this ICollection<T> collection)
        {
            return new ReadOnlyCollection<T>(collection.ToList());
        }

        /// <summary>
        /// The value kept under <paramref name="key"/>, or the default value when the key is missing.
        /// </summary>
        public static TValue TryGet<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }

        /// <summary>
        /// Sets the value of each key of <paramref name="pairs"/>, adding the missing keys.
        /// </summary>
        public static void SetRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            foreach (KeyValuePair<TKey, TValue> pair in pairs)
            {
                dictionary[pair.Key] = pair.Value;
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
