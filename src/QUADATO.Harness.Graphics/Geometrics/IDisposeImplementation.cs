using System;

namespace QUADATO.Harness.Graphics.Geometrics
{
    /// <summary>
    /// Indicates, that this type is able to remove specific finalyzers implementation that causes memory leaks if the custom Dispose method is not called.
    /// </summary>
    public interface IDisposeImplementation
    {
        /// <summary>
        /// Settable, so the callback can be replaced or set to null by its owner.
        /// </summary>
        Action<object> DisposeImplementation { get; set; }
    }
}
