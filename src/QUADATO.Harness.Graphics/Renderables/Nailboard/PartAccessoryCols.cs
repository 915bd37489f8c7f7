using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.TableCols;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// The set of columns that can be shown in the part accessory table.
    /// </summary>
    [Serializable]
    [SerializedClass("cpartaccessorycols")]
    public class PartAccessoryCols : AccessoryListTableCols
    {
        public PartAccessoryCols() : base() { }
        public PartAccessoryCols(bool init) : base(init) { }


        /// <summary>
        /// Overridden so the copy is a PartAccessoryCols. The inherited
        /// AccessoryListTableCols.Clone would create its own type and drop the subclass.
        /// </summary>
        public override object Clone()
        {
            var clone = new PartAccessoryCols(false);
            ForEach(tcs => clone.Add(tcs.Clone()));
            return clone;
        }
    }
}
