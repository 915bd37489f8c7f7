/*
 * Defines the column set for pattern legend tables. It has two column keys, and Init adds both
 * with true. GetColOrder fixes the order as pattern, then object type, and Clone rebuilds the set
 * entry by entry. R2DPatternLegendTable holds an instance and asks it which visible column shows
 * the pattern graphic.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  /// <summary>
  /// TableColumns represents table columns configuration for pattern legend tables.
  /// </summary>
  [System.Serializable]
  [SerializedClass("ptlgcls")]
  public class PatternLegendTableCols : TableColumns
  {
    public const string PATTERN = "colPattern";
    public const string OBJECT_TYPE = "colObjectType";

    public PatternLegendTableCols()
    {
    }

    public PatternLegendTableCols(bool init)
      : base(init)
    {
    }

    /// <summary>
    /// Initialize the column default values.
    /// </summary>
    public override void Init()
    {
      Add(PATTERN, true);
      Add(OBJECT_TYPE, true);
    }

    protected override List<string> GetColOrder()
    {
      return new List<string>()
            {
                PatternLegendTableCols.PATTERN,
                PatternLegendTableCols.OBJECT_TYPE
            };
    }

    /// <summary>
    /// Clone current configuration.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
      // Built with false, then given only the Clone() of each existing entry.
      var clone = new PatternLegendTableCols(false);

      this.ForEach(tcs =>
      {
        clone.Add(tcs.Clone());
      });

      return clone;
    }
  }
}
