using System;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Graphics.TableCols
{
    /// <summary>
    /// Columns of the BOM table.
    /// </summary>
    [Serializable]
    [SerializedClass("bomtablecols")]
    public class BOMTableCols : BOMTableColsBase
    {
        /// <summary>Creates an empty column list.</summary>
        public BOMTableCols()
        {
        }

        /// <summary>Creates the column list, filled with the report columns when <paramref name="init"/>.</summary>
        public BOMTableCols(bool init)
            : base(init)
        {
        }

        /// <summary>Creates a BOM column list.</summary>
        protected override BOMTableColsBase CreateInstance(bool init)
        {
            return new BOMTableCols(init);
        }
    }
}
