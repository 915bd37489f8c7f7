using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using System;
using System.Collections.Generic;
using QUADATO.Harness.MathLib;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    /// <summary>
    /// Class representing the 2D control path table.
    /// </summary>
    [Serializable]
    [SerializedClass("r2_cpathtable ")]
    public class R2DControlPathTable : R2DTable
    {
        /// <summary>
        /// The table columns.
        /// </summary>
        [SerializedAttribute("controlPathTableCols2")]
        protected ControlPathTableCols _tcols;

        /// <summary>
        /// Gets/sets the table columns.
        /// </summary>
        public ControlPathTableCols ControlPathTableCols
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

        /// <summary>
        /// Standard one.
        /// </summary>
        public R2DControlPathTable() : base()
        {
            // Both constructors register the handler, so data saved with the older "cols"
            // dictionary is converted however the table is created.
            InitializeRemovedFields();
        }

        /// <summary>
        /// Constructor for the control path 2D table.
        /// </summary>
        /// <param name="topPosition">The top position.</param>
        /// <param name="bottomPosition">The bottom position.</param>
        /// <param name="content">The content.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="note">The note.</param>
        /// <param name="cols">The table columns.</param>
        /// <param name="colWidths">The column widths.</param>
        /// <param name="settings">The extra settings.</param>
        /// <param name="register">If true the renderable is registered.</param>
        public R2DControlPathTable(Point3 topPosition, Point3 bottomPosition, string[,] content, string caption, string note, ControlPathTableCols cols, float[] colWidths, TableSettings settings, bool register)
        : base(topPosition, bottomPosition, content, caption, note, colWidths, settings, register)
        {
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;
            InitializeRemovedFields();
        }

        /// <summary>
        /// Called during deserialization.
        /// </summary>
        private void InitializeRemovedFields()
        {
            this.AddRemovedField("cols", typeof(Dictionary<string, bool>), (value) =>
            {
                // If the old value is null or not a Dictionary<string, bool>, nothing happens and
                // _tcols keeps its current value.
                var oldCols = value as Dictionary<string, bool>;
                if (oldCols != null)
                {
                    // Start from a fresh column set built with true, then copy only the visibility
                    // flags. Keys found only in the old dictionary are dropped, and columns
                    // missing from it keep their defaults.
                    _tcols = new ControlPathTableCols(true);
                    _tcols.Keys.ForEach(key => { if (oldCols.ContainsKey(key)) { _tcols[key].Visible = oldCols[key]; } });
                }
            }, null);
        }

        /// <summary>
        /// Gets the table configuration.
        /// </summary>
        /// <returns>The table configuration.</returns>
        protected override TableConfiguration GetTableConfig()
        {
            var conf = base.GetTableConfig();
            // Content and note are locked, but the caption stays editable.
            conf.LockContent = true;
            conf.LockNote = true;
            return conf;
        }
    }
}
