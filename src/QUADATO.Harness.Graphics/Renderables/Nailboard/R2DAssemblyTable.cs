/*
 * A table renderable for assembly data. It is built like R2DTable from positions, a content grid,
 * a caption, a note and column widths. It also keeps a serialized AssemblyTableCols value and
 * always returns a configuration with locked content.
 */
using System;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_assemblyTable")]
    public class R2DAssemblyTable : R2DTable
    {
        /// <summary>
        /// Serialized under its own key and set by the constructor; the property stores and returns
        /// it without triggering any update.
        /// </summary>
        [Serialized("asstblcols2")] protected AssemblyTableCols _tcols;
        public AssemblyTableCols AssemblyTableCols
        {
            get
            {
                return _tcols;
            }

            set
            {
                _tcols = value;
            }
        }

        public R2DAssemblyTable()
        {
        }

        public R2DAssemblyTable(Point3 topPosition, Point3 bottomPosition, string[,] content, string caption, string note, AssemblyTableCols cols, 
            float[] colWidths, TableSettings settings, bool register)
            : base(topPosition, bottomPosition, content, caption, note, colWidths, settings, register)
        {
            _tcols = cols;

            // Caption and note are assigned to the base fields again after the base constructor
            // has received them.
            _tcaption = caption;
            _tnote = note;
        }

        protected override TableConfiguration GetTableConfig()
        {
            // Keeps every base setting and changes only LockContent.
            TableConfiguration config = base.GetTableConfig();

            // override table config
            config.LockContent = true;

            return config;
        }
    }
}
