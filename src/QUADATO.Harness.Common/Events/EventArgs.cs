namespace QUADATO.Harness.Common.Events
{
    /// <summary>
    /// Event arguments carrying one object, which a handler may replace.
    /// </summary>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// Creates the arguments for <paramref name="obj"/>.
        /// </summary>
        public EventArgs(T obj)
        {
            Object = obj;
        }

        /// <summary>
        /// The object carried; a handler may set a new one.
        /// </summary>
        public T Object { get; set; }
    }
}
