/*
 * Maps types to the names stored in streams and back. GetName prefers a class tag, then uses
 * FullName for core-library types and the assembly-qualified name otherwise. Resolve tries class
 * tags first, then Type.GetType with callbacks that match loaded assemblies by simple name, then
 * searches loaded assemblies for the name with its assembly part removed. Results of the last two
 * steps, null included, are cached per name under a lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using QUADATO.Harness.Common.Persistence.Reflection;

namespace QUADATO.Harness.Common.Persistence.Serialization
{
    /// <summary>
    /// Names of types in a stream: the class tag of tagged types, else the type name; and the way back.
    /// </summary>
    internal static class TypeNames
    {
        /// <summary>
        /// Failed lookups are stored as null, so a missing type is not searched for again.
        /// </summary>
        private static readonly Dictionary<string, Type> _cache = new Dictionary<string, Type>();

        public static string GetName(Type type)
        {
            ClassSerializationInfo info = ClassSerializationInfoCollection.Instance.GetByType(type);
            if (info.ClassTag != null)
            {
                return info.ClassTag;
            }
            // Core-library types are resolvable by FullName alone, for example System.Int32, which
            // keeps stream names short.
            return type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName;
        }

        public static Type Resolve(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            ClassSerializationInfo info = ClassSerializationInfoCollection.Instance.GetByClassTag(name);
            if (info != null)
            {
                return info.Type;
            }
            lock (_cache)
            {
                Type type;
                if (_cache.TryGetValue(name, out type))
                {
                    return type;
                }
                // assemblies are matched by simple name, so a changed version number still resolves
                try
                {
                    // Exceptions raised by malformed names or the callbacks are turned into null,
                    // which sends the lookup on to the fallback search.
                    type = Type.GetType(name, FindAssembly, FindType, false);
                }
                catch (Exception)
                {
                    type = null;
                }
                if (type == null)
                {
                    // The first loaded assembly that holds the plain name wins.
                    string plain = StripAssembly(name);
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = a.GetType(plain, false);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                _cache[name] = type;
                return type;
            }
        }

        private static Type FindType(Assembly assembly, string name, bool ignoreCase)
        {
            // A name without an assembly part arrives with a null assembly and is looked up by
            // Type.GetType alone.
            return assembly != null ? assembly.GetType(name, false, ignoreCase) : Type.GetType(name, false, ignoreCase);
        }

        /// <summary>
        /// Version, culture and key are ignored. Assembly.Load is tried only when no loaded
        /// assembly matches, and a load failure returns null so the lookup does not throw.
        /// </summary>
        private static Assembly FindAssembly(AssemblyName name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.GetName().Name == name.Name)
                {
                    return a;
                }
            }
            try
            {
                return Assembly.Load(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Cuts the name at the first comma outside brackets, so generic arguments keep their
        /// assembly parts. For example, "N.Box`1[[N.Item, ItemLib]], BoxLib" becomes
        /// "N.Box`1[[N.Item, ItemLib]]".
        /// </summary>
        private static string StripAssembly(string name)
        {
            int depth = 0;
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '[')
                {
                    depth++;
                }
                else if (c == ']')
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    return name.Substring(0, i).Trim();
                }
            }
            return name;
        }
    }
}
