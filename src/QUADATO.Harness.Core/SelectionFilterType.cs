using System;

namespace QUADATO.Harness.Core
{
    /// <summary>
    /// How a selection set filters its candidates (flags).
    /// </summary>
    [Flags]
    public enum SelectionFilterType
    {
        None = 0,
        /// <summary>Negates the filter: the listed candidates are rejected.</summary>
        Not = 1,
        /// <summary>Filters by instance.</summary>
        Instance = 2,
        /// <summary>Filters by type, derived types included.</summary>
        Type = 4,
        /// <summary>Filters by the exact type.</summary>
        TypeExact = 8,
        /// <summary>Filters by a custom method.</summary>
        UsingCustomMethod = 16,
        /// <summary>Filters by an implemented interface.</summary>
        OfInteface = 32,
        /// <summary>Combines several of the filters above.</summary>
        Multiple = 64,
        /// <summary>Disables the actions on selection.</summary>
        DisabledActions = 128
    }
}
