/*
 * Table renderable that lists harnesses for a nailboard, holding its columns in _tcols under the
 * key "hrnstblcols" and exposing them as TableCols. Unlike the accessory tables, its constructor
 * takes no TableSettings and registers no handler for dictionary-valued columns.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Helpers;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// A table that contains a list of existing cable harnesses for the current nailboard
    /// </summary>
    [Serializable]
    [SerializedClass("r2_harnessestable")]
    public class R2DHarnessesTable : R2DTable
    {
        [Serialized("hrnstblcols")]
        protected HarnessesTableCols _tcols;

        /// <summary>
        /// Leaves _tcols null until TableCols is set.
        /// </summary>
        public R2DHarnessesTable() { }
        
        public R2DHarnessesTable(
            Point3 topPosition, Point3 bottomPosition, 
            string[,] content, 
            string caption, string note, 
            HarnessesTableCols cols,
            float[] colWidths,
            bool register) : base(topPosition, bottomPosition, content, caption, note, colWidths, register)
        {
            // Caption and note are stored here as well as being passed to the base constructor.
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;
        }

        public HarnessesTableCols TableCols
        {
            get => _tcols;
            set => _tcols = value;
        }

    }
}
