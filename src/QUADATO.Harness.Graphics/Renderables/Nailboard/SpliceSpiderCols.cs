/*
 * Defines the column set used for splice spider leg texts. GetColOrder returns an empty list
 * instead of the base order. Clone copies every column into a new uninitialized set.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable, SerializedClass("splicespidercols")]
    public class SpliceSpiderCols : SpliceColumns
    {
        public SpliceSpiderCols() : base() { }

        public SpliceSpiderCols(bool init) : base(init) { }

        protected override List<string> GetColOrder()
        {
            // An empty list is returned instead of the order from the base classes.
            return new List<string>();
        }

        public override object Clone()
        {
            // The clone starts without initialized columns so it holds only copies of this set's
            // columns, each cloned one by one.
            SpliceSpiderCols clone = new SpliceSpiderCols(false);
            ForEach((tcs) =>
            {
                clone.Add(tcs.Clone());
            });
            return clone;
        }
    }
}
