/*
 * Provides a table renderable for special components (splices) whose caption and content cannot be
 * edited. It holds a column set and two flags for showing unconnected pins and unconnected wires.
 * Both constructors register handlers for fields from older saved data. An old "showPnsWthoutWrs"
 * flag is mapped to UnconnectedPins. An old "cols" dictionary of column visibilities is turned
 * into a fresh column set.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Extensions;
using QUADATO.Harness.Core.Settings;
using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Geometries;
using QUADATO.Harness.MathLib.Lists;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable, SerializedClass("r2_splicetable ")]
    public class R2DSpecialComponentsTable : R2DTable
    {
        /// <summary>
        /// Defaults to true, so the flag is on unless saved data or a caller clears it.
        /// </summary>
        [Serialized("unconnectedPins")] private bool _unconnectedPins = true;

        [Serialized("unconnectedWires")] private bool _unconnectedWires = true;


        /// <summary>
        /// Saved under "spliceTableCols2". Older data that stored a name-to-visibility dictionary
        /// under "cols" is converted by InitializeRemovedFields.
        /// </summary>
        [Serialized("spliceTableCols2")] protected SpecialComponentsTableCols _tcols;


        /// <summary>
        /// Special component table columns
        /// </summary>
        public SpecialComponentsTableCols SpecialComponentsTableCols
        {
            get => _tcols;
            set
            {
                _tcols = value;
            }
        }

        /// <summary>
        /// If true, unconnected pins will be shown in the table.
        /// </summary>
        public bool UnconnectedPins
        {
            get => _unconnectedPins;
            set => _unconnectedPins = value;
        }

        public bool UnconnectedWires
        {
            get => _unconnectedWires;
            set => _unconnectedWires = value;
        }


        /// <summary>
        /// The parameterless constructor sets no table data and only registers the handlers for
        /// removed fields.
        /// </summary>
        public R2DSpecialComponentsTable() => InitializeRemovedFields();

        public R2DSpecialComponentsTable(Point3 topPosition, Point3 bottomPosition,
            string[,] content, string caption, string note, SpecialComponentsTableCols cols, 
            float[] colWidths, TableSettings settings, bool register) : base(topPosition, bottomPosition, content,
            caption, note, colWidths, settings, register)
        {
            // The column set, caption and note are stored after the base constructor has run.
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;
            InitializeRemovedFields();
        }

        /// <summary>
        /// Each handler receives the value read for a field name that is no longer serialized and
        /// copies it into the current members.
        /// </summary>
        private void InitializeRemovedFields()
        {
            // An old boolean under "showPnsWthoutWrs" sets UnconnectedPins. The cast assumes the
            // stored value really is a bool.
            this.AddRemovedField("showPnsWthoutWrs", typeof(bool), (value) => UnconnectedPins = (bool)value, null);
            this.AddRemovedField("cols", typeof(Dictionary<string, bool>), (value) =>
            {
                Dictionary<string, bool> oldCols = value as Dictionary<string, bool>;

                //update columns only if oldCols is deserialized
                if (oldCols != null)
                {
                    // A new initialized column set replaces any current one. Only its visibility
                    // is then taken from the old dictionary, so column kinds and order come from
                    // the new set.
                    _tcols = new SpecialComponentsTableCols(true);

                    //just get the visibility
                    _tcols.Keys.ForEach(key =>
                    {
                        // Keys missing from the old dictionary keep the default visibility. Old
                        // keys with no matching column are ignored.
                        if (oldCols.ContainsKey(key))
                        {
                            _tcols[key].Visible = oldCols[key];
                        }
                    });
                }
            }, null);
        }

        protected override TableConfiguration GetTableConfig()
        {
            TableConfiguration tc = base.GetTableConfig();
            // Both locks are added on top of the base configuration, which otherwise stays as the
            // base class built it.
            tc.LockCaption = true;
            tc.LockContent = true;
            return tc;
        }
    }

}
