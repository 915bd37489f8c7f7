namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// A tree node whose parent is of type <typeparamref name="T"/>.
    /// </summary>
    public interface IChildOf<T>
    {
        /// <summary>The parent, or null for a root.</summary>
        T Parent { get; }
    }
}
