using System;

namespace QUADATO.Harness.Common
{
    /// <summary>
    /// Raising events (for files that use the root namespace only; see also
    /// <see cref="Extensions.EventExtensions"/>).
    /// </summary>
    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event when it has handlers.
        /// </summary>
        public static void Fire(this EventHandler handler, object sender, EventArgs e)
        {
            handler?.Invoke(sender, e);
        }
    }
}
