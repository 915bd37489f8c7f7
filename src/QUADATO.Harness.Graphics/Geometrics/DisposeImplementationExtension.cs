using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Geometrics
{
    public static class DisposeImplementationExtension
    {
        /// <summary>
        /// Does nothing when no delegate is set. The delegate receives the object itself and is
        /// cleared afterwards, so it cannot run twice.
        /// </summary>
        public static void ExecuteDisposeImplementation(this IDisposeImplementation obj, bool disposing)
        {
            if (obj.DisposeImplementation == null)
            {
                return;
            }
            if (!disposing)
            {
                obj.LogMethodCall("Finalizer with DisposeImplementation");
            }
            obj.LogMethodCall("DisposeImplementation");
            obj.DisposeImplementation(obj);
            obj.DisposeImplementation = null; //cannot write in implementation - we might be using this data, if not it nulls anyway
        }
    }

}
