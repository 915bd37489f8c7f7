using System;

namespace QUADATO.Harness.Common.Persistence
{
    /// <summary>
    /// Extension methods of the persistence framework.
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Registers a removed key on the object's handler (see <see cref="IVersionDeserializer.AddRemovedField"/>).
        /// </summary>
        public static void AddRemovedField(this IWithRemovedFields obj, string key, Type type, Action<object> setter = null, Func<object> getter = null)
        {
            obj.RemovedFieldHandler?.AddRemovedField(key, type, setter, getter);
        }
    }
}
