using System;

namespace QUADATO.Harness.Core.Attributes
{
    /// <summary>
    /// Options of an <see cref="EditableAttribute"/>, combined as flags.
    /// </summary>
    [Flags]
    public enum EditableOptions
    {
        /// <summary>No option.</summary>
        None = 0,
        /// <summary>The value is read only.</summary>
        ReadOnly = 1,
        /// <summary>The value may not be zero.</summary>
        NonZero = 2,
        /// <summary>The value may not be negative.</summary>
        NON_NEGATIVE = 4,
        /// <summary>The value is shown with its units.</summary>
        Units = 8,
        /// <summary>The value is an input of the user interface.</summary>
        Ui = 16,
        /// <summary>The value is typed in by the user.</summary>
        INPUT = 32,
        /// <summary>The point may be picked in the graphics.</summary>
        PointSelect = 64,
        /// <summary>The value may be copied to other objects.</summary>
        Copyable = 128,
        /// <summary>The value is shown with few decimals.</summary>
        ShortFloat = 256
    }
}
