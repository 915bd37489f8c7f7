using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Core.Props.Collections
{
    /// <summary>
    /// A list of value holders, e.g. the coordinates of a point edited in the property grid.
    /// </summary>
    [SerializedClass("vhlist")]
    [Serializable]
    public class ValueHolderList : List<ValueHolder>
    {
        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public ValueHolderList()
        {
        }

        /// <summary>
        /// Creates a list of <paramref name="count"/> zero values.
        /// </summary>
        public ValueHolderList(int count)
            : base(count)
        {
            for (int i = 0; i < count; i++)
                Add(new ValueHolder());
        }

        /// <summary>
        /// Creates a list of the given values.
        /// </summary>
        public ValueHolderList(IEnumerable<ValueHolder> values)
            : base(values)
        {
        }

        /// <summary>
        /// Creates a copy of the list with copies of its values.
        /// </summary>
        public ValueHolderList Clone()
        {
            var copy = new ValueHolderList();
            foreach (ValueHolder value in this)
                copy.Add(value?.Clone());
            return copy;
        }
    }
}
