/*
 * Defines the column keys for surface protection tables as string constants, plus a Clone that
 * rebuilds the set entry by entry. It overrides neither Init nor GetColOrder, so the default
 * columns and their order come from TableColumns. R2DSurfProtTable holds an instance and looks up
 * its pattern column through these keys.
 */
using QUADATO.Harness.Common.Persistence;
using QUADATO.Harness.Graphics.Renderables.Lib2D;

namespace QUADATO.Harness.Graphics.Renderables.Nailboard
{
  /// <summary>
  /// TableColumns represents table columns configuration for surface protection tables.
  /// </summary>
  [System.Serializable]
  [SerializedClass("sufrprottablecols")]
  public class SurfProtTableCols : TableColumns
  {
    /// <summary>
    /// Same "colPattern" value as PatternLegendTableCols.PATTERN, which R2DSurfProtTable passes
    /// here to find the pattern column's width.
    /// </summary>
    public const string PATTERN = "colPattern";
    /// <summary>
    /// Each value is a lookup key. Renaming one stops code using it from matching entries under the
    /// old string, including those read from the legacy "cols" dictionary.
    /// </summary>
    public const string HARNESS_NAME = "colHarnessName";
    public const string NAME = "OccName";
    public const string TYPE = "OccType";
    public const string LIBRARY_NAME = "LibName";
    public const string LIBRARY_VARIANT = "LibVariant";
    public const string LIBRARY_VERSION = "LibVersion";
    public const string SUPPLIERS_COMPANY = "SupplierCompany";
    public const string SUPPLIER_NR = "SupplierNr";
    public const string MANUFACTURERS_COMPANY = "ManufacturerCompany";
    public const string MANUFACTURER_NR = "ManufacturerNr";
    public const string INTERNAL_NR = "InternalNr";
    public const string LENGTH = "Lengt";
    public const string LENGTH_CORRECTION = "LengthCorrection";
    public const string TO_ORDER = "ToOrder";
    public const string MAX_FILL_RATIO = "MaxFillRatio";
    public const string THICKNESS = "Thickness";
    public const string WIDTH = "Width";
    public const string MAX_DIAMETER = "MaxDiameter";
    public const string OVERLAP_RATIO = "OverlapRatio";
    public const string OVERLAP_LENGTH = "OverlapLength";
    public const string DIAMETER = "Diameter";
    public const string SHRINK_DIAMETER = "ShrinkDiameter";
    public const string DIAMETER_RANGE = "DiameterRange";
    public const string KNITTED_DENSITY = "KnittedDensity";
    public const string CROSSINGS_P_I = "CrossingPI";
    public const string COST_UNIT = "Unit";
    public const string WEIGHT_ITEM = "WeightItem";
    public const string WEIGHT_UNIT = "WeightUnit";
    public const string LEAD_TIME = "LeadTime";
    public const string MANUFACTURING_COLOR = "ManufacturingColor";
    public const string MINIMUM_ORDER_QUALITY = "MinimumOrderQuality";
    public const string TEMPERATURE = "Temperature";
    public const string ALTERNATIVE_PARTS = "AlternativeParts";
    public const string OPTIONS = "Options";
    public const string COLOR = "Color";
    public const string RASTER_POSITION = "RasterPosition";
    public const string ERP_NUMBER = "ERPNr";

    public SurfProtTableCols()
    {
    }

    /// <summary>
    /// R2DSurfProtTable creates the set with true and then reads its Keys to restore legacy
    /// visibility.
    /// </summary>
    public SurfProtTableCols(bool init)
      : base(init)
    {
    }

    /// <summary>
    /// Clone current configuration.
    /// </summary>
    /// <returns></returns>
    public override object Clone()
    {
      // Built with false, then given the Clone() of each existing entry.
      var clone = new SurfProtTableCols(false);

      this.ForEach(tcs =>
      {
        clone.Add(tcs.Clone());
      });

      return clone;
    }
  }
}
