namespace QUADATO.Harness.Common.Events
{
    /// <summary>
    /// Event arguments carrying one object; a handler that deals with it sets <see cref="Handled"/>
    /// so that the sender skips its own handling.
    /// </summary>
    public class HandledEventArgs<T> : EventArgs<T>
    {
        /// <summary>
        /// Creates the arguments for <paramref name="obj"/>, not handled yet.
        /// </summary>
        public HandledEventArgs(T obj) : base(obj)
        {
        }

        /// <summary>
        /// Set by a handler that dealt with the event.
        /// </summary>
        public bool Handled { get; set; }
    }
}
