namespace QUADATO.Harness.Core.Exchange.Logger
{
    /// <summary>
    /// Which logger an exchange (import or export) writes its messages to.
    /// </summary>
    public enum LoggerType
    {
        /// <summary>The default logger of the application.</summary>
        Default
    }
}
