/*
 * Renders a pattern legend as a table whose pattern column shows a scaled pattern fill instead of
 * text. Column visibility and order come from the PatternLegendTableCols in _tcols, which also
 * decides which column index gets the custom drawing and the custom width. Both constructors
 * register a handler that turns a legacy "cols" visibility dictionary into that column set. Each
 * scale change calls RefreshContent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Core;
using QUADATO.Harness.Core.Appearance;
using QUADATO.Harness.Core.Common;
using QUADATO.Harness.Core.Props;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Graphics.Renderables.Nailboard.Pattern;
using QUADATO.Harness.MathLib;
using QUADATO.Harness.MathLib.Styling;
using QUADATO.Harness.MathLib.Utils;
using FlexColor = QUADATO.Harness.MathLib.Styling.FlexColor;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  /// <summary>
  /// represent a table
  /// </summary>
  [System.Serializable]
  [SerializedClass("r2_patternlegendtable")]
  public class R2DPatternLegendTable : R2DTable
  {
    /// <summary>
    /// Persisted under its own key; older data may instead carry the "cols" dictionary handled by
    /// InitializeRemovedFields.
    /// </summary>
    [SerializedAttribute("patternLegendTableCols2")]
    protected PatternLegendTableCols _tcols;

    /// <summary>
    /// Installs the legacy-field handler even with no column set, so data holding only "cols" can
    /// still fill _tcols.
    /// </summary>
    public R2DPatternLegendTable()
    {
      InitializeRemovedFields();
    }

    public R2DPatternLegendTable(Point3 topPosition, Point3 bottomPosition, string[,] content,
      string caption, string note, PatternLegendTableCols cols, float[] colWidths, TableSettings settings,
      bool register) :
      base(topPosition, bottomPosition, content, caption, note, colWidths, settings, register)
    {
      _tcols = cols;
      _tcaption = caption;
      _tnote = note;
      InitializeRemovedFields();
    }

#pragma warning disable 612
    /// <summary>
    /// When loaded data has the old "cols" field as a Dictionary&lt;string, bool&gt;, builds a
    /// fresh set with true and copies visibility for each of its keys that the dictionary also has.
    /// Extra dictionary keys are ignored, and columns missing from the dictionary keep their
    /// defaults. Any other value type leaves _tcols untouched.
    /// </summary>
    private void InitializeRemovedFields()
    {
      this.AddRemovedField("cols", typeof(Dictionary<string, bool>), value =>
      {
        var oldCols = value as Dictionary<string, bool>;
        if (oldCols != null)
        {
          _tcols = new PatternLegendTableCols(true);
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
#pragma warning restore 612

    public override ScaleAroundCenter ScaleAroundCenter
    {
      set
      {
        base.ScaleAroundCenter = value;
        // Runs after the base setter so the refresh sees the new scale.
        RefreshContent();
      }
    }

    public override ValueHolder Scale_VH
    {
      get
      {
        return base.Scale_VH;
      }
      set
      {
        base.Scale_VH = value;
        RefreshContent();
      }
    }

    protected override TableConfiguration GetTableConfig()
    {
      TableConfiguration tblcfg = base.GetTableConfig();
      tblcfg.LockCaption = false;
      tblcfg.LockContent = true;
      return tblcfg;
    }

    public override BaseTransform2DVHSyncRenderable GetCustomContentRenderable(Point3 pos, int rowIndex, int colIndex,
      object[] contentData, float cellWidth, float cellHeight, out float outWidth, out float outHght)
    {
      // Both outputs stay zero whether or not a renderable is returned.
      outWidth = outHght = 0.0f;

      if (!_tcols.IsColumnVisible(PatternLegendTableCols.PATTERN))
      {
        return null;
      }

      // Only cells at the pattern column's visible index get a custom renderable. Example: with
      // the pattern column at visible index 0, a call with colIndex 1 returns null.
      if (colIndex != _tcols.GetVisibleIndexOfColumn(PatternLegendTableCols.PATTERN))
      {
        return null;
      }

      // Only the first content item is used; anything that is not a Pattern yields null.
      var pattern = contentData[0] as Core.Appearance.Pattern;
      R2DPatternFill renderable = null;

      if (pattern != null)
      {
        // ScaleH below acts on this clone, not on the object in contentData.
        pattern = pattern.Clone() as Core.Appearance.Pattern;
        float totalOffset = 0;
        float totalHeight = 0;
        float totalThickness = 0;
        foreach (var outline in pattern.Outlines)
        {
          // An outline with no Enabled value counts as enabled; only an explicit false skips it.
          if (outline.Enabled.HasValue)
          {
            if (!outline.Enabled.Value)
            {
              continue;
            }
          }
          if (outline.Offset.HasValue)
          {
            totalOffset += (float)outline.Offset.Value;
          }
          if (outline.Height.HasValue)
          {
            totalHeight += (float)outline.Height.Value;
          }
          if (outline.Thickness.HasValue)
          {
            totalThickness += (float)outline.Thickness.Value;
          }
        }

        // A negative total offset is clamped to zero. Example: offsets summing to -2, height 3 and
        // thickness 1 give fieldHeight 0 + 3 + 1 = 4. With cellHeight 8, half_h is 8 * 0.5 * 0.5 =
        // 2, so scale is 2 / 4 = 0.5.
        var fieldHeight = ((totalOffset < 0) ? 0 : totalOffset) + totalHeight + totalThickness;
        var half_w = cellWidth * 0.5f;
        var half_h = cellHeight * 0.5f;
        half_h = half_h * 0.5f;
        var scale = half_h / fieldHeight;
        pattern.ScaleH(scale);

        renderable = new R2DPatternFill(pattern);
        renderable.ContentType = GRAPH_TYPE.LINE | GRAPH_TYPE.EDGE;
        // Receives half the cell height, twice the half_h used for the corners.
        renderable.SetObesity(cellHeight * 0.5f);

        Vector3 paperPos = new Vector3(pos.X, pos.Y, 0.0f);

        // The four corners lie half_w left and right of pos and half_h above and below it. Each is
        // passed through Math2D.GetRelativePoint with paperPos and its length.
        ComputesPts ptlt = new ComputesPts(
          Math2D.GetRelativePoint(new Point3(-half_w, -half_h, 0.0f), paperPos, paperPos.Length),
          Point3.Invalid, Point3.Invalid, float.NaN, true);

        ComputesPts ptlb = new ComputesPts(
          Math2D.GetRelativePoint(new Point3(-half_w, half_h, 0.0f), paperPos, paperPos.Length),
          Point3.Invalid, Point3.Invalid, float.NaN, true);

        ComputesPts ptrt = new ComputesPts(
          Math2D.GetRelativePoint(new Point3(half_w, -half_h, 0.0f), paperPos, paperPos.Length),
          Point3.Invalid, Point3.Invalid, float.NaN, true);

        ComputesPts ptrb = new ComputesPts(
          Math2D.GetRelativePoint(new Point3(half_w, half_h, 0.0f), paperPos, paperPos.Length),
          Point3.Invalid, Point3.Invalid, float.NaN, true);

        // The last two points lie at the vertical centre, on the left and right edges.
        renderable.SetComputedPts(ptlt, ptlb, ptrt, ptrb,
          Math2D.GetRelativePoint(new Point3(-half_w, 0, 0.0f), paperPos, paperPos.Length),
          Math2D.GetRelativePoint(new Point3(half_w, 0, 0.0f), paperPos, paperPos.Length));
      }
      return renderable;
    }

    protected override void BeforeFit(float[] widths, float tblsize)
    {
      base.BeforeFit(widths, tblsize);
    }

    public override float GetCustomColumnWidth(int columnId)
    {
      // Same lookup as GetCustomContentRenderable, so the custom width lands on the column that
      // draws the pattern.
      int columnIndex = _tcols.GetVisibleIndexOfColumn(PatternLegendTableCols.PATTERN);

      if (columnId == columnIndex)
      {
        return CUSTOM_COL_WIDTH;
      }

      return 0.0f;
    }

    public PatternLegendTableCols TableColumns
    {
      get { return _tcols; }
      set { _tcols = value; }
    }
  }
}
