using System;

namespace QUADATO.Harness.Core.Utils
{
    /// <summary>
    /// Sets a value for the scope of a <c>using</c> block and puts the previous value back when disposed.
    /// </summary>
    public sealed class UsingSetter<T> : IDisposable
    {
        private readonly T _oldValue;
        private readonly Action<T> _setter;
        private bool _disposed;

        private UsingSetter(T oldValue, Action<T> setter)
        {
            _oldValue = oldValue;
            _setter = setter;
        }

        /// <summary>
        /// Remembers the current value (from <paramref name="getter"/>), sets <paramref name="value"/>
        /// through <paramref name="setter"/> and returns the guard that puts the old value back.
        /// </summary>
        public static UsingSetter<T> Set(T value, Func<T> getter, Action<T> setter)
        {
            var guard = new UsingSetter<T>(getter(), setter);
            setter(value);
            return guard;
        }

        /// <summary>
        /// Puts the previous value back (once).
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _setter(_oldValue);
        }
    }
}
