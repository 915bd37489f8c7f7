/*
 * Implements a bill-of-materials table on top of R2DTable that stores its column settings as
 * BOMTableCols under the serialized id "bomtblcols2". Both constructors register a conversion for
 * the older "bomtblcols" field, which held a map from name to visibility. The table configuration
 * is returned with its content locked.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.Graphics.TableCols;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard;

[Serializable]
[SerializedClass(Id = "r2_bomtable")]
public class R2DBOMTable : R2DTable
{
    [Serialized(Id = "bomtblcols2")]
    protected BOMTableCols _tcols;

    public BOMTableCols BOMTableCols
    {
        get => _tcols;
        set => _tcols = value;
    }

    public R2DBOMTable()
    {
        InitializeRemovedFields();
    }

    public R2DBOMTable(Point3 topPosition, Point3 bottomPosition, string[,] content,
                       string caption, string note, BOMTableCols cols, float[] colWidths,
                       TableSettings settings, bool register) : base(topPosition,
                       bottomPosition, content, caption, note, colWidths, settings, register)
    {
        _tcols = cols;
        _tcaption = caption;
        _tnote = note;

        InitializeRemovedFields();
    }

    private void InitializeRemovedFields()
    {
        // When the old value is a Dictionary<string, bool>, a fresh BOMTableCols(true) is built
        // and only the keys present in both get their Visible value copied. Any other key keeps
        // its default.
        this.AddRemovedField("bomtblcols", typeof(Dictionary<string, bool>), value =>
        {
            if (value is Dictionary<string, bool> oldCols)
            {
                _tcols = new BOMTableCols(true);
                _tcols.Keys.ForEach(key =>
                {
                    if (oldCols.ContainsKey(key))
                    {
                        _tcols[key].Visible = oldCols[key];
                    }
                });
            }

        });
    }

    protected override TableConfiguration GetTableConfig()
    {
        TableConfiguration tabConfig = base.GetTableConfig();
        // The lock is set after the base configuration is built, so it overrides whatever the base
        // chose.
        tabConfig.LockContent = true;
        return tabConfig;
    }
}
