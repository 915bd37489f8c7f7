using System;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.TableCols
{
    /// <summary>
    /// Columns of the bill-of-material tables (BOM, accessory list, assembly table).
    /// </summary>
    [Serializable]
    public abstract class BOMTableColsBase : TableColumns
    {
        /// <summary>Name of the column with the total quantity.</summary>
        public const string TOTAL_QUANTITY = "TotalQuantity";

        /// <summary>Creates an empty column list.</summary>
        protected BOMTableColsBase()
        {
        }

        /// <summary>Creates the column list, filled with the report columns when <paramref name="init"/>.</summary>
        protected BOMTableColsBase(bool init)
            : base(init)
        {
        }

        /// <summary>Creates an instance of the concrete column list.</summary>
        protected abstract BOMTableColsBase CreateInstance(bool init);

        /// <summary>Copies the columns into a new instance of the concrete column list.</summary>
        public override object Clone()
        {
            BOMTableColsBase clone = CreateInstance(false);
            ForEach(tcs => clone.Add(tcs.Clone()));
            return clone;
        }
    }
}
