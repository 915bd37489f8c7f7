/*
 * Column set for a harnesses table, persisted under "harnessestablecols", whose Clone yields the
 * same type.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using System;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("harnessestablecols")]
    public class HarnessesTableCols : TableColumns
    {
        public HarnessesTableCols() : base() { }
        public HarnessesTableCols(bool init) : base(init) { }


        /// <summary>
        /// Creates the copy with init false and then adds each column's Clone in order.
        /// </summary>
        public override object Clone()
        {
            var clone = new HarnessesTableCols(false);
            this.ForEach(tcs => clone.Add(tcs.Clone()));
            return clone;
        }
    }
}
