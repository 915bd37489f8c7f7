namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// An entity of a displayed tree that can be shown or hidden.
    /// </summary>
    public interface ITreeEntity<T>
    {
        /// <summary>Whether the entity is visible.</summary>
        bool Visible { get; set; }

        /// <summary>Number of direct children of the entity.</summary>
        int ChildCount { get; }
    }
}
