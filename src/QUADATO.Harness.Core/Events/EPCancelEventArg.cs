namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Arguments of an event raised before an action; a handler sets <see cref="Cancel"/> to stop it.
    /// </summary>
    public class EPCancelEventArg : EPEventArg
    {
        /// <summary>
        /// Creates arguments without data.
        /// </summary>
        public EPCancelEventArg()
        {
        }

        /// <summary>
        /// Creates arguments with data.
        /// </summary>
        public EPCancelEventArg(object data)
            : base(data)
        {
        }

        /// <summary>
        /// True to cancel the action.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
