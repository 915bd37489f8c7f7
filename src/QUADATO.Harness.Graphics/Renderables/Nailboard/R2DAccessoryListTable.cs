/*
 * Table renderable that lists accessories, keeps its column set in _tcols and locks its content
 * through GetTableConfig. Both constructors register a handler that rebuilds the column set from a
 * Dictionary<string, bool> of column name to visibility, so data stored in that form still maps
 * onto AccessoryListTableCols.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Extensions;


namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// A table that contains a list of accessories used in the current project.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_accessorylisttable")]
    public class R2DAccessoryListTable : R2DTable
    {
        /// <summary>
        /// Saved under "accessorylsttblcols2", a key distinct from the dictionary-valued
        /// "accessorylsttblcols" that InitializeRemovedFields handles.
        /// </summary>
        [Serialized("accessorylsttblcols2")]
        protected AccessoryListTableCols _tcols;

        /// <summary>
        /// The columns to be shown in the table.
        /// </summary>
        public AccessoryListTableCols AccessoryListTableCols
        {
            get { return _tcols; }
            set { _tcols = value; }
        }

        public R2DAccessoryListTable() : base() { InitializeRemovedFields(); }

        public R2DAccessoryListTable(Point3 topPosition, Point3 bottomPosition,
            string[,] content, string caption, string note, AccessoryListTableCols cols, float[] colWidths,
            TableSettings settings, bool register) :
            base(topPosition, bottomPosition, content, caption, note, colWidths, settings, register)
        {
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;
            InitializeRemovedFields();
        }

        /// <summary>
        /// For a Dictionary&lt;string, bool&gt; value, replaces _tcols with a freshly initialized
        /// column set and copies visibility for each key present in both. Keys missing from the
        /// dictionary keep their initialized flags, and extra dictionary keys are ignored, so
        /// {"PartOf": false} hides only the PartOf column. Any other value type leaves _tcols
        /// untouched.
        /// </summary>
        private void InitializeRemovedFields()
        {
            this.AddRemovedField("accessorylsttblcols", typeof(Dictionary<string, bool>), (value) =>
            {
                if (value is Dictionary<string, bool> oldCols)
                {
                    _tcols = new AccessoryListTableCols(true);
                    _tcols.Keys.ForEach(key =>
                    {
                        if (oldCols.ContainsKey(key))
                            _tcols[key].Visible = oldCols[key];
                    });
                }
            });
        }

        protected override TableConfiguration GetTableConfig()
        {
            TableConfiguration configuration = base.GetTableConfig();
            configuration.LockContent = true;
            return configuration;
        }
    }
}
