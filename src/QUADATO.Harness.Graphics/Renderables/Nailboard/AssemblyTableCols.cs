/*
 * Holds the column set for an assembly table and lets callers show or hide the "PartOf" and
 * "OccName" columns by name. A getter reads false for a missing column, and a setter on a missing
 * column changes nothing and calls RedPillMod.Fail. CreateInstance returns this same type for the
 * base class's factory.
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
    [SerializedClass("assemblytablecols")]
    public class AssemblyTableCols : BOMTableColsBase
    {
        public AssemblyTableCols() : 
                base()
        {
        }
        
        public AssemblyTableCols(bool init) : 
                base(init)
        {
        }
        
        /// <summary>
        /// Returns this type so that objects made through the base factory keep the
        /// assembly-specific switches.
        /// </summary>
        protected override BOMTableColsBase CreateInstance(bool init)
        {
            return new AssemblyTableCols(init);
        }
        
        public bool PartOfColumnVisible
        {
            get
            {
                return this.FirstOrDefault(col => col.Name == "PartOf")?.Visible??false;
            }
            set
            {
                // Only the first column named "PartOf" is changed, and any later column with the
                // same name keeps its flag.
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
                return this.FirstOrDefault(col => col.Name == "OccName")?.Visible??false;
            }
            set
            {
                // Follows the same pattern as PartOfColumnVisible, keyed on "OccName".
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
    }
}
