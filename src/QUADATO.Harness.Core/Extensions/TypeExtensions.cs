using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QUADATO.Harness.Core.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="Type"/>.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>Start of the names of the QUADATO Harness assemblies.</summary>
        public const string HARNESS_ASSEMBLY_PREFIX = "QUADATO.Harness";

        /// <summary>
        /// The types derived from <paramref name="baseType"/> (or implementing it, for an interface) in the loaded QUADATO Harness assemblies.
        /// </summary>
        public static IEnumerable<Type> GetDerivedHarnessTypes(this Type baseType)
        {
            var result = new List<Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name.StartsWith(HARNESS_ASSEMBLY_PREFIX, StringComparison.Ordinal)))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                result.AddRange(types.Where(t => t != baseType && baseType.IsAssignableFrom(t)));
            }
            return result;
        }
    }
}
