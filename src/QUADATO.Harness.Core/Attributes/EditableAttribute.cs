using System;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Core.Attributes
{
    /// <summary>
    /// Marks a member as shown and edited in the property grid: its caption, description,
    /// category, unit class, editor and edit options.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class EditableAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute: editable, not read-only, LRS-able, no unit class.
        /// </summary>
        public EditableAttribute()
        {
            LRSable = true;
            UnitClass = UNIT_CLASS.NONE;
            Options = EditableOptions.None;
        }

        /// <summary>
        /// Caption shown in the property grid.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description shown in the property grid.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Category under which the member is grouped.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Name of the editor used to edit the value (empty for the default editor).
        /// </summary>
        public string Editor { get; set; }

        /// <summary>
        /// The value is shown but can't be changed.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// The editor gets the full width of the grid.
        /// </summary>
        public bool Maximize { get; set; }

        /// <summary>
        /// The member takes part in the localised resource strings (LRS) of the grid.
        /// </summary>
        public bool LRSable { get; set; }

        /// <summary>
        /// Class of units in which the value is edited.
        /// </summary>
        public UNIT_CLASS UnitClass { get; set; }

        /// <summary>
        /// Options of the edit (read-only, non-zero, units shown, ...).
        /// </summary>
        public EditableOptions Options { get; set; }
    }
}
