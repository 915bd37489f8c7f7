/*
 * Decides whether a type counts as an item-wise collection or a dictionary and fills such
 * collections through reflection. IsCollection and GetDictionaryTypes both find the closed generic
 * interface through GetGenericInterface, and fall back to object items when none exists. Clear and
 * Add use the non-generic IList path for resizable lists and otherwise call the ICollection<T>
 * method built from itemType, so callers must pass the item type IsCollection reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Finds the item types of collections and adds read items to them.
    /// </summary>
    internal static class CollectionHelper
    {
        /// <summary>True for lists and other <c>ICollection&lt;T&gt;</c> types (not arrays, strings or dictionaries).</summary>
        public static bool IsCollection(Type type, out Type itemType)
        {
            itemType = null;
            // Arrays would otherwise match ICollection<T>, and IDictionary types would match
            // ICollection<KeyValuePair<K,V>>, so they are rejected before the interface lookup.
            if (type.IsArray || type == typeof(string) || typeof(IDictionary).IsAssignableFrom(type))
            {
                return false;
            }
            Type generic = GetGenericInterface(type, typeof(ICollection<>));
            if (generic != null)
            {
                itemType = generic.GetGenericArguments()[0];
                return true;
            }
            // A non-generic list such as ArrayList has no ICollection<T>, so its items are typed
            // as object.
            if (typeof(IList).IsAssignableFrom(type))
            {
                itemType = typeof(object);
                return true;
            }
            return false;
        }

        /// <summary>Removes all items of the collection.</summary>
        public static void Clear(object collection, Type itemType)
        {
            // The IsFixedSize check keeps fixed-size lists off the non-generic path, and they fall
            // through to ICollection<T>.Clear.
            if (collection is IList && !((IList)collection).IsFixedSize)
            {
                ((IList)collection).Clear();
                return;
            }
            if (collection is IDictionary)
            {
                ((IDictionary)collection).Clear();
                return;
            }
            // Resolving the method on the interface also reaches explicit implementations, but
            // itemType must be a T the collection implements or Invoke fails.
            Type generic = typeof(ICollection<>).MakeGenericType(itemType);
            generic.GetMethod("Clear").Invoke(collection, null);
        }

        /// <summary>Adds an item (converted to the item type) to the collection.</summary>
        public static void Add(object collection, Type itemType, object item)
        {
            // Conversion comes before either branch so the reflective Invoke gets an argument of
            // itemType.
            item = ValueConverter.Convert(item, itemType);
            if (collection is IList && !((IList)collection).IsFixedSize)
            {
                ((IList)collection).Add(item);
                return;
            }
            Type generic = typeof(ICollection<>).MakeGenericType(itemType);
            generic.GetMethod("Add").Invoke(collection, new[] { item });
        }

        /// <summary>The key and value types of a dictionary (object when not generic).</summary>
        public static void GetDictionaryTypes(Type type, out Type keyType, out Type valueType)
        {
            // Null for types without IDictionary<,>, such as Hashtable, giving object for both key
            // and value.
            Type generic = GetGenericInterface(type, typeof(IDictionary<,>));
            keyType = generic != null ? generic.GetGenericArguments()[0] : typeof(object);
            valueType = generic != null ? generic.GetGenericArguments()[1] : typeof(object);
        }

        /// <summary>
        /// An interface type does not list itself in GetInterfaces, so it is returned directly when
        /// it is the closed generic. A class implementing the definition for two Ts yields
        /// whichever GetInterfaces lists first.
        /// </summary>
        private static Type GetGenericInterface(Type type, Type definition)
        {
            if (type.IsInterface && type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == definition);
        }
    }
}
