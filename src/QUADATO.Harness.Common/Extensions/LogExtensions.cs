using System;
using System.Linq;
using QUADATO.Harness.Common.Interfaces;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Life-cycle tracing of objects to the log (finest detail level).
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Logs that the object was created.
        /// </summary>
        public static void LogConstructor(this object obj)
        {
            Log.WriteSuperVerbose("Constructor: " + obj.GetObjectIdentifier());
        }

        /// <summary>
        /// Logs that the object was disposed.
        /// </summary>
        public static void LogDispose(this object obj)
        {
            Log.WriteSuperVerbose("Dispose: " + obj.GetObjectIdentifier());
        }

        /// <summary>
        /// Logs that the object was finalized by the garbage collector (without being disposed).
        /// </summary>
        public static void LogFinalizer(this object obj)
        {
            Log.WriteSuperVerbose("Finalizer: " + obj.GetObjectIdentifier());
        }

        /// <summary>
        /// Logs a call of the object's method with its arguments.
        /// </summary>
        public static void LogMethodCall(this object obj, string method, params object[] args)
        {
            string arguments = string.Join(", ", (args ?? new object[0]).Select(a => a.ToStringEx("null")));
            Log.WriteSuperVerbose("Call: " + obj.GetObjectIdentifier() + "." + method + "(" + arguments + ")");
        }

        /// <summary>
        /// Logs that the object's identifier changes to <paramref name="newId"/>.
        /// </summary>
        public static void LogIDChanged(this IIdentifiableG obj, Guid newId)
        {
            Log.WriteSuperVerbose("ID changed: " + obj.GetObjectIdentifier() + " from " + obj.ID + " to " + newId);
        }
    }
}
