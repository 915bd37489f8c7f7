namespace QUADATO.Harness.Core.Events
{
    /// <summary>
    /// Handler of an event of the <see cref="EventProvider"/>.
    /// </summary>
    public delegate void EPEventHandler(object sender, EPEventArg e);

    /// <summary>
    /// Handler of an event raised before an action, which it may cancel.
    /// </summary>
    public delegate void EPCancelableEventHandler(object sender, EPCancelEventArg e);
}
