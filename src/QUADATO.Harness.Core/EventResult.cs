namespace QUADATO.Harness.Core
{
    /// <summary>
    /// Result of an input event handler: tells the caller whether the event goes on to the next handler.
    /// </summary>
    public enum EventResult
    {
        /// <summary>The handler did nothing; the event goes on.</summary>
        NoOp,
        /// <summary>The handler consumed the event; no further handler gets it.</summary>
        Break,
        /// <summary>The handler handled the event and cancels its default processing.</summary>
        Cancel,
        /// <summary>Same as <see cref="Cancel"/>: the event was handled.</summary>
        EVENT_HANDLED = Cancel
    }
}
