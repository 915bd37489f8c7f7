/*
 * Connector table renderable that adds a serialized column set and two persisted display flags
 * (pins and wires, both true by default) to R2DTable, plus the ConnectorTableCols column
 * collection it uses. Every constructor registers handlers for two field names that are no longer
 * declared, so stored values under those names are converted into the current column set and the
 * UnconnectedPins flag. The table configuration is always returned with caption and content
 * locked.
 */
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
    [Serializable]
    [SerializedClass("r2_connectortable")]
    public class R2DConnectorTable : R2DTable
    {
        /// <summary>
        /// Stored under the key "connectorTableCols2". It is replaced with a freshly built column
        /// set when a legacy "segmentInfos" value is handled in InitializeRemovedFields.
        /// </summary>
        [SerializedAttribute("connectorTableCols2")]
        protected ConnectorTableCols _tcols;

        public ConnectorTableCols ConnTableCols
        {
            get
            {
                return this._tcols;
            }
            set
            {
                this._tcols = value;
            }
        }

        #region D-Sub Pins
        /// <summary>
        /// Defaults to true. A legacy "showPnsWthoutWrs" value overwrites it through the
        /// UnconnectedPins setter.
        /// </summary>
        [SerializedAttribute("unconnectedPins")]
        private bool _unconnectedPins = true;
        public bool UnconnectedPins
        {
            get
            {
                return _unconnectedPins;
            }
            set
            {
                _unconnectedPins = value;
            }
        }

        [SerializedAttribute("unconnectedWires")]
        private bool _unconnectedWires = true;
        public bool UnconnectedWires
        {
            get
            {
                return _unconnectedWires;
            }
            set
            {
                _unconnectedWires = value;
            }
        }
        #endregion

        public R2DConnectorTable()
        {
            InitializeRemovedFields();
        }

        /// <summary>
        /// After the base constructor runs, this assigns the column set, caption and note. The same
        /// steps follow in the settings overload below.
        /// </summary>
        public R2DConnectorTable(Point3 topPosition, Point3 bottomPosition, string[,] content, string caption, string note, ConnectorTableCols cols, float[] colWidths, bool register)
            : base(topPosition, bottomPosition, content, caption, note, colWidths, register)
        {
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;

            InitializeRemovedFields();
        }

        public R2DConnectorTable(Point3 topPosition, Point3 bottomPosition, string[,] content, string caption, string note, ConnectorTableCols cols, float[] colWidths, TableSettings settings, bool register)
            : base(topPosition, bottomPosition, content, caption, note, colWidths, settings, register)
        {
            _tcols = cols;
            _tcaption = caption;
            _tnote = note;

            InitializeRemovedFields();
        }

        /// <summary>
        /// Each of the three constructors calls this to register handlers with AddRemovedField. A
        /// handler receives the value stored under the old name and maps it onto current state.
        /// </summary>
        private void InitializeRemovedFields()
        {
            //removed setting "segmentInfos" from R2DConnectorTable
            this.AddRemovedField("segmentInfos", typeof(Dictionary<string, bool>), value =>
            {
                // If the old value is not a string-to-bool dictionary, the handler does nothing.
                // Otherwise a new column set is built with init true, and only keys present in the
                // old map copy their visibility. For example, {"SealDiameter": false} hides that
                // one column, and every other column keeps the default from construction.
                var oldCols = value as Dictionary<string, bool>;
                if (oldCols != null)
                {
                    this._tcols = new ConnectorTableCols(true);
                    this._tcols.Keys.ForEach(key =>
                    {
                        if (oldCols.ContainsKey(key))
                        {
                            this._tcols[key].Visible = oldCols[key];
                        }
                    });
                }
            }, null);

            //removed "showPnsWthoutWrs" from R2DConnectorTable
            this.AddRemovedField("showPnsWthoutWrs", typeof(bool), value =>
            {
                // Casts directly, so the stored value is expected to be a boolean.
                UnconnectedPins = (bool)value;
            }, null);
        }

        /// <summary>
        /// Takes the base configuration and forces both locks on, whatever the base returned.
        /// </summary>
        protected override TableConfiguration GetTableConfig()
        {
            TableConfiguration res = base.GetTableConfig();
            res.LockCaption = true;
            res.LockContent = true;
            return res;
        }
    }

    [Serializable]
    [SerializedClass("connectortablecols")]
    public class ConnectorTableCols : ConnectableTableCols
    {
        /// <summary>
        /// Column keys that callers can use with the collection's indexer, as in _tcols[key].
        /// </summary>
        public const string WireCoreDiam = "CoreDiameter";
        public const string WireTerminalOuterDiameter = "TerminatorOuterDiameter";
        public const string WireTerminalCoreSize = "TerminatorCoreSize";
        public const string SealDiameter = "SealDiameter";

        public ConnectorTableCols() : base() { }
        public ConnectorTableCols(bool init) : base(init) { }

        protected override List<string> GetColOrder()
        {
            return base.GetColOrder();
        }

        public override void Init()
        {
            base.Init();
        }

        /// <summary>
        /// The copy is created with init false, and the clone of each existing column is then added
        /// in enumeration order.
        /// </summary>
        public override object Clone()
        {
            ConnectorTableCols clone = new ConnectorTableCols(false);
            this.ForEach(tcs => clone.Add(tcs.Clone()));

            return clone;
        }
    }
}
