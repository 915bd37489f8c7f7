namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// An object identified by a text identifier.
    /// </summary>
    public interface IIDentifiable
    {
        /// <summary>
        /// The identifier.
        /// </summary>
        string ID { get; }
    }
}
