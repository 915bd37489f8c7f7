/*
 * Describes the columns of the control path table. ControlPathColumns holds ten column keys and
 * registers each one in Init with a boolean flag. ControlPathTableCols is the serializable
 * concrete set: it supplies the order returned by GetColOrder and copies itself column by column
 * in Clone.
 */
using System.Collections.Generic;

using QUADATO.Harness.Graphics.Renderables.Common;
using QUADATO.Harness.Graphics.Renderables.Lib2D;
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Input;
using QUADATO.Harness.Core;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  /// <summary>
  /// Base column set for control path tables; the string constants are the keys that both Init and
  /// a subclass's GetColOrder refer to.
  /// </summary>
  [System.Serializable]
  public abstract class ControlPathColumns : TableColumns
  {
    public const string PATH_TYPE = "colPathType";
    public const string PATH_LIB_PARNNUMBER = "colPathPartNumber";
    public const string PATH_LIB_VARIANT = "colPathLibVariant";
    public const string PATH_NAME = "colPathName";
    public const string PARENT_PATH_NAME = "colParentName";
    public const string PATH_LENGTH = "colPathLength";
    public const string PATH_COLOR = "colPathColor";
    public const string PATH_OUTER_DIM = "colPathOuterDim";
    public const string PATH_CORE_SIZE = "colPathCoreSize";
    public const string ERP_NUMBER = "colErpNumber";

    public ControlPathColumns() : base() { }
    public ControlPathColumns(bool init) : base(init) { }

    /// <summary>
    /// Columns are registered in this sequence, which puts the variant before the part number,
    /// while GetColOrder below lists the part number first, so registration order and returned
    /// order differ.
    /// </summary>
    public override void Init()
    {
      Add(PATH_TYPE, true);
      Add(PATH_LIB_VARIANT, true);
      Add(PATH_LIB_PARNNUMBER, false);
      Add(PATH_NAME, true);
      Add(PARENT_PATH_NAME, true);
      Add(PATH_LENGTH, true);
      Add(PATH_COLOR, false);
      Add(PATH_OUTER_DIM, false);
      Add(PATH_CORE_SIZE, false);
      Add(ERP_NUMBER, false);

    }
  }


  #region ControlPathTableCols

  [System.Serializable]
  [SerializedClass("cpathtablecols")]
  public class ControlPathTableCols : ControlPathColumns
  {
    public ControlPathTableCols() { }
    public ControlPathTableCols(bool init) : base(init) { }

    protected override List<string> GetColOrder()
    {
      return new List<string>()
      {
        PATH_TYPE,
        PATH_LIB_PARNNUMBER,
        PATH_LIB_VARIANT,
        PATH_NAME,
        PARENT_PATH_NAME,
        PATH_LENGTH,
        PATH_COLOR,
        PATH_OUTER_DIM,
        PATH_CORE_SIZE,
        ERP_NUMBER
      };
    }

    /// <summary>
    /// The copy is created through the bool constructor with false, then receives tcs.Clone() of
    /// every column in this set, in the same sequence as the source.
    /// </summary>
    public override object Clone()
    {
      ControlPathTableCols clone = new ControlPathTableCols(false);
      this.ForEach(tcs => { clone.Add(tcs.Clone()); });
      return clone;
    }

  } // ControlPathTableCols

  #endregion

}
