namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// An object with a name.
    /// </summary>
    public interface INameable
    {
        /// <summary>
        /// The name.
        /// </summary>
        string Name { get; set; }
    }
}
