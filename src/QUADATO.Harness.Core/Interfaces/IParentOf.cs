using System.Collections.Generic;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// A tree node that holds children of type <typeparamref name="T"/>.
    /// </summary>
    public interface IParentOf<T>
    {
        /// <summary>The direct children.</summary>
        IEnumerable<T> Children { get; }
    }
}
