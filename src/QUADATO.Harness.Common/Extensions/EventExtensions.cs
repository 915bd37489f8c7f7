using System;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Raising events.
    /// </summary>
    public static class EventExtensions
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
