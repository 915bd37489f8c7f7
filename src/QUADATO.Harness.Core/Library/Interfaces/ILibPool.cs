namespace QUADATO.Harness.Core.Library.Interfaces
{
    /// <summary>
    /// A pool of library items loaded from one part library.
    /// </summary>
    public interface ILibPool
    {
        /// <summary>The library the items come from.</summary>
        ILibraryProviderRead LibraryProvider { get; }
    }
}
