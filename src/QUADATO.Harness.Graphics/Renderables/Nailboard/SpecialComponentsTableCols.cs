/*
 * Defines the column set of the special components table. It keeps the base column order and adds
 * a Clone that copies each column. The clone starts from an uninitialized set, so it holds only
 * copies of this set's columns.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Table columns container, a special table column for splice
    /// </summary>
    [Serializable, SerializedClass("splicetablecols")]
    public class SpecialComponentsTableCols : TableColumns
    {
        public SpecialComponentsTableCols() : base() { }

        public SpecialComponentsTableCols(bool init) : base(init) { }

        protected override List<string> GetColOrder()
        {
            return base.GetColOrder();
        }

        public override object Clone()
        {
            // The false argument is passed to the base constructor so that no columns are added
            // before the copies.
            SpecialComponentsTableCols clone = new SpecialComponentsTableCols(false);
            ForEach((tcs) =>
            {
                // Each column is cloned, so changes to the copy do not reach this set's column
                // objects.
                clone.Add(tcs.Clone());
            });

            return clone;
        }
    }
}
