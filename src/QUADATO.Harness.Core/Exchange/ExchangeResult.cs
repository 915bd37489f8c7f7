namespace QUADATO.Harness.Core.Exchange
{
    /// <summary>
    /// Outcome of an exchange operation (an import or an export).
    /// </summary>
    public enum ExchangeResult
    {
        /// <summary>Nothing done yet.</summary>
        None,
        Success,
        Failed,
        Canceled
    }
}
