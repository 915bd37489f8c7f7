using System.Collections.Generic;

namespace QUADATO.Harness.Core.Interfaces
{
    /// <summary>
    /// The named columns of a report table, each visible or hidden.
    /// </summary>
    public interface ITableColumns
    {
        /// <summary>Names of the columns, in order.</summary>
        IEnumerable<string> Keys { get; }

        /// <summary>Whether a column of that name exists.</summary>
        bool ContainsKey(string key);

        /// <summary>Adds the column, or sets the visibility of an existing one.</summary>
        void Add(string name, bool visible);
    }
}
