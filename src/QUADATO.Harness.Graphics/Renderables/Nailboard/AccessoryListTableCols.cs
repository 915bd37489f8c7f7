/*
 * Holds the column set for an accessory list table and exposes three visibility switches, each of
 * which looks up one column by its Name and reads or writes that column's Visible flag. Each
 * lookup takes the first column with a matching name. A getter reports false when its column is
 * missing, and a setter then changes nothing and calls RedPillMod.Fail instead. Clone and
 * CreateInstance both build new instances of this same type.
 */
using System;
using System.Linq;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.TableCols;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Common;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("accessorylisttablecols")]
    public class AccessoryListTableCols : BOMTableColsBase
    {
        public AccessoryListTableCols() : 
                base()
        {
        }

        /// <summary>
        /// Builds the copy with init false, then adds each column's own Clone in the current order.
        /// </summary>
        public override object Clone()
        {
            var clone = new AccessoryListTableCols(false);
            ForEach(tcs => clone.Add(tcs.Clone()));
            return clone;
        }

        public AccessoryListTableCols(bool init) : 
                base(init)
        {
        }

        /// <summary>
        /// Overrides the base factory so that instances the base creates through it are of this
        /// type.
        /// </summary>
        protected override BOMTableColsBase CreateInstance(bool init)
        {
            return new AccessoryListTableCols(init);
        }

        public bool PartOfColumnVisible
        {
            get
            {
                // The null-conditional chain turns a missing "PartOf" column into false rather
                // than an exception.
                return this.FirstOrDefault(col => col.Name == "PartOf")?.Visible ?? false;
            }
            set
            {
                var columnPartOf = this.FirstOrDefault(col => col.Name == "PartOf");
                if (columnPartOf != null)
                {
                    columnPartOf.Visible = value;
                    return;
                }
                RedPillMod.Fail("owner.alpha",
                                "Accessory table columns do not include \"Part of\" column", false);
            }
        }

        public bool NameColumnVisible
        {
            get
            {
                return this.FirstOrDefault(col => col.Name == "OccName")?.Visible ?? false;
            }
            set
            {
                var columnOccName = this.FirstOrDefault(col => col.Name == "OccName");
                if (columnOccName != null)
                {
                    columnOccName.Visible = value;
                    return;
                }
                RedPillMod.Fail("owner.alpha",
                                "Accessory table columns do not include \"occurrence name\" column", false);
            }
        }

        public bool QuantityColumnVisible
        {
            get
            {
                // TOTAL_QUANTITY is inherited from the base, and the lookup works the same way as
                // for the other two switches.
                return this.FirstOrDefault(col => col.Name == TOTAL_QUANTITY)?.Visible ?? false;
            }
            set
            {
                var columnName = this.FirstOrDefault(col => col.Name == TOTAL_QUANTITY);
                if (columnName != null)
                {
                    columnName.Visible = value;
                    return;
                }
                RedPillMod.Fail("owner.beta",
                                "Accessory table columns do not include \"Quantity\" column", false);
            }
        }
    }


}
