namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// Describes how an entity shows in a tree view.
    /// </summary>
    public interface ITreeEntityDescriptor<T>
    {
        /// <summary>Whether the entity has a node in the tree view.</summary>
        bool TreeNodeVisible { get; set; }
    }
}
