using System;
using System.Drawing;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Serializers;
using QUADATO.Harness.IO;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.CableDrawing
{
    #region defintions for units list component
    /// <summary>
    /// Descendant of a R2DTable defining a special table format for the cable units list window
    /// </summary>
    [Serializable]
    [SerializedClass("r2_cutable")]
    public class R2DCCableUnitsTable : R2DTable
    {
        /// <summary>
        /// Definition of different columns settings,
        /// </summary>
        [Serialized("cutblcols")]
        protected CableUnitsTableCols _tcols;

        public R2DCCableUnitsTable() : base()
        {
        }

        /// <summary>
        /// caption, note and colWidths go to the base table. The column settings are stored here,
        /// and caption and note are also kept in _tcaption and _tnote.
        /// </summary>
        public R2DCCableUnitsTable(Point3 topPosition, Point3 bottomPosition, string[,] content,
                                                string caption, string note, CableUnitsTableCols cols,
                                                float[] colWidths, bool register) : base(topPosition, bottomPosition, content,
                                                                                            caption, note, colWidths, register)
        {
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;
            /// column sizes will be set by the windows
        }

        public CableUnitsTableCols TableCols
        {
            get => _tcols;
            set => _tcols = value;
        }
    }

    /// <summary>
    /// Represents a table column setting used in cableunits table.
    /// </summary>
    [Serializable]
    [SerializedClass("cableunitstablecols")]
    public class CableUnitsTableCols : TableColumns
    {
        public CableUnitsTableCols() : base()
        {
        }

        public CableUnitsTableCols(bool init) : base(init)
        {
        }

        /// <summary>
        /// Deep copy: every column setting is cloned into a new collection.
        /// </summary>
        public override object Clone()
        {
            // Built with init false so that no default columns are created before the copied
            // settings are added.
            CableUnitsTableCols clone = new CableUnitsTableCols(false);
            this.ForEach(tcs => clone.Add(tcs.Clone() as TableColumnSetting));
            return clone;
        }
    }
    #endregion
}
