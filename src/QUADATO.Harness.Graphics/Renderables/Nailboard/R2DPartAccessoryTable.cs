/*
 * Table renderable for the nailboard's part accessories that keeps its columns in _tCols and
 * exposes its column-width list directly through ColWidth. GetTableConfig locks both the caption
 * and the content. Both constructors register a handler that turns a stored name-to-visibility
 * dictionary into a PartAccessoryCols.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// A table that contains information about the accessories added to the current nailboard.
    /// Accessories are listed as a hierarchical tree structure. Occurrences of parts are accessories as well.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_partaccessorytable")]
    public class R2DPartAccessoryTable : R2DTable
    {
        [Serialized("partaccessorytablecols2")]
        protected PartAccessoryCols _tCols;

        /// <summary>
        /// The columns to be shown in the table.
        /// </summary>
        public PartAccessoryCols PartAccessoryCols
        {
            get { return _tCols; }
            set { _tCols = value; }
        }

        public List<float> ColWidth
        {
            // Returns and replaces the base list itself, so edits made through the returned list
            // change this table's widths.
            get { return _colWidths; }
            set { _colWidths = value; }
        }
        public R2DPartAccessoryTable() : base() { InitializeRemovedFields(); }

        public R2DPartAccessoryTable(Point3 topPosition, Point3 bottomPosition,
            string[,] content, string caption, string note, PartAccessoryCols cols, float[] colWidths, 
            TableSettings settings, bool register) : 
                base(topPosition, bottomPosition, content, caption, note, colWidths, settings, register)
        {
            _tCols = cols;
            _tcaption = caption;
            _tnote = note;
            InitializeRemovedFields();
        }

        private void InitializeRemovedFields()
        {
            // For a Dictionary<string, bool> stored under "cols", builds a new PartAccessoryCols
            // with init true and copies the flag of every column whose key the dictionary
            // contains, while other columns keep their initialized flags. For example, {"OccName":
            // true, "Extra": false} shows OccName and ignores Extra. Any other value leaves _tCols
            // as it was.
            this.AddRemovedField("cols", typeof(Dictionary<string, bool>), (value) =>
            {
                if (value is Dictionary<string, bool> oldCols)
                {
                    _tCols = new PartAccessoryCols(true);
                    _tCols.Keys.ForEach(key =>
                    {
                        if (oldCols.ContainsKey(key))
                            _tCols[key].Visible = oldCols[key];
                    });
                }
            });
        }

        protected override TableConfiguration GetTableConfig()
        {
            TableConfiguration configuration = base.GetTableConfig();
            configuration.LockCaption = true;
            configuration.LockContent = true;
            return configuration;
        }
    }
}
