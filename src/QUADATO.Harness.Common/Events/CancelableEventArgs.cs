namespace QUADATO.Harness.Common.Events
{
    /// <summary>
    /// Event arguments raised before something happens to an object; a handler sets
    /// <see cref="Cancel"/> to stop it.
    /// </summary>
    public class CancelableEventArgs<T> : EventArgs<T>
    {
        /// <summary>
        /// Creates the arguments for <paramref name="obj"/>, not cancelled.
        /// </summary>
        public CancelableEventArgs(T obj) : base(obj)
        {
        }

        /// <summary>
        /// Set by a handler to stop the action.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
